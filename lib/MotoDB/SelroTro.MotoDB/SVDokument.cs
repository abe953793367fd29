using System;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Dto.Dokument;
using SelroTro.Ogolne.Models.Documents;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Dokumenty: słownik adnotacji. Statusy zapisu: 'T' zapisano, 'N' nie zapisano (nazwa zajęta albo brak adnotacji).
    /// </summary>
    public class SVDokument
    {
        private const string KolumnyAdnotacji =
            "aktywna, nazwa, tekst, na_fv, na_wz, na_faex, na_fp, nr_waluty, skonterm, kontr_id, uzyt_id, " +
            "przedprocesowe, przypomnienie, taxfree_stopka, split_payment_value, split_payment_currency, split_payment_pln";

        private const string WartosciAdnotacji = "@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16";

        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Adnotacje: tylko aktywne (aktywna) albo wszystkie.
        /// </summary>
        public DataTable ZaladujAdnotacje(bool aktywna)
        {
            return _polaczenie.ZwrocTabele("select * from adnotacja where not @p0 or aktywna = 'T' order by nazwa", aktywna);
        }

        /// <summary>
        /// Nowa adnotacja o wolnej nazwie.
        /// </summary>
        public char ZapiszAdnotacje(DocAnnotation adnotacja)
        {
            return _polaczenie.WykonajPolecenie(
                "insert into adnotacja (" + KolumnyAdnotacji + ") select " + WartosciAdnotacji +
                " where not exists (select 1 from adnotacja where nazwa = @p1)", Wartosci(adnotacja)) > 0 ? 'T' : 'N';
        }

        /// <summary>
        /// Zmienia adnotacje AdnId; z SprawdzNazwe tylko gdy nazwa jest wolna.
        /// </summary>
        public char AktualizujAdnotacje(DocAnnotation adnotacja)
        {
            return _polaczenie.WykonajPolecenie(
                "update adnotacja set (" + KolumnyAdnotacji + ") = (" + WartosciAdnotacji + ") where adn_id = @p17 " +
                "and not (@p18 and exists (select 1 from adnotacja where nazwa = @p1 and adn_id <> @p17))",
                Wartosci(adnotacja).Concat(new object[] { adnotacja.AdnId, adnotacja.SprawdzNazwe }).ToArray()) > 0 ? 'T' : 'N';
        }

        public bool UsunAdnotacje(int adn_id)
        {
            return _polaczenie.WykonajPolecenie("delete from adnotacja where adn_id = @p0", adn_id) > 0;
        }

        private static object[] Wartosci(DocAnnotation a)
        {
            return new object[]
            {
                a.Aktywna, a.Nazwa, a.Tekst, a.NaFV, a.NaWZ, a.NaFAEx, a.NaFP, a.NrWaluty, a.Skonterm, a.KontrId, a.UzytId,
                a.Przedprocesowe, a.Przypomnienie, a.TaxfreeStopka, a.SplitPaymentValue, a.SplitPaymentCurrency, a.SplitPaymentPLN
            };
        }

        #region Obroty, przegląd dokumentów, dokumenty kontrahenta i raporty WZ

        private const string Przychod = "d.rodzaj in ('PZ', 'PW')";

        private const string Rozchod = "d.rodzaj in ('WZ', 'RW', 'MM')";

        private const string Wartosc = "(select coalesce(sum(ilosc * cena), 0) from dokmag_pozycja where dokmag_id = d.dokmag_id)";

        private const string WartoscSp = "(select coalesce(sum(ilosc * cena), 0) from dokument_pozycja where dok_id = d.dok_id)";

        /// <summary>
        /// Ruchy artykułu (przyjęcia PZ, PW; wydania WZ, RW, MM; bez anulowanych) w filii i magazynie (0: wszystkie) w datach.
        /// </summary>
        public DocumentTurnoverInfoDto[] GeDocumentTurnoverInfos(DateTime fromDate, DateTime toDate, int branchId, int depotId, int articleId)
        {
            return _polaczenie.ZwrocTabele(
                "select d.dokmag_id, d.rodzaj, d.numer, d.data, k.skrot, case when " + Przychod + " then p.ilosc else -p.ilosc end as ilosc, p.cena " +
                "from dokument_magazynowy d join dokmag_pozycja p using (dokmag_id) left join kontrahent k on k.kontr_id = d.kontr_id " +
                "where p.art_id = @p0 and (" + Przychod + " or " + Rozchod + ") and d.status <> 'A' and @p1 in (0, d.filia_id) and @p2 in (0, d.nr_mag) " +
                "and d.data between @p3::date and @p4::date order by d.data, d.dokmag_id", articleId, branchId, depotId, fromDate, toDate)
                .Rows.Cast<DataRow>().Select(w => new DocumentTurnoverInfoDto
                {
                    DocumentId = (int)w["dokmag_id"], DocumentType = (string)w["rodzaj"], DocumentNumber = w["numer"] as string, DocumentDate = (DateTime)w["data"],
                    Contractor = w["skrot"] as string, Quantity = (decimal)w["ilosc"], Price = (decimal)w["cena"]
                }).ToArray();
        }

        /// <summary>
        /// Pozycje artykułu (sp_mag 'M' magazynowe, 'S' sprzedaży) na dokumentach magazynowych rodzajów rodzajMag, sprzedaży rodzajów
        /// rodzajSp i korektach rodzajów rodzajKor (listy po przecinku), w magazynie i filii (0: wszystkie), w datach; status: litery
        /// dopuszczonych statusów dokumentów magazynowych ("" każdy); nr_obslugi: obsługa kontrahenta (0: każda); skasowane_poz dołącza
        /// dokumenty anulowane; ceny_zakupu podaje cenę zakupu artykułu.
        /// </summary>
        public DataTable ZwrocDokumentyArt(int idArt, string rodzajMag, string rodzajSp, string rodzajKor, int nrMag, int filia_id, DateTime dataOd, DateTime dataDo,
            string status, int nr_obslugi, bool skasowane_poz, bool ceny_zakupu)
        {
            return _polaczenie.ZwrocTabele(DokumentyArt + " order by x.data, x.dok_id",
                ParametryArt(idArt, rodzajMag, rodzajSp, rodzajKor, nrMag, filia_id, dataOd, dataDo, status, nr_obslugi, skasowane_poz, ceny_zakupu));
        }

        /// <summary>
        /// Pozycje jak w ZwrocDokumentyArt zsumowane na miesiące (okres RRRR-MM) i rodzaje dokumentów.
        /// </summary>
        public DataTable ZwrocDokumentyAnalizaRotacji(int idArt, string rodzajMag, string rodzajSp, string rodzajKor, int nrMag, int filia_id, DateTime dataOd,
            DateTime dataDo, string status, int nr_obslugi, bool skasowane_poz, bool ceny_zakupu)
        {
            return _polaczenie.ZwrocTabele("select to_char(data, 'YYYY-MM') as okres, rodzaj, count(distinct dok_id) as dokumentow, sum(ilosc) as ilosc, " +
                "sum(wartosc) as wartosc, sum(ilosc * cena_zakupu) as wartosc_zakupu from (" + DokumentyArt + ") r group by 1, 2 order by 1, 2",
                ParametryArt(idArt, rodzajMag, rodzajSp, rodzajKor, nrMag, filia_id, dataOd, dataDo, status, nr_obslugi, skasowane_poz, ceny_zakupu));
        }

        private const string DokumentyArt =
            "select x.*, k.skrot, x.ilosc * x.cena as wartosc, case when @p11 then a.cena_zakupu end as cena_zakupu from (" +
            "select 'M' as sp_mag, d.dokmag_id as dok_id, d.rodzaj, d.numer, d.data, d.kontr_id, d.filia_id, d.nr_mag, d.status, p.ilosc, p.cena " +
            "from dokument_magazynowy d join dokmag_pozycja p using (dokmag_id) where p.art_id = @p0 and d.rodzaj = any(@p1) " +
            "and (@p8 = '' or strpos(@p8, d.status) > 0) and (@p10 or d.status <> 'A') union all " +
            "select 'S', d.dok_id, d.typ, d.nr_dokumentu, d.data, d.kontr_id, d.filia_id, d.nr_mag, null, p.ilosc, p.cena from dokument d join dokument_pozycja p " +
            "using (dok_id) where p.art_id = @p0 and d.typ = any(case when d.dok_id_korygowany is null then @p2 else @p3 end)) x " +
            "join artykul a on a.art_id = @p0 left join kontrahent k on k.kontr_id = x.kontr_id " +
            "where @p4 in (0, x.nr_mag) and @p5 in (0, x.filia_id) and x.data between @p6::date and @p7::date and @p9 in (0, k.obsluga_id)";

        private static object[] ParametryArt(int idArt, string rodzajMag, string rodzajSp, string rodzajKor, int nrMag, int filia_id, DateTime dataOd,
            DateTime dataDo, string status, int nr_obslugi, bool skasowane_poz, bool ceny_zakupu)
        {
            Func<string, string[]> rodzaje = r => (r ?? "").Split(',').Select(x => x.Trim()).Where(x => x != "").ToArray();
            return new object[] { idArt, rodzaje(rodzajMag), rodzaje(rodzajSp), rodzaje(rodzajKor), nrMag, filia_id, dataOd, dataDo, status ?? "", nr_obslugi,
                skasowane_poz, ceny_zakupu };
        }

        /// <summary>
        /// Ilości artykułu w magazynie (0: we wszystkich) z dokumentów magazynowych bez anulowanych: "przychody|rozchody|wz|rz|pozostalo|braki",
        /// pola nieliczone puste. Przychody PZ, PW; rozchody WZ, RW, MM; wz: WZ bez dokumentu sprzedaży; rz: otwarte RZ;
        /// pozostało: przychody - rozchody; braki: otwarte WZD.
        /// </summary>
        public string ObliczPrzychodyRozchody(int art_id, int nr_magazynu, bool licz_przych_rozch, bool licz_wz, bool licz_rz, bool licz_pozostalo, bool licz_wzd_braki)
        {
            return (string)_polaczenie.ZwrocWartosc(
                "select array_to_string(array[case when @p2 then s.przychody end, case when @p2 then s.rozchody end, case when @p3 then s.wz end, " +
                "case when @p4 then s.rz end, case when @p5 then s.przychody - s.rozchody end, case when @p6 then s.braki end], '|', '') from (select " +
                "coalesce(sum(p.ilosc) filter (where " + Przychod + "), 0) as przychody, coalesce(sum(p.ilosc) filter (where " + Rozchod + "), 0) as rozchody, " +
                "coalesce(sum(p.ilosc) filter (where d.rodzaj = 'WZ' and d.doksp_id is null), 0) as wz, " +
                "coalesce(sum(p.ilosc) filter (where d.rodzaj = 'RZ' and d.status = 'N'), 0) as rz, " +
                "coalesce(sum(p.ilosc) filter (where d.rodzaj = 'WZD' and d.status = 'N'), 0) as braki " +
                "from dokument_magazynowy d join dokmag_pozycja p using (dokmag_id) where p.art_id = @p0 and @p1 in (0, d.nr_mag) and d.status <> 'A') s",
                art_id, nr_magazynu, licz_przych_rozch, licz_wz, licz_rz, licz_pozostalo, licz_wzd_braki);
        }

        /// <summary>
        /// Pozycje dokumentu sprzedaży idDok z artykułami prefiksu pref ("" wszystkie): "poz_id|prefiks.indeks|nazwa|ilosc|cena|wartosc|obrot",
        /// obrot: ilość artykułu na dokumentach sprzedaży kontrahenta od daty data.
        /// </summary>
        public string[] ZwrocPozycjeDokumentuRaportPrefiksObroty(int idDok, string pref, DateTime data)
        {
            return ListaWierszy("select array_to_string(array[p.poz_id::text, a.prefiks || '.' || a.indeks, a.nazwa, p.ilosc::text, p.cena::text, " +
                "(p.ilosc * p.cena)::text, (select coalesce(sum(o.ilosc), 0) from dokument_pozycja o join dokument s using (dok_id) " +
                "where o.art_id = p.art_id and s.kontr_id = d.kontr_id and s.data >= @p2::date)::text], '|', '') " +
                "from dokument d join dokument_pozycja p using (dok_id) join artykul a using (art_id) where d.dok_id = @p0 and @p1 in ('', a.prefiks) order by p.poz_id",
                idDok, pref ?? "", data);
        }

        /// <summary>
        /// Przeglądarka dokumentów: sprzedaży (dokument, status pusty, powiązane: ich dokumenty magazynowe) i magazynowych
        /// (powiązany: dokument sprzedaży). Wiersz: "dok_id|rodzaj|numer|data|kontr_id|skrot|filia_id|nr_mag|status|docelowo|wartosc|powiazane|uwagi".
        /// Filtry (0 lub "": bez filtra): kontrahent, rodzaj, podtyp (rodzaj dokumentu powiązanego), status (litery), docelowo, filia, daty,
        /// fragment uwag, wystawiający; ukryjSystemowe pomija dokumenty kontrahentów technicznych filii; sort_kontr 1 porządkuje po skrócie kontrahenta.
        /// </summary>
        private string[] Dokumenty(string zapytanie, int kontr_id, string rodzaj, string podtyp, string status, string docelowo, int filia_id, DateTime data_od,
            DateTime data_do, string filtr_uwagi, int uzytkownik_id, bool ukryjSystemowe, int sort_kontr, int dok_id, int rozmiar, object dodatkowy)
        {
            return ListaWierszy(
                "with f as (select x.*, k.skrot, case when @p11 = 1 then coalesce(k.skrot, '') else '' end as klucz, array_to_string(array[x.dok_id::text, " +
                "x.rodzaj, x.numer, x.data::text, x.kontr_id::text, k.skrot, x.filia_id::text, x.nr_mag::text, x.status, x.docelowo, x.wartosc::text, " +
                "x.powiazane, x.uwagi], '|', '') as wiersz from (" +
                "select d.dok_id, d.typ as rodzaj, d.nr_dokumentu as numer, d.data, d.kontr_id, d.filia_id, d.nr_mag, null as status, null as docelowo, " +
                "d.uwagi, d.uzyt_id, d.dok_id_korygowany, " + WartoscSp + " as wartosc, " +
                "(select string_agg(numer, ',' order by dokmag_id) from dokument_magazynowy where doksp_id = d.dok_id) as powiazane, " +
                "array(select rodzaj from dokument_magazynowy where doksp_id = d.dok_id)::text[] as rodzaje from dokument d union all " +
                "select d.dokmag_id, d.rodzaj, d.numer, d.data, d.kontr_id, d.filia_id, d.nr_mag, d.status, d.docelowo, d.uwagi, d.uzyt_id, null, " + Wartosc +
                ", s.nr_dokumentu, array[s.typ]::text[] from dokument_magazynowy d left join dokument s on s.dok_id = d.doksp_id) x " +
                "left join kontrahent k on k.kontr_id = x.kontr_id where @p0 in (0, x.kontr_id) and @p1 in ('', x.rodzaj) and (@p2 = '' or @p2 = any(x.rodzaje)) " +
                "and (@p3 = '' or strpos(@p3, x.status) > 0 or x.status is null) and @p4 in ('', x.docelowo) and @p5 in (0, x.filia_id) " +
                "and x.data between @p6::date and @p7::date and (@p8 = '' or x.uwagi ilike '%' || @p8 || '%') and @p9 in (0, x.uzyt_id) " +
                "and not (@p10 and exists (select 1 from filia where kontr_tech_id = x.kontr_id))), " +
                "a as (select klucz as k0, dok_id as d0 from f where dok_id = @p12) " + zapytanie,
                kontr_id, rodzaj ?? "", podtyp ?? "", status ?? "", docelowo ?? "", filia_id, data_od, data_do, filtr_uwagi ?? "", uzytkownik_id, ukryjSystemowe,
                sort_kontr, dok_id, rozmiar, dodatkowy);
        }

        /// <summary>
        /// Strona rozmiar dokumentów (wiersze jak w Dokumenty) nad (gora_dol) albo pod dokumentem dok_id; dok_id 0: ostatnia albo pierwsza strona.
        /// </summary>
        public string[] ZaladujDokumentySpMag(int kontr_id, string rodzaj, string podtyp, int dok_id, bool gora_dol, int rozmiar, string status, string docelowo,
            int filia_id, DateTime data_od, DateTime data_do, int sort_kontr, string filtr_uwagi, int uzytkownik_id, bool ukryjSystemowe)
        {
            return Dokumenty("select wiersz from (select f.* from f left join a on true where @p12 = 0 or case when @p14 then (klucz, dok_id) < (k0, d0) " +
                "else (klucz, dok_id) > (k0, d0) end order by case when @p14 then klucz end desc, case when @p14 then dok_id end desc, klucz, dok_id limit @p13) s " +
                "order by klucz, dok_id", kontr_id, rodzaj, podtyp, status, docelowo, filia_id, data_od, data_do, filtr_uwagi, uzytkownik_id, ukryjSystemowe,
                sort_kontr, dok_id, rozmiar, gora_dol);
        }

        /// <summary>
        /// Wiersz jednego dokumentu (jak w Dokumenty); "" gdy go nie ma albo filtry go pomijają.
        /// </summary>
        public string ZaladujDokumentSpMag(int dok_id, string rodzaj, string podtyp, int filia_id, int sort_kontr, string filtr_uwagi, int uzytkownik_id, bool ukryjSystemowe)
        {
            return Dokumenty("select wiersz from f where dok_id = @p12", 0, rodzaj, podtyp, "", "", filia_id, DateTime.MinValue, DateTime.MaxValue, filtr_uwagi,
                uzytkownik_id, ukryjSystemowe, sort_kontr, dok_id, 1, null).FirstOrDefault() ?? "";
        }

        /// <summary>
        /// Pierwsze rozmiar dokumentów, których numer zaczyna się od filtr.
        /// </summary>
        public string[] ZaladujDokumentSpMagKlawisz(string filtr, int kontr_id, string rodzaj, string podtyp, int rozmiar, string status, string docelowo, int filia_id,
            DateTime data_od, DateTime data_do, string filtr_uwagi, int uzytkownik_id, bool ukryjSystemowe)
        {
            return Dokumenty("select wiersz from f where numer ilike @p14 || '%' order by dok_id limit @p13", kontr_id, rodzaj, podtyp, status, docelowo, filia_id,
                data_od, data_do, filtr_uwagi, uzytkownik_id, ukryjSystemowe, 0, 0, rozmiar, filtr ?? "");
        }

        /// <summary>
        /// Strona rozmiar dokumentów od dokumentu dok_id włącznie.
        /// </summary>
        public string[] ZaladujDokumentSpMag_Id(int dok_id, int kontr_id, string rodzaj, string podtyp, int rozmiar, string status, string docelowo, int filia_id,
            DateTime data_od, DateTime data_do, int sort_kontr, string filtr_uwagi, int uzytkownik_id, bool ukryjSystemowe)
        {
            return Dokumenty("select wiersz from f, a where (klucz, dok_id) >= (k0, d0) order by klucz, dok_id limit @p13", kontr_id, rodzaj, podtyp, status, docelowo,
                filia_id, data_od, data_do, filtr_uwagi, uzytkownik_id, ukryjSystemowe, sort_kontr, dok_id, rozmiar, null);
        }

        /// <summary>
        /// Korekty (rodzaju rodzaj, "" każdego) dokumentu sprzedaży dok_id, wiersze jak w Dokumenty.
        /// </summary>
        public string[] ZaladujDokumentySpMagKorektyDlaFA(string rodzaj, string podtyp, int dok_id)
        {
            return Dokumenty("select wiersz from f where dok_id_korygowany = @p12 order by dok_id", 0, rodzaj, podtyp, "", "", 0, DateTime.MinValue, DateTime.MaxValue,
                "", 0, false, 0, dok_id, 0, null);
        }

        /// <summary>
        /// Dokumenty sprzedaży jeszcze niedrukowane (wydrukow 0) kontrahenta, rodzaju i filii (0 lub "": wszystkie).
        /// </summary>
        public DataTable ZaladujNiewydrukowaneDokumentySp(int kontr_id, string rodzaj, int filia_id)
        {
            return _polaczenie.ZwrocTabele("select d.dok_id, d.typ, d.nr_dokumentu, d.data, d.kontr_id, k.skrot, d.filia_id, " + WartoscSp +
                " as wartosc from dokument d left join kontrahent k on k.kontr_id = d.kontr_id where d.wydrukow = 0 and @p0 in (0, d.kontr_id) " +
                "and @p1 in ('', d.typ) and @p2 in (0, d.filia_id) order by d.dok_id", kontr_id, rodzaj ?? "", filia_id);
        }

        /// <summary>
        /// Dokumenty sprzedaży ze skontem (bez korekt; bez_korekt: tylko jeszcze nieskorygowane): "dok_id|numer|data|kontr_id|skrot|skonto|wartosc".
        /// </summary>
        public string[] ZaladujFakturySkontowe(bool bez_korekt)
        {
            return ListaWierszy("select array_to_string(array[d.dok_id::text, d.nr_dokumentu, d.data::text, d.kontr_id::text, k.skrot, d.skonto::text, " +
                WartoscSp + "::text], '|', '') from dokument d left join kontrahent k on k.kontr_id = d.kontr_id where d.skonto > 0 and d.dok_id_korygowany is null " +
                "and not (@p0 and exists (select 1 from dokument c where c.dok_id_korygowany = d.dok_id)) order by d.dok_id", bez_korekt);
        }

        /// <summary>
        /// Zatwierdzone (status Z) WZ kontrahentów z ich dokumentem sprzedaży; obsluga_id: obsługa kontrahenta (0: każda).
        /// </summary>
        public DataTable ZwrocDokumentyWZ(int[] kontr_id, int obsluga_id)
        {
            return _polaczenie.ZwrocTabele("select d.dokmag_id, d.numer, d.data, d.kontr_id, k.skrot, d.filia_id, d.nr_mag, d.docelowo, d.uwagi, d.doksp_id, " +
                "s.nr_dokumentu as nr_faktury, " + Wartosc + " as wartosc from dokument_magazynowy d join kontrahent k on k.kontr_id = d.kontr_id " +
                "left join dokument s on s.dok_id = d.doksp_id where d.rodzaj = 'WZ' and d.status = 'Z' and d.kontr_id = any(@p0) and @p1 in (0, k.obsluga_id) " +
                "order by d.data desc, d.dokmag_id desc", kontr_id ?? new int[0], obsluga_id);
        }

        /// <summary>
        /// Rezerwacje kontrahentów; obsluga_id: obsługa kontrahenta (0: każda).
        /// </summary>
        public DataTable ZaladujRezerwacjeKontrahenta(int[] kontr_id, int obsluga_id)
        {
            return _polaczenie.ZwrocTabele("select r.*, k.skrot from rezerwacja r join kontrahent k on k.kontr_id = r.kontr_id " +
                "where r.kontr_id = any(@p0) and @p1 in (0, k.obsluga_id) order by r.termin, r.rez_id", kontr_id ?? new int[0], obsluga_id);
        }

        /// <summary>
        /// Pozycje oczekujące kontrahenta rezerwacji RZ o numerze dokument_rezerwacja: "poz_id|indeks|ilosc|cena|nr_waluty".
        /// </summary>
        public string[] ZwrocPozycjeOczekujaceDlaRezerwacji(string dokument_rezerwacja)
        {
            return ListaWierszy("select array_to_string(array[poz_id::text, indeks, ilosc::text, cena::text, nr_waluty::text], '|', '') from pozycja_oczekujaca " +
                "where kontr_id = (select kontr_id from dokument_magazynowy where rodzaj = 'RZ' and numer = @p0 order by dokmag_id desc limit 1) order by poz_id",
                dokument_rezerwacja);
        }

        /// <summary>
        /// Liczba otwartych (status N) rezerwacji RZ ze sklepu internetowego (z external_id).
        /// </summary>
        public int ZwrocLiczbeOtwartychRZInternetowych()
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("select count(*) from dokument_magazynowy where rodzaj = 'RZ' and status = 'N' and external_id is not null"));
        }

        public void UstawRezerwacjaReklamowa(int rez_id, bool rek)
        {
            _polaczenie.WykonajPolecenie("update rezerwacja set reklamowa = @p1 where rez_id = @p0", rez_id, rek ? "T" : "N");
        }

        /// <summary>
        /// WZ w datach z kontrahentem, wystawiającym (login), dokumentem sprzedaży i wartością. uzyt_id: tylko filie użytkownika (0: wszystkie);
        /// docelowo (' ' lub 0: każde); tylko_wazne pomija anulowane; kontr_id (0: każdy), z fiks także kontrahenci o tym samym FIKS-ie;
        /// filia: filie (puste: wszystkie); sprzedawca: wystawiający (null lub 0: każdy).
        /// </summary>
        public DataTable ZwrocWzRaport(DateTime dataOd, DateTime dataDo, int uzyt_id, char docelowo, bool tylko_wazne, int kontr_id, bool fiks, int[] filia, int? sprzedawca)
        {
            return _polaczenie.ZwrocTabele(WzRaport + "and (@p5 = 0 or d.kontr_id = @p5 or (@p6 and k.fiks = (select nullif(fiks, '') from kontrahent where kontr_id = @p5))) " +
                "and (cardinality(@p7) = 0 or d.filia_id = any(@p7)) and @p8 in (0, d.uzyt_id) order by d.data, d.dokmag_id",
                dataOd, dataDo, uzyt_id, docelowo > ' ' ? docelowo.ToString() : "", tylko_wazne, kontr_id, fiks, filia ?? new int[0], sprzedawca ?? 0);
        }

        /// <summary>
        /// WZ jak w ZwrocWzRaport, jeszcze niedrukowane (wydrukow 0).
        /// </summary>
        public DataTable ZwrocWzNiewydrukowaneRaport(DateTime dataOd, DateTime dataDo, int uzyt_id, char docelowo, bool tylko_wazne)
        {
            return _polaczenie.ZwrocTabele(WzRaport + "and d.wydrukow = 0 order by d.data, d.dokmag_id",
                dataOd, dataDo, uzyt_id, docelowo > ' ' ? docelowo.ToString() : "", tylko_wazne);
        }

        private const string WzRaport =
            "select d.dokmag_id, d.numer, d.data, d.kontr_id, k.skrot, k.nazwa, k.fiks, d.filia_id, d.nr_mag, d.status, d.docelowo, d.uzyt_id, u.login, " +
            "d.wydrukow, d.doksp_id, s.nr_dokumentu as nr_faktury, " + Wartosc + " as wartosc from dokument_magazynowy d " +
            "left join kontrahent k on k.kontr_id = d.kontr_id left join uzytkownik u on u.uzyt_id = d.uzyt_id left join dokument s on s.dok_id = d.doksp_id " +
            "where d.rodzaj = 'WZ' and d.data between @p0::date and @p1::date and (@p2 = 0 or d.filia_id in (select filia_id from uzytkownik_filia " +
            "where uzyt_id = @p2)) and @p3 in ('', d.docelowo) and not (@p4 and d.status = 'A') ";

        private string[] ListaWierszy(string sql, params object[] parametry)
        {
            return _polaczenie.ZwrocTabele(sql, parametry).Rows.Cast<DataRow>().Select(w => w[0].ToString()).ToArray();
        }

        #endregion
    }
}
