/*
 * Supplies company data for JPK headers, plus depot names. Pobierz reads one branch row together
 * with the tax office code and the JPK email from ustawienia, and maps them by column name. With
 * no branch row it returns an empty FirmaJpk, not null.
 */
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Integracje.Accounting.Jpk;

namespace SelroTro.MotoDB.Exports.Accounting.Jpk
{
    /// <summary>
    /// Centrala (podmiot JPK) i nazwy magazynów.
    /// </summary>
    public class MainBranchRepository
    {
        private readonly IConnectionHandler _polaczenie;

        public MainBranchRepository(IDbConnection polaczenie)
        {
            // The street is split at its last space: "Main 5a" gives ulica "Main" and nrdomu "5a".
            // A one-word street stays whole in ulica, and nrdomu repeats it.
            _polaczenie = new SimpleConnectionHandler(polaczenie);
        }

        /// <summary>Filia z centrala 'T' (inaczej pierwsza); ulica rozdzielona na ulicę i numer (ostatni wyraz).</summary>
        public FirmaJpk Pobierz() => MapowanieWierszy.Lista<FirmaJpk>(_polaczenie.ZwrocTabele(
            "select nazwa, regexp_replace(nip, '\\D', '', 'g') nip, regexp_replace(ulica, '\\s+\\S+$', '') ulica, substring(ulica from '\\S+$') nrdomu, " +
            "kod_pocztowy kodpocztowy, miejscowosc, (select wartosc from ustawienia where nazwa = 'kod_urzedu') kodurzedu, " +
            "(select wartosc from ustawienia where nazwa = 'jpk_email') email from filia order by centrala desc, filia_id limit 1")).FirstOrDefault() ?? new FirmaJpk();

        /// <summary>Nazwa magazynu.</summary>
        public string NazwaMagazynu(int nrMag) => (string)_polaczenie.ZwrocWartosc("select nazwa from magazyn where nr_mag = @p0", nrMag);
    }
}
