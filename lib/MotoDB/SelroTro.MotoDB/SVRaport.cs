using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Reports;
using SelroTro.MotoDB.Reports.ProductGroupSales.Models.Enums;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Enums;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Raporty (WSRaport) liczone z dokumentów, stanów, należności i słowników.
    /// </summary>
    public class SVRaport
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Rejestry dokumentów, sprzedaż i marża, zakupy
        internal const string Netto = "round(sum(p.ilosc * p.cena), 2)", Marza = "p.ilosc * coalesce(p.marza, p.cena - a.cena_zakupu)";
        /// <summary>Pozycje dokumentów obrotowych d (FA, PG, FK; wystawione, nieanulowane) z dat @p0..@p1.</summary>
        internal const string Pozycje = " from dokument d join dokument_pozycja p using (dok_id) join artykul a using (art_id) join stawka_vat v on v.nr_stawki = p.nr_stawki " +
            "left join kontrahent k on k.kontr_id = d.kontr_id where d.typ in ('FA', 'PG', 'FK') and d.w_przygotowaniu = 'N' and d.data between @p0::date and @p1::date " +
            "and not exists (select from dokument_anulowany where rodzaj_dok = 3 and dok_id = d.dok_id)";
        private const string NaDokument = " group by d.dok_id, k.kontr_id order by d.data, d.dok_id";

        public GeneratorRaportuWartosciDokumentow GeneratorRaportuWartosciDokumentow => new GeneratorRaportuWartosciDokumentow();

        public DailySalesWorthGenerator DailySalesWorthGenerator => new DailySalesWorthGenerator();

        /// <summary>dok_id|nr_dokumentu|data|skrot|netto pozycji prefiksu; 0, puste: wszystkie.</summary>
        public string[] RaportDokumentySprzedazy(DateTime dataOd, DateTime dataDo, int kontr_id, string prefiks, int[] nrFilii, int wystawiajacy)
        {
            return _polaczenie.ZwrocWiersze("select d.dok_id, d.nr_dokumentu, d.data::text, k.skrot, " + Netto + "::text" + Pozycje + " and @p2 in (0, d.kontr_id) and coalesce(@p3, '') in ('', a.prefiks) " +
                "and (cardinality(@p4) = 0 or d.filia_id = any(@p4)) and @p5 in (0, d.uzyt_id)" + NaDokument, dataOd, dataDo, kontr_id, prefiks, nrFilii ?? new int[0], wystawiajacy);
        }

        /// <summary>Nagłówki z netto i brutto pozycji prefiksów; paragony PG tylko przy paragony; kontr_rodzaj O/D/S.</summary>
        public DataTable RaportNaglowkiDokumentowSprzedazy(DateTime dataOd, DateTime dataDo, int kontr_id, List<string> prefiksy, bool paragony, string kontr_rodzaj, string kontr_fiks, int nr_filii)
        {
            return _polaczenie.ZwrocTabele("select d.dok_id, d.nr_dokumentu, d.data, d.typ, k.skrot, k.fiks, " + Netto + " as netto, round(sum(p.ilosc * p.cena * (100 + v.procent) / 100), 2) as brutto" +
                Pozycje + " and @p2 in (0, d.kontr_id) and (cardinality(@p3) = 0 or a.prefiks = any(@p3)) and (@p4 or d.typ <> 'PG') and coalesce(@p5, '') in ('', k.rodzaj) " +
                "and coalesce(@p6, '') in ('', k.fiks) and @p7 in (0, d.filia_id)" + NaDokument, dataOd, dataDo, kontr_id, (prefiksy ?? new List<string>()).ToArray(), paragony, kontr_rodzaj, kontr_fiks, nr_filii);
        }

        /// <summary>MM z magazynu iMagZr do iMagDoc (0: każdy): dok_id|nr_dokumentu|data|nr_mag|nr_mag_docel|skrot|wartosc.</summary>
        public string[] DajDaneDoRaportuDokumentowMM(DateTime iDataOd, DateTime iDataDo, int iMagDoc, int iMagZr, int iKontr_id)
        {
            return _polaczenie.ZwrocWiersze("select d.dok_id, d.nr_dokumentu, d.data::text, d.nr_mag, d.nr_mag_docel, k.skrot, " + Netto + "::text from dokument d join dokument_pozycja p using (dok_id) " +
                "left join kontrahent k on k.kontr_id = d.kontr_id where d.typ = 'MM' and d.w_przygotowaniu = 'N' and d.data between @p0::date and @p1::date and @p2 in (0, d.nr_mag_docel) " +
                "and @p3 in (0, d.nr_mag) and @p4 in (0, d.kontr_id)" + NaDokument, iDataOd, iDataDo, iMagDoc, iMagZr, iKontr_id);
        }

        /// <summary>Dane dla księgowości Xpertis: netto, VAT i kwota już tam zaksięgowana (null: brak).</summary>
        public DataSet RaportDokumentyXpertis(DateTime dataOd, DateTime dataDo)
        {
            return new DataSet { Tables = { _polaczenie.ZwrocTabele("select d.nr_dokumentu, d.typ, d.data, k.nip, k.nazwa, " + Netto + " as netto, round(sum(p.ilosc * p.cena * v.procent / 100), 2) as vat, " +
                "(select sum(kwota) from xpertis_dokument x where x.numer = d.nr_dokumentu and x.typ = d.typ) as xpertis" + Pozycje + NaDokument, dataOd, dataDo) } };
        }

        /// <summary>typ|dokumentow|netto|marza (usług tylko przy marzaNaUslugach) na rodzaje i RAZEM.</summary>
        public string[] RaportCalosciowy(DateTime dataOd, DateTime dataDo, int nrFilii, int nr_magazynu, bool marzaNaUslugach)
        {
            return _polaczenie.ZwrocWiersze("select coalesce(d.typ, 'RAZEM'), count(distinct d.dok_id), " + Netto + "::text, round(coalesce(sum(" + Marza + ") filter (where @p4 or a.usluga = 'N'), 0), 2)::text" +
                Pozycje + " and @p2 in (0, d.filia_id) and @p3 in (0, d.nr_mag) group by rollup (d.typ) order by d.typ", dataOd, dataDo, nrFilii, nr_magazynu, marzaNaUslugach);
        }

        /// <summary>grupa (prefiks, grupa rabatowa, PM)|fiks (isSummaryByFiksNumber)|ilosc|netto|marza; includeDiscounts: z korektami FK.</summary>
        public string[] ProductGroupsSalesReport(DateTime fromDate, DateTime toDate, string prefixes, int[] branchesIds, ProductGroupsSalesReportDocumentsTypeConstraint documentsTypeConstraint,
            bool includeServices, bool includeDiscounts, bool includeRegenerationArticles, int serviceAgentId, bool isSummaryByFiksNumber, ProductGroupsSalesReportGrouping groupingType,
            ContractorType[] contractorTypes, ContractorKind contractorKind, bool filterByStaff)
        {
            return _polaczenie.ZwrocWiersze("select case @p10 when 0 then a.prefiks when 1 then a.nr_grupy::text else a.manager_id::text end, case when @p9 then k.fiks end, sum(p.ilosc)::text, " +
                Netto + "::text, round(sum(" + Marza + "), 2)::text" + Pozycje + " and (coalesce(@p2, '') = '' or a.prefiks = any(regexp_split_to_array(@p2, '[,; ]+'))) " +
                "and (cardinality(@p3) = 0 or d.filia_id = any(@p3)) and (@p4 = 0 or (d.typ = 'PG') = (@p4 = 2)) and (@p5 or a.usluga = 'N') and (@p6 or d.typ <> 'FK') " +
                "and (@p7 or a.regeneracja = 'N') and @p8 in (0, k.obsluga_id) and (@p11 = '' or position(k.rodzaj in @p11) > 0) and (@p12 = 0 or k.motoprofit = case @p12 when 1 then 'T' else 'N' end) " +
                "and (not @p13 or k.obsluga_id in (select uzyt_id from uzytkownik where aktywny = 'T' and obsluga_kontrahentow = 'T')) group by 1, 2 order by 1, 2",
                fromDate, toDate, prefixes, branchesIds ?? new int[0], (int)documentsTypeConstraint, includeServices, includeDiscounts, includeRegenerationArticles, serviceAgentId,
                isSummaryByFiksNumber, (int)groupingType, new string((contractorTypes ?? new ContractorType[0]).Select(t => (char)t).ToArray()), (int)contractorKind, filterByStaff);
        }

        /// <summary>nr_dokumentu|data|skrot|netto|koszt|marza.</summary>
        public string[] RaportKosztSprzedazy(DateTime data_od, DateTime data_do, int kontr_id)
        {
            return _polaczenie.ZwrocWiersze("select d.nr_dokumentu, d.data::text, k.skrot, " + Netto + "::text, round(sum(p.ilosc * coalesce(p.cena - p.marza, a.cena_zakupu)), 2)::text, round(sum(" + Marza + "), 2)::text" +
                Pozycje + " and @p2 in (0, d.kontr_id)" + NaDokument, data_od, data_do, kontr_id);
        }

        /// <summary>Sprzedaż artykułów z wyprzedaży (wyprzedaz 'T') na artykuł.</summary>
        public DataTable RaportWyprzedazy(int kontr_id, DateTime data_od, DateTime data_do)
        {
            return _polaczenie.ZwrocTabele("select a.prefiks, a.indeks, a.nazwa, sum(p.ilosc) as ilosc, " + Netto + " as netto, round(sum(" + Marza + "), 2) as marza" + Pozycje +
                " and a.wyprzedaz = 'T' and @p2 in (0, d.kontr_id) group by a.art_id order by 1, 2", data_od, data_do, kontr_id);
        }

        public DataTable RaportUtraconaSprzedaz(DateTime dataOd, DateTime dataDo, string prefiks, int kontr_id)
        {
            return _polaczenie.ZwrocTabele("select a.prefiks, a.indeks, a.nazwa, sum(u.ilosc) as ilosc, count(*) as razy from utracona_sprzedaz u join artykul a using (art_id) " +
                "where u.data between @p0::date and @p1::date and coalesce(@p2, '') in ('', a.prefiks) and @p3 in (0, u.kontr_id) group by a.art_id order by ilosc desc, 1, 2", dataOd, dataDo, prefiks, kontr_id);
        }

        /// <summary>Ilości wydane z magazynu: WZ do MM (mm), do dokumentu sprzedaży (wz), bez niego (wzNieprzypisane), sprzedaż bez WZ (sp).</summary>
        public DataTable ZaladujArtSprzedazDzien(int nr_magazynu, DateTime data_od, DateTime data_do, bool mm, bool wz, bool sp, bool wzNieprzypisane)
        {
            return _polaczenie.ZwrocTabele("select a.art_id, a.prefiks, a.indeks, a.nazwa, sum(x.ilosc) as ilosc from (select p.art_id, p.ilosc, case when s.typ = 'MM' then @p3 when s.dok_id is null then @p6 else @p4 end as b " +
                "from dokument_magazynowy m join dokmag_pozycja p using (dokmag_id) left join dokument s on s.dok_id = m.doksp_id where m.rodzaj = 'WZ' and m.nr_mag = @p2 and m.data between @p0::date and @p1::date " +
                "union all select p.art_id, p.ilosc, @p5 from dokument d join dokument_pozycja p using (dok_id) where d.typ in ('FA', 'PG') and d.w_przygotowaniu = 'N' and p.pozmag_id is null " +
                "and d.nr_mag = @p2 and d.data between @p0::date and @p1::date) x join artykul a using (art_id) where x.b group by a.art_id order by 2, 3", data_od, data_do, nr_magazynu, mm, wz, sp, wzNieprzypisane);
        }

        /// <summary>Zakupy PZ: skrot, prefiks.indeks (bez iTylkoPodsumowanie), data (iDataZakupu), FA dostawcy (pozkazFADost), ilosc, wartosc (w PLN przy sumawPln).</summary>
        public DataTable RaportZestawieniZakupow(int[] kontrIdLista, string prefiks, DateTime dataOd, DateTime dataDo, int manager_id, bool iDataZakupu, bool iTylkoPodsumowanie,
            bool iBezRegeneracji, bool sumawPln, bool pozkazFADost, bool tylkoUslugi)
        {
            return _polaczenie.ZwrocTabele("select k.skrot, case when not @p6 then a.prefiks || '.' || a.indeks end as artykul, " +
                "case when @p5 then m.data end as data, case when @p9 then m.nr_dok_powiazanego end as fa_dostawcy, sum(p.ilosc) as ilosc, round(sum(p.ilosc * p.cena * case when @p8 then m.kurs else 1 end), 2) as wartosc " +
                "from dokument_magazynowy m join dokmag_pozycja p using (dokmag_id) join artykul a using (art_id) join kontrahent k on k.kontr_id = m.kontr_id where m.rodzaj = 'PZ' and m.data between @p0::date and @p1::date " +
                "and (cardinality(@p2) = 0 or m.kontr_id = any(@p2)) and coalesce(@p3, '') in ('', a.prefiks) and @p4 in (0, a.manager_id) and (not @p7 or a.regeneracja = 'N') and (not @p10 or a.usluga = 'T') " +
                "group by 1, 2, 3, 4 order by 1, 2, 3", dataOd, dataDo, kontrIdLista ?? new int[0], prefiks, manager_id, iDataZakupu, iTylkoPodsumowanie, iBezRegeneracji, sumawPln, pozkazFADost, tylkoUslugi);
        }
        #endregion
    }
}
