using System;
using System.Data;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Waluty i tabele kursów wpisywane ręcznie (rodzaj tabeli: 'A' średnie, 'S' sprzedaży, …).
    /// </summary>
    public class SVKursyWalut
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        public DataTable ZwrocTabeleWalut()
        {
            return _polaczenie.ZwrocTabele("select nr_waluty, symbol, panstwo, aktywna, domyslna, kurs from waluta order by nr_waluty");
        }

        /// <summary>
        /// Nowa waluta dostaje kolejny numer; false gdy symbol jest zajęty.
        /// </summary>
        public bool ZapiszWalute(string symbol, string panstwo, char aktywna)
        {
            return _polaczenie.WykonajPolecenie(
                "insert into waluta (nr_waluty, symbol, panstwo, aktywna) select coalesce(max(nr_waluty), 0) + 1, @p0, @p1, @p2 from waluta on conflict do nothing",
                symbol, panstwo, aktywna) > 0;
        }

        public bool EdytujWalute(int nr_waluty, string symbol, string panstwo, char aktywna)
        {
            return _polaczenie.WykonajPolecenie(
                "update waluta set symbol = @p1, panstwo = @p2, aktywna = @p3 where nr_waluty = @p0 " +
                "and not exists (select 1 from waluta where symbol = @p1 and nr_waluty <> @p0)",
                nr_waluty, symbol, panstwo, aktywna) > 0;
        }

        /// <summary>
        /// Usuwa walutę razem z jej kursami w tabelach kursów.
        /// </summary>
        public bool UsunWalute(int nr_Waluty)
        {
            return _polaczenie.WykonajPolecenie("delete from waluta where nr_waluty = @p0", nr_Waluty) > 0;
        }

        public bool UstawDomyslnaWalute(int nr_waluty)
        {
            return _polaczenie.WykonajPolecenie(
                "update waluta set domyslna = case when nr_waluty = @p0 then 'T' else 'N' end where exists (select 1 from waluta where nr_waluty = @p0)",
                nr_waluty) > 0;
        }

        /// <summary>
        /// Numer waluty domyślnej; 0 gdy żadna nie jest domyślna.
        /// </summary>
        public int ZwrocWaluteDomyslna()
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("select nr_waluty from waluta where domyslna = 'T'"));
        }

        /// <summary>
        /// Tabele danego rodzaju, najnowsze najpierw: "id_tabeli|numer|data_obowiazywania|data_publikacji".
        /// </summary>
        public string[] ZwrocTabeleKursow(char rodzaj)
        {
            return _polaczenie.ZwrocWiersze("select id_tabeli || '|' || numer || '|' || data_obowiazywania || '|' || data_publikacji from tabela_kursow " +
                "where rodzaj = @p0 order by data_obowiazywania desc, id_tabeli desc", rodzaj);
        }

        public DataTable ZwrocNaglowekTabeliKursu(int id_tabeli)
        {
            return _polaczenie.ZwrocTabele("select * from tabela_kursow where id_tabeli = @p0", id_tabeli);
        }

        /// <summary>
        /// Kursy tabeli: "nr_waluty|symbol|kurs".
        /// </summary>
        public string[] ZwrocKursyWalut(int idTabeli)
        {
            return _polaczenie.ZwrocWiersze("select nr_waluty || '|' || symbol || '|' || k.kurs from kurs_waluty k join waluta using (nr_waluty) " +
                "where id_tabeli = @p0 order by nr_waluty", idTabeli);
        }

        /// <summary>
        /// Kursy waluty w tabelach danego rodzaju, najnowsze najpierw: "id_tabeli|numer|data_obowiazywania|kurs".
        /// </summary>
        public string[] ZwrocKursyWalut(int nrWaluty, char rodzajTabeli)
        {
            return _polaczenie.ZwrocWiersze("select id_tabeli || '|' || numer || '|' || data_obowiazywania || '|' || kurs from kurs_waluty join tabela_kursow using (id_tabeli) " +
                "where nr_waluty = @p0 and rodzaj = @p1 order by data_obowiazywania desc, id_tabeli desc", nrWaluty, rodzajTabeli);
        }

        /// <summary>
        /// Zapisuje tabelę (albo zmienia daty istniejącej o tym rodzaju i numerze) i zwraca jej id; brakującym
        /// aktywnym walutom wpisuje kurs z tabeli waluta, do poprawienia przez EdytujKurs.
        /// </summary>
        public int ZapiszEdytujTabeleKursow(char rodzaj, string numerTabeli, DateTime dataObowiazywania, DateTime dataPublikacji)
        {
            return (int)_polaczenie.ZwrocWartosc(
                "with t as (insert into tabela_kursow (rodzaj, numer, data_obowiazywania, data_publikacji) values (@p0, @p1, @p2, @p3) " +
                "on conflict (rodzaj, numer) do update set data_obowiazywania = excluded.data_obowiazywania, data_publikacji = excluded.data_publikacji returning id_tabeli), " +
                "k as (insert into kurs_waluty select id_tabeli, nr_waluty, kurs from t, waluta where aktywna = 'T' on conflict do nothing) " +
                "select id_tabeli from t",
                rodzaj, numerTabeli, dataObowiazywania, dataPublikacji);
        }

        /// <summary>
        /// False gdy tabeli nie ma albo numer jest zajęty w tabelach tego rodzaju.
        /// </summary>
        public bool EdytujTabeleKursow(int idTab, string numerTabeli, DateTime dataObowiazywania)
        {
            return _polaczenie.WykonajPolecenie(
                "update tabela_kursow t set numer = @p1, data_obowiazywania = @p2 where id_tabeli = @p0 " +
                "and not exists (select 1 from tabela_kursow o where o.rodzaj = t.rodzaj and o.numer = @p1 and o.id_tabeli <> @p0)",
                idTab, numerTabeli, dataObowiazywania) > 0;
        }

        public bool UsunTabeleKursow(int idTab)
        {
            return _polaczenie.WykonajPolecenie("delete from tabela_kursow where id_tabeli = @p0", idTab) > 0;
        }

        /// <summary>
        /// Ustawia kurs waluty w tabeli; false gdy nie ma tabeli albo waluty.
        /// </summary>
        public bool EdytujKurs(int idTabeli, int nrWaluty, decimal kurs)
        {
            return _polaczenie.WykonajPolecenie(
                "insert into kurs_waluty select id_tabeli, nr_waluty, @p2 from tabela_kursow, waluta where id_tabeli = @p0 and nr_waluty = @p1 " +
                "on conflict (id_tabeli, nr_waluty) do update set kurs = excluded.kurs",
                idTabeli, nrWaluty, kurs) > 0;
        }

        /// <summary>
        /// Wartość w walucie dokumentu sprzedaży przeliczona na walutę domyślną po kursie średnim (tabela 'A')
        /// obowiązującym w dniu dokumentu, a bez takiej tabeli po kursie z tabeli waluta.
        /// </summary>
        public decimal PrzeliczWartoscDlaNieaktywnejWaluty(decimal wartosc, int dokspId)
        {
            return Convert.ToDecimal(_polaczenie.ZwrocWartosc(
                "select round(@p0 * coalesce((select k.kurs from kurs_waluty k join tabela_kursow t using (id_tabeli) where k.nr_waluty = d.nr_waluty " +
                "and t.rodzaj = 'A' and t.data_obowiazywania <= d.data order by t.data_obowiazywania desc, t.id_tabeli desc limit 1), w.kurs), 2) " +
                "from dokument d join waluta w using (nr_waluty) where d.dok_id = @p1",
                wartosc, dokspId));
        }

        #region WSMotoKlient: symbol waluty
        /// <summary>Symbol waluty o numerze (null gdy jej nie ma).</summary>
        public string ZwrocNazweWaluty(int nr_waluty)
        {
            return (string)_polaczenie.ZwrocWartosc("select symbol from waluta where nr_waluty = @p0", nr_waluty);
        }
        #endregion
    }
}
