using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Models;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Magazyny filii, dane magazynowe artykułów, lokalizacje, wydania, zwroty, przyjęcia i blokady dokumentów.
    /// </summary>
    public class SVMagazyn
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Magazyny, dane magazynowe, wersje terminali i blokady

        /// <summary>
        /// Kolumny magazynu według pozycji na liście ListaInsert / ListaUpdate.
        /// </summary>
        private static readonly string[] PolaMagazynu = { "filia_id", "nazwa", "skrot", "glowny", "terminal", "aktywny", "mp" };

        /// <summary>
        /// Kolumny danych magazynowych artykułu według pozycji na liście; pierwsze osiem to liczby (także z przecinkiem).
        /// </summary>
        private static readonly string[] PolaDanychMagazynowych =
            { "cena_zak_fifo", "cena_zak_ostatnia", "cena_zak_srednia", "stan", "stan_rezerwacji", "stan_wz", "stan_max", "stan_min", "lokalizacja" };

        /// <summary>
        /// Magazyny filii (filia_id &lt;= 0 - wszystkich) z nazwą filii; bez do_edycji tylko aktywne, z upr tylko w filiach,
        /// w których użytkownik ma to uprawnienie.
        /// </summary>
        public DataTable ZwrocDaneMagazynow(int uzyt_id, int filia_id, bool do_edycji, string upr)
        {
            return _polaczenie.ZwrocTabele("select m.*, f.skrot as filia from magazyn m left join filia f on f.filia_id = m.filia_id " +
                "where (@p1 <= 0 or m.filia_id = @p1) and (@p2 or m.aktywny = 'T') and (coalesce(@p3, '') = '' or exists " +
                "(select 1 from uprawnienie_uzytkownika u where u.uzyt_id = @p0 and u.filia_id = m.filia_id and u.kod = @p3)) order by m.nr_mag",
                uzyt_id, filia_id, do_edycji, upr);
        }

        /// <summary>
        /// 'T' zapisano, 'N' filia ma już magazyn o tej nazwie.
        /// </summary>
        public char ZapiszMagazyn(List<string> ListaInsert)
        {
            return _polaczenie.WykonajPolecenie("insert into magazyn (" + string.Join(", ", PolaMagazynu.Take(ListaInsert.Count)) + ") select " +
                string.Join(", ", WartosciMagazynu(ListaInsert.Count).Take(ListaInsert.Count)) +
                " where not exists (select 1 from magazyn where filia_id = nullif(@p0, '')::int and nazwa = @p1)", ListaInsert.ToArray<object>()) == 1 ? 'T' : 'N';
        }

        /// <summary>
        /// 'T' zapisano, 'N' brak magazynu albo inny magazyn filii ma tę nazwę.
        /// </summary>
        public char AktualizujMagazyn(List<string> ListaUpdate, int nr_mag)
        {
            string[] w = WartosciMagazynu(ListaUpdate.Count);
            return _polaczenie.WykonajPolecenie("update magazyn m set " + string.Join(", ", PolaMagazynu.Take(ListaUpdate.Count).Select((k, i) => k + " = " + w[i])) +
                " where nr_mag = @p" + ListaUpdate.Count + " and not exists (select 1 from magazyn d where d.nr_mag <> m.nr_mag and d.filia_id = " + w[0] +
                " and d.nazwa = " + w[1] + ")", ListaUpdate.Cast<object>().Concat(new object[] { nr_mag }).ToArray()) == 1 ? 'T' : 'N';
        }

        /// <summary>
        /// Wartości kolumn magazynu: parametry z listy o ile długiej, dalej dotychczasowe wartości (m.).
        /// </summary>
        private static string[] WartosciMagazynu(int ile)
        {
            return PolaMagazynu.Select((k, i) => i >= ile ? "m." + k : i == 0 ? "nullif(@p0, '')::int" : "@p" + i).ToArray();
        }

        /// <summary>
        /// Usuwa magazyn bez stanów (false, gdy ma stan albo go nie ma).
        /// </summary>
        public bool UsunMagazyn(int nr_mag)
        {
            return _polaczenie.WykonajPolecenie("delete from magazyn where nr_mag = @p0 and not exists " +
                "(select 1 from stan_magazynowy where nr_mag = @p0 and stan <> 0)", nr_mag) == 1;
        }

        /// <summary>
        /// Aktywne magazyny filii.
        /// </summary>
        public DataTable GetActiveDepots(int filia_id)
        {
            return _polaczenie.ZwrocTabele("select nr_mag, nazwa, skrot, glowny, terminal, mp from magazyn where filia_id = @p0 and aktywny = 'T' order by nr_mag", filia_id);
        }

        /// <summary>
        /// Magazyn główny filii, bez niego pierwszy jej magazyn; 0 gdy filia nie ma magazynów.
        /// </summary>
        public int ZwrocGlownyMagazynFilii(int filia_id)
        {
            return (int?)_polaczenie.ZwrocWartosc("select nr_mag from magazyn where filia_id = @p0 order by glowny desc, nr_mag limit 1", filia_id) ?? 0;
        }

        /// <summary>
        /// Aktywne magazyny filii użytkownika (uzytkownik_filia), z domyślną filią użytkownika.
        /// </summary>
        public DataTable ZwrocMagazynyDlaUzytkownika(int uzyt_id)
        {
            return _polaczenie.ZwrocTabele("select m.nr_mag, m.nazwa, m.skrot, m.filia_id, f.skrot as filia, uf.domyslna from uzytkownik_filia uf " +
                "join magazyn m on m.filia_id = uf.filia_id join filia f on f.filia_id = m.filia_id where uf.uzyt_id = @p0 and m.aktywny = 'T' order by m.nr_mag", uzyt_id);
        }

        public WarehouseSimpleDTO[] ReturnAllActiveWarehouses()
        {
            return _polaczenie.ZwrocTabele("select nr_mag, nazwa from magazyn where aktywny = 'T' order by nr_mag").Rows.Cast<DataRow>()
                .Select(w => new WarehouseSimpleDTO { Id = (int)w["nr_mag"], Name = w["nazwa"].ToString() }).ToArray();
        }

        public bool CzyObslugaTerminalowaAktywna(int nr_magazynu)
        {
            return _polaczenie.ZwrocWartosc("select 1 from magazyn where nr_mag = @p0 and terminal = 'T'", nr_magazynu) != null;
        }

        /// <summary>
        /// Dane magazynowe zestawu: zmienia wiersz mag_id, a gdy go nie ma (mag_id &lt;= 0), zakłada go dla art_id w nr_mag.
        /// </summary>
        public char AktualizujDaneMagazynoweZestawu(decimal cenaZakupuFIFO, decimal cenaZakupuOstatnia, decimal cenaZakupuSrednia, decimal stanCalkowity,
            decimal stanRezerwacji, decimal stanWZ, decimal stanMax, decimal stanMin, string lokalizacja, int nr_mag, int art_id, int mag_id, int uzyt_id)
        {
            List<string> dane = new[] { cenaZakupuFIFO, cenaZakupuOstatnia, cenaZakupuSrednia, stanCalkowity, stanRezerwacji, stanWZ, stanMax, stanMin }
                .Select(d => d.ToString()).Concat(new[] { lokalizacja }).ToList();
            return mag_id > 0 ? AktualizujDaneMagazynowe(dane, mag_id, uzyt_id) : ZapiszDaneMagazynowe(dane, nr_mag, art_id);
        }

        /// <summary>
        /// 'T' zapisano, 'N' brak wiersza mag_id.
        /// </summary>
        public char AktualizujDaneMagazynowe(List<string> ListaUpdate, int mag_id, int uzyt_id)
        {
            int n = ListaUpdate.Count;
            return _polaczenie.WykonajPolecenie("update stan_magazynowy set " + string.Join(", ", PolaDanychMagazynowych.Take(n).Select((k, i) => k + " = " + WartoscDanych(i))) +
                ", uzyt_id = @p" + (n + 1) + " where mag_id = @p" + n, ListaUpdate.Cast<object>().Concat(new object[] { mag_id, uzyt_id }).ToArray()) == 1 ? 'T' : 'N';
        }

        /// <summary>
        /// 'T' zapisano, 'N' artykuł ma już dane w tym magazynie.
        /// </summary>
        public char ZapiszDaneMagazynowe(List<string> ListaInsert, int nr_mag, int art_id)
        {
            int n = ListaInsert.Count;
            return _polaczenie.WykonajPolecenie("insert into stan_magazynowy (nr_mag, art_id" + string.Concat(PolaDanychMagazynowych.Take(n).Select(k => ", " + k)) +
                ") values (@p" + n + ", @p" + (n + 1) + string.Concat(PolaDanychMagazynowych.Take(n).Select((k, i) => ", " + WartoscDanych(i))) + ") on conflict do nothing",
                ListaInsert.Cast<object>().Concat(new object[] { nr_mag, art_id }).ToArray()) == 1 ? 'T' : 'N';
        }

        private static string WartoscDanych(int i)
        {
            return i < 8 ? "coalesce(replace(nullif(@p" + i + ", ''), ',', '.')::numeric, 0)" : "@p" + i;
        }

        /// <summary>
        /// Czy terminal blokuje jakiś dokument magazynowy.
        /// </summary>
        public bool IsAnyDocumentsBlockedByTerminal()
        {
            return _polaczenie.ZwrocWartosc("select 1 from dokument_magazynowy where blokada_terminal = 'T' limit 1") != null;
        }

        /// <summary>
        /// Czy terminal blokuje jakiś dokument magazynowy filii.
        /// </summary>
        public bool IsAnyDocumentsBlockedByTerminal(int filia_id)
        {
            return _polaczenie.ZwrocWartosc("select 1 from dokument_magazynowy where blokada_terminal = 'T' and filia_id = @p0 limit 1", filia_id) != null;
        }

        /// <summary>
        /// Zdejmuje blokadę terminala z dokumentu; 1 zdjęto, 0 dokument nie był zablokowany.
        /// </summary>
        public int OdblokujWZNaTerminal(int dokmagId)
        {
            return _polaczenie.WykonajPolecenie("update dokument_magazynowy set blokada_terminal = 'N' where dokmag_id = @p0 and blokada_terminal = 'T'", dokmagId);
        }

        #endregion
    }
}
