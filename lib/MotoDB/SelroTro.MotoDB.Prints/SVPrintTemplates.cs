/*
 * Reads and updates print templates in szablon_wydruku, each keyed by a type code.
 */
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Dto.Prints;

namespace SelroTro.MotoDB.Prints
{
    public class SVPrintTemplates
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        /// <summary>
        /// The type is matched with like, so % and _ act as wildcards. Columns are read by
        /// position, so the table's first three columns are type, name and template.
        /// </summary>
        internal PrintTemplateDTO[] Zwroc(string typ) => _polaczenie.ZwrocTabele("select * from szablon_wydruku where typ like @p0 order by typ", typ).Rows.Cast<DataRow>()
            .Select(w => new PrintTemplateDTO { Type = (string)w[0], Name = (string)w[1], Template = (string)w[2] }).ToArray();

        /// <summary>
        /// Returns the first template whose type equals the single character, or null when none
        /// matches.
        /// </summary>
        public PrintTemplateDTO GetByType(char typ) => Zwroc(typ.ToString()).FirstOrDefault();

        /// <summary>0: nie ma rodzaju.</summary>
        public int Update(PrintTemplateDTO s) => _polaczenie.WykonajPolecenie("update szablon_wydruku set nazwa = @p1, szablon = @p2 where typ = @p0", s.Type, s.Name, s.Template);
    }
}
