/*
 * Maintains the faktor table. Customers point to a factor by name in kontrahent.faktor, so a
 * rename has to carry over to them. EdytujFaktora does the name clash check, the rename and the
 * customer update in one statement.
 */
using System;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Firmy faktoringowe; kontrahent wskazuje faktora jego nazwą. Zapis daje false, gdy nazwa jest zajęta.
    /// </summary>
    public class SVFaktor
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Faktorzy: "nr_faktora|nazwa|uwagi|aktywny|zewnetrzny".
        /// </summary>
        public string[] ZwrocListeFaktor()
        {
            // Null notes are turned into empty fields in SQL so that the concatenated row keeps
            // all five parts.
            return _polaczenie.ZwrocWiersze(
                "select nr_faktora || '|' || nazwa || '|' || coalesce(uwagi, '') || '|' || aktywny || '|' || zewnetrzny from faktor order by nr_faktora");
        }

        public bool ZapiszFaktora(string nazwa, string uwagi, char aktywny, char zewnetrzny)
        {
            // Any unique conflict leaves zero inserted rows, which returns false instead of
            // throwing.
            return _polaczenie.WykonajPolecenie(
                "insert into faktor (nazwa, uwagi, aktywny, zewnetrzny) values (@p0, @p1, @p2, @p3) on conflict do nothing",
                nazwa, uwagi, aktywny, zewnetrzny) > 0;
        }

        /// <summary>
        /// Zmiana nazwy przechodzi na kontrahentów tego faktora.
        /// </summary>
        public bool EdytujFaktora(int nrFaktora, string nazwa, string uwagi, char aktywny, char zewnetrzny)
        {
            // The self-join alias s keeps the pre-update row, so the update returns the old name,
            // and the second CTE moves customers from it to the new one. Renaming 'A' to 'B' thus
            // gives customers with faktor 'A' the value 'B'. If another factor already has the new
            // name, nothing updates and the count of 0 gives false.
            return Convert.ToInt32(_polaczenie.ZwrocWartosc(
                "with f as (update faktor n set nazwa = @p1, uwagi = @p2, aktywny = @p3, zewnetrzny = @p4 from faktor s " +
                "where n.nr_faktora = @p0 and s.nr_faktora = @p0 and not exists (select 1 from faktor where nazwa = @p1 and nr_faktora <> @p0) returning s.nazwa), " +
                "k as (update kontrahent set faktor = @p1 where faktor in (select nazwa from f)) select count(*) from f",
                nrFaktora, nazwa, uwagi, aktywny, zewnetrzny)) > 0;
        }

        public bool UsunFaktora(int nrFaktora)
        {
            return _polaczenie.WykonajPolecenie("delete from faktor where nr_faktora = @p0", nrFaktora) > 0;
        }
    }
}
