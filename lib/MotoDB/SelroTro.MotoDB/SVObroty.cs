/*
 * Sums sales turnover (quantity × price × the document's kurs, margin, quantity) and stores daily
 * aggregates for contractors, branches, warehouses, regenerations and services. Nearly every query
 * comes from Sql, which holds one fixed filter clause over positional parameters @p0…@p12, and
 * Filtr, which fills them in the same order, so the two must change together. Callers choose only
 * the grouping key and an optional extra condition. Character filters are sent as character codes,
 * and arrays pass through array_remove, so a list holding only 0 or '' disables its filter. Write
 * methods upsert, so recomputing a day replaces its rows instead of adding to them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Obroty z wystawionych dokumentów sprzedaży (bez proform, projektów i anulowanych): wiersze "klucz…|netto|marza|ilosc"
    /// (netto i marża w PLN, liczby niezależnie od kultury); filtr 0, null, pusty - wszystkie; rodzaj obrotów 'F' faktury i korekty,
    /// 'P' paragony, inny - wszystkie; rodzaj kontrahenta 'O', 'D', 'S', inny - wszystkie; opiekun to kontrahent.obsluga_id.
    /// Poziom: 0 razem, 1 prefiks, 2 artykuł (prefiks, indeks), 3 miesiąc, 4 numer dokumentu.
    /// </summary>
    public class SVObroty
    {
        /// <summary>
        /// Every query and command of this class goes through this handler. Each SVObroty instance
        /// creates its own handler, and instances never share one.
        /// </summary>
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        /// <summary>
        /// Grouping columns for the levels 0–4. Each entry starts with ", " so it can be appended
        /// after a leading key such as "d.kontr_id" or "d.typ". Level 0 adds nothing, which groups
        /// by the leading key alone. For example, Sql("d.kontr_id" + Poziomy[2]) groups and orders
        /// by d.kontr_id, a.prefiks, a.indeks, and each row then reads
        /// kontr_id|prefiks|indeks|netto|marza|ilosc. The same fragments also follow the null
        /// inside concat_ws in ZwrocObroty_new.
        /// </summary>
        private static readonly string[] Poziomy = { "", ", a.prefiks", ", a.prefiks, a.indeks", ", to_char(d.data, 'YYYY-MM')", ", d.nr_dokumentu" };
        private const string Regeneracje = "and a.regeneracja = 'T'", Uslugi = "and a.usluga = 'T'";
        private const string Dzien = "insert into obroty_dzien (kontr_id, filia_id, nr_mag, data, uzyt_id, netto, marza, ilosc) ";
        /// <summary>
        /// Upsert on (kontr_id, filia_id, nr_mag, data). A day that is recalculated overwrites the
        /// stored user and all three sums instead of adding to them. For example, running
        /// GenerateTurnoversForDate twice for the same day leaves one row per contractor, branch
        /// and warehouse, holding the values from the second run. PostgreSQL accepts this clause
        /// only if a unique index on these four columns exists.
        /// </summary>
        private const string NaDzien = " on conflict (kontr_id, filia_id, nr_mag, data) do update set uzyt_id = excluded.uzyt_id, netto = excluded.netto, marza = excluded.marza, ilosc = excluded.ilosc";
        private const string Magazyn = "select coalesce(sum(netto), 0), coalesce(sum(ilosc), 0) from magazyn_wartosc where @p1 in (0, filia_id) and @p2 in (0, nr_mag) and data ";

        /// <summary>Warunek na wystawiony dokument sprzedaży d (bez projektów, proform i anulowanych).</summary>
        internal static string Wystawiony(string d) => d + ".w_przygotowaniu = 'N' and " + d + ".typ <> 'PF' and not exists (select from dokument_anulowany x " +
            "where x.rodzaj_dok = 3 and x.dok_id = " + d + ".dok_id)";

        /// <summary>Zapytanie obrotów z parametrami Filtr (@p0…@p12), pogrupowanych według klucza (pusty - jeden wiersz sum).</summary>
        private static string Sql(string klucz, string warunek = "") => "select " + (klucz == "" ? "" : klucz + ", ") +
            "round(coalesce(sum(p.ilosc * p.cena * d.kurs), 0), 2), round(coalesce(sum(" + SVRaport.Marza + " * d.kurs) filter (where @p10 or a.usluga = 'N'), 0), 2), coalesce(sum(p.ilosc), 0) " +
            "from dokument d join dokument_pozycja p on p.dok_id = d.dok_id join artykul a on a.art_id = p.art_id left join kontrahent k on k.kontr_id = d.kontr_id " +
            "where " + Wystawiony("d") + " and d.data between @p0 and @p1 and @p2 in (0, d.filia_id) and @p3 in (0, d.nr_mag) and @p4 in (0, a.manager_id) " +
            "and @p5 in (0, k.obsluga_id) and (@p6 not in (70, 80) or ascii(d.typ) = @p6) and (@p7 not in (68, 79, 83) or ascii(k.rodzaj) = @p7) " +
            "and (array_remove(@p8, 0) = '{}' or d.kontr_id = any(@p8)) and (array_remove(@p9, '') = '{}' or a.prefiks = any(@p9)) and @p11 in ('', d.typ) " +
            warunek +
            (klucz == "" ? "" : " group by " + klucz + " order by " + klucz);

        /// <summary>Parametry zapytania Sql; inny - @p12.</summary>
        private static object[] Filtr(DateTime od, DateTime dO, int filia_id = 0, int nr_mag = 0, int manager_id = 0, int? opiekun_id = 0, char rodzaj_obr = ' ',
            char rodzaj_kontr = ' ', int[] kontr = null, string[] prefiks = null, bool marzaUslug = true, string typ = "", object inny = null) =>
            new object[] { od, dO, filia_id, nr_mag, manager_id, opiekun_id ?? 0, (int)rodzaj_obr, (int)rodzaj_kontr, kontr ?? new int[0], prefiks ?? new string[0], marzaUslug, typ ?? "", inny ?? 0 };

        /// <summary>
        /// Returns the grouping fragment for a level. ElementAtOrDefault gives null for an index
        /// outside 0–4, including a negative one, and ?? turns that null into "". An unknown level
        /// therefore behaves like level 0 rather than throwing. For example, Poziom(3) gives ",
        /// to_char(d.data, 'YYYY-MM')", while Poziom(7) and Poziom(-1) both give "".
        /// </summary>
        private static string Poziom(int poziom) => Poziomy.ElementAtOrDefault(poziom) ?? "";

        /// <summary>Okres według grupowania: "R" rok, "M" miesiąc, inne - dzień.</summary>
        private static string Okres(string grupowanie, string data) => "to_char(" + data + ", '" + (grupowanie == "R" ? "YYYY" : grupowanie == "M" ? "YYYY-MM" : "YYYY-MM-DD") + "')";


        /// <summary>
        /// Runs a one-row query and converts every column of its first row to decimal. It is used
        /// only with Sql("") and with Magazyn: both are aggregate queries without group by, so they
        /// always return exactly one row, and coalesce keeps each value non-null for
        /// Convert.ToDecimal. The array length equals the column count, which is 3 (netto, marza,
        /// ilosc) for Sql and 2 (netto, ilosc) for Magazyn.
        /// </summary>
        private decimal[] Liczby(string sql, params object[] parametry) => _polaczenie.ZwrocTabele(sql, parametry).Rows[0].ItemArray.Select(v => Convert.ToDecimal(v)).ToArray();

        #region Kontrahenci

        /// <summary>Obroty przeliczone (obroty_dzien) kontrahentów: kontr_id|skrot|okres|netto|marza|ilosc.</summary>
        public string[] ZwrocKontrahentowObroty(string grupowanie, int? opiekun_id, char rodzaj_kontr) => _polaczenie.ZwrocWiersze("select o.kontr_id, k.skrot, " + Okres(grupowanie, "o.data") +
            ", sum(o.netto), sum(o.marza), sum(o.ilosc) from obroty_dzien o left join kontrahent k on k.kontr_id = o.kontr_id where @p0 in (0, k.obsluga_id) " +
            "and (@p1 not in (68, 79, 83) or ascii(k.rodzaj) = @p1) group by 1, 2, 3 order by 1, 3", opiekun_id ?? 0, (int)rodzaj_kontr);

        /// <summary>Obroty kontrahentów w okresie z dokumentów: kontr_id|skrot|okres|netto|marza|ilosc.</summary>
        public string[] ZwrocKontrahentowObrotyNO(string grupowanie, DateTime dataPocz, DateTime dataKon, int? opiekun_id, char rodzaj_obr, char rodzaj_kontr) =>
            _polaczenie.ZwrocWiersze(Sql("d.kontr_id, k.skrot, " + Okres(grupowanie, "d.data")), Filtr(dataPocz, dataKon, opiekun_id: opiekun_id, rodzaj_obr: rodzaj_obr, rodzaj_kontr: rodzaj_kontr));

        /// <summary>Obroty kontrahentów w prefiksach: kontr_id|skrot|prefiks|netto|marza|ilosc.</summary>
        public string[] ZwrocObroty(int[] kontrahent, string[] prefiks, DateTime dataPocz, DateTime dataKonc, int filia_id, int nr_magazynu, int manager_id, char rodzaj_obr) =>
            _polaczenie.ZwrocWiersze(Sql("d.kontr_id, k.skrot, a.prefiks"), Filtr(dataPocz, dataKonc, filia_id, nr_magazynu, manager_id, rodzaj_obr: rodzaj_obr, kontr: kontrahent, prefiks: prefiks));

        /// <summary>Obroty kontrahenta (0 - wszystkich) w prefiksie na poziomie: kontr_id|klucz poziomu…|netto|marza|ilosc.</summary>
        public string[] ZwrocObroty(int kontr, string prefiks, DateTime WybranaDataPocz, DateTime WybranaDataKon, int poziom, int filia_id, int nr_magazynu, char rodzaj_obr) =>
            _polaczenie.ZwrocWiersze(Sql("d.kontr_id" + Poziom(poziom)), Filtr(WybranaDataPocz, WybranaDataKon, filia_id, nr_magazynu, rodzaj_obr: rodzaj_obr, kontr: new[] { kontr }, prefiks: new[] { prefiks ?? "" }));

        /// <summary>Obroty kontrahentów: kontr_id|skrot|netto|marza|ilosc; bez marży za usługi, gdy nie uwzględniać.</summary>
        public string[] ZwrocObrotySumaKontrahent(int[] kontrahent, int? obsluga_id, DateTime dataPocz, DateTime dataKonc, int filia_id, int nr_magazynu, char rodzaj_obr, bool uwzglednijMarzeZaUslugi) =>
            _polaczenie.ZwrocWiersze(Sql("d.kontr_id, k.skrot"), Filtr(dataPocz, dataKonc, filia_id, nr_magazynu, 0, obsluga_id, rodzaj_obr, kontr: kontrahent, marzaUslug: uwzglednijMarzeZaUslugi));

        /// <summary>Obroty podanych kontrahentów razem w prefiksach: prefiks|netto|marza|ilosc.</summary>
        public string[] ZwrocObrotySumaKontrahentPrefiks(int[] kontrahent, DateTime dataPocz, DateTime dataKon, int filia_id, int nr_magazynu, int manager_id, char rodzaj_obr) =>
            _polaczenie.ZwrocWiersze(Sql("a.prefiks"), Filtr(dataPocz, dataKon, filia_id, nr_magazynu, manager_id, rodzaj_obr: rodzaj_obr, kontr: kontrahent));

        /// <summary>Obroty kontrahentów na poziomie: kontr_id|klucz poziomu…|netto|marza|ilosc.</summary>
        public string[] ZwrocObrotyKontrahentaPrefiks(DateTime dataPocz, DateTime dataKon, int[] kontr, int poziom, char rodzaj, bool uwzglednijMarzeZaUslugi) =>
            _polaczenie.ZwrocWiersze(Sql("d.kontr_id" + Poziom(poziom)), Filtr(dataPocz, dataKon, rodzaj_obr: rodzaj, kontr: kontr, marzaUslug: uwzglednijMarzeZaUslugi));

        /// <summary>Obroty kontrahentów w prefiksach po miesiącach: kontr_id|prefiks|miesiac|netto|marza|ilosc.</summary>
        public string[] ZwrocObrotyKontrahentaPrefiksOkres(DateTime dataPocz, DateTime dataKon, int[] kontr, char typ, bool uwzglednijMarzeZaUslugi) =>
            _polaczenie.ZwrocWiersze(Sql("d.kontr_id, a.prefiks, to_char(d.data, 'YYYY-MM')"), Filtr(dataPocz, dataKon, rodzaj_obr: typ, kontr: kontr, marzaUslug: uwzglednijMarzeZaUslugi));

        #endregion

        #region Prefiksy, podsumowania, eksport

        /// <summary>Obroty prefiksów: prefiks|netto|marza|ilosc.</summary>
        public string[] ZwrocObrotySumaPrefiksy(string[] prefiks, DateTime dataPocz, DateTime dataKon, int filia_id, int nr_magazynu, int? opiekun_id, char rodzaj_obr, char rodzaj_kontr) =>
            _polaczenie.ZwrocWiersze(Sql("a.prefiks"), Filtr(dataPocz, dataKon, filia_id, nr_magazynu, 0, opiekun_id, rodzaj_obr, rodzaj_kontr, prefiks: prefiks));

        /// <summary>Obroty prefiksów według typów dokumentów: prefiks|typ|netto|marza|ilosc.</summary>
        public string[] ZwrocObrotySumaTypPrefiks(string[] prefiks, DateTime WybranaDataPocz, DateTime WybranaDataKon, int filia_id, int nr_magazynu) =>
            _polaczenie.ZwrocWiersze(Sql("a.prefiks, d.typ"), Filtr(WybranaDataPocz, WybranaDataKon, filia_id, nr_magazynu, prefiks: prefiks));

        /// <summary>Sumy obrotów: netto, marża, ilość.</summary>
        public decimal[] ZwrocObroty(DateTime dataPocz, DateTime dataKonc, int filia_id, int nr_magazynu, int manager_id, int? opiekun_id, char rodzaj_obrotow, char rodzaj_kontr) =>
            Liczby(Sql(""), Filtr(dataPocz, dataKonc, filia_id, nr_magazynu, manager_id, opiekun_id, rodzaj_obrotow, rodzaj_kontr));

        /// <summary>Obroty według klucza poziomu (liczba jako tekst, części klucza łączone kropką) → netto, marża, ilość.</summary>
        public Dictionary<string, decimal[]> ZwrocObroty_new(DateTime dataPocz, DateTime dataKon, int filia_id, int nr_magazynu, int manager_id, int? opiekun_id, string poziom, char rodzaj_obrotow, char rodzaj_kontr)
        {
            // If poziom is null or not a number, TryParse leaves nr at 0, so the result is a
            // single total. For example, "2" gives the article level and "x" gives level 0.
            int.TryParse(poziom, out int nr);
            // concat_ws skips nulls, so the leading null adds no separator. Level 2 yields the
            // text prefiks.indeks, level 3 yields YYYY-MM text, and level 0 yields "". The query
            // groups by this joined text, so the dictionary keys are unique and ToDictionary
            // cannot meet a duplicate. Two prefix–index pairs that join to the same text share one
            // entry. Because group by is present even at level 0, no matching documents means no
            // rows and an empty dictionary rather than one entry of zeros. Each value holds netto,
            // marza and ilosc.
            return _polaczenie.ZwrocTabele(Sql("concat_ws('.', null" + Poziom(nr) + ")"), Filtr(dataPocz, dataKon, filia_id, nr_magazynu, manager_id, opiekun_id, rodzaj_obrotow, rodzaj_kontr))
                .Rows.Cast<DataRow>().ToDictionary(r => (string)r[0], r => r.ItemArray.Skip(1).Select(v => Convert.ToDecimal(v)).ToArray());
        }

        /// <summary>Obroty według typów dokumentów: typ|netto|marza|ilosc.</summary>
        public string[] ZwrocObrotySumaTyp(DateTime WybranaDataPocz, DateTime WybranaDataKon, int filia_id, int nr_magazynu) =>
            _polaczenie.ZwrocWiersze(Sql("d.typ"), Filtr(WybranaDataPocz, WybranaDataKon, filia_id, nr_magazynu));

        /// <summary>Obroty typu dokumentu ("" - wszystkich) na poziomie: typ|klucz poziomu…|netto|marza|ilosc.</summary>
        public string[] ZwrocObrotySumaTyp(string typ, DateTime WybranaDataPocz, DateTime WybranaDataKon, int poziom, int filia_id, int nr_magazynu) =>
            _polaczenie.ZwrocWiersze(Sql("d.typ" + Poziom(poziom)), Filtr(WybranaDataPocz, WybranaDataKon, filia_id, nr_magazynu, typ: typ));

        /// <summary>Obroty według opiekunów kontrahentów: obsluga_id|netto|marza|ilosc.</summary>
        public string[] ZwrocObrotySumaOpiekun(DateTime dataPocz, DateTime dataKonc) => _polaczenie.ZwrocWiersze(Sql("k.obsluga_id"), Filtr(dataPocz, dataKonc));

        /// <summary>Data najstarszego dokumentu sprzedaży (bez dokumentów - DateTime.MinValue).</summary>
        public DateTime ZwrocMinDateDokumentow() =>
            (DateTime?)_polaczenie.ZwrocWartosc("select min(data) from dokument where w_przygotowaniu = 'N' and typ <> 'PF'") ?? DateTime.MinValue;

        /// <summary>Eksport obrotów kontrahentów: kontr_id|skrot|nazwa|netto|marza|ilosc.</summary>
        public string[] ZwrocObrotyKontrahentowEksport(DateTime dataPocz, DateTime dataKon, int filia_id, int nr_magazynu, int manager_id, int? opiekun_id, char rodzaj_obr, char rodzaj_kontr) =>
            _polaczenie.ZwrocWiersze(Sql("d.kontr_id, k.skrot, k.nazwa"), Filtr(dataPocz, dataKon, filia_id, nr_magazynu, manager_id, opiekun_id, rodzaj_obr, rodzaj_kontr));

        /// <summary>Eksport obrotów prefiksów u kontrahentów: prefiks|kontr_id|skrot|netto|marza|ilosc.</summary>
        public string[] ZwrocObrotyPrefiksowEksport(DateTime dataPocz, DateTime dataKon, int filia_id, int nr_magazynu, int manager_id, int? opiekun_id, char rodzaj_obr, char rodzaj_kontr) =>
            _polaczenie.ZwrocWiersze(Sql("a.prefiks, d.kontr_id, k.skrot"), Filtr(dataPocz, dataKon, filia_id, nr_magazynu, manager_id, opiekun_id, rodzaj_obr, rodzaj_kontr));

        #endregion

        #region Artykuły, regeneracje i usługi

        /// <summary>Obroty artykułu u kontrahenta (0 - wszystkich) od daty po miesiącach: miesiac|netto|marza|ilosc.</summary>
        public string[] ZwrocObrotyArtykulu(DateTime dataPocz, int art_Id, int kontr_id, int filia_id, int nr_magazynu) =>
            _polaczenie.ZwrocWiersze(Sql("to_char(d.data, 'YYYY-MM')", "and p.art_id = @p12"), Filtr(dataPocz, DateTime.MaxValue.Date, filia_id, nr_magazynu, kontr: new[] { kontr_id }, inny: art_Id));

        /// <summary>Obroty artykułów prefiksów u kontrahentów: art_id|prefiks|indeks|nazwa|netto|marza|ilosc.</summary>
        public string[] ZwrocObrotyArtykulPrefiks(DateTime dataOd, DateTime dataDo, string[] prefiks, int[] kontrahent) =>
            _polaczenie.ZwrocWiersze(Sql("a.art_id, a.prefiks, a.indeks, a.nazwa"), Filtr(dataOd, dataDo, kontr: kontrahent, prefiks: prefiks));

        /// <summary>Sumy obrotów regeneracji: netto, marża, ilość.</summary>
        public decimal[] ZwrocObrotyRegeneracjeSuma(DateTime dataPocz, DateTime dataKon, int filia_id, int nr_magazynu, int manager_id, int? opiekun_id) =>
            Liczby(Sql("", Regeneracje), Filtr(dataPocz, dataKon, filia_id, nr_magazynu, manager_id, opiekun_id));

        /// <summary>Sumy obrotów usług: netto, marża, ilość.</summary>
        public decimal[] ZwrocObrotyUslugiSuma(DateTime dataPocz, DateTime dataKon, int filia_id, int nr_magazynu, int manager_id, int? opiekun_id) =>
            Liczby(Sql("", Uslugi), Filtr(dataPocz, dataKon, filia_id, nr_magazynu, manager_id, opiekun_id));

        /// <summary>Sumy obrotów regeneracji kontrahenta w prefiksie: netto, marża, ilość.</summary>
        public decimal[] ZwrocObrotyRegeneracjeSzczegoly(DateTime dataPocz, DateTime dataKon, int kontr_id, string prefiks, int filia_id, int nr_magazynu, int manager_id, int? opiekun_id) =>
            Liczby(Sql("", Regeneracje), Filtr(dataPocz, dataKon, filia_id, nr_magazynu, manager_id, opiekun_id, kontr: new[] { kontr_id }, prefiks: new[] { prefiks ?? "" }));

        /// <summary>Sumy obrotów usług kontrahenta w prefiksie: netto, marża, ilość.</summary>
        public decimal[] ZwrocObrotyUslugiSzczegoly(DateTime dataPocz, DateTime dataKon, int kontr_id, string prefiks, int filia_id, int nr_magazynu, int manager_id, int? opiekun_id) =>
            Liczby(Sql("", Uslugi), Filtr(dataPocz, dataKon, filia_id, nr_magazynu, manager_id, opiekun_id, kontr: new[] { kontr_id }, prefiks: new[] { prefiks ?? "" }));

        /// <summary>Zapisuje obroty dnia regeneracji ('R') i usług ('U') w obroty_reg_usl.</summary>
        public bool ZapiszObrotyRegeneracjeUslugi(DateTime data) => _polaczenie.WykonajPolecenie("insert into obroty_reg_usl " +
            Sql("d.data, case a.usluga when 'T' then 'U' else 'R' end", "and 'T' in (a.regeneracja, a.usluga)") +
            " on conflict (data, rodzaj) do update set netto = excluded.netto, marza = excluded.marza, ilosc = excluded.ilosc", Filtr(data.Date, data.Date)) >= 0;

        #endregion

        #region Wartość magazynu

        /// <summary>Wartość magazynów na dzień (wartość początkowa i przyrosty do dnia): netto, ilość.</summary>
        public decimal[] ZwrocMagazynNetto(DateTime data, int filia_id, int nr_magazynu) => Liczby(Magazyn + "<= @p0::date", data, filia_id, nr_magazynu);

        /// <summary>Przyrost wartości magazynów w dniu: netto, ilość.</summary>
        public decimal[] ZwrocPrzyrostWartosciMagazynu(DateTime data, int nrFili, int nr_magazynu) => Liczby(Magazyn + "= @p0::date", data, nrFili, nr_magazynu);

        /// <summary>Zapisuje (zastępuje) przyrost wartości magazynu w dniu.</summary>
        public bool ZapiszPrzyrostWartosciMagazynu(int filia_id, int nr_magazynu, decimal netto, decimal ilosc, DateTime data) => _polaczenie.WykonajPolecenie(
            "insert into magazyn_wartosc values (@p0, @p1, @p2::date, @p3, @p4) on conflict (filia_id, nr_mag, data) do update set netto = excluded.netto, ilosc = excluded.ilosc",
            filia_id, nr_magazynu, data, netto, ilosc) == 1;

        /// <summary>Zapisuje przyrost wartości magazynów w dniu z dokumentów magazynowych: PZ po cenie przyjęcia, wydania (WZ, WZD, RW, -R) po cenie zakupu artykułu.</summary>
        public bool ZapiszWartoscMagazynuZDok(DateTime data, int nrFilii, int nr_magazynu) => _polaczenie.WykonajPolecenie(
            "insert into magazyn_wartosc select coalesce(m.filia_id, 0), coalesce(m.nr_mag, 0), @p0::date, sum(p.ilosc * case m.rodzaj when 'PZ' then p.cena else -a.cena_zakupu end), " +
            "sum(case m.rodzaj when 'PZ' then p.ilosc else -p.ilosc end) from dokument_magazynowy m join dokmag_pozycja p on p.dokmag_id = m.dokmag_id join artykul a on a.art_id = p.art_id " +
            "where m.data = @p0::date and m.rodzaj in ('PZ', 'WZ', 'WZD', 'RW', '-R') and @p1 in (0, m.filia_id) and @p2 in (0, m.nr_mag) group by 1, 2 " +
            "on conflict (filia_id, nr_mag, data) do update set netto = excluded.netto, ilosc = excluded.ilosc", data, nrFilii, nr_magazynu) >= 0;

        /// <summary>Wartość początkowa (pierwszy zapis) magazynu (0 - każdego): filia_id|nr_mag|data|netto|ilosc.</summary>
        public string[] ZwrocWartoscPoczatkowaMagazynu(int nr_magazynu) => _polaczenie.ZwrocWiersze("select distinct on (nr_mag) filia_id, nr_mag, to_char(data, 'YYYY-MM-DD'), netto, ilosc " +
            "from magazyn_wartosc where @p0 in (0, nr_mag) order by nr_mag, data", nr_magazynu);

        #endregion

        #region Obroty przeliczone i archiwalne

        /// <summary>Przelicza obroty dnia (obroty_dzien) filii i magazynu z dokumentów: kontr_id|filia_id|nr_mag|data|netto|marza|ilosc.</summary>
        public string[] GenerateTurnoversForDate(DateTime date, int userId, int branchId, int depotId) => _polaczenie.ZwrocWiersze(Dzien +
            Sql("coalesce(d.kontr_id, 0), coalesce(d.filia_id, 0), coalesce(d.nr_mag, 0), d.data, @p12::int") + NaDzien +
            " returning kontr_id, filia_id, nr_mag, to_char(data, 'YYYY-MM-DD'), netto, marza, ilosc", Filtr(date.Date, date.Date, branchId, depotId, inny: userId));

        /// <summary>Zapisuje obrót kontrahenta w dniu (FKN_TabObrotow); wart_dzien: netto, marza, ilosc.</summary>
        public bool ZapiszWartoscTabObrotow(int kontr_id, int filia_id, int nr_magazynu, DateTime data, string[] wart_dzien) => _polaczenie.WykonajPolecenie(Dzien +
            "values (@p0, @p1, @p2, @p3::date, null, coalesce(@p4[1], 0), coalesce(@p4[2], 0), coalesce(@p4[3], 0))" + NaDzien, kontr_id, filia_id, nr_magazynu, data,
            (wart_dzien ?? new string[0]).Select(w => decimal.Parse(w.Replace(',', '.'), CultureInfo.InvariantCulture)).ToArray()) == 1;

        /// <summary>Przelicza obroty dni okresu (obroty_dzien) z dokumentów.</summary>
        public bool PodsumujWartoscObotow(DateTime dataOd, DateTime dataDo) => _polaczenie.WykonajPolecenie(Dzien +
            Sql("coalesce(d.kontr_id, 0), coalesce(d.filia_id, 0), coalesce(d.nr_mag, 0), d.data, @p12::int") + NaDzien, Filtr(dataOd.Date, dataDo.Date)) >= 0;

        /// <summary>Obroty lat przed bieżącym: rok|netto|marza|ilosc.</summary>
        public string[] ZwrocObrotyArchiwalne_Rok() => _polaczenie.ZwrocWiersze(Sql("extract(year from d.data)::int"), Filtr(DateTime.MinValue, new DateTime(DateTime.Today.Year, 1, 1).AddDays(-1)));

        /// <summary>Obroty miesięcy przed bieżącym: miesiac|netto|marza|ilosc.</summary>
        public string[] ZwrocObrotyArchiwalne_Miesiac() => _polaczenie.ZwrocWiersze(Sql("to_char(d.data, 'YYYY-MM')"), Filtr(DateTime.MinValue, DateTime.Today.AddDays(1 - DateTime.Today.Day).AddDays(-1)));

        /// <summary>Suma obrotów lat przed bieżącym: netto|marza|ilosc.</summary>
        public string ZwrocObrotyArchiwalne_OgolnaSuma() => _polaczenie.ZwrocWiersze(Sql(""), Filtr(DateTime.MinValue, new DateTime(DateTime.Today.Year, 1, 1).AddDays(-1)))[0];

        #endregion
    }
}
