/*
 * Maintains a dictionary of contractor attributes (atrybut_kontrahenta) and the links between
 * contractors and attributes (kontrahent_atrybut). Reads go through Atrybuty, which maps the rows
 * to AttributeDto in name order. Writes are single statements that return nothing, so an unknown
 * id or an already existing link passes without any signal.
 */
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Dto.Slowniki;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Słownik atrybutów kontrahentów i ich przypisanie do kontrahentów.
    /// </summary>
    public class SVSlowniki
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        public AttributeDto[] GetAllAttributes()
        {
            // Returns all attributes, sorted alphabetically by name.
            return Atrybuty(_polaczenie.ZwrocTabele("select atrybut_id, nazwa from atrybut_kontrahenta order by nazwa"));
        }

        /// <summary>
        /// Dodaje atrybut; nazwa już istniejąca nie jest dodawana drugi raz.
        /// </summary>
        public void SaveAttribute(string attributeName)
        {
            _polaczenie.WykonajPolecenie("insert into atrybut_kontrahenta (nazwa) values (@p0) on conflict do nothing", attributeName);
        }

        /// <summary>
        /// Usuwa atrybut razem z jego przypisaniami do kontrahentów.
        /// </summary>
        public void DeleteAttribute(int attributeId)
        {
            _polaczenie.WykonajPolecenie("delete from atrybut_kontrahenta where atrybut_id = @p0", attributeId);
        }

        public void EditAttribute(AttributeDto attribute)
        {
            // The id is @p0 and the name is @p1; an unknown id simply updates no row.
            _polaczenie.WykonajPolecenie("update atrybut_kontrahenta set nazwa = @p1 where atrybut_id = @p0", attribute.Id, attribute.Name);
        }

        public AttributeDto[] QueryAttributesForContractor(int contractorId)
        {
            // Returns only the attributes linked to this contractor, sorted by name.
            return Atrybuty(_polaczenie.ZwrocTabele(
                "select a.atrybut_id, a.nazwa from atrybut_kontrahenta a join kontrahent_atrybut k on k.atrybut_id = a.atrybut_id " +
                "where k.kontr_id = @p0 order by a.nazwa", contractorId));
        }

        public void SaveAttributeForContractor(int attributeId, int contractorId)
        {
            // The arguments arrive as (attributeId, contractorId), but the column list is
            // (kontr_id, atrybut_id), so @p1 is written first. Because of on conflict do nothing,
            // saving an existing link again is a no-op.
            _polaczenie.WykonajPolecenie("insert into kontrahent_atrybut (kontr_id, atrybut_id) values (@p1, @p0) on conflict do nothing", attributeId, contractorId);
        }

        public void DeleteAttributeFromContractor(int attributeId, int contractorId)
        {
            // Removing a link that does not exist changes nothing and reports nothing.
            _polaczenie.WykonajPolecenie("delete from kontrahent_atrybut where atrybut_id = @p0 and kontr_id = @p1", attributeId, contractorId);
        }

        private static AttributeDto[] Atrybuty(DataTable tabela)
        {
            // Both columns are cast directly, so each row needs an integer id and a non-null name.
            return tabela.Rows.Cast<DataRow>().Select(r => new AttributeDto { Id = (int)r["atrybut_id"], Name = (string)r["nazwa"] }).ToArray();
        }
    }
}
