using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Słowniki cenowe: stawki VAT, przeliczniki prefiksów i kursy walut do cen artykułów.
    /// </summary>
    public class SVCeny
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Aktywne stawki VAT jako "procent;symbol" (symbol to dwucyfrowy numer stawki), łączone '|':
        /// na pierwszym miejscu VAT zwrotny ("0;00"), na drugim pozostałe ("23;01|8;03").
        /// </summary>
        public List<string> ZwrocSlownikVAT()
        {
            return _polaczenie.ZwrocTabele(
                "select string_agg(s, '|') filter (where zwrotna = 'T'), string_agg(s, '|') filter (where zwrotna = 'N') " +
                "from (select zwrotna, procent || ';' || lpad(nr_stawki::text, 2, '0') as s from stawka_vat where aktywna = 'T' order by nr_stawki) v")
                .Rows[0].ItemArray.Select(w => w.ToString()).ToList();
        }

        /// <summary>
        /// Przelicznik każdego prefiksu (prefiks → współczynnik); bez prefiksów słownik jest pusty.
        /// </summary>
        public Dictionary<string, decimal> ZwrocPrzelicznikiPrefiks()
        {
            return _polaczenie.ZwrocTabele("select prefiks, przelicznik from prefiks order by prefiks").Rows.Cast<DataRow>()
                .ToDictionary(w => (string)w[0], w => (decimal)w[1]);
        }

        /// <summary>
        /// Kurs eksportowy każdej waluty (numer waluty → kurs): z najnowszej obowiązującej tabeli rodzaju 'E', bez niej kurs waluty.
        /// </summary>
        public Dictionary<decimal, decimal> ZwrocKursyExportoweDlaWalutySl()
        {
            return Kursy("w.nr_waluty::numeric, ", "E", DateTime.Today).ToDictionary(w => (decimal)w[0], w => (decimal)w[1]);
        }

        /// <summary>
        /// Kurs detaliczny każdej waluty: z najnowszej obowiązującej tabeli rodzaju 'D', bez niej kurs waluty.
        /// </summary>
        public Dictionary<decimal, decimal> ZwrocKursyDetaliczneDlaWalutySl()
        {
            return Kursy("w.nr_waluty::numeric, ", "D", DateTime.Today).ToDictionary(w => (decimal)w[0], w => (decimal)w[1]);
        }

        /// <summary>
        /// Kursy eksportowe (tabele 'E') obowiązujące w dniu data, po jednym na walutę: "nr_waluty|symbol|kurs"
        /// (bez takiej tabeli kurs z tabeli waluta); tak samo detaliczne ('D'), specjalne ('S') i NBP (średnie, 'A').
        /// </summary>
        public string[] ZwrocKursyExportoweDlaWaluty(DateTime data)
        {
            return KursyNaDzien("E", data);
        }

        public string[] ZwrocKursyDetaliczneDlaWaluty(DateTime data)
        {
            return KursyNaDzien("D", data);
        }

        public string[] ZwrocKursySpecjalneDlaWaluty(DateTime data)
        {
            return KursyNaDzien("S", data);
        }

        public string[] ZwrocKursyNBPDlaWaluty(DateTime data)
        {
            return KursyNaDzien("A", data);
        }

        private string[] KursyNaDzien(string rodzaj, DateTime data)
        {
            return Kursy("w.nr_waluty || '|' || w.symbol || '|' || ", rodzaj, data.Date).Select(w => w[0].ToString()).ToArray();
        }

        private IEnumerable<DataRow> Kursy(string kolumny, string rodzaj, DateTime data)
        {
            return _polaczenie.ZwrocTabele(
                "select " + kolumny + "coalesce((select k.kurs from kurs_waluty k join tabela_kursow t using (id_tabeli) where k.nr_waluty = w.nr_waluty " +
                "and t.rodzaj = @p0 and t.data_obowiazywania <= @p1 order by t.data_obowiazywania desc, t.id_tabeli desc limit 1), w.kurs) from waluta w order by w.nr_waluty",
                rodzaj, data).Rows.Cast<DataRow>();
        }

        public DataTable ZaladujTabeleStawkiVAT()
        {
            return _polaczenie.ZwrocTabele("select * from stawka_vat order by nr_stawki");
        }

        /// <summary>
        /// Zmienia flagi, oznaczenie i kody drukarki fiskalnej stawki (procent zostaje); stawka domyślna odbiera tę flagę
        /// pozostałym. False gdy stawki nie ma albo oznaczenie ma już inna stawka.
        /// </summary>
        public bool EdytujStawkeVat(int nr_stawki, string domyslna, string aktywna, string oznaczenie, string fisk_char, string fisk_int)
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc(
                "with e as (update stawka_vat set domyslna = @p1, aktywna = @p2, oznaczenie = @p3, fisk_char = @p4, fisk_int = @p5 where nr_stawki = @p0 " +
                "and not exists (select 1 from stawka_vat where oznaczenie = @p3 and nr_stawki <> @p0) returning nr_stawki), " +
                "d as (update stawka_vat set domyslna = 'N' where @p1 = 'T' and nr_stawki <> @p0 and exists (select 1 from e)) select count(*) from e",
                nr_stawki, domyslna, aktywna, oznaczenie, fisk_char, fisk_int)) > 0;
        }

        /// <summary>
        /// Nowa stawka dostaje kolejny numer; stawka domyślna odbiera tę flagę pozostałym. False gdy oznaczenie jest zajęte.
        /// </summary>
        public bool ZapiszStawkeVat(string domyslna, string aktywna, string oznaczenie, int procent, string fisk_char, string fisk_int)
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc(
                "with n as (insert into stawka_vat (nr_stawki, domyslna, aktywna, oznaczenie, procent, fisk_char, fisk_int) " +
                "select coalesce(max(nr_stawki), 0) + 1, @p0, @p1, @p2, @p3, @p4, @p5 from stawka_vat on conflict do nothing returning nr_stawki), " +
                "d as (update stawka_vat set domyslna = 'N' where @p0 = 'T' and exists (select 1 from n)) select count(*) from n",
                domyslna, aktywna, oznaczenie, procent, fisk_char, fisk_int)) > 0;
        }

        /// <summary>
        /// Cena zbytu wybranych artykułów = cena zakupu powiększona o procent. Artykuły: grupa rabatowa nr_grupy (0: każda),
        /// prefiks (pusty: każdy), przy parametr 1 tylko ze stanem w magazynie nr_magazynu, przy bezREG bez regenerowanych.
        /// Cena zakupu (ktora_cena_zak): 1 FIFO, 2 ostatnia, 3 średnia z magazynu nr_magazynu, inaczej cena zakupu artykułu;
        /// artykuły bez ceny zakupu zostają. Zapisuje zmieniającego; false gdy nic się nie zmieniło.
        /// </summary>
        public bool ModyfikacjaCenDetalicznych(int nr_grupy, string prefiks, int ktora_cena_zak, decimal procent, int uzyt_id, int nr_magazynu, int parametr, bool bezREG)
        {
            return _polaczenie.WykonajPolecenie(
                "update artykul a set cena_zbytu = round(c.cena * (100 + @p3) / 100, 2), zmienil = @p4, record_update = a.record_update + 1 " +
                "from (select a.art_id, case @p2 when 1 then s.cena_zak_fifo when 2 then s.cena_zak_ostatnia when 3 then s.cena_zak_srednia else a.cena_zakupu end as cena " +
                "from artykul a left join stan_magazynowy s on s.art_id = a.art_id and s.nr_mag = @p5 where @p0 in (0, a.nr_grupy) and coalesce(@p1, '') in ('', a.prefiks) " +
                "and (@p6 <> 1 or s.stan > 0) and (not @p7 or a.regeneracja = 'N')) c where c.art_id = a.art_id and c.cena > 0",
                nr_grupy, prefiks, ktora_cena_zak, procent, uzyt_id, nr_magazynu, parametr, bezREG) > 0;
        }

        /// <summary>
        /// Grupy rabatowe, w których kontrahent nie ma minimalnej marży: ani w rabatach (kontrahent_rabat), ani w żadnej
        /// pozycji słownika (kontrahent_grupa_rabatowa); pusta tablica dla nieznanego kontrahenta.
        /// </summary>
        public int[] ZaladujGrupyBezKontroliMarzy(int kontr_id)
        {
            return _polaczenie.ZwrocTabele(
                "select b.baza from baza_rabatowa b join kontrahent k on k.kontr_id = @p0 " +
                "where not exists (select 1 from kontrahent_rabat r where r.kontr_id = @p0 and r.baza = b.baza and r.min_marza is not null) " +
                "and not exists (select 1 from kontrahent_grupa_rabatowa g where g.kontr_id = @p0 and g.nr_grupy = b.baza and g.min_marza is not null) order by b.baza",
                kontr_id).Rows.Cast<DataRow>().Select(w => (int)w[0]).ToArray();
        }

        #region WSMotoKlient: ceny i stany dla klienta
        /// <summary>
        /// Uzupełnia pozycje o artykuł o numerze Motonet, cenę kontrahenta dr i detaliczną (w jego walucie), VAT, stan głównego magazynu jego filii
        /// i dostawcę artykułu; nieznany numer: stan -1.
        /// </summary>
        public void ZwrocCenyVatNew(List<Cls.CLZamowienie> lista, DataRow dr)
        {
            var a = new SVArtykul();
            int k = Convert.ToInt32(dr["kontr_id"]), w = Convert.ToInt32(dr["nr_waluty"]), d = new SVKursyWalut().ZwrocWaluteDomyslna(),
                m = new SVMagazyn().ZwrocGlownyMagazynFilii(dr["filia_id"] as int? ?? 0);
            foreach (var z in lista)
            {
                string[] c = a.Wiersze("where a.nr_motonet = @p2", k, 'N', w, d, m, true, false, null, null, null, z.NrMotonet).FirstOrDefault()?.Split('|');
                z.StanLokalnyPH = -1;
                if (c == null)
                    continue;
                z.ArtId = int.Parse(c[0]); z.Prefiks = c[1]; z.Indeks = c[2]; z.Nazwa = c[3]; z.Vat = c[5]; z.Cena = c[6];
                z.StanLokalnyPH = decimal.Parse(c[7], System.Globalization.CultureInfo.InvariantCulture);
                z.CenaDetal = a.Wiersze("where a.art_id = @p2", 0, 'N', w, d, m, true, false, null, null, null, z.ArtId)[0].Split('|')[6];
                z.DostawcaId = Convert.ToInt32(_polaczenie.ZwrocWartosc("select coalesce(min(kontr_id), 0) from artykul_dostawca where art_id = @p0", z.ArtId));
            }
        }
        #endregion
    }
}
