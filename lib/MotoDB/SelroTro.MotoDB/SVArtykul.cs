using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Artykuły (prefiks.indeks), ich ceny dla kontrahenta, stany, kody kreskowe i powiązania.
    /// </summary>
    public class SVArtykul
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Jednostki miary: "nr_jm|jm|domyslna|aktywna".
        /// </summary>
        public string[] ZwrocSlownikJednostkiMiar()
        {
            return _polaczenie.ZwrocTabele("select nr_jm || '|' || jm || '|' || domyslna || '|' || aktywna from jednostka_miary order by jm")
                .Rows.Cast<DataRow>().Select(w => w[0].ToString()).ToArray();
        }

        #region Wiersze artykułów

        /// <summary>
        /// Kolumny wiersza artykułu; @p0 - kontrahent cen, @p1 - magazyn stanu (&lt;= 0 - wszystkie), dalsze parametry od @p2.
        /// </summary>
        private const string KolumnyWiersza =
            "select a.art_id, a.prefiks, a.indeks, a.nazwa, j.jm, v.procent as vat, a.cena_zbytu, a.nr_waluty_zbytu, a.aktywny, " +
            "coalesce((select sum(s.stan) from stan_magazynowy s where s.art_id = a.art_id and (@p1 <= 0 or s.nr_mag = @p1)), 0) as stan, m.stan as stan_mp, " +
            "(select c.cena from cena_specjalna c where c.art_id = a.art_id and c.kontr_id = @p0 and current_date between c.data_od and c.data_do) as cena_spec, " +
            "(select r.rabat from kontrahent_rabat r where r.kontr_id = @p0 and r.baza = a.nr_grupy) as rabat " +
            "from artykul a left join jednostka_miary j on j.nr_jm = a.nr_jm left join stawka_vat v on v.nr_stawki = a.nr_stawki left join stan_mp m on m.art_id = a.art_id ";

        /// <summary>
        /// Wiersze "art_id|prefiks|indeks|nazwa|jm|vat|cena|stan|stan_mp|aktywny" artykułów spełniających warunek (SQL po
        /// KolumnyWiersza, z parametrami od @p2). Cena (gdy zaladujCene) to cena specjalna kontrahenta albo cena zbytu razy
        /// przelicznik prefiksu pomniejszona o rabat kontrahenta w grupie artykułu (ujemny rabat tylko przy ujemny_rabat 'T'),
        /// przeliczona z waluty zbytu na walutę waluta kursem detalicznym (gdy waluta jest domyślna) albo eksportowym; słowniki
        /// null są czytane z SVCeny. stan_mp tylko przy zwrocStanMP.
        /// </summary>
        internal string[] Wiersze(string warunek, int kontrId, char ujemny_rabat, int waluta, int waluta_domyslna, int nrMag, bool zaladujCene,
            bool zwrocStanMP, Dictionary<string, decimal> przeliczniki, Dictionary<decimal, decimal> kursyExportowe, Dictionary<decimal, decimal> kursyDetaliczne,
            params object[] parametry)
        {
            SVCeny ceny = new SVCeny();
            przeliczniki = przeliczniki ?? ceny.ZwrocPrzelicznikiPrefiks();
            Dictionary<decimal, decimal> kursy = waluta == waluta_domyslna ? kursyDetaliczne ?? ceny.ZwrocKursyDetaliczneDlaWalutySl() : kursyExportowe ?? ceny.ZwrocKursyExportoweDlaWalutySl();
            decimal Kurs(int nr) => nr == waluta_domyslna || !kursy.ContainsKey(nr) ? 1 : kursy[nr];
            return _polaczenie.ZwrocTabele(KolumnyWiersza + warunek, new object[] { kontrId, nrMag }.Concat(parametry).ToArray()).Rows.Cast<DataRow>().Select(w =>
            {
                decimal rabat = w["rabat"] as decimal? ?? 0, przelicznik;
                if (rabat < 0 && ujemny_rabat != 'T')
                    rabat = 0;
                decimal cena = w["cena_spec"] as decimal? ?? (decimal)w["cena_zbytu"] * (przeliczniki.TryGetValue((string)w["prefiks"], out przelicznik) ? przelicznik : 1) * (100 - rabat) / 100;
                cena = System.Math.Round(cena * Kurs((int)w["nr_waluty_zbytu"]) / Kurs(waluta), 2);
                return string.Join("|", w["art_id"], w["prefiks"], w["indeks"], w["nazwa"], w["jm"], w["vat"], zaladujCene ? cena.ToString("0.00", CultureInfo.InvariantCulture) : "",
                    ((decimal)w["stan"]).ToString(CultureInfo.InvariantCulture), zwrocStanMP ? w["stan_mp"].ToString() : "", w["aktywny"]);
            }).ToArray();
        }

        #endregion
    }
}
