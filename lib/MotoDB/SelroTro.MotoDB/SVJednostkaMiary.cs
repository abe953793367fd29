/*
 * Writes the unit-of-measure dictionary, one statement per method, and reports success as a
 * positive affected-row count. A duplicate name or an unknown nr_jm therefore yields false instead
 * of an exception.
 */
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Słownik jednostek miary; flagi domyslna i aktywna to "T"/"N". Zapis daje false, gdy nazwa jest zajęta.
    /// </summary>
    public class SVJednostkaMiary
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        public bool ZapiszJM(string jm, string domyslna, string aktywna)
        {
            // With no conflict target, any unique conflict skips the insert, so zero rows gives
            // false.
            return _polaczenie.WykonajPolecenie(
                "insert into jednostka_miary (jm, domyslna, aktywna) values (@p0, @p1, @p2) on conflict do nothing", jm, domyslna, aktywna) > 0;
        }

        public bool EdytujJM(int nrJm, string jm, string domyslna, string aktywna)
        {
            // The not-exists guard blocks renaming to a name another row already has; the update
            // then touches nothing and returns false.
            return _polaczenie.WykonajPolecenie(
                "update jednostka_miary set jm = @p1, domyslna = @p2, aktywna = @p3 where nr_jm = @p0 " +
                "and not exists (select 1 from jednostka_miary where jm = @p1 and nr_jm <> @p0)",
                nrJm, jm, domyslna, aktywna) > 0;
        }

        public bool UsunJM(int nrJm)
        {
            return _polaczenie.WykonajPolecenie("delete from jednostka_miary where nr_jm = @p0", nrJm) > 0;
        }
    }
}
