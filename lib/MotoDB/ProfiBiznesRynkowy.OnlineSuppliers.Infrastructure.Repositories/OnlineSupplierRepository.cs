/*
 * Reads and writes online supplier entries in dostawca_online, each joined to its contractor for
 * skrot, nr_interfejsu and konfiguracja_dostawcy. Every read combines the Sql prefix, a condition
 * and the Po ordering, so results come out by priorytet and then by dos_id. Single-entry reads
 * return the first row, or null. Inserts and updates go through Zapisz, which sets the
 * contractor's interface number in the same statement. Mapuj is shared with the other repositories
 * and maps each result row onto a new T by column name.
 */
using System.Linq;
using OnlineSuppliers.Structures.Models;
using SelroTro.MotoDB;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories
{
    /// <summary>Dostawcy online (dostawca_online) według priorytetu; interfejs to kontrahent.nr_interfejsu.</summary>
    public class OnlineSupplierRepository
    {
        IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        internal const string Sql = "select o.*, skrot, nr_interfejsu, konfiguracja_dostawcy from dostawca_online o join kontrahent using (kontr_id) where ", Po = " order by priorytet, dos_id",
            Kolumny = "kontr_id, filia_id, rodzaj, adres_ws1, adres_ws2, fiks, motonet, pin, aktywny, priorytet, uprawnienia, dane_polaczenia) = (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, coalesce(@p8, 'T'), @p9, @p10, @p11",
            Interfejs = "with k as (update kontrahent set nr_interfejsu = @p12 where kontr_id = @p0) ";

        /// <summary>Wiersze zapytania jako obiekty T (właściwości nazwane jak kolumny).</summary>
        internal static T[] Mapuj<T>(string sql, params object[] p) where T : new() => MapowanieWierszy.Lista<T>(new SimpleConnectionHandler().ZwrocTabele(sql, p)).ToArray();

        private void Zapisz(string sql, OnlineSupplierDBO s) => _polaczenie.WykonajPolecenie(Interfejs + sql, s.kontr_id, s.filia_id, s.rodzaj, s.adres_ws1, s.adres_ws2, s.fiks,
            s.motonet, s.pin, s.aktywny, s.priorytet, s.uprawnienia, s.dane_polaczenia, s.nr_interfejsu, s.dos_id);
        public OnlineSupplierDBO GetSupplierByAbbreviation(string abbreviation) => Mapuj<OnlineSupplierDBO>(Sql + "skrot = @p0" + Po, abbreviation).FirstOrDefault();
        public OnlineSupplierDBO GetSupplier(int kontr_id) => Mapuj<OnlineSupplierDBO>(Sql + "kontr_id = @p0" + Po, kontr_id).FirstOrDefault();
        public OnlineSupplierDBO[] GetListOfSuppliers() => Mapuj<OnlineSupplierDBO>(Sql + "true" + Po);
        /// <summary>
        /// uprawnienia is treated as a bit mask, so permissionType 4 matches entries whose
        /// uprawnienia is, for example, 6 or 12, but not 3.
        /// </summary>
        public OnlineSupplierDBO[] GetListOfSuppliersByActionPermission(int permissionType) => Mapuj<OnlineSupplierDBO>(Sql + "uprawnienia & @p0 > 0" + Po, permissionType);
        public OnlineSupplierDBO[] GetListOfSuppliersByArticleMapping(int[] articlesId) =>
            Mapuj<OnlineSupplierDBO>(Sql + "kontr_id in (select kontr_id from artykul_dostawca where art_id = any(@p0))" + Po, articlesId);
        /// <summary>
        /// Produces an insert with the column list and a values list, prefixed by the interface
        /// CTE, so both changes run as one statement.
        /// </summary>
        public void InsertSupplier(OnlineSupplierDBO supplier) => Zapisz("insert into dostawca_online (" + Kolumny.Replace(") = (", ") values (") + ")", supplier);
        public void UpdateSupplier(OnlineSupplierDBO supplier) => Zapisz("update dostawca_online set (" + Kolumny + ") where dos_id = @p13", supplier);
        public void UpdateSupplierConnectionData(int dosId, string connectionData) => _polaczenie.WykonajPolecenie("update dostawca_online set dane_polaczenia = @p1 where dos_id = @p0", dosId, connectionData);
        public void DeleteSuppliersByContractorId(int kontr_id) => _polaczenie.WykonajPolecenie("delete from dostawca_online where kontr_id = @p0", kontr_id);
        public void DeleteSupplier(int dos_id) => new SVZamowienie().UsunDostawceOnline(dos_id);
        /// <summary>
        /// Returns true only if the contractor has an entry with aktywny equal to T.
        /// </summary>
        public bool CheckIfContractorIsOnlineSupplier(int kontr_id) => (bool)_polaczenie.ZwrocWartosc("select exists (select from dostawca_online where kontr_id = @p0 and aktywny = 'T')", kontr_id);
        /// <summary>
        /// The dos_id and priorytet arrays are unnested pairwise into rows, so each pair updates
        /// one supplier's priority in a single statement. Ids without a matching row change
        /// nothing.
        /// </summary>
        public void SynchronizePriority(OnlinePriorityDBO[] newPriority) => _polaczenie.WykonajPolecenie("update dostawca_online set priorytet = p from unnest(@p0, @p1) t (id, p) where dos_id = id",
            newPriority.Select(p => p.dos_id).ToArray(), newPriority.Select(p => p.priorytet).ToArray());
    }
}
