using System;
using System.Data;
using System.Linq;
using SelroTro.MotoCls.WierzytelnosciAgregacja;
using SelroTro.MotoDB.ResponseObjects;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Dto.Raporty.Params;
using SelroTro.Ogolne.Models.Reports;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Raporty (WSRaport): odczyty z tego, co zapisują pozostałe serwisy.
    /// </summary>
    public class SVRaport
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Obroty pracowników, wierzytelności, magazyn, remanent
        /// <summary>Obroty wystawiających (FA, PG, FK bez szkiców): uzyt_id|login|liczba_dok|netto|marza.</summary>
        public string[] RaportObrotyPracownikow(UserTurnoverReportRepositoryQueryParams q)
        {
            return _polaczenie.ZwrocWiersze("select u.uzyt_id, u.login, count(distinct d.dok_id), round(sum(p.ilosc * p.cena), 2)::text, round(sum(p.ilosc * coalesce(p.marza, 0)), 2)::text " +
                "from dokument d join dokument_pozycja p on p.dok_id=d.dok_id join uzytkownik u on u.uzyt_id=d.uzyt_id where d.typ in ('FA', 'PG', 'FK') " +
                "and d.w_przygotowaniu='N' and d.data between @p0::date and @p1::date and (@p2=0 or d.filia_id=@p2) and (@p3=0 or d.uzyt_id=@p3) " +
                "group by u.uzyt_id order by u.login", q.DateFrom, q.DateTo, q.BranchId, q.UserId);
        }

        /// <summary>Obroty na artykułach wg wystawiającego (tryb 1: opiekuna kontrahenta): FA/PG (+FK), WZ bez faktury, WZ na szkicach.</summary>
        public UserTurnoverReportLoadIndexesDto[] RaportObrotyPracownikowIndeksy(DateTime data_od, DateTime data_do, int tryb, bool wz_nieprzypisane, bool wz_przypisane,
            bool korekty, int filia_id, string prefiks, int uzyt_id)
        {
            return _polaczenie.ZwrocTabele("select * from (select coalesce(case when @p2=1 then k.obsluga_id else z.uzyt_id end, 0) u, a.prefiks || '.' || a.indeks i, a.nazwa, " +
                "sum(z.ilosc) il, round(sum(z.ilosc * z.cena), 2) w from (select d.uzyt_id, d.kontr_id, d.data, d.filia_id, p.art_id, p.ilosc, p.cena from dokument d join dokument_pozycja p " +
                "on p.dok_id=d.dok_id where d.w_przygotowaniu='N' and (d.typ in ('FA', 'PG') or @p5 and d.typ='FK') union all select m.uzyt_id, m.kontr_id, m.data, m.filia_id, " +
                "p.art_id, p.ilosc, p.cena from dokument_magazynowy m join dokmag_pozycja p on p.dokmag_id=m.dokmag_id left join dokument d on d.dok_id=m.doksp_id " +
                "where m.rodzaj='WZ' and (@p3 and m.doksp_id is null or @p4 and d.w_przygotowaniu='T')) z join artykul a on a.art_id=z.art_id left join kontrahent k " +
                "on k.kontr_id=z.kontr_id where z.data between @p0::date and @p1::date and (@p6=0 or z.filia_id=@p6) and (coalesce(@p7, '')='' or a.prefiks=@p7) " +
                "group by 1, 2, 3) r where @p8=0 or u=@p8 order by u, i", data_od, data_do, tryb, wz_nieprzypisane, wz_przypisane, korekty, filia_id, prefiks, uzyt_id)
                .Rows.Cast<DataRow>().Select(r => new UserTurnoverReportLoadIndexesDto { UzytId = (int)r["u"], Indeks = (string)r["i"], Nazwa = r["nazwa"] as string,
                    Ilosc = (decimal)r["il"], Wartosc = (decimal)r["w"] }).ToArray();
        }

        /// <summary>Wydane WZ (status 2) wg wydającego w okresie zmiany statusu.</summary>
        public DataTable RaportWydanieTowaru(DateTime dataOd, DateTime dataDo, int uzytkownik_id, int filia_id)
        {
            return _polaczenie.ZwrocTabele("select w.uzyt_id, u.login, count(distinct w.wydanie_id) liczba_wz, count(p.pozmag_id) liczba_pozycji, coalesce(sum(p.ilosc), 0) ilosc " +
                "from wydanie w join dokument_magazynowy m on m.dokmag_id=w.dokmag_id left join dokmag_pozycja p on p.dokmag_id=m.dokmag_id left join uzytkownik u on u.uzyt_id=w.uzyt_id " +
                "where w.status=2 and w.czas_statusu::date between @p0::date and @p1::date and (@p2=0 or w.uzyt_id=@p2) and (@p3=0 or m.filia_id=@p3) " +
                "group by w.uzyt_id, u.login order by u.login", dataOd, dataDo, uzytkownik_id, filia_id);
        }

        /// <summary>Wierzytelności na dziś; warunek: okres wg daty spłaty.</summary>
        public DataTable ZwrocWierzytelnosciRaport(DateTime dataOd, DateTime dataDo, DateTime terminPlat, int kontr_id, OpcjeSplacenia opcjaSplacenia, int[] filia, string rodzaj,
            bool aktywni_wszyscy, int nr_obslugi, string fiks, bool warunek, int sposob_plat)
        {
            return ZwrocWierzytelnosciRaport(dataOd, dataDo, terminPlat, kontr_id, opcjaSplacenia, filia, rodzaj, aktywni_wszyscy, nr_obslugi, fiks, warunek, sposob_plat,
                DateTime.Today, null, RodzajAgregacji.Brak, false, 0, 0);
        }

        /// <summary>Stan na dzień (spłaty do dnia); wgDatySplaty: okres wg ostatniej spłaty; dni po terminie od-do (0, 0: wszystkie).</summary>
        public DataTable ZwrocWierzytelnosciRaport(DateTime dataOd, DateTime dataDo, DateTime terminPlat, int kontr_id, OpcjeSplacenia opcjaSplacenia, int[] filia, string rodzaj,
            bool aktywni_wszyscy, int nr_obslugi, string fiks, bool wgDatySplaty, int sposob_plat, DateTime dzien, int? kontrCentralaId, RodzajAgregacji agregacja,
            bool wszystkiefilieKontrahenta, int dniOd, int dniDo)
        {
            return _polaczenie.ZwrocTabele("select k.kontr_id, k.skrot, k.fiks, case when @p14=0 then max(w.nr_dokumentu) end nr_dokumentu, min(w.termin_platnosci) termin_platnosci, " +
                "sum(w.kwota) kwota, sum(s.z) zaplacono, sum(w.kwota - s.z) pozostalo, max(@p12::date - w.termin_platnosci) dni_po_terminie from wierzytelnosc w " +
                "join kontrahent k on k.kontr_id=w.kontr_id cross join lateral (select coalesce(sum(kwota), 0) z, max(data) d from splata where wierz_id=w.wierz_id and data<=@p12::date) s " +
                "where case when @p10 then s.d else w.data end between @p0::date and @p1::date and w.data<=@p12::date and w.termin_platnosci<=@p2::date " +
                "and (@p3=0 or w.kontr_id=@p3) and (@p4=0 or (@p4=1)=(s.z>=w.kwota)) and (coalesce(cardinality(@p5::int[]), 0)=0 " +
                "or case when @p15 then k.filia_id else w.filia_id end=any(@p5)) and (coalesce(@p6, '')='' or k.rodzaj=@p6) and (@p7 or k.aktywny='T') " +
                "and (@p8=0 or k.obsluga_id=@p8) and (coalesce(@p9, '')='' or k.fiks=@p9) and (@p11=0 or w.sposob_plat_id=@p11) " +
                "and (@p13::int is null or k.kontr_centrala=@p13) and (@p16=0 and @p17=0 or @p12::date - w.termin_platnosci between @p16 and @p17) " +
                "group by k.kontr_id, case when @p14=0 then w.wierz_id end order by k.skrot, 5", dataOd, dataDo, terminPlat, kontr_id, (int)opcjaSplacenia, filia, rodzaj,
                aktywni_wszyscy, nr_obslugi, fiks, wgDatySplaty, sposob_plat, dzien, kontrCentralaId, (int)agregacja, wszystkiefilieKontrahenta, dniOd, dniDo);
        }

        /// <summary>Zestawienie nierozliczonych wierzytelności na kontrahenta (z przeterminowanymi i nadpłatą).</summary>
        public DataTable ZwrocWierzytelnosciZestawienieRaport(int kontr_id, int[] filia, bool aktywni_wszyscy, int nr_obslugi)
        {
            return _polaczenie.ZwrocTabele("select k.kontr_id, k.skrot, k.fiks, sum(w.kwota - w.zaplacono) pozostalo, sum(case when w.termin_platnosci<current_date " +
                "then w.kwota - w.zaplacono else 0 end) przeterminowane, k.nadplata from wierzytelnosc w join kontrahent k on k.kontr_id=w.kontr_id where w.zaplacono<w.kwota " +
                "and (@p0=0 or k.kontr_id=@p0) and (coalesce(cardinality(@p1::int[]), 0)=0 or w.filia_id=any(@p1)) and (@p2 or k.aktywny='T') " +
                "and (@p3=0 or k.obsluga_id=@p3) group by k.kontr_id order by k.skrot", kontr_id, filia, aktywni_wszyscy, nr_obslugi);
        }

        /// <summary>Spłaty wierzytelności w okresie (sposób płatności spłaty, inaczej wierzytelności).</summary>
        public DataTable ZwrocDokumentyPlatnosci(DateTime dataOd, DateTime dataDo, int kontr_id, int[] filia, int sposobPlatnosci)
        {
            return _polaczenie.ZwrocTabele("select s.splata_id, s.data, s.kwota, s.kwota_pln, w.nr_dokumentu, k.kontr_id, k.skrot, sp.nazwa sposob_platnosci from splata s " +
                "join wierzytelnosc w on w.wierz_id=s.wierz_id join kontrahent k on k.kontr_id=w.kontr_id left join sposob_platnosci sp on sp.sposob_plat_id=" +
                "coalesce(s.sposob_plat_id, w.sposob_plat_id) where s.data between @p0::date and @p1::date and (@p2=0 or k.kontr_id=@p2) and (coalesce(cardinality(@p3::int[]), 0)=0 " +
                "or w.filia_id=any(@p3)) and (@p4=0 or sp.sposob_plat_id=@p4) order by s.data, s.splata_id", dataOd, dataDo, kontr_id, filia, sposobPlatnosci);
        }

        /// <summary>Stany artykułów bez wydania WZ z ich magazynu w okresie.</summary>
        public DataTable RaportNierotujaceArtykuly(DateTime dataOd, DateTime dataDo, string prefiks, bool tylko_niezerowe, int[] filia, int nrMag)
        {
            return _polaczenie.ZwrocTabele("select a.art_id, a.prefiks, a.indeks, a.nazwa, s.nr_mag, s.stan, round(s.stan * coalesce(s.cena_zak_srednia, a.cena_zakupu), 2) wartosc " +
                "from stan_magazynowy s join artykul a on a.art_id=s.art_id join magazyn g on g.nr_mag=s.nr_mag where (@p5=0 or s.nr_mag=@p5) " +
                "and (coalesce(cardinality(@p4::int[]), 0)=0 or g.filia_id=any(@p4)) and (coalesce(@p2, '')='' or a.prefiks=@p2) and (not @p3 or s.stan<>0) " +
                "and not exists (select from dokmag_pozycja p join dokument_magazynowy m on m.dokmag_id=p.dokmag_id where p.art_id=s.art_id and m.nr_mag=s.nr_mag " +
                "and m.rodzaj='WZ' and m.data between @p0::date and @p1::date) order by a.prefiks, a.indeks, s.nr_mag", dataOd, dataDo, prefiks, tylko_niezerowe, filia, nrMag);
        }

        /// <summary>Podsumowanie magazynu na prefiks: liczba artykułów, stan, wartość po średniej cenie zakupu.</summary>
        public DataTable RaportMagazynPodsumowanie(string prefiks, int nrMag, bool niezerowe)
        {
            return _polaczenie.ZwrocTabele("select a.prefiks, count(distinct a.art_id) liczba_artykulow, sum(s.stan) stan, round(sum(s.stan * coalesce(s.cena_zak_srednia, a.cena_zakupu)), 2) wartosc " +
                "from stan_magazynowy s join artykul a on a.art_id=s.art_id where (@p1=0 or s.nr_mag=@p1) and (coalesce(@p0, '')='' or a.prefiks=@p0) " +
                "and (not @p2 or s.stan<>0) group by a.prefiks order by a.prefiks", prefiks, nrMag, niezerowe);
        }

        /// <summary>Artykuły na strefach i regałach (nazwa lokalizacji "strefa-regał-półka").</summary>
        public DataTable RaportStrefyRegalyMagazyn(string prefiks, bool tylkoAktywne, bool tylkoNiezerowe, string[] listaStref)
        {
            return _polaczenie.ZwrocTabele("select l.nr_mag, split_part(l.nazwa, '-', 1) strefa, split_part(l.nazwa, '-', 2) regal, count(distinct al.art_id) liczba_artykulow, " +
                "sum(al.stan) stan from artykul_lokalizacja al join lokalizacja l on l.lok_id=al.lok_id join artykul a on a.art_id=al.art_id " +
                "where (coalesce(@p0, '')='' or a.prefiks=@p0) and (not @p1 or a.aktywny='T') and (not @p2 or al.stan<>0) and (coalesce(cardinality(@p3::text[]), 0)=0 " +
                "or split_part(l.nazwa, '-', 1)=any(@p3)) group by 1, 2, 3 order by 1, 2, 3", prefiks, tylkoAktywne, tylkoNiezerowe, listaStref);
        }

        /// <summary>Artykuły na lokalizacjach magazynu o nazwie od lokalizacja_nazwa; flaga dokłada artykuły ze stanem bez lokalizacji.</summary>
        public DataTable RaportTowarNaLokalizacje(int idMag, string lokalizacja_nazwa, bool pokazujTylkoNiezerowe, bool nonLocationReleasedArticlesFlag)
        {
            return _polaczenie.ZwrocTabele("select l.nazwa lokalizacja, a.art_id, a.prefiks, a.indeks, a.nazwa, al.stan stan_lokalizacji, s.stan from stan_magazynowy s " +
                "join artykul a on a.art_id=s.art_id left join (artykul_lokalizacja al join lokalizacja l on l.lok_id=al.lok_id and l.nr_mag=@p0) on al.art_id=s.art_id " +
                "where s.nr_mag=@p0 and (l.nazwa like coalesce(@p1, '') || '%' or @p3 and l.lok_id is null) and (not @p2 or coalesce(al.stan, s.stan)<>0) " +
                "order by 1, a.prefiks, a.indeks", idMag, lokalizacja_nazwa, pokazujTylkoNiezerowe, nonLocationReleasedArticlesFlag);
        }

        /// <summary>Stany: prefiks.indeks|nazwa|nr_mag|stan|stan_rezerwacji|cena_zak_srednia|wartosc.</summary>
        public string[] GenerateStockReport(DepotStockReportQuery query)
        {
            return _polaczenie.ZwrocWiersze("select a.prefiks || '.' || a.indeks, a.nazwa, s.nr_mag, s.stan::text, s.stan_rezerwacji::text, s.cena_zak_srednia::text, round(s.stan * " +
                "coalesce(s.cena_zak_srednia, a.cena_zakupu), 2)::text from stan_magazynowy s join artykul a on a.art_id=s.art_id where (@p0=0 or s.nr_mag=@p0) and (coalesce(@p1, '')='' or a.prefiks=@p1) " +
                "and (not @p2 or s.stan<>0) order by 1, 3", query.DepotId, query.Prefix, query.OnlyNonZero);
        }

        /// <summary>Wszystkie zamienniki artykułów (typ 1: priorytetowy).</summary>
        public DataTable ZwrocZastepniki()
        {
            return _polaczenie.ZwrocTabele("select z.art_id, a.prefiks || '.' || a.indeks indeks, a.nazwa, z.zam_id, b.prefiks || '.' || b.indeks indeks_zam, b.nazwa nazwa_zam, z.typ " +
                "from zamiennik z join artykul a on a.art_id=z.art_id join artykul b on b.art_id=z.zam_id order by 2, 5");
        }

        /// <summary>Remanent (filtr: dokument -R, 0 - wszystkie): art_id|prefiks.indeks|nazwa|nr_mag|ilosc|wartosc|stan.</summary>
        public string[] RaportRemanent(int filtr, string prefiks)
        {
            return _polaczenie.ZwrocWiersze("select a.art_id, a.prefiks || '.' || a.indeks, a.nazwa, r.nr_mag, sum(r.ilosc)::text, round(sum(r.ilosc * r.cena), 2)::text, coalesce(max(s.stan), 0)::text " +
                "from remanent_pozycja r join artykul a on a.art_id=r.art_id left join stan_magazynowy s on s.art_id=r.art_id and s.nr_mag=r.nr_mag " +
                "where (@p0=0 or r.dokmag_id=@p0) and (coalesce(@p1, '')='' or a.prefiks=@p1) group by a.art_id, r.nr_mag order by 2, 4", filtr, prefiks);
        }

        /// <summary>Kody kreskowe artykułów z remanentu, które nie są poprawnym EAN-8/EAN-13: kod|prefiks.indeks|nazwa.</summary>
        public string[] ZwrocRemanentBledneKodyKreskowe()
        {
            return _polaczenie.ZwrocWiersze("select k.kod, a.prefiks || '.' || a.indeks, a.nazwa from kod_kreskowy k join artykul a on a.art_id=k.art_id " +
                "where k.art_id in (select art_id from remanent_pozycja) and case when k.kod !~ '^(\\d{8}|\\d{13})$' then true else (select sum(substr(reverse(k.kod), i, 1)::int " +
                "* (1 + 2 * (1 - i % 2))) from generate_series(1, length(k.kod)) i) % 10<>0 end order by 2, 1");
        }
        #endregion
    }
}
