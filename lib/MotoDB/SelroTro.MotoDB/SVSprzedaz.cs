using SelroTro.MotoDB.Utilities.ConnectionHandler;
using System.Linq;
using PBR.Integrations.BaseLinker.Common.Entities;

namespace SelroTro.MotoDB
{
    public class SVSprzedaz
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Blokuje kontrahenta do edycji dla użytkownika; "" gdy się udało (także gdy już ją miał),
        /// inaczej opis użytkownika, który go edytuje.
        /// </summary>
        public string ZablokujKontrahentaDoEdycji(int kontr_id, int uzyt_id)
        {
            _polaczenie.WykonajPolecenie("insert into blokada_kontrahenta (kontr_id, uzyt_id) values (@p0, @p1) on conflict (kontr_id) do nothing", kontr_id, uzyt_id);
            return Blokujacy(kontr_id, uzyt_id);
        }

        public void ZwolnijKontrahentaDoEdycji(int kontr_id)
        {
            _polaczenie.WykonajPolecenie("delete from blokada_kontrahenta where kontr_id = @p0", kontr_id);
        }

        /// <summary>
        /// "" gdy kontrahenta nikt nie edytuje, inaczej opis użytkownika, który go edytuje.
        /// </summary>
        public string SprawdzBlokadeKontrahentaDoEdycji(int kontr_id)
        {
            return Blokujacy(kontr_id, -1);
        }

        private string Blokujacy(int kontr_id, int pomijany_uzyt_id)
        {
            return System.Convert.ToString(_polaczenie.ZwrocWartosc(
                "select coalesce(u.login || ' (' || trim(coalesce(u.imie, '') || ' ' || coalesce(u.nazwisko, '')) || ')', b.uzyt_id::text) " +
                "from blokada_kontrahenta b left join uzytkownik u on u.uzyt_id = b.uzyt_id where b.kontr_id = @p0 and b.uzyt_id <> @p1",
                kontr_id, pomijany_uzyt_id));
        }

        #region Dokument sprzedaży: przygotowanie, WZ do fakturowania, wystawienie

        /// <summary>
        /// WZ m do zafakturowania: nieanulowana, bez dokumentu sprzedaży (pozycje podpięte częściowo zostają na niej wolne).
        /// </summary>
        private const string WzDoFaktury = "m.rodzaj = 'WZ' and m.status <> 'A' and m.doksp_id is null";

        /// <summary>
        /// Pozycja p dokumentu magazynowego, której nie ma jeszcze na żadnym dokumencie sprzedaży (dokument_pozycja.pozmag_id).
        /// </summary>
        private const string PozycjaWolna = "not exists (select 1 from dokument_pozycja x where x.pozmag_id = p.pozmag_id)";

        /// <summary>
        /// WZ "czerwona" (z przeniesienia): z poprzedniego miesiąca, jeszcze niezafakturowana.
        /// </summary>
        private const string Czerwona = "m.data < date_trunc('month', current_date)";

        /// <summary>
        /// Nowy dokument sprzedaży w przygotowaniu (w_przygotowaniu 'T', bez numeru): rodzaj 'F' faktura (FA), 'P' paragon (PG).
        /// Zwraca jego id; -1 przy innym rodzaju albo nieznanym kontrahencie.
        /// </summary>
        public int UtworzDokumentSpPrzygot(char rodzaj, int kontr_id, int nr_waluty, decimal kurs, int id_tabeli_kursu, decimal skonto, int nr_sposobu_platnosci,
            System.DateTime termin_platnosci, char elektroniczny, string uwagi, char drukowanie_uwag, string dok_dostawcy, System.DateTime data_transakcji, int uzyt_id,
            int nr_faktora, int sposob_podsumowania, int filia_id, string numer_przewozowy)
        {
            return (int?)_polaczenie.ZwrocWartosc("insert into dokument (typ, kontr_id, nr_waluty, kurs, id_tabeli_kursu, skonto, sposob_plat_id, termin_platnosci, " +
                "elektroniczny, uwagi, drukowanie_uwag, nr_fak_dostawcy, data_transakcji, uzyt_id, nr_faktora, filia_id, numer_przewozowy, w_przygotowaniu) " +
                "select case @p0 when 'F' then 'FA' else 'PG' end, kontr_id, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16, 'T' " +
                "from kontrahent where kontr_id = @p1 and @p0 in ('F', 'P') returning dok_id", rodzaj.ToString(), kontr_id, nr_waluty, kurs, id_tabeli_kursu, skonto,
                nr_sposobu_platnosci, termin_platnosci, elektroniczny.ToString(), uwagi, drukowanie_uwag.ToString(), dok_dostawcy, data_transakcji, uzyt_id, nr_faktora,
                filia_id, numer_przewozowy) ?? -1;
        }

        /// <summary>
        /// Podpina całe WZ do dokumentu w przygotowaniu (jak PodepnijPozycjeDoSpKlient bez wyboru pozycji).
        /// </summary>
        public bool PodepnijPozycjeDokMagDoSp(int[] dokmag_id_lista, int doksp_id, string rodzaj, int sposob_podsumowania, bool zdejmij_ze_stanu, int uzyt_id)
        {
            return Podepnij(dokmag_id_lista, new int[0], doksp_id, zdejmij_ze_stanu, "WZ");
        }

        /// <summary>
        /// Podpina do dokumentu w przygotowaniu wolne pozycje poz_id_lista (pusta: wszystkie) WZ dokmag_id_lista jego kontrahenta.
        /// </summary>
        public bool PodepnijPozycjeDoSpKlient(int[] poz_id_lista, int[] dokmag_id_lista, int doksp_id, string rodzaj, int sposob_podsumowania, bool zdejmij_ze_stanu, int uzyt_id)
        {
            return Podepnij(dokmag_id_lista, poz_id_lista, doksp_id, zdejmij_ze_stanu, "WZ");
        }

        /// <summary>
        /// Pozycje dokumentów magazynowych rodzajMag trafiają na dokument sprzedaży (pozmag_id, stawka VAT artykułu; przy zdejmij_ze_stanu
        /// ze_stanu 'T', co zdejmuje ich ilość ze stanu magazynu dokumentu); dokument magazynowy, którego wszystkie pozycje są już
        /// na dokumentach sprzedaży, dostaje doksp_id, a dokument sprzedaży jego magazyn. False, gdy nic nie podpięto.
        /// </summary>
        private bool Podepnij(int[] dokmag_id_lista, int[] poz_id_lista, int doksp_id, bool zdejmij_ze_stanu, string rodzajMag)
        {
            return (long)_polaczenie.ZwrocWartosc("with w as (select p.* from dokmag_pozycja p join dokument_magazynowy m using (dokmag_id) join dokument d " +
                "on d.kontr_id = m.kontr_id where d.dok_id = @p0 and d.w_przygotowaniu = 'T' and m.dokmag_id = any(@p1) and (cardinality(@p2) = 0 or p.pozmag_id = any(@p2)) " +
                "and m.rodzaj = @p4 and m.status <> 'A' and m.doksp_id is null and " + PozycjaWolna + "), " +
                "i as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki, pozmag_id, ze_stanu) select @p0, w.art_id, w.ilosc, w.cena, a.nr_stawki, " +
                "w.pozmag_id, case when @p3 then 'T' else 'N' end from w join artykul a on a.art_id = w.art_id), " +
                "s as (update dokument set nr_mag = m.nr_mag from dokument_magazynowy m where dok_id = @p0 and m.dokmag_id = (select max(dokmag_id) from w)), " +
                "m as (update dokument_magazynowy m set doksp_id = @p0 where dokmag_id in (select dokmag_id from w) and not exists (select 1 from dokmag_pozycja p " +
                "where p.dokmag_id = m.dokmag_id and p.pozmag_id not in (select pozmag_id from w) and " + PozycjaWolna + ")) select count(*) from w",
                doksp_id, dokmag_id_lista, poz_id_lista, zdejmij_ze_stanu, rodzajMag) > 0;
        }

        public bool UsunPozycjeZDokSp(int[] poz_lista, int doksp_id, int sposob_podsumowania, string rodzaj, int uzyt_id)
        {
            return UsunPozycje(doksp_id, "p.poz_id = any(@p1)", poz_lista, uzyt_id);
        }

        public bool OdepnijWZOdPrzygotowania(int doksp_id, int dokmag_id, int uzyt_id, int sposob_podsumowania)
        {
            return UsunPozycje(doksp_id, "p.pozmag_id in (select pozmag_id from dokmag_pozycja where dokmag_id = @p1)", dokmag_id, uzyt_id);
        }

        /// <summary>
        /// Usuwa pozycje (warunek) z dokumentu w przygotowaniu (zdjęty stan wraca, wpis w pozycja_przyg_skasowana); ich WZ znów są do zafakturowania.
        /// </summary>
        private bool UsunPozycje(int doksp_id, string warunek, object wybor, int uzyt_id)
        {
            return (long)_polaczenie.ZwrocWartosc("with u as (delete from dokument_pozycja p using dokument d where d.dok_id = p.dok_id and d.dok_id = @p0 " +
                "and d.w_przygotowaniu = 'T' and " + warunek + " returning p.*, d.kontr_id, d.filia_id), m as (update dokument_magazynowy set doksp_id = null where doksp_id = @p0 " +
                "and dokmag_id in (select dokmag_id from dokmag_pozycja where pozmag_id in (select pozmag_id from u))), " + Skasowane + "from u) select count(*) from u",
                doksp_id, wybor, uzyt_id) > 0;
        }

        /// <summary>
        /// Dopisuje do dokumentu w przygotowaniu pozycję kosztu transportu (artykuł USL.TRANSPORT): cena w PLN przeliczona kursem dokumentu.
        /// </summary>
        public bool DopiszKosztTransportu(int doksp_id, int kontr_id, int uzyt_id, int sposob_podsumowania, decimal cena, decimal kurs, int nr_waluty, int nr_stawki_vat)
        {
            return _polaczenie.WykonajPolecenie("insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki) select d.dok_id, a.art_id, 1, " +
                "round(@p1 / coalesce(nullif(@p2, 0), 1), 2), @p3 from dokument d, artykul a where d.dok_id = @p0 and d.w_przygotowaniu = 'T' " +
                "and a.prefiks = 'USL' and a.indeks = 'TRANSPORT'", doksp_id, cena, kurs, nr_stawki_vat) > 0;
        }

        public void PrzypiszPozycjaPromocja(int poz_id, bool promocja, int uzyt_id)
        {
            _polaczenie.WykonajPolecenie("update dokument_pozycja set promocja = @p1 where poz_id = @p0", poz_id, promocja ? "T" : "N");
        }

        /// <summary>
        /// Czy dokument istnieje i wszystkie jego pozycje mają cenę większą od zera.
        /// </summary>
        public bool SprawdzCenyNaDokumencie(int doksp_id)
        {
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from dokument where dok_id = @p0) and not exists " +
                "(select 1 from dokument_pozycja where dok_id = @p0 and cena <= 0)", doksp_id);
        }

        /// <summary>
        /// Usuwa dokument w przygotowaniu (przy mm przygotowane MM, inaczej FA/PG); bez skasowac_pozycje tylko pusty. Jego WZ wracają do
        /// fakturowania, zdjęty stan wraca.
        /// </summary>
        public bool SkasujDokumentSpPrzygotowanie(int doksp_id, bool skasowac_pozycje, bool mm, int uzyt_id, int sposob_podsumowania, int filia_id)
        {
            return SkasujPrzygotowany(doksp_id, skasowac_pozycje, mm ? new[] { "MM" } : new[] { "FA", "PG" }, uzyt_id);
        }

        public bool SkasujDokumentSpPrzygotowanieBezPozycji(int docId)
        {
            return SkasujPrzygotowany(docId, false, new[] { "FA", "PG", "MM" }, 0);
        }

        /// <summary>
        /// Wpis usuniętych pozycji u (kolumny dokument_pozycja z kontr_id i filia_id dokumentu) w pozycja_przyg_skasowana, przez użytkownika @p2.
        /// </summary>
        private const string Skasowane = "l as (insert into pozycja_przyg_skasowana (poz_id, dok_id, kontr_id, filia_id, art_id, ilosc, cena, uzyt_id) " +
            "select poz_id, dok_id, kontr_id, filia_id, art_id, ilosc, cena, @p2 ";

        private bool SkasujPrzygotowany(int doksp_id, bool z_pozycjami, string[] typy, int uzyt_id)
        {
            return (long)_polaczenie.ZwrocWartosc("with d as (delete from dokument where dok_id = @p0 and w_przygotowaniu = 'T' and dok_id_korygowany is null and typ = any(@p3) " +
                "and (@p1 or not exists (select 1 from dokument_pozycja where dok_id = @p0)) returning *), u as (select p.*, d.kontr_id, d.filia_id from dokument_pozycja p " +
                "join d using (dok_id)), " + Skasowane + "from u) select count(*) from d", doksp_id, z_pozycjami, uzyt_id, typy) > 0;
        }

        /// <summary>
        /// Kontrahenci (kontr_id 0: wszyscy) z WZ do zafakturowania z dat od–do, po walutach: "kontr_id|skrot|nazwa|nr_waluty|liczba_wz|wartosc|czerwonych";
        /// rodzaj_kraj "K" krajowi (PL), "Z" zagraniczni, inny wszyscy.
        /// </summary>
        public string[] ZaladujFakturyDoWystawienia(int kontr_id, string rodzaj_kraj, System.DateTime data_od, System.DateTime data_do)
        {
            return (string[])_polaczenie.ZwrocWartosc("select array(select concat_ws('|', k.kontr_id, coalesce(k.skrot, ''), coalesce(k.nazwa, ''), m.nr_waluty, " +
                "count(distinct m.dokmag_id), coalesce(sum(p.ilosc * p.cena), 0)::numeric(12,2), count(distinct m.dokmag_id) filter (where " + Czerwona + ")) " +
                "from dokument_magazynowy m join kontrahent k on k.kontr_id = m.kontr_id left join dokmag_pozycja p on p.dokmag_id = m.dokmag_id and " + PozycjaWolna +
                " where " + WzDoFaktury + " and @p0 in (0, m.kontr_id) and m.data between @p2::date and @p3::date and case @p1 when 'K' then k.panstwo = 'PL' " +
                "when 'Z' then k.panstwo <> 'PL' else true end group by k.kontr_id, m.nr_waluty order by k.skrot, m.nr_waluty)", kontr_id, rodzaj_kraj ?? "", data_od, data_do);
        }

        /// <summary>
        /// WZ kontrahenta do zafakturowania w filii i magazynie (0: każdym) z wartością wolnych pozycji i znacznikiem czerwona;
        /// tylko_zprzeniesienia: tylko czerwone (z poprzednich miesięcy).
        /// </summary>
        public System.Data.DataTable ZaladujListeWZ(int kontr_id, int filia_id, bool tylko_zprzeniesienia, int nr_magazynu)
        {
            System.Data.DataTable t = _polaczenie.ZwrocTabele("select m.dokmag_id, m.numer, m.data, m.filia_id, m.nr_mag, m.nr_waluty, m.docelowo, m.uwagi, " +
                "(select coalesce(sum(p.ilosc * p.cena), 0) from dokmag_pozycja p where p.dokmag_id = m.dokmag_id and " + PozycjaWolna + ")::numeric(12,2) as wartosc, " + Czerwona +
                " as czerwona from dokument_magazynowy m where " + WzDoFaktury + " and m.kontr_id = @p0 and @p1 in (0, m.filia_id) and (not @p2 or " + Czerwona + ") " +
                "and @p3 in (0, m.nr_mag) order by m.data, m.dokmag_id", kontr_id, filia_id, tylko_zprzeniesienia, nr_magazynu);
            t.TableName = "WZ";
            return t;
        }

        /// <summary>
        /// Wolne pozycje WZ dokmag_id (0: wszystkich WZ kontrahenta do zafakturowania) z artykułem i znacznikiem czerwona.
        /// </summary>
        public System.Data.DataTable ZaladujPozycjeWZ(int kontr_id, int dokmag_id)
        {
            System.Data.DataTable t = _polaczenie.ZwrocTabele("select p.pozmag_id, p.dokmag_id, m.numer, p.art_id, a.prefiks, a.indeks, a.nazwa, p.ilosc, p.cena, " +
                "a.nr_stawki, p.ilosc * p.cena as wartosc, " + Czerwona + " as czerwona from dokmag_pozycja p join dokument_magazynowy m on m.dokmag_id = p.dokmag_id " +
                "join artykul a on a.art_id = p.art_id where " + WzDoFaktury + " and m.kontr_id = @p0 and @p1 in (0, m.dokmag_id) and " + PozycjaWolna +
                " order by m.data, p.dokmag_id, p.pozmag_id", kontr_id, dokmag_id);
            t.TableName = "PozycjeWZ";
            return t;
        }

        public string SprawdzDokSpDoUtworzenia(int[] lista)
        {
            return SprawdzWZ("select dokmag_id as id, dokmag_id from dokument_magazynowy", lista);
        }

        public string SprawdzDokSpDoUtworzeniaZPozycji(int[] lista_pozycji)
        {
            return SprawdzWZ("select pozmag_id as id, dokmag_id from dokmag_pozycja p where " + PozycjaWolna, lista_pozycji);
        }

        /// <summary>
        /// Czy z wybranych (zrodlo: id i jego WZ) powstanie jeden dokument sprzedaży: "" tak, inaczej powód
        /// (nie wszystkie są wolne na WZ do zafakturowania, różni kontrahenci, różne waluty).
        /// </summary>
        private string SprawdzWZ(string zrodlo, int[] lista)
        {
            return (string)_polaczenie.ZwrocWartosc("select case when count(m.dokmag_id) = 0 or count(m.dokmag_id) < count(*) then 'Nie wszystkie wybrane są na WZ do zafakturowania' " +
                "when count(distinct m.kontr_id) > 1 then 'Wybrane WZ są różnych kontrahentów' when count(distinct m.nr_waluty) > 1 then 'Wybrane WZ są w różnych walutach' " +
                "else '' end from (select distinct unnest(@p0) as id) l left join (" + zrodlo + ") w on w.id = l.id left join dokument_magazynowy m " +
                "on m.dokmag_id = w.dokmag_id and " + WzDoFaktury, lista);
        }

        public bool SprawdzWszystkieCzerwoneWZ(int[] lista)
        {
            return WszystkieCzerwone("m.dokmag_id = any(@p0)", lista);
        }

        public bool SprawdzWszystkieCzerwonePozWZ(int[] lista)
        {
            return WszystkieCzerwone("m.dokmag_id in (select dokmag_id from dokmag_pozycja where pozmag_id = any(@p0))", lista);
        }

        /// <summary>
        /// Czy są wybrane WZ i wszystkie są czerwone.
        /// </summary>
        private bool WszystkieCzerwone(string warunek, int[] lista)
        {
            return (bool)_polaczenie.ZwrocWartosc("select coalesce(bool_and(" + Czerwona + "), false) from dokument_magazynowy m where " + warunek, lista);
        }

        /// <summary>
        /// Wystawia dokument w przygotowaniu (FA/PG z pozycjami): numer z rejestru 'F' albo 'P', data dziś, data sprzedaży, kurs, kontrahent
        /// kontrId (0: bez zmiany), paragon oznaczony jako fiskalny, mpp jak u kontrahenta; wierzytelność na wartość brutto z terminem dokumentu (gdy nie późniejszy
        /// niż dziś: dziś plus dni sposobu płatności) i zlecenie wydruku (parametry wydruk_zf, PDF przy drukPdf "T"). Zwraca id dokumentu.
        /// </summary>
        public int WystawDokumentSp(int doksp_id_przyg, decimal kurs, int id_tabeli_kursu, int sposob_podsumowania, int uzyt_id, string stacja, string wydruk_zf,
            string drukPdf, System.DateTime data_sprzedazy, int kontrId)
        {
            object id = _polaczenie.ZwrocWartosc("with d as (update dokument set w_przygotowaniu = 'N', nr_dokumentu = nastepny_numer(case typ when 'PG' then 'P' else 'F' end, " +
                "filia_id), data = current_date, data_sprzedazy = @p7, kurs = @p1, id_tabeli_kursu = @p2, kontr_id = coalesce(nullif(@p8, 0), kontr_id), zmienil = @p3, " +
                "fiskalny = case when typ = 'PG' then 'T' else fiskalny end, mpp = case when (select mpp from procedury_vat_kontrahent where kontr_id = coalesce(nullif(@p8, 0), " +
                "dokument.kontr_id)) then 'T' else 'N' end, wydrukow = wydrukow + 1 where dok_id = @p0 and w_przygotowaniu = 'T' and typ in ('FA', 'PG') " +
                "and dok_id_korygowany is null and exists (select 1 from dokument_pozycja where dok_id = @p0) returning *), " +
                "w as (insert into wierzytelnosc (kontr_id, filia_id, nr_dokumentu, kwota, termin_platnosci, sposob_plat_id) select d.kontr_id, d.filia_id, d.nr_dokumentu, " +
                Brutto("dokument_pozycja") + " where p.dok_id = d.dok_id), case when d.termin_platnosci > current_date then d.termin_platnosci else current_date + coalesce(s.dni, 0) end, d.sposob_plat_id " +
                "from d left join sposob_platnosci s on s.sposob_plat_id = d.sposob_plat_id), " +
                "k as (insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, uzyt_id, pdf, parametry) select dok_id, typ, @p4, filia_id, @p3, " +
                "case when @p6 = 'T' then 'T' else 'N' end, @p5 from d) select dok_id from d",
                doksp_id_przyg, kurs, id_tabeli_kursu, uzyt_id, stacja, wydruk_zf, drukPdf, data_sprzedazy, kontrId);
            if (id == null)
                throw new Ogolne.Exceptions.BusinessLogicException(SprawszCzyDokumentJestJuzWystawiony(doksp_id_przyg) > 0
                    ? "Dokument jest już wystawiony." : "Nie ma dokumentu w przygotowaniu z pozycjami.");
            return (int)id;
        }

        /// <summary>
        /// Podzapytanie wartości brutto pozycji p z pozycje, bez warunku i nawiasu.
        /// </summary>
        internal static string Brutto(string pozycje)
        {
            return "(select sum(round(p.ilosc * p.cena * (100 + coalesce(v.procent, 0)) / 100, 2)) from " + pozycje + " p left join stawka_vat v on v.nr_stawki = p.nr_stawki";
        }

        /// <summary>
        /// Id dokumentu, gdy jest już wystawiony, inaczej 0.
        /// </summary>
        public int SprawszCzyDokumentJestJuzWystawiony(int doksp_id_przyg)
        {
            return (int)_polaczenie.ZwrocWartosc("select coalesce(max(dok_id), 0) from dokument where dok_id = @p0 and w_przygotowaniu = 'N'", doksp_id_przyg);
        }

        /// <summary>
        /// Anuluje wystawioną FA/PG o numerze kontrahenta (dokument_anulowany rodzaj_dok 3 z uwagami) i usuwa jej wierzytelność. Poza
        /// faktura_paragonowa (faktura do paragonu: towar zostaje sprzedany) anuluje też jej WZ i oddaje zdjęty stan; z utworz_rezerwacje
        /// towar z każdej WZ trafia na nową RZ (zarezerwowany). Zwraca id nowych RZ albo anulowanych WZ, null gdy nie anulowano; lokalizacjaZwroty:
        /// artykuły z WZ wracające na lokalizację zwrotów ich magazynu (bez rezerwacji).
        /// </summary>
        public int[] AnulujDokumentSp(int doksp_id_anul, string numer, int kontr_id, string uwagi, int sposob_podsumowania, int filia_id, int uzyt_id,
            bool utworz_rezerwacje, bool faktura_paragonowa, out MotoCls.LokalizacjaZwroty[] lokalizacjaZwroty)
        {
            int[] wynik = (int[])_polaczenie.ZwrocWartosc("with d as (insert into dokument_anulowany (rodzaj_dok, dok_id, uzyt_id, uwagi) select 3, dok_id, @p3, @p4 " +
                "from dokument where dok_id = @p0 and nr_dokumentu = @p1 and kontr_id = @p2 and w_przygotowaniu = 'N' and typ in ('FA', 'PG') on conflict do nothing returning dok_id), " +
                "w as (delete from wierzytelnosc where kontr_id = @p2 and nr_dokumentu = @p1 and exists (select 1 from d)), " +
                "p as (update dokument_pozycja set ze_stanu = 'N' where dok_id in (select dok_id from d) and not @p6), " +
                "z as (update dokument_magazynowy set status = 'A' where rodzaj = 'WZ' and status <> 'A' and not @p6 and (doksp_id in (select dok_id from d) or dokmag_id in " +
                "(select x.dokmag_id from dokmag_pozycja x join dokument_pozycja y on y.pozmag_id = x.pozmag_id where y.dok_id in (select dok_id from d))) returning *), " +
                "a as (insert into dokument_anulowany (rodzaj_dok, dok_id, uzyt_id, uwagi) select 1, dokmag_id, @p3, @p4 from z on conflict do nothing), " +
                "n as (select nextval(pg_get_serial_sequence('dokument_magazynowy', 'dokmag_id'))::int as id, z.* from z where @p5), " +
                "g as (insert into dokument_magazynowy (dokmag_id, rodzaj, numer, filia_id, nr_mag, kontr_id, uzyt_id, nr_waluty, kurs, docelowo) " +
                "select id, 'RZ', nastepny_numer('R', filia_id), filia_id, nr_mag, kontr_id, @p3, nr_waluty, kurs, docelowo from n), " +
                "q as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) select n.id, x.art_id, x.ilosc, x.cena from n join dokmag_pozycja x on x.dokmag_id = n.dokmag_id " +
                "returning *), " + Rezerwuj("select q.art_id, q.zest_id, n.nr_mag, q.ilosc from q join n on n.id = q.dokmag_id") +
                " select case when not exists (select 1 from d) then null when @p5 then array(select id from n order by id) else array(select dokmag_id from z order by 1) end",
                doksp_id_anul, numer, kontr_id, uzyt_id, uwagi, utworz_rezerwacje, faktura_paragonowa);
            System.Data.DataTable t = _polaczenie.ZwrocTabele("select p.art_id, sum(p.ilosc) as ilosc, coalesce(l.lok_id, 0) as lok_id, l.nazwa from dokument_pozycja p " +
                "join dokmag_pozycja x on x.pozmag_id = p.pozmag_id join dokument_magazynowy m on m.dokmag_id = x.dokmag_id left join lateral (select lok_id, nazwa " +
                "from lokalizacja where nr_mag = m.nr_mag and zwroty = 'T' order by lok_id limit 1) l on true where p.dok_id = @p0 and @p1 group by p.art_id, l.lok_id, l.nazwa " +
                "order by p.art_id", doksp_id_anul, wynik != null && !utworz_rezerwacje && !faktura_paragonowa);
            lokalizacjaZwroty = new MotoCls.LokalizacjaZwroty[t.Rows.Count];
            for (int i = 0; i < t.Rows.Count; i++)
                lokalizacjaZwroty[i] = new MotoCls.LokalizacjaZwroty
                {
                    ArtId = (int)t.Rows[i]["art_id"], Ilosc = (decimal)t.Rows[i]["ilosc"], LokalizacjaId = (int)t.Rows[i]["lok_id"], Nazwa = t.Rows[i]["nazwa"] as string
                };
            return wynik;
        }

        /// <summary>
        /// Wystawia jedną fakturę na nieanulowane, niezafakturowane RW (z pozycjami) kontrahenta w filii z dat od–do, ze sposobem płatności
        /// i datą sprzedaży data_do. Zwraca id faktury, 0 gdy nie ma takich RW.
        /// </summary>
        public int WystawZbiorczeRwR(System.DateTime data_od, System.DateTime data_do, int kontr_id, int nr_sposobu_platnosci, int uzyt_id, int sposob_podsumowania, int filia_id)
        {
            System.Data.DataRow rw = _polaczenie.ZwrocTabele("select array_agg(dokmag_id), min(nr_waluty) from dokument_magazynowy m where rodzaj = 'RW' and status <> 'A' " +
                "and doksp_id is null and kontr_id = @p0 and filia_id = @p1 and data between @p2::date and @p3::date and exists (select 1 from dokmag_pozycja " +
                "where dokmag_id = m.dokmag_id)", kontr_id, filia_id, data_od, data_do).Rows[0];
            if (rw.IsNull(0))
                return 0;
            int doksp_id = UtworzDokumentSpPrzygot('F', kontr_id, (int)rw[1], 1, 0, 0, nr_sposobu_platnosci, System.DateTime.MinValue, 'N', null, 'N', null, data_do,
                uzyt_id, 0, sposob_podsumowania, filia_id, null);
            Podepnij((int[])rw[0], new int[0], doksp_id, false, "RW");
            return WystawDokumentSp(doksp_id, 1, 0, sposob_podsumowania, uzyt_id, null, null, "N", data_do, 0);
        }

        #endregion

        #region Rezerwacje, zestawy, oczekujące

        /// <summary>
        /// Rezerwuje artykuł na otwartej RZ rez_id (w jej magazynie); gdy wolnego stanu (stan - stan_rezerwacji) brakuje, przy
        /// uzupelniaj_do_sprzedaznej tylko wolną część, inaczej nic. Brakująca ilość trafia do pozycji oczekujących kontrahenta RZ
        /// (rezerwacja_oczekujaca) i do sprzedaży utraconej (sprzedaz_utracona). sposob_podsumowania 1 dopisuje do pozycji tego artykułu.
        /// Zablokowany kontrahent tylko z odblokowanie_czasowe. Wynik "poz_id|ilosc pozycji|zarezerwowano|brak"; pusto bez rezerwacji.
        /// </summary>
        public string[] RezerwacjaArtykuluNaMagazynie(int art_id, int nr_magazynu, decimal ilosc, bool sprzedaz_utracona, bool rezerwacja_oczekujaca, int kontr_id, decimal cena,
            decimal cena_pln, int rez_id, int nr_waluty_rez, decimal rabat, char sztywna_cena, int uzyt_id, char docelowo, string zmieniona_nazwa, int filia_id, string uwagi,
            int sposob_podsumowania, bool odblokowanie_czasowe, bool uzupelniaj_do_sprzedaznej, decimal cena_bez_wyp, bool lada, decimal purchasePrice, bool drukujKodGTU)
        {
            return Zarezerwuj(art_id, ilosc, sprzedaz_utracona, rezerwacja_oczekujaca, cena, cena_pln, rez_id, rabat, RezZnak(sztywna_cena), uzyt_id, RezZnak(docelowo),
                zmieniona_nazwa, uwagi, sposob_podsumowania, odblokowanie_czasowe, uzupelniaj_do_sprzedaznej, cena_bez_wyp, lada, purchasePrice, drukujKodGTU, false, 0, 0);
        }

        /// <summary>
        /// Zmienia pozycję poz_id RZ z ilosc_przed (musi się zgadzać) na ilosc_po (zwiększenie jak w RezerwacjaArtykuluNaMagazynie) i jej ceny oraz opisy.
        /// </summary>
        public string[] AktualizujRezerwacjeArtykuluNaMagazynie(int art_id, int poz_id, int nr_magazynu, decimal ilosc_przed, decimal ilosc_po, int kontr_id, decimal cena,
            decimal cena_pln, string prefiks, int uzyt_id, int sposob_podsumowania, int filia_id, int rez_id, int nr_waluty_rez, decimal rabat, char sztywna_cena, char docelowo,
            string zmieniona_nazwa, string uwagi, bool zaloz_oczekujacy, bool sprzedaz_utracona, bool odblokowanie_czasowe, bool uzupelniaj_do_sprzedaznej, bool lada)
        {
            return Zarezerwuj(art_id, ilosc_po - ilosc_przed, sprzedaz_utracona, zaloz_oczekujacy, cena, cena_pln, rez_id, rabat, RezZnak(sztywna_cena), uzyt_id, RezZnak(docelowo),
                zmieniona_nazwa, uwagi, sposob_podsumowania, odblokowanie_czasowe, uzupelniaj_do_sprzedaznej, null, lada, -1, false, false, poz_id, ilosc_przed);
        }

        /// <summary>
        /// Rezerwuje zestaw art_id (pozycja z zest_id; rezerwuje składniki) w ilości kompletów, na które starcza wolnych składników.
        /// </summary>
        public string[] RezerwacjaZestawuNaMagazynie(int art_id, int nr_magazynu, decimal ilosc, int kontr_id, decimal cena, int rez_id, decimal rabat, char sztywna_cena,
            int uzyt_id, char docelowo, string zmieniona_nazwa, string uwagi, int sposob_podsumowania, bool odblokowanie_czasowe, int filia_id, bool drukujKodGTU)
        {
            return Zarezerwuj(art_id, ilosc, false, false, cena, null, rez_id, rabat, RezZnak(sztywna_cena), uzyt_id, RezZnak(docelowo), zmieniona_nazwa, uwagi,
                sposob_podsumowania, odblokowanie_czasowe, true, null, false, -1, drukujKodGTU, true, 0, 0);
        }

        public string[] AktualizujRezerwacjeZestawuNaMagazynie(int zest_id, int poz_id, int nr_magazynu, decimal ilosc_przed, decimal ilosc_po, int kontr_id, decimal cena_zbytu,
            string prefiks, int uzyt_id, int sposob_podsumowania, int filia_id, int rez_id, decimal rabat, char sztywna_cena, char docelowo, string zmieniona_nazwa, string uwagi,
            bool odblokowanie_czasowe, bool lada)
        {
            return Zarezerwuj(zest_id, ilosc_po - ilosc_przed, false, false, cena_zbytu, null, rez_id, rabat, RezZnak(sztywna_cena), uzyt_id, RezZnak(docelowo), zmieniona_nazwa,
                uwagi, sposob_podsumowania, odblokowanie_czasowe, true, null, lada, -1, false, true, poz_id, ilosc_przed);
        }

        /// <summary>
        /// Artykuł prefiks.indeks do otwartego koszyka kontrahenta w magazynie (nowego, gdy go nie ma; rez_id); cena &lt;= 0: cena kontrahenta kontr_id_cena.
        /// Pusto (rez_id 0), gdy artykułu nie ma.
        /// </summary>
        public string[] ImportujArtykulDoKoszyka(string prefiks, string indeks, decimal ilosc, string nazwa, decimal cena, decimal rabat, string docel, int uzyt_id, int kontr_id,
            int kontr_id_cena, int filia_id, decimal kurs, int nr_waluty, int nr_magazynu, int id_tabeli_kursu, int sposob_podsumowania, bool rezerwacja_oczekujaca,
            bool sprzedaz_utracona, bool odblokowanie_czasowe, out int rez_id, bool uzupelniajDoIlosciSprzedaznej, string uwagi)
        {
            rez_id = 0;
            string[] art = new SVArtykul().ZwrocArtykul(prefiks + "." + indeks, kontr_id_cena, nr_waluty, true, nr_magazynu, false)?.Split('|');
            if (art == null)
                return new string[0];
            rez_id = (int?)_polaczenie.ZwrocWartosc("select max(dokmag_id) from dokument_magazynowy where rodzaj = 'RZ' and koszyk = 'T' and status = 'N' " +
                "and kontr_id = @p0 and nr_mag = @p1", kontr_id, nr_magazynu) ?? NowaRezerwacja(filia_id, kontr_id, 'N', uzyt_id, kurs, nr_waluty, nr_magazynu, id_tabeli_kursu,
                ' ', false, true, null, 0, 0);
            if (cena <= 0)
                cena = decimal.Parse(art[6], System.Globalization.CultureInfo.InvariantCulture);
            return Zarezerwuj(int.Parse(art[0]), ilosc, sprzedaz_utracona, rezerwacja_oczekujaca, cena, cena * kurs, rez_id, rabat, "", uzyt_id, docel, nazwa, uwagi,
                sposob_podsumowania, odblokowanie_czasowe, uzupelniajDoIlosciSprzedaznej, null, false, -1, false, false, 0, 0);
        }

        /// <summary>
        /// Rezerwacja (albo zmiana ilości pozycji poz_id) artykułu lub zestawu na RZ; ilości zmieniają stan_rezerwacji magazynu RZ.
        /// </summary>
        private string[] Zarezerwuj(int art_id, decimal ilosc, bool utracona, bool oczekujaca, decimal cena, decimal? cena_pln, int rez_id, decimal rabat, string sztywna,
            int uzyt_id, string docelowo, string nazwa, string uwagi, int sposob, bool odblokowanie, bool uzupelniaj, decimal? cena_bez_wyp, bool lada, decimal cena_zakupu,
            bool gtu, bool zestaw, int poz_id, decimal ilosc_przed)
        {
            return RezWiersze("with a as (select a.art_id, a.prefiks || '.' || a.indeks as indeks, d.kontr_id, d.nr_mag, d.nr_waluty, d.filia_id, " +
                "coalesce((select min(case when @p20 then floor(v.w / z.ilosc) else v.w end) from (select x.art_id, x.ilosc from zestaw x where @p20 and x.zest_id = a.art_id " +
                "union all select a.art_id, 1 where not @p20) z, lateral (select greatest(coalesce((select s.stan - s.stan_rezerwacji from stan_magazynowy s " +
                "where s.art_id = z.art_id and s.nr_mag = d.nr_mag), 0), 0) as w) v), 0) as wolne " +
                "from artykul a join dokument_magazynowy d on d.dokmag_id = @p6 and d.rodzaj = 'RZ' and d.status = 'N' where a.art_id = @p0 " +
                "and (@p14 or not exists (select 1 from kontrahent where kontr_id = d.kontr_id and blokada = 'T')) " +
                "and (@p21 = 0 or exists (select 1 from dokmag_pozycja where pozmag_id = @p21 and dokmag_id = @p6 and ilosc = @p22))), " +
                "i as (select *, case when @p1 <= 0 then @p1 when wolne >= @p1 or @p15 then least(@p1, wolne) else 0 end as rez from a), " +
                "e as (update dokmag_pozycja p set ilosc = p.ilosc + i.rez, cena = @p4, cena_pln = @p5, rabat = @p7, sztywna_cena = coalesce(nullif(trim(@p8), ''), 'N'), " +
                "docelowo = nullif(trim(@p10), ''), nazwa = @p11, uwagi = @p12, lada = @p17, zmienil = @p9 from i where p.pozmag_id = coalesce(nullif(@p21, 0), " +
                "(select min(pozmag_id) from dokmag_pozycja where @p13 = 1 and i.rez > 0 and dokmag_id = @p6 and art_id = @p0 and (zest_id is null) <> @p20)) " +
                "returning p.pozmag_id, p.ilosc), " +
                "n as (insert into dokmag_pozycja (dokmag_id, art_id, zest_id, ilosc, cena, cena_pln, rabat, sztywna_cena, docelowo, nazwa, uwagi, lada, zmienil, " +
                "cena_bez_wyp, cena_zakupu, drukuj_gtu) select @p6, @p0, case when @p20 then @p0 end, rez, @p4, @p5, @p7, coalesce(nullif(trim(@p8), ''), 'N'), " +
                "nullif(trim(@p10), ''), @p11, @p12, @p17, @p9, @p16, case when @p18 > 0 then @p18 end, @p19 from i where rez > 0 and not exists (select 1 from e) " +
                "returning pozmag_id, ilosc), " +
                "o as (insert into pozycja_oczekujaca (kontr_id, indeks, ilosc, cena, nr_waluty, uzyt_id, art_id, dokmag_id, nr_mag, filia_id, uwagi) " +
                "select kontr_id, indeks, @p1 - rez, @p4, nr_waluty, @p9, @p0, @p6, nr_mag, filia_id, @p12 from i where @p3 and @p1 > rez), " +
                "u as (insert into utracona_sprzedaz (art_id, ilosc, kontr_id, uzyt_id) select @p0, @p1 - rez, kontr_id, @p9 from i where @p2 and @p1 > rez), " +
                Rezerwuj("select @p0 as art_id, case when @p20 then @p0 end as zest_id, nr_mag, rez as ilosc from i where rez <> 0") +
                " select concat_ws('|', coalesce((select pozmag_id from e), (select pozmag_id from n), 0), coalesce((select ilosc from e), (select ilosc from n), 0), " +
                "rez, greatest(@p1 - rez, 0)) from i", art_id, ilosc, utracona, oczekujaca, cena, cena_pln, rez_id, rabat, sztywna, uzyt_id, docelowo, nazwa, uwagi, sposob,
                odblokowanie, uzupelniaj, cena_bez_wyp, lada ? "T" : "N", cena_zakupu, gtu ? "T" : "N", zestaw, poz_id, ilosc_przed);
        }

        /// <summary>
        /// CTE "r": zmienia stan_rezerwacji o ilości z zapytania (art_id, zest_id, nr_mag, ilosc); pozycja zestawu (zest_id) zmienia stany jego składników.
        /// </summary>
        internal static string Rezerwuj(string pozycje)
        {
            return "r as (insert into stan_magazynowy (art_id, nr_mag, stan_rezerwacji) select coalesce(z.art_id, p.art_id), p.nr_mag, sum(p.ilosc * coalesce(z.ilosc, 1)) " +
                "from (" + pozycje + ") p left join zestaw z on z.zest_id = p.zest_id group by 1, 2 " +
                "on conflict (art_id, nr_mag) do update set stan_rezerwacji = stan_magazynowy.stan_rezerwacji + excluded.stan_rezerwacji)";
        }

        private static string RezZnak(char znak)
        {
            return znak.ToString().Trim('\0');
        }

        private string[] RezWiersze(string sql, params object[] parametry)
        {
            System.Data.DataTable t = _polaczenie.ZwrocTabele(sql, parametry);
            string[] wiersze = new string[t.Rows.Count];
            for (int i = 0; i < wiersze.Length; i++)
                wiersze[i] = System.Convert.ToString(t.Rows[i][0]);
            return wiersze;
        }

        /// <summary>
        /// Zdejmuje z pozycji otwartych RZ ilości z listy "pozmag_id|ilosc" (pusta, 0 albo cała: usuwa pozycję) i z ich rezerwacji;
        /// przy aktualizuj_oczekujace ocenia potem pozycje oczekujące filii (AnalizujStatusOczekujacych).
        /// </summary>
        public bool UsunRezerwacjeArtykuluNaMagazynie(string[] lista_artykulow, int uzyt_id, int sposob_podsumowania, int filia_id, bool aktualizuj_oczekujace)
        {
            bool usunieto = RezUsun(lista_artykulow, 0, uzyt_id);
            if (aktualizuj_oczekujace)
                AnalizujStatusOczekujacych(filia_id);
            return usunieto;
        }

        /// <summary>
        /// Zdejmuje ilosc z pozycji poz_id RZ rez_id i z powiązanej pozycji regeneracji poz_id_reg.
        /// </summary>
        public bool UsunPozycjeZRezerwacji(int art_id, int poz_id, int nr_magazynu, decimal ilosc, int uzyt_id, int sposob_podsumowania, int rez_id, int filia_id, int poz_id_reg)
        {
            return RezUsun(new[] { poz_id + "|" + ilosc, poz_id_reg + "|" + ilosc }, rez_id, uzyt_id);
        }

        public bool UsunPozycjeZestawZRezerwacji(int zest_id, int poz_id, int nr_magazynu, decimal ilosc, int uzyt_id, int sposob_podsumowania, int rez_id, int filia_id)
        {
            return RezUsun(new[] { poz_id + "|" + ilosc }, rez_id, uzyt_id);
        }

        private bool RezUsun(string[] lista, int rez_id, int uzyt_id)
        {
            return System.Convert.ToInt32(_polaczenie.ZwrocWartosc("with b as (select split_part(r, '|', 1)::int as id, " +
                "coalesce(nullif(replace(split_part(r, '|', 2), ',', '.'), '')::numeric, 0) as ilosc from unnest(@p0::text[]) r), " +
                "p as (select p.pozmag_id, p.art_id, p.zest_id, d.nr_mag, p.ilosc, case when b.ilosc <= 0 or b.ilosc >= p.ilosc then p.ilosc else b.ilosc end as zdejmij " +
                "from b join dokmag_pozycja p on p.pozmag_id = b.id join dokument_magazynowy d on d.dokmag_id = p.dokmag_id " +
                "where d.rodzaj = 'RZ' and d.status = 'N' and @p1 in (0, d.dokmag_id)), " +
                "x as (delete from dokmag_pozycja where pozmag_id in (select pozmag_id from p where zdejmij = ilosc)), " +
                "y as (update dokmag_pozycja z set ilosc = z.ilosc - p.zdejmij, zmienil = @p2 from p where z.pozmag_id = p.pozmag_id and p.zdejmij < p.ilosc), " +
                Rezerwuj("select art_id, zest_id, nr_mag, -zdejmij as ilosc from p") + " select count(*) from p", lista ?? new string[0], rez_id, uzyt_id)) > 0;
        }

        public bool OznaczRegIdNaPozycji(int poz_id, int poz_id_reg)
        {
            return _polaczenie.WykonajPolecenie("update dokmag_pozycja set poz_id_reg = @p1 where pozmag_id = @p0", poz_id, poz_id_reg) > 0;
        }

        /// <summary>
        /// Nowa rezerwacja RZ kontrahenta (numer z rejestru R); -1 gdy kontrahenta nie ma.
        /// </summary>
        public int UtworzNowaRezerwacje(int filia_id, int kontr_id, char drukowanie_uwag, int uzyt_id, decimal kurs, int nr_waluty, int nr_magazynu, int id_tabeli_kursu,
            char docelowo, bool odbiorOsobisty)
        {
            return NowaRezerwacja(filia_id, kontr_id, drukowanie_uwag, uzyt_id, kurs, nr_waluty, nr_magazynu, id_tabeli_kursu, docelowo, odbiorOsobisty, false, null, 0, 0);
        }

        /// <summary>
        /// Nowa RZ; koszyk: rezerwacja w koszyku (koszyk 'T', numer z rejestru T) z trasą odbioru, dostawą i trasą (0 - brak).
        /// </summary>
        internal int NowaRezerwacja(int filia_id, int kontr_id, char drukowanie_uwag, int uzyt_id, decimal kurs, int nr_waluty, int nr_magazynu, int id_tabeli_kursu,
            char docelowo, bool odbiorOsobisty, bool koszyk, string trasa, int dostawaId, int trasaId)
        {
            return (int?)_polaczenie.ZwrocWartosc("insert into dokument_magazynowy (rodzaj, numer, koszyk, filia_id, kontr_id, drukowanie_uwag, uzyt_id, kurs, nr_waluty, " +
                "nr_mag, id_tabeli_kursu, docelowo, odbior_osobisty, trasa_odbior, dost_id, tr_id) select 'RZ', nastepny_numer(case when @p10 then 'T' else 'R' end, @p0), " +
                "case when @p10 then 'T' else 'N' end, @p0, kontr_id, coalesce(nullif(trim(@p2), ''), 'N'), @p3, @p4, @p5, @p6, @p7, nullif(trim(@p8), ''), " +
                "case when @p9 then 'T' else 'N' end, @p11, nullif(@p12, 0), nullif(@p13, 0) from kontrahent where kontr_id = @p1 returning dokmag_id",
                filia_id, kontr_id, RezZnak(drukowanie_uwag), uzyt_id, kurs, nr_waluty, nr_magazynu, id_tabeli_kursu, RezZnak(docelowo), odbiorOsobisty, koszyk, trasa,
                dostawaId, trasaId) ?? -1;
        }

        /// <summary>
        /// Anuluje otwartą RZ albo RZO (status 'A', wpisy w dokument_anulowany z rodzaj_dok 4 i w dokmag_skasowany) i zwalnia jej rezerwacje; przy oczekujace usuwa jej pozycje oczekujące.
        /// </summary>
        public bool SkasujRezerwacje(int dokmag_id, int uzyt_id, int sposob_podsumowania, int filia_id, bool oczekujace)
        {
            return _polaczenie.WykonajPolecenie("with d as (update dokument_magazynowy set status = 'A', zmienil = @p1 where dokmag_id = @p0 and rodzaj in ('RZ', 'RZO') " +
                "and status = 'N' returning *), " + Rezerwuj("select p.art_id, p.zest_id, d.nr_mag, -p.ilosc as ilosc from dokmag_pozycja p join d using (dokmag_id)") +
                ", o as (delete from pozycja_oczekujaca where @p2 and dokmag_id in (select dokmag_id from d)) " +
                ", s as (insert into dokmag_skasowany (dokmag_id, rodzaj, numer, data, kontr_id, filia_id, wartosc, uzyt_id) select dokmag_id, rodzaj, numer, data, kontr_id, " +
                "filia_id, (select coalesce(sum(ilosc * cena), 0) from dokmag_pozycja p where p.dokmag_id = d.dokmag_id), @p1 from d) " +
                "insert into dokument_anulowany (rodzaj_dok, dok_id, uzyt_id) select 4, dokmag_id, @p1 from d", dokmag_id, uzyt_id, oczekujace) > 0;
        }

        /// <summary>
        /// Rozdziela otwartą RZ na nowe WZ, po jednej na każde docelowo pozycji (albo RZ), z priorytetem priorytetId: przenosi na nie pozycje,
        /// zwalnia rezerwacje i zamyka RZ (status 'Z'). Wynik: "dokmag_id|numer|docelowo" nowych WZ; pusto dla RZ bez pozycji.
        /// </summary>
        public string[] RozdzielRezerwacje(int rez_id, int uzyt_id, int sposob_podsumowania, int priorytetId)
        {
            return RezWiersze("with d as (update dokument_magazynowy set status = 'Z', zmienil = @p1 where dokmag_id = @p0 and rodzaj = 'RZ' and status = 'N' " +
                "and exists (select 1 from dokmag_pozycja where dokmag_id = @p0) returning *), " +
                "g as (select distinct coalesce(p.docelowo, d.docelowo) as docelowo from dokmag_pozycja p join d using (dokmag_id)), " +
                "n as (insert into dokument_magazynowy (rodzaj, numer, filia_id, nr_mag, kontr_id, uzyt_id, nr_waluty, kurs, docelowo, uwagi, drukowanie_uwag, " +
                "odbior_osobisty, trasa_odbior, dost_id, tr_id, priorytet_id, dokmag_id_zrodlowy) select 'WZ', nastepny_numer('WZ', d.filia_id), d.filia_id, d.nr_mag, " +
                "d.kontr_id, @p1, d.nr_waluty, d.kurs, g.docelowo, d.uwagi, d.drukowanie_uwag, d.odbior_osobisty, d.trasa_odbior, d.dost_id, d.tr_id, " +
                "(select priorytet_id from priorytet_wz where priorytet_id = @p2), d.dokmag_id from d, g returning dokmag_id, numer, docelowo), " +
                "u as (update dokmag_pozycja p set dokmag_id = n.dokmag_id, zmienil = @p1 from d, n where p.dokmag_id = d.dokmag_id " +
                "and n.docelowo is not distinct from coalesce(p.docelowo, d.docelowo)), " +
                Rezerwuj("select p.art_id, p.zest_id, d.nr_mag, -p.ilosc as ilosc from dokmag_pozycja p join d using (dokmag_id)") +
                " select concat_ws('|', dokmag_id, numer, coalesce(docelowo, '')) from n order by dokmag_id", rez_id, uzyt_id, priorytetId);
        }

        /// <summary>
        /// Zamyka (status 'Z') otwartą rezerwację ze sklepu internetowego (z external_id) i zwalnia jej rezerwacje.
        /// </summary>
        public bool ZamknijRezerwacjeInternetowa(int dokmag_id, int uzyt_id)
        {
            return System.Convert.ToInt32(_polaczenie.ZwrocWartosc("with d as (update dokument_magazynowy set status = 'Z', zmienil = @p1 where dokmag_id = @p0 " +
                "and rodzaj = 'RZ' and status = 'N' and external_id is not null returning dokmag_id, nr_mag), " +
                Rezerwuj("select p.art_id, p.zest_id, d.nr_mag, -p.ilosc as ilosc from dokmag_pozycja p join d using (dokmag_id)") + " select count(*) from d",
                dokmag_id, uzyt_id)) > 0;
        }

        public void UsunRZ_JezeliPusta(int rez_id)
        {
            RezUsunPuste(new[] { rez_id });
        }

        /// <summary>
        /// Usuwa otwarte RZ z listy, które nie mają pozycji ani pozycji oczekujących.
        /// </summary>
        private void RezUsunPuste(int[] lista)
        {
            _polaczenie.WykonajPolecenie("delete from dokument_magazynowy d where dokmag_id = any(@p0) and rodzaj = 'RZ' and status = 'N' " +
                "and not exists (select 1 from dokmag_pozycja where dokmag_id = d.dokmag_id) and not exists (select 1 from pozycja_oczekujaca where dokmag_id = d.dokmag_id)", lista);
        }

        /// <summary>
        /// Trasa odbioru rezerwacji ("" bez trasy); null gdy RZ nie ma.
        /// </summary>
        public string ZwrocTraseRezerwacji(int rezerwacjaId)
        {
            return (string)_polaczenie.ZwrocWartosc("select coalesce(trasa_odbior, '') from dokument_magazynowy where dokmag_id = @p0 and rodzaj = 'RZ'", rezerwacjaId);
        }

        /// <summary>
        /// Oznacza RZ jako wysłaną mailem (wyslana_mailem 'T'); nic nie wysyła.
        /// </summary>
        public bool OznaczRezerwacjaWyslanaMailem(int dokmag_id)
        {
            return _polaczenie.WykonajPolecenie("update dokument_magazynowy set wyslana_mailem = 'T' where dokmag_id = @p0 and rodzaj = 'RZ'", dokmag_id) > 0;
        }

        /// <summary>
        /// Otwarte RZ (tabela "RZ", z wartością) kontrahenta i magazynu (0: każdy): specjalne albo zwykłe.
        /// </summary>
        public System.Data.DataTable ZaladujListeRZ(int kontr_id, bool specjalne, int nr_magazynu)
        {
            System.Data.DataTable t = _polaczenie.ZwrocTabele("select d.*, k.skrot, (select coalesce(sum(p.ilosc * p.cena), 0) from dokmag_pozycja p where p.dokmag_id = d.dokmag_id) as wartosc " +
                "from dokument_magazynowy d left join kontrahent k on k.kontr_id = d.kontr_id where d.rodzaj = 'RZ' and d.status = 'N' and @p0 in (0, d.kontr_id) " +
                "and d.specjalna = case when @p1 then 'T' else 'N' end and @p2 in (0, d.nr_mag) order by d.dokmag_id", kontr_id, specjalne, nr_magazynu);
            t.TableName = "RZ";
            return t;
        }

        /// <summary>
        /// Pozycje (tabela "PozycjeRZ") otwartej RZ dokmag_id, a przy 0 wszystkich otwartych RZ kontrahenta, specjalnych albo zwykłych.
        /// </summary>
        public System.Data.DataTable ZaladujPozycjeRZ(int kontr_id, bool specjalne, int dokmag_id)
        {
            System.Data.DataTable t = _polaczenie.ZwrocTabele("select p.*, a.prefiks, a.indeks, a.nazwa as nazwa_art, d.numer, d.nr_mag from dokmag_pozycja p " +
                "join dokument_magazynowy d using (dokmag_id) join artykul a on a.art_id = p.art_id where d.rodzaj = 'RZ' and d.status = 'N' " +
                "and (d.dokmag_id = @p2 or @p2 = 0 and d.kontr_id = @p0 and d.specjalna = case when @p1 then 'T' else 'N' end) order by p.pozmag_id",
                kontr_id, specjalne, dokmag_id);
            t.TableName = "PozycjeRZ";
            return t;
        }

        /// <summary>
        /// Przenosi pozycje i pozycje oczekujące otwartych RZ z listy na otwartą RZ rez_id_docel (0: nową z danymi z parametrów); puste RZ usuwa.
        /// </summary>
        public bool PrzeniesRZNaRZ(int[] lista_rez_id, int uzyt_id, int sposob_podsumowania, int filia_id, int kontr_id, decimal kurs, int nr_waluty, int nr_magazynu, int rez_id_docel)
        {
            return RezPrzenies(true, lista_rez_id, uzyt_id, filia_id, kontr_id, kurs, nr_waluty, nr_magazynu, rez_id_docel);
        }

        /// <summary>
        /// Przenosi pozycje (pozmag_id) otwartych RZ na RZ rez_id_docel jak PrzeniesRZNaRZ.
        /// </summary>
        public bool PrzeniesPozNaRZ(int[] lista_poz_id, int uzyt_id, int sposob_podsumowania, int filia_id, int kontr_id, decimal kurs, int nr_waluty, int nr_magazynu, int rez_id_docel)
        {
            return RezPrzenies(false, lista_poz_id, uzyt_id, filia_id, kontr_id, kurs, nr_waluty, nr_magazynu, rez_id_docel);
        }

        /// <summary>
        /// Przenosi pozycje RZ (calaRZ: wszystkie pozycje i oczekujące RZ z listy, inaczej pozycje z listy) z rezerwacjami w magazynie RZ docelowej.
        /// </summary>
        private bool RezPrzenies(bool calaRZ, int[] lista, int uzyt_id, int filia_id, int kontr_id, decimal kurs, int nr_waluty, int nr_magazynu, int rez_id_docel)
        {
            int docel = rez_id_docel > 0 ? rez_id_docel : NowaRezerwacja(filia_id, kontr_id, 'N', uzyt_id, kurs, nr_waluty, nr_magazynu, 0, ' ', false, false, null, 0, 0);
            int[] zrodla = System.Array.ConvertAll(RezWiersze("with t as (select dokmag_id, nr_mag, kontr_id from dokument_magazynowy where dokmag_id = @p1 and rodzaj = 'RZ' and status = 'N'), " +
                "p as (select p.pozmag_id, p.dokmag_id, p.art_id, p.zest_id, p.ilosc, d.nr_mag from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) " +
                "where (case when @p3 then p.dokmag_id else p.pozmag_id end) = any(@p0) and d.rodzaj = 'RZ' and d.status = 'N' and d.dokmag_id <> @p1 and exists (select 1 from t)), " +
                "u as (update dokmag_pozycja x set dokmag_id = t.dokmag_id, zmienil = @p2 from t where x.pozmag_id in (select pozmag_id from p)), " +
                "o as (update pozycja_oczekujaca o set dokmag_id = t.dokmag_id, kontr_id = t.kontr_id from t where @p3 and o.dokmag_id = any(@p0) and o.dokmag_id <> t.dokmag_id), " +
                Rezerwuj("select art_id, zest_id, nr_mag, -ilosc as ilosc from p union all select p.art_id, p.zest_id, t.nr_mag, p.ilosc from p, t") +
                " select distinct dokmag_id from p", lista ?? new int[0], docel, uzyt_id, calaRZ), int.Parse);
            int[] puste = calaRZ ? lista ?? new int[0] : zrodla;
            System.Array.Resize(ref puste, puste.Length + 1);
            puste[puste.Length - 1] = rez_id_docel > 0 ? 0 : docel;
            RezUsunPuste(puste);
            return zrodla.Length > 0;
        }

        /// <summary>
        /// Ocenia pozycje oczekujące filii: dostepna 'T', gdy wolny stan ich magazynu pokrywa je (w kolejności założenia). True, gdy któraś jest dostępna.
        /// </summary>
        public bool AnalizujStatusOczekujacych(int filia_id)
        {
            return System.Convert.ToInt32(_polaczenie.ZwrocWartosc("with v as (select o.poz_id, sum(o.ilosc) over (partition by o.art_id, o.nr_mag order by o.poz_id) " +
                "<= coalesce(s.stan - s.stan_rezerwacji, 0) as jest from pozycja_oczekujaca o left join stan_magazynowy s on s.art_id = o.art_id and s.nr_mag = o.nr_mag " +
                "where o.filia_id = @p0), u as (update pozycja_oczekujaca o set dostepna = case when v.jest then 'T' else 'N' end from v where o.poz_id = v.poz_id " +
                "returning o.dostepna) select count(*) from u where dostepna = 'T'", filia_id)) > 0;
        }

        /// <summary>
        /// Czy kontrahent ma pozycję oczekującą artykułu.
        /// </summary>
        public bool SprawdzOczekujace(int kontr_id, int art_id)
        {
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from pozycja_oczekujaca where kontr_id = @p0 and art_id = @p1)", kontr_id, art_id);
        }

        public bool PrzypiszUwagiDoOczekujacych(int[] lista_pozid, string uwagi, bool specjalna)
        {
            return _polaczenie.WykonajPolecenie("update pozycja_oczekujaca set uwagi = @p1, specjalna = case when @p2 then 'T' else 'N' end where poz_id = any(@p0)",
                lista_pozid ?? new int[0], uwagi, specjalna) > 0;
        }

        /// <summary>
        /// Pozycje oczekujące kontrahenta z zamówienia (wiersze "art_id|ilosc|cena", bez ceny: cena zbytu) na nowej RZO filii (numer z rejestru RZO,
        /// magazyn główny filii); sposob_podsumowania 1 dopisuje je do ostatniej otwartej RZO kontrahenta w filii. False, gdy nic nie dopisano.
        /// </summary>
        public bool UtworzRZO_Z_Zamowienia(string[] lista, int kontr_id, int uzyt_id, int sposob_podsumowania, int filia_id)
        {
            return _polaczenie.WykonajPolecenie("with a as (select b.*, a.prefiks || '.' || a.indeks as indeks, a.cena_zbytu from (select split_part(r, '|', 1)::int as art_id, " +
                "replace(split_part(r, '|', 2), ',', '.')::numeric as ilosc, nullif(replace(split_part(r, '|', 3), ',', '.'), '')::numeric as cena from unnest(@p0::text[]) r) b " +
                "join artykul a on a.art_id = b.art_id where b.ilosc > 0), " +
                "s as (select dokmag_id, nr_mag from dokument_magazynowy where @p3 = 1 and rodzaj = 'RZO' and status = 'N' and kontr_id = @p1 and filia_id = @p4 " +
                "order by dokmag_id desc limit 1), " +
                "n as (insert into dokument_magazynowy (rodzaj, numer, filia_id, nr_mag, kontr_id, uzyt_id, nr_waluty) select 'RZO', nastepny_numer('RZO', @p4), @p4, " +
                "(select nr_mag from magazyn where filia_id = @p4 order by glowny desc, nr_mag limit 1), kontr_id, @p2, nr_waluty from kontrahent where kontr_id = @p1 " +
                "and exists (select 1 from a) and not exists (select 1 from s) returning dokmag_id, nr_mag, nr_waluty), " +
                "d as (select n.* from n union all select s.*, (select nr_waluty from kontrahent where kontr_id = @p1) from s) " +
                "insert into pozycja_oczekujaca (kontr_id, indeks, ilosc, cena, nr_waluty, uzyt_id, art_id, dokmag_id, nr_mag, filia_id) " +
                "select @p1, a.indeks, a.ilosc, coalesce(a.cena, a.cena_zbytu), d.nr_waluty, @p2, a.art_id, d.dokmag_id, d.nr_mag, @p4 from a, d",
                lista ?? new string[0], kontr_id, uzyt_id, sposob_podsumowania, filia_id) > 0;
        }

        /// <summary>
        /// Sprzedaż utracona artykułu (tabela "SprzedazUtracona") z kontrahentem i użytkownikiem, najnowsza najpierw.
        /// </summary>
        public System.Data.DataTable ZwrocSprzedazUtracona(int artId)
        {
            System.Data.DataTable t = _polaczenie.ZwrocTabele("select u.*, k.skrot, z.login from utracona_sprzedaz u left join kontrahent k on k.kontr_id = u.kontr_id " +
                "left join uzytkownik z on z.uzyt_id = u.uzyt_id where u.art_id = @p0 order by u.data desc", artId);
            t.TableName = "SprzedazUtracona";
            return t;
        }

        #endregion

        #region Proformy, noty, raporty, remanent i wydruki zbiorcze

        /// <summary>
        /// Nagłówek nowej proformy (numer z rejestru 'PF'): @p0 filia, @p1 kontrahent, @p2 waluta, @p3 kurs, @p4 tabela kursów, @p5 użytkownik,
        /// @p6 uwagi; filia f i warunek utworzenia daje źródło dopisane po "from".
        /// </summary>
        private const string NowaProforma = "insert into dokument (kontr_id, nr_dokumentu, typ, nr_waluty, kurs, id_tabeli, filia_id, uzyt_id, uwagi) " +
            "select @p1, nastepny_numer('PF', f), 'PF', @p2, @p3, @p4, f, @p5, @p6 from ";

        /// <summary>
        /// Proforma (jeszcze istniejąca @p7 albo nowa, gdy @p7 &lt;= 0) w CTE d; nowa w filii f ze źródła.
        /// </summary>
        private const string ProformaDocelowa = "n as (" + NowaProforma + "{0} returning dok_id), " +
            "d as (select dok_id from n union all select dok_id from dokument where dok_id = @p7 and typ = 'PF'), ";

        public int UtworzNowaProforme(int filia_id, int kontr_id, int uzyt_id, decimal kurs, int nr_waluty, int id_tabeli_kursu)
        {
            return (int)_polaczenie.ZwrocWartosc(NowaProforma + "(select @p0::int as f) z returning dok_id", filia_id, kontr_id, nr_waluty, kurs, id_tabeli_kursu, uzyt_id, null);
        }

        /// <summary>
        /// Pozycja proformy (cena po rabacie, rabat w %, zmieniona_nazwa drukowana zamiast nazwy artykułu); przy proforma dokument musi
        /// być proformą. Zwraca poz_id, -1 gdy nie ma dokumentu.
        /// </summary>
        public int NowaPozycjaProformyPlus(int doksp_id, int art_id, int kontr_id, int uzyt_id, decimal ilosc, decimal cena, decimal rabat, int nr_stawki_vat, int nr_waluty,
            int nr_magazynu, string zmieniona_nazwa, int sposob_podsumowania, char sztywna_cena, bool proforma, char docelowo)
        {
            return (int?)_polaczenie.ZwrocWartosc("insert into dokument_pozycja (dok_id, art_id, ilosc, cena, rabat, nr_stawki, nazwa, sztywna_cena) " +
                "select dok_id, @p1, @p2, @p3, @p4, @p5, nullif(@p6, ''), @p7 from dokument where dok_id = @p0 and (typ = 'PF' or not @p8) returning poz_id",
                doksp_id, art_id, ilosc, cena, rabat, nr_stawki_vat, zmieniona_nazwa, sztywna_cena == 'T' ? "T" : "N", proforma) ?? -1;
        }

        /// <summary>
        /// Usuwa pozycje proformy; wiersze poz_lista zaczynają się od poz_id ("poz_id[|…]"). False, gdy żadna nie była jej pozycją.
        /// </summary>
        public bool SkasujPozycjeProformyPlus(string[] poz_lista, int doksp_id, int sposob_podsumowania, int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie("delete from dokument_pozycja p using dokument d where d.dok_id = p.dok_id and d.dok_id = @p0 and d.typ = 'PF' " +
                "and p.poz_id::text in (select split_part(x, '|', 1) from unnest(@p1::text[]) x)", doksp_id, poz_lista ?? new string[0]) > 0;
        }

        /// <summary>
        /// Proforma dla kontrahenta z pozycjami faktury lub paragonu doksp_id_przyg (także przygotowanego), uwagi: numer_fa.
        /// False, gdy to nie faktura ani paragon.
        /// </summary>
        public bool UtworzProformeZFakturyLubParagonu(int doksp_id_przyg, int kontr_id, int nr_waluty, decimal kurs, int id_tabeli_kursu, string numer_fa, int uzyt_id,
            int sposob_podsumowania, int filia_id)
        {
            return (long)_polaczenie.ZwrocWartosc("with n as (" + NowaProforma + "(select @p0::int as f from dokument where dok_id = @p7 and typ in ('FA', 'PG')) z returning dok_id), " +
                "p as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki, rabat, nazwa, sztywna_cena) " +
                "select n.dok_id, p.art_id, p.ilosc, p.cena, p.nr_stawki, p.rabat, p.nazwa, p.sztywna_cena from n, dokument_pozycja p where p.dok_id = @p7) select count(*) from n",
                filia_id, kontr_id, nr_waluty, kurs, id_tabeli_kursu, uzyt_id, numer_fa, doksp_id_przyg) > 0;
        }

        /// <summary>
        /// Jedna proforma z pozycjami rezerwacji RZ z listy (stawka VAT artykułu), uwagi: numer_rz. False, gdy któraś z listy nie jest RZ.
        /// </summary>
        public bool UtworzProformeZRezerwacji(int[] lista_rez_id, int kontr_id, int nr_waluty, decimal kurs, int id_tabeli_kursu, string numer_rz, int uzyt_id,
            int sposob_podsumowania, int filia_id)
        {
            return (long)_polaczenie.ZwrocWartosc("with n as (" + NowaProforma + "(select @p0::int as f from dokument_magazynowy where dokmag_id = any(@p7) and rodzaj = 'RZ' " +
                "having count(*) = cardinality(@p7) and count(*) > 0) z returning dok_id), p as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki) " +
                "select n.dok_id, p.art_id, p.ilosc, p.cena, a.nr_stawki from n, dokmag_pozycja p join artykul a on a.art_id = p.art_id where p.dokmag_id = any(@p7)) " +
                "select count(*) from n", filia_id, kontr_id, nr_waluty, kurs, id_tabeli_kursu, uzyt_id, numer_rz, lista_rez_id ?? new int[0]) > 0;
        }

        /// <summary>
        /// Dopisuje do proformy doksp_id_prof pozycje dokumentu magazynowego dokmag_id (stawka VAT artykułu); gdy doksp_id_prof &lt;= 0,
        /// tworzy proformę w filii dokumentu i podaje jej id. False, gdy nic nie dopisano.
        /// </summary>
        public bool ImportujPozycjeProformy(ref int doksp_id_prof, int dokmag_id, int uzyt_id, int sposob_podsumowania, int kontr_id, decimal kurs, int id_tabeli, int nr_waluty)
        {
            int[] wynik = (int[])_polaczenie.ZwrocWartosc("with " + string.Format(ProformaDocelowa, "(select filia_id as f from dokument_magazynowy where dokmag_id = @p8 and @p7 <= 0) z") +
                "p as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki) select d.dok_id, p.art_id, p.ilosc, p.cena, a.nr_stawki " +
                "from d, dokmag_pozycja p join artykul a on a.art_id = p.art_id where p.dokmag_id = @p8 returning 1) select array[dok_id, (select count(*) from p)::int] from d",
                null, kontr_id, nr_waluty, kurs, id_tabeli, uzyt_id, null, doksp_id_prof, dokmag_id);
            doksp_id_prof = wynik?[0] ?? doksp_id_prof;
            return wynik != null && wynik[1] > 0;
        }

        /// <summary>
        /// Import pozycji proformy z wierszy "prefiks.indeks|ilosc[|cena]" (bez ceny: cena artykułu dla kontrahenta w walucie proformy,
        /// jak w SVArtykul.Wiersze); gdy doksp_id_prof &lt;= 0 tworzy proformę. Zwraca wiersze niezaimportowane (nieznany artykuł, zła ilość lub cena).
        /// </summary>
        public string[] ImportujPozycjeProformyZPliku(ref int doksp_id_prof, int uzyt_id, int sposob_podsumowania, int kontr_id, decimal kurs, int id_tabeli, int nr_waluty,
            string rodzaj_kraj, string[] lista, int filia_id)
        {
            lista = lista ?? new string[0];
            var ceny = new System.Collections.Generic.Dictionary<string, string[]>();
            foreach (string w in new SVArtykul().Wiersze("where a.prefiks || '.' || a.indeks = any(@p2)", kontr_id, 'N', nr_waluty, new SVKursyWalut().ZwrocWaluteDomyslna(), 0,
                true, false, null, null, null, new object[] { System.Array.ConvertAll(lista, l => l.Split('|')[0]) }))
            {
                string[] pola = w.Split('|');
                ceny[pola[1] + "." + pola[2]] = pola;
            }
            var art = new System.Collections.Generic.List<int>();
            var ilosc = new System.Collections.Generic.List<decimal>();
            var cena = new System.Collections.Generic.List<decimal>();
            var zle = new System.Collections.Generic.List<string>();
            foreach (string l in lista)
            {
                string[] p = (l + "||").Split('|'), w;
                decimal i, c;
                if (ceny.TryGetValue(p[0], out w) && Liczba(p[1], out i) && i > 0 && Liczba(p[2] == "" ? w[6] : p[2], out c))
                {
                    art.Add(int.Parse(w[0]));
                    ilosc.Add(i);
                    cena.Add(c);
                }
                else
                    zle.Add(l);
            }
            object id = _polaczenie.ZwrocWartosc("with " + string.Format(ProformaDocelowa, "(select @p0::int as f where @p7 <= 0 and cardinality(@p8) > 0) z") +
                "p as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki) select d.dok_id, x.a, x.i, x.c, a.nr_stawki " +
                "from d, unnest(@p8, @p9, @p10) x (a, i, c) join artykul a on a.art_id = x.a) select dok_id from d",
                filia_id, kontr_id, nr_waluty, kurs, id_tabeli, uzyt_id, null, doksp_id_prof, art.ToArray(), ilosc.ToArray(), cena.ToArray());
            if (id == null)
                return lista;
            doksp_id_prof = (int)id;
            return zle.ToArray();
        }

        private static bool Liczba(string tekst, out decimal liczba)
        {
            return decimal.TryParse(tekst.Replace(',', '.'), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out liczba);
        }

        /// <summary>
        /// Noty kaucyjne filii (0: wszystkich) o rodzaju zawartym w rodzaj_in (np. "NKO,NKU"; "": każdym) z kontrahentem i wartością.
        /// </summary>
        public System.Data.DataTable ZaladujNotyKaucyjne(string rodzaj_in, int filia_id)
        {
            return _polaczenie.ZwrocTabele("select n.*, k.skrot, coalesce((select round(sum(ilosc * cena), 2) from nota_pozycja p where p.nota_id = n.nota_id), 0) as wartosc " +
                "from nota n left join kontrahent k on k.kontr_id = n.kontr_id where (coalesce(@p0, '') = '' or strpos(@p0, n.rodzaj) > 0) and @p1 in (0, n.filia_id) " +
                "order by n.data, n.nota_id", rodzaj_in, filia_id);
        }

        /// <summary>
        /// Pozycje noty nota_id: NKO przy nko_nku, inaczej noty uznaniowej; uznana 'T': pozycja NKO jest już na nocie uznaniowej.
        /// </summary>
        public System.Data.DataTable ZaladujPozycjeNotyKaucyjnej(bool nko_nku, int nota_id)
        {
            return _polaczenie.ZwrocTabele("select p.*, a.prefiks, a.indeks, a.nazwa, round(p.ilosc * p.cena, 2) as wartosc, case when exists (select 1 from nota_pozycja u " +
                "where u.nota_poz_id_zrodlo = p.nota_poz_id) then 'T' else 'N' end as uznana from nota_pozycja p join nota n on n.nota_id = p.nota_id " +
                "join artykul a on a.art_id = p.art_id where p.nota_id = @p1 and (n.rodzaj = 'NKO') = @p0 order by p.nota_poz_id", nko_nku, nota_id);
        }

        /// <summary>
        /// Oznacza pozycje NKO jako zwrócone; false, gdy żadna nie była niezwróconą pozycją NKO.
        /// </summary>
        public bool ZwrocPozycjeNotyKaucyjnej(int[] lista_nota_poz_id)
        {
            return _polaczenie.WykonajPolecenie("update nota_pozycja p set zwrocona = 'T' from nota n where n.nota_id = p.nota_id and n.rodzaj = 'NKO' " +
                "and p.nota_poz_id = any(@p0) and p.zwrocona = 'N'", lista_nota_poz_id ?? new int[0]) > 0;
        }

        /// <summary>
        /// Nota uznaniowa rodzaju rodzaj (numer z rejestru tego rodzaju) na zwrócone, jeszcze nieuznane pozycje NKO z listy jednego kontrahenta,
        /// z formą i terminem płatności, i zlecenie jej wydruku na stacji. False, gdy któraś z listy się nie nadaje.
        /// </summary>
        public bool UtworzNoteUznaniowa(int[] lista_nota_poz_id, int filia_id, string stacja, int nr_platnosci, System.DateTime termin_platnosci, int uzyt_id, string nr_dostawcy, string rodzaj)
        {
            return (long)_polaczenie.ZwrocWartosc("with p as (select p.*, n.kontr_id from nota_pozycja p join nota n on n.nota_id = p.nota_id where p.nota_poz_id = any(@p0) " +
                "and n.rodzaj = 'NKO' and p.zwrocona = 'T' and not exists (select 1 from nota_pozycja u where u.nota_poz_id_zrodlo = p.nota_poz_id)), " +
                "o as (select min(kontr_id) as kontr_id from p having count(*) = cardinality(@p0) and count(distinct kontr_id) = 1), " +
                "n as (insert into nota (rodzaj, numer, filia_id, kontr_id, uzyt_id, sposob_plat_id, termin_platnosci, nr_dostawcy, wydrukow) " +
                "select @p7, nastepny_numer(@p7, @p1), @p1, kontr_id, @p5, @p3, @p4::date, @p6, 1 from o returning nota_id), " +
                "i as (insert into nota_pozycja (nota_id, art_id, ilosc, cena, nota_poz_id_zrodlo) select n.nota_id, p.art_id, p.ilosc, p.cena, p.nota_poz_id from n, p), " +
                "k as (insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, uzyt_id) select nota_id, @p7, @p2, @p1, @p5 from n) select count(*) from n",
                lista_nota_poz_id ?? new int[0], filia_id, stacja, nr_platnosci, termin_platnosci, uzyt_id, nr_dostawcy, rodzaj) > 0;
        }

        /// <summary>
        /// Zlecenie wydruku noty (rodzaj zlecenia: rodzaj noty) i kolejny egzemplarz w wydrukow.
        /// </summary>
        public void WydrukujNoteKsiegowa(int nota_id, int uzyt_id, int filia_id, string stacja)
        {
            _polaczenie.WykonajPolecenie("with n as (update nota set wydrukow = wydrukow + 1 where nota_id = @p0 returning nota_id, rodzaj) " +
                "insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, uzyt_id) select nota_id, rodzaj, @p3, @p2, @p1 from n", nota_id, uzyt_id, filia_id, stacja);
        }

        /// <summary>
        /// Pozycje rezerwacji RZ od data_od o statusie rodzaj (' ': każdym) kontrahenta kontr_id (0: każdego; z posrednik także jego
        /// kontrahentów, których jest centralą): "dokmag_id|numer|data|skrot|prefiks.indeks|nazwa|ilosc|cena|status".
        /// </summary>
        public string[] RaportRezerwacji(System.DateTime data_od, char rodzaj, int kontr_id, bool posrednik)
        {
            return (string[])_polaczenie.ZwrocWartosc("select coalesce(array_agg(array_to_string(array[m.dokmag_id::text, m.numer, m.data::text, k.skrot, a.prefiks || '.' || a.indeks, " +
                "a.nazwa, p.ilosc::text, p.cena::text, m.status], '|', '') order by m.data, m.dokmag_id, p.pozmag_id), '{}') from dokument_magazynowy m " +
                "join kontrahent k on k.kontr_id = m.kontr_id join dokmag_pozycja p on p.dokmag_id = m.dokmag_id join artykul a on a.art_id = p.art_id " +
                "where m.rodzaj = 'RZ' and m.data >= @p0::date and @p1 in ('', m.status) and (@p2 = 0 or m.kontr_id = @p2 or @p3 and k.kontr_centrala = @p2)",
                data_od, rodzaj > ' ' ? rodzaj.ToString() : "", kontr_id, posrednik);
        }

        /// <summary>
        /// Skasowane dokumenty magazynowe rodzaju @p0 z dziennika dokmag_skasowany, skasowane od @p1 do @p2, kontrahenta @p3 (0: każdego):
        /// "dokmag_id|numer|data|skrot|wartosc|login kasującego|czas skasowania"; dalsze warunki od @p4.
        /// </summary>
        private string[] SkasowaneDokumenty(string warunek, params object[] parametry)
        {
            return (string[])_polaczenie.ZwrocWartosc("select coalesce(array_agg(array_to_string(array[s.dokmag_id::text, s.numer, s.data::text, k.skrot, s.wartosc::text, u.login, " +
                "to_char(s.czas, 'YYYY-MM-DD HH24:MI')], '|', '') order by s.czas), '{}') from dokmag_skasowany s left join kontrahent k on k.kontr_id = s.kontr_id " +
                "left join uzytkownik u on u.uzyt_id = s.uzyt_id where s.rodzaj = @p0 and s.czas::date between @p1::date and @p2::date and @p3 in (0, s.kontr_id) " + warunek, parametry);
        }

        /// <summary>
        /// Skasowane rezerwacje RZ (jak SkasowaneDokumenty) filii filia_id i obsługi kontrahenta nr_obslugi (0: każdej).
        /// </summary>
        public string[] ZaladujSkasowaneRezerwacje(int kontr_id, System.DateTime data_skas_od, System.DateTime data_skas_do, int filia_id, int nr_obslugi)
        {
            return SkasowaneDokumenty("and @p4 in (0, s.filia_id) and @p5 in (0, k.obsluga_id)", "RZ", data_skas_od, data_skas_do, kontr_id, filia_id, nr_obslugi);
        }

        /// <summary>
        /// Skasowane dokumenty dostaw PZD (jak SkasowaneDokumenty) skasowane przez uzytId (0: kogokolwiek).
        /// </summary>
        public string[] ZaladujSkasowaneDostawy(int kontrId, System.DateTime dataOd, System.DateTime dataDo, int uzytId)
        {
            return SkasowaneDokumenty("and @p4 in (0, s.uzyt_id)", "PZD", dataOd, dataDo, kontrId, uzytId);
        }

        /// <summary>
        /// Pozycje skasowane z przygotowywanych dokumentów sprzedaży w dniach od–do w filii (0: każdej), z artykułem, kontrahentem i kasującym.
        /// </summary>
        public System.Data.DataTable ZaladujSkasowanePozPrzyg(System.DateTime data_od, System.DateTime data_do, int filia_id)
        {
            return _polaczenie.ZwrocTabele("select s.*, a.prefiks, a.indeks, a.nazwa, k.skrot, u.login from pozycja_przyg_skasowana s left join artykul a on a.art_id = s.art_id " +
                "left join kontrahent k on k.kontr_id = s.kontr_id left join uzytkownik u on u.uzyt_id = s.uzyt_id " +
                "where s.czas::date between @p0::date and @p1::date and @p2 in (0, s.filia_id) order by s.czas", data_od, data_do, filia_id);
        }

        /// <summary>
        /// Wystawione faktury z dni od–do rozbite na miesiące ich WZ: liczba, numery i wartość WZ faktury z każdego miesiąca.
        /// </summary>
        public System.Data.DataTable ZwrocFakturyZRozbiciemNaWzMiesiac(System.DateTime data_od, System.DateTime data_do)
        {
            return _polaczenie.ZwrocTabele("select d.dok_id, d.nr_dokumentu, d.data, d.kontr_id, k.skrot, to_char(m.data, 'YYYY-MM') as miesiac, count(distinct m.dokmag_id) as liczba_wz, " +
                "string_agg(distinct m.numer, ', ') as numery_wz, coalesce(round(sum(p.ilosc * p.cena), 2), 0) as wartosc from dokument d join dokument_magazynowy m on m.doksp_id = d.dok_id and m.rodzaj = 'WZ' " +
                "left join dokmag_pozycja p on p.dokmag_id = m.dokmag_id left join kontrahent k on k.kontr_id = d.kontr_id where d.typ = 'FA' and d.w_przygotowaniu = 'N' " +
                "and d.data between @p0::date and @p1::date group by d.dok_id, k.skrot, miesiac order by d.data, d.dok_id, miesiac", data_od, data_do);
        }

        /// <summary>
        /// Pozycja dokumentu remanentu bookingId: entryId &lt;= 0 dopisuje nową z quantityAfter, inaczej zmienia ilość pozycji z quantityBefore
        /// na quantityAfter; różnicę zdejmuje ze stanu magazynu pozycji. Zwraca [poz_id, ilosc, stan magazynu po zmianie], pustą tablicę
        /// gdy pozycji nie ma albo jej ilość nie jest już quantityBefore.
        /// </summary>
        public string[] UpdateStockTakingDocumentEntryStocks(int articleId, int entryId, int depotId, decimal quantityBefore, decimal quantityAfter, decimal unitPrice,
            int userId, int summaryType, int branchId, int bookingId, int currencyId, char isFixedPrice, string name)
        {
            return (string[])_polaczenie.ZwrocWartosc("with u as (update dokmag_pozycja set ilosc = @p4, cena = @p5, zmienil = @p6, sztywna_cena = @p11, " +
                "nazwa = nullif(@p12, '') where pozmag_id = @p1 and dokmag_id = @p9 and ilosc = @p3 returning pozmag_id, art_id, ilosc, @p3 as przed), " +
                "i as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, sztywna_cena, nazwa, zmienil) " +
                "select @p9, @p0, @p4, @p5, @p11, nullif(@p12, ''), @p6 where @p1 <= 0 returning pozmag_id, art_id, ilosc, 0 as przed), " +
                "r as (select * from u union all select * from i), h as (update dokument_magazynowy set nr_waluty = @p10 where dokmag_id = @p9 and exists (select from r)), " +
                "s as (insert into stan_magazynowy as s (art_id, nr_mag, stan) select art_id, @p2, przed - ilosc from r " +
                "on conflict (art_id, nr_mag) do update set stan = s.stan + excluded.stan returning stan) select array[r.pozmag_id::text, r.ilosc::text, s.stan::text] from r, s",
                articleId, entryId, depotId, quantityBefore, quantityAfter, unitPrice, userId, summaryType, branchId, bookingId, currencyId,
                isFixedPrice == 'T' ? "T" : "N", name) ?? new string[0];
        }

        #endregion

        #region Kasowanie WZ, korekty i dokumenty -R

        /// <summary>
        /// Lokalizacja zwrotów (pierwsza z zwroty 'T') magazynu wiersza z.
        /// </summary>
        private const string LokalizacjaZwrotow = " left join lateral (select lok_id, nazwa from lokalizacja where nr_mag = z.nr_mag and zwroty = 'T' order by lok_id limit 1) l on true";

        private static MotoCls.LokalizacjaZwroty[] Zwroty(System.Data.DataRow[] wiersze)
        {
            return System.Array.ConvertAll(wiersze, w => new MotoCls.LokalizacjaZwroty
            {
                ArtId = (int)w["art_id"], Ilosc = (decimal)w["ilosc"], LokalizacjaId = (int)w["lok_id"], Nazwa = w["nazwa"] as string
            });
        }

        public bool SkasujWZ(int dokmag_id, int sposob_podsumowania, int uzyt_id, int filia_id, out MotoCls.LokalizacjaZwroty[] listaLokalizacjaZwrot)
        {
            return SkasujWZKontrolaSkanu(dokmag_id, sposob_podsumowania, uzyt_id, filia_id, null, out listaLokalizacjaZwrot);
        }

        /// <summary>
        /// Kasuje WZ z pozycjami (zapisanymi w dokmag_pozycja_usunieta z powodem) i podaje zdjęte artykuły z lokalizacją zwrotów magazynu;
        /// false, gdy to nie WZ albo leży na wystawionym dokumencie sprzedaży.
        /// </summary>
        public bool SkasujWZKontrolaSkanu(int dokmag_id, int sposob_podsumowania, int uzyt_id, int filia_id, string powod, out MotoCls.LokalizacjaZwroty[] listaLokalizacjaZwrot)
        {
            UsunZWZ(dokmag_id, null, null, new[] { powod }, true, uzyt_id, out listaLokalizacjaZwrot, out bool skasowana);
            return skasowana;
        }

        public int SkasujPozycjeWZ(int[] poz_lista, int[] doksp_id_lista, int dokmag_id, int sposob_podsumowania, int uzyt_id, int filia_id, bool automat, out MotoCls.LokalizacjaZwroty[] listaLokalizacjaZwrot)
        {
            return SkasujPozycjeWZPowodUsuniecia(poz_lista, doksp_id_lista, dokmag_id, sposob_podsumowania, uzyt_id, filia_id, automat, null, out listaLokalizacjaZwrot);
        }

        /// <summary>
        /// Kasuje pozycje poz_lista z WZ (powody: kolejno dla pozycji), o ile ani WZ, ani dokumenty doksp_id_lista nie są wystawione; przy automat
        /// pusta WZ znika. Zwraca liczbę skasowanych pozycji, zdjęte artykuły z lokalizacją zwrotów magazynu.
        /// </summary>
        public int SkasujPozycjeWZPowodUsuniecia(int[] poz_lista, int[] doksp_id_lista, int dokmag_id, int sposob_podsumowania, int uzyt_id, int filia_id, bool automat,
            string[] powodUsunieciaPozZWzZeskanowanej, out MotoCls.LokalizacjaZwroty[] listaLokalizacjaZwrot)
        {
            return UsunZWZ(dokmag_id, doksp_id_lista, poz_lista ?? new int[0], powodUsunieciaPozZWzZeskanowanej, automat, uzyt_id, out listaLokalizacjaZwrot, out _);
        }

        /// <summary>
        /// Kasuje pozycje (null: wszystkie) WZ, której dokument sprzedaży ani doksp_id_lista nie są wystawione, i przy usun_pusta WZ bez pozycji.
        /// </summary>
        /// <summary>
        /// Dopisuje powód (i-ty pozycji pozycje[i], bez listy - pierwszy) i użytkownika do pozycji WZ, które wyzwalacz zapisał w
        /// dokmag_pozycja_usunieta w tej transakcji.
        /// </summary>
        private static System.Data.DataTable Usuniete(IConnectionHandler p, System.Data.DataTable wynik, int dokmag_id, int[] pozycje, string[] powody, int uzyt_id)
        {
            p.WykonajPolecenie("update dokmag_pozycja_usunieta set powod = (@p2::text[])[coalesce(array_position(@p1::int[], pozmag_id), 1)], uzyt_id = @p3 " +
                "where dokmag_id = @p0 and czas = now()", dokmag_id, pozycje, powody, uzyt_id);
            return wynik;
        }

        private int UsunZWZ(int dokmag_id, int[] doksp_id_lista, int[] pozycje, string[] powody, bool usun_pusta, int uzyt_id, out MotoCls.LokalizacjaZwroty[] zwroty, out bool skasowana)
        {
            System.Data.DataTable t = _polaczenie.WykonajWTransakcji(p => Usuniete(p, p.ZwrocTabele("with d as (select dokmag_id, nr_mag from dokument_magazynowy w where dokmag_id = @p0 and rodzaj = 'WZ' " +
                "and not exists (select 1 from dokument s where s.dok_id = any(@p1::int[] || w.doksp_id) and s.w_przygotowaniu = 'N')), " +
                "x as (delete from dokmag_pozycja p using d where p.dokmag_id = d.dokmag_id and (@p2::int[] is null or p.pozmag_id = any(@p2::int[])) returning p.pozmag_id, " +
                "p.dokmag_id, p.art_id, p.ilosc, d.nr_mag), " +
                "h as (delete from dokument_magazynowy w where @p4 and dokmag_id in (select dokmag_id from d) and not exists (select 1 from dokmag_pozycja p " +
                "where p.dokmag_id = w.dokmag_id and p.pozmag_id not in (select pozmag_id from x)) returning 1) " +
                "select g.*, (select count(*) from x) as n, (select count(*) from h) as h from (select 1) o left join (select z.art_id, sum(z.ilosc) as ilosc, " +
                "coalesce(l.lok_id, 0) as lok_id, l.nazwa from x z" + LokalizacjaZwrotow + " group by 1, 3, 4) g on true order by g.art_id",
                dokmag_id, doksp_id_lista ?? new int[0], pozycje, powody, usun_pusta), dokmag_id, pozycje, powody, uzyt_id));
            zwroty = Zwroty(t.Select("art_id is not null"));
            skasowana = (long)t.Rows[0]["h"] > 0;
            return (int)(long)t.Rows[0]["n"];
        }

        /// <summary>
        /// Przygotowana korekta (w_przygotowaniu 'T', typ rodzaj, domyślnie FK) wystawionego, niekorygującego dokumentu doksp_id_koryg;
        /// pozycje dochodzą przez ImportujPozycjeKorekty. -1, gdy nie ma takiego dokumentu.
        /// </summary>
        public int UtworzDokumentKorektaPrzygot(string rodzaj, int doksp_id_koryg, int kontr_id, int nr_waluty, decimal kurs, int id_tabeli_kursu, string uwagi, char drukowanie_uwag,
            int uzyt_id, int nr_faktora, int tytul_korekty_id, int nr_sposobu_plat, System.DateTime termin_plat, int sposob_podsumowania, string tytul_korekty, string pochodzenie,
            string numer_fakt_dost, System.DateTime data_fakt_dost)
        {
            return (int?)_polaczenie.ZwrocWartosc("insert into dokument (typ, kontr_id, nr_waluty, kurs, id_tabeli_kursu, uwagi, drukowanie_uwag, uzyt_id, nr_faktora, " +
                "tytul_korekty_id, sposob_plat_id, termin_platnosci, tytul_korekty, pochodzenie_korekty, nr_fak_dostawcy, data_transakcji, filia_id, nr_mag, dok_id_korygowany, " +
                "w_przygotowaniu) select coalesce(nullif(@p0, ''), 'FK'), @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, filia_id, nr_mag, dok_id, " +
                "'T' from dokument where dok_id = @p16 and w_przygotowaniu = 'N' and dok_id_korygowany is null returning dok_id", rodzaj, kontr_id, nr_waluty, kurs,
                id_tabeli_kursu, uwagi, drukowanie_uwag.ToString(), uzyt_id, nr_faktora, tytul_korekty_id, nr_sposobu_plat, termin_plat, tytul_korekty, pochodzenie,
                numer_fakt_dost, data_fakt_dost, doksp_id_koryg) ?? -1;
        }

        /// <summary>
        /// Ilości artykułów dokumentu @p0 po jego korektach (przygotowanych i wystawionych).
        /// </summary>
        private const string PoKorektach = "(select sum(q.ilosc) from dokument_pozycja q join dokument d on d.dok_id = q.dok_id where q.art_id = z.art_id and @p0 in (d.dok_id, d.dok_id_korygowany))";

        /// <summary>
        /// True, gdy doksp_id to przygotowana korekta dokumentu doksp_id_koryg z pozycjami i żaden artykuł nie schodzi po niej
        /// (i wystawionych korektach) poniżej zera.
        /// </summary>
        public bool SprawdzCzyMoznaWystawicKorekte(int doksp_id, int doksp_id_koryg)
        {
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from dokument_pozycja p join dokument k on k.dok_id = p.dok_id where k.dok_id = @p1 " +
                "and k.dok_id_korygowany = @p0 and k.w_przygotowaniu = 'T') and not exists (select 1 from dokument_pozycja q join dokument d on d.dok_id = q.dok_id " +
                "where d.dok_id = @p0 or d.dok_id_korygowany = @p0 and (d.w_przygotowaniu = 'N' or d.dok_id = @p1) group by q.art_id having sum(q.ilosc) < 0)", doksp_id_koryg, doksp_id);
        }

        /// <summary>
        /// Dopisuje do przygotowanej korekty doksp_id_kor dokumentu doksp_id pozycje z wierszy "poz_id|ilosc[|cena]" (pozycja dokumentu, zmiana ilości,
        /// ujemna przy zwrocie; cena domyślnie pozycji). Zwraca wiersze niedopisane: obcej pozycji albo z artykułem, którego ilość spadłaby poniżej zera.
        /// </summary>
        public string[] ImportujPozycjeKorekty(int doksp_id, string[] listapoz, int doksp_id_kor, int uzyt_id)
        {
            return System.Array.ConvertAll(_polaczenie.ZwrocTabele("with r as (select x, n, split_part(x, '|', 1)::int as poz_id, split_part(x, '|', 2)::numeric as ilosc, " +
                "nullif(split_part(x, '|', 3), '')::numeric as cena from unnest(@p1::text[]) with ordinality u (x, n)), z as (select r.*, p.art_id, p.nr_stawki, p.cena as cena_poz " +
                "from r join dokument_pozycja p on p.poz_id = r.poz_id and p.dok_id = @p0 where exists (select 1 from dokument where dok_id = @p2 and dok_id_korygowany = @p0 " +
                "and w_przygotowaniu = 'T')), o as (select * from z where " + PoKorektach + " + (select sum(y.ilosc) from z y where y.art_id = z.art_id) >= 0), " +
                "i as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki) select @p2, art_id, ilosc, coalesce(cena, cena_poz), nr_stawki from o) " +
                "select x from r where n not in (select n from o) order by n", doksp_id, listapoz, doksp_id_kor).Select(), w => (string)w[0]);
        }

        /// <summary>
        /// 'T' usunięto pozycję z przygotowanej korekty doksp_id dokumentu doksp_id_koryg, 'N' nie ma jej tam.
        /// </summary>
        public char UsunPozycjeZKorekty(int poz_id, int doksp_id, int doksp_id_koryg, int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie("delete from dokument_pozycja p using dokument k where p.poz_id = @p0 and p.dok_id = @p1 and k.dok_id = p.dok_id " +
                "and k.dok_id_korygowany = @p2 and k.w_przygotowaniu = 'T'", poz_id, doksp_id, doksp_id_koryg) > 0 ? 'T' : 'N';
        }

        /// <summary>
        /// Wystawia korektę (WystawKorekteDostawy), bez korektyZbiorcze zleca jej wydruk (drukuje się z korektą zbiorczą) i podaje artykuły
        /// zwrócone (ujemne pozycje) z lokalizacją zwrotów magazynu.
        /// </summary>
        public string WystawKorekte(int doksp_id_przyg, int sposob_podsumowania, int uzyt_id, string stacja, bool korektyZbiorcze, out int doksp_id_new, out MotoCls.LokalizacjaZwroty[] listaLokalizacjaZwrot)
        {
            string numer = Wystaw(doksp_id_przyg, uzyt_id, stacja, !korektyZbiorcze, out doksp_id_new);
            listaLokalizacjaZwrot = Zwroty(_polaczenie.ZwrocTabele("select p.art_id, -sum(p.ilosc) as ilosc, coalesce(l.lok_id, 0) as lok_id, l.nazwa from dokument z " +
                "join dokument_pozycja p on p.dok_id = z.dok_id" + LokalizacjaZwrotow + " where z.dok_id = @p0 and p.ilosc < 0 group by 1, 3, 4 order by 1", doksp_id_new).Select());
            return numer;
        }

        /// <summary>
        /// Wystawia przygotowaną korektę bez przyjęcia towaru (korekta dostawy: ceny, koszty) i zleca jej wydruk.
        /// </summary>
        public string WystawKorekteDostawy(int doksp_id_przyg, int sposob_podsumowania, int uzyt_id, string stacja, out int doksp_id_new)
        {
            return Wystaw(doksp_id_przyg, uzyt_id, stacja, true, out doksp_id_new);
        }

        /// <summary>
        /// Przygotowana korekta z pozycjami dostaje numer z rejestru 'A' i datę, jej wartość brutto zmienia wierzytelność korygowanego dokumentu,
        /// przy drukuj idzie do kolejki wydruków. Zwraca numer i jej id; "" i -1, gdy to nie przygotowana korekta z pozycjami.
        /// </summary>
        private string Wystaw(int doksp_id, int uzyt_id, string stacja, bool drukuj, out int doksp_id_new)
        {
            System.Data.DataTable t = _polaczenie.ZwrocTabele("with k as (update dokument set w_przygotowaniu = 'N', nr_dokumentu = nastepny_numer('A', filia_id), " +
                "data = current_date, zmienil = @p1 where dok_id = @p0 and dok_id_korygowany is not null and w_przygotowaniu = 'T' and exists (select 1 from dokument_pozycja " +
                "where dok_id = @p0) returning dok_id, nr_dokumentu, typ, filia_id, dok_id_korygowany), w as (update wierzytelnosc w set kwota = w.kwota + " +
                Brutto("dokument_pozycja") + " where p.dok_id = @p0) from k join dokument d on d.dok_id = k.dok_id_korygowany " +
                "where w.kontr_id = d.kontr_id and w.nr_dokumentu = d.nr_dokumentu), q as (insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, uzyt_id) " +
                "select dok_id, typ, @p2, filia_id, @p1 from k where @p3) select dok_id, nr_dokumentu from k", doksp_id, uzyt_id, stacja, drukuj);
            doksp_id_new = t.Rows.Count > 0 ? (int)t.Rows[0][0] : -1;
            return t.Rows.Count > 0 ? (string)t.Rows[0][1] : "";
        }

        /// <summary>
        /// Wystawia korektę FK (numer z rejestru 'A') zdejmującą z faktury wszystko, co zostało po wystawionych korektach, i zmniejsza
        /// o to jej wierzytelność; false, gdy nie ma takiej faktury albo nic na niej nie zostało.
        /// </summary>
        public bool WystawKorekteNaCalosc(int doksp_id_fa, int nr_faktora, int nr_sposobu_plat, System.DateTime termin_plat, string tytul, string uwagi, string pochodzenie, int uzyt_id, int sposob_podsumowania)
        {
            return (long)_polaczenie.ZwrocWartosc("with f as (select * from dokument where dok_id = @p0 and w_przygotowaniu = 'N' and dok_id_korygowany is null), " +
                "r as (select q.art_id, q.nr_stawki, sum(q.ilosc) as ilosc, round(sum(q.ilosc * q.cena) / sum(q.ilosc), 2) as cena from dokument_pozycja q join dokument d " +
                "on d.dok_id = q.dok_id where d.dok_id = @p0 or d.dok_id_korygowany = @p0 and d.w_przygotowaniu = 'N' group by 1, 2 having sum(q.ilosc) > 0), " +
                "n as (select nextval(pg_get_serial_sequence('dokument', 'dok_id'))::int as id from f where exists (select 1 from r)), " +
                "k as (insert into dokument (dok_id, kontr_id, nr_dokumentu, typ, nr_waluty, filia_id, nr_mag, uzyt_id, dok_id_korygowany, nr_faktora, sposob_plat_id, " +
                "termin_platnosci, tytul_korekty, uwagi, pochodzenie_korekty) select n.id, kontr_id, nastepny_numer('A', filia_id), 'FK', nr_waluty, filia_id, nr_mag, @p7, " +
                "dok_id, @p1, @p2, @p3, @p4, @p5, @p6 from f, n returning dok_id), p as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki) " +
                "select n.id, art_id, -ilosc, cena, nr_stawki from n, r), w as (update wierzytelnosc w set kwota = w.kwota - " + Brutto("r") + ") from f " +
                "where exists (select 1 from n) and w.kontr_id = f.kontr_id and w.nr_dokumentu = f.nr_dokumentu) select count(*) from k",
                doksp_id_fa, nr_faktora, nr_sposobu_plat, termin_plat, tytul, uwagi, pochodzenie, uzyt_id) > 0;
        }

        /// <summary>
        /// Warunek na pozycję @p0 artykułu @p1 otwartego (status 'N') dokumentu -R (minus remanentu, rodzaj '-R') @p3.
        /// </summary>
        private const string PozycjaMinusR = " dokument_magazynowy d where d.dokmag_id = p.dokmag_id and p.pozmag_id = @p0 and p.art_id = @p1 and p.dokmag_id = @p3 " +
            "and d.rodzaj = '-R' and d.status = 'N' and ";

        /// <summary>
        /// Zmniejsza pozycję otwartego dokumentu -R o ilosc, a gdy tyle lub mniej na niej było, usuwa ją; false, gdy jej tam nie ma.
        /// </summary>
        public bool UsunPozycjeZMinusR(int art_id, int poz_id, int nr_magazynu, decimal ilosc, int uzyt_id, int sposob_podsumowania, int dok_id, int filia_id)
        {
            return (long)_polaczenie.ZwrocWartosc("with u as (delete from dokmag_pozycja p using" + PozycjaMinusR + "p.ilosc <= @p2 returning 1), " +
                "z as (update dokmag_pozycja p set ilosc = p.ilosc - @p2 from" + PozycjaMinusR + "p.ilosc > @p2 returning 1) " +
                "select (select count(*) from u) + (select count(*) from z)", poz_id, art_id, ilosc, dok_id) > 0;
        }

        /// <summary>
        /// Kasuje otwarty (status 'N') dokument -R z pozycjami; false, gdy go nie ma albo jest już zamknięty.
        /// </summary>
        public bool SkasujMinusR(int dokmag_id, int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie("delete from dokument_magazynowy where dokmag_id = @p0 and rodzaj = '-R' and status = 'N'", dokmag_id) > 0;
        }

        #endregion
    

        #region WSTerminal: zbieranie WZ

        /// <summary>
        /// Kończy skanowanie WZ (skanowany 'T', skanowal, zdjęta blokada terminala): niezebrane ilości zastępują niezgłoszone braki wydania
        /// (wydanie_brak), wydanie ma status 2 (bez braków) albo 1.
        /// </summary>
        public MotoCls.Enums.EWynikKonczeniaWz ZakonczSkanowanieWZ(int dokmagId, int uzytId)
        {
            return (MotoCls.Enums.EWynikKonczeniaWz)(int)_polaczenie.ZwrocWartosc("with w as (select wydanie_id from wydanie where dokmag_id = @p0), r as (select p.pozmag_id, " +
                "p.ilosc - coalesce((select sum(z.ilosc) from skanowanie_wz z where z.pozmag_id = p.pozmag_id), 0) as brak from dokmag_pozycja p where p.dokmag_id = @p0), " +
                "x as (delete from wydanie_brak where wydanie_id in (select wydanie_id from w) and uwzgledniony = 'N'), b as (insert into wydanie_brak (wydanie_id, pozmag_id, " +
                "ilosc, uzyt_id) select w.wydanie_id, r.pozmag_id, r.brak, @p1 from w, r where r.brak > 0), u as (update wydanie set status = case when exists (select 1 " +
                "from r where brak > 0) then 1 else 2 end, weryfikowal = @p1, czas_statusu = now() where wydanie_id in (select wydanie_id from w)), d as (update " +
                "dokument_magazynowy set skanowany = 'T', skanowal = @p1, blokada_terminal = 'N' where dokmag_id = @p0 and exists (select 1 from w)) " +
                "select case when not exists (select 1 from w) then 2 when exists (select 1 from r where brak > 0) then 1 else 0 end", dokmagId, uzytId);
        }

        /// <summary>
        /// Kończy skanowanie WZ bez braków: usuwa niezgłoszone braki wydania, wydanie ma status 2.
        /// </summary>
        public void ZakonczSkanowanieWZBezBrakow(int dokmagId)
        {
            _polaczenie.WykonajPolecenie("with x as (delete from wydanie_brak b using wydanie w where w.wydanie_id = b.wydanie_id and w.dokmag_id = @p0 and b.uwzgledniony = 'N'), " +
                "u as (update wydanie set status = 2, czas_statusu = now() where dokmag_id = @p0) update dokument_magazynowy set skanowany = 'T', blokada_terminal = 'N' " +
                "where dokmag_id = @p0", dokmagId);
        }

        #endregion

        #region WSMotoKlient: rezerwacje online
        /// <summary>Zapisuje na RZ zamówienia online jego GUID (external_id) i uwagi.</summary>
        public void OznaczRezerwacjeOnline(int rez_id, string guid, string uwagi)
        {
            _polaczenie.WykonajPolecenie("update dokument_magazynowy set external_id = @p1, uwagi = nullif(@p2, '') where dokmag_id = @p0", rez_id, guid, uwagi);
        }

        /// <summary>
        /// Pozycje RZ kontrahenta z dnia data: "numer|status|nr_motonet|prefiks|indeks|ilosc|cena" (status 'N' złożona, inny: zrealizowana/zamknięta).
        /// </summary>
        public System.Collections.Generic.List<string> ZwrocRezerwacjeZlozoneZrealizowane(System.Data.DataRow dr, System.DateTime data)
        {
            return new System.Collections.Generic.List<string>(_polaczenie.ZwrocWiersze("select concat_ws('|', d.numer, d.status, a.nr_motonet, a.prefiks, a.indeks, p.ilosc::float8, p.cena) from dokument_magazynowy d " +
                "join dokmag_pozycja p using (dokmag_id) join artykul a on a.art_id = p.art_id where d.rodzaj = 'RZ' and d.kontr_id = @p0 and d.data = @p1::date " +
                "order by d.dokmag_id, p.pozmag_id", System.Convert.ToInt32(dr["kontr_id"]), data));
        }
        #endregion

        #region WSInne: rezerwacje zamówień BaseLinkera
        /// <summary>RZ zamówienia (external_id OrderId) w głównym magazynie filii: pozycje po SKU i cenie zamówienia; zablokowany kontrahent: tylko Error.</summary>
        public OrderProcessingDetails CreateNewReservationFromBaselinkerOrder(MotoCls.Models.Contractor.ContractorExtendedInfo k, Order o, MotoCls.Models.Contractor.ContractorLockInfo l)
        {
            if (l?.Locked == true)
                return new OrderProcessingDetails { ExternalId = o.OrderId, Error = l.Message };
            int f = k.BranchId, w = k.CurrencyId, mag = new SVMagazyn().ZwrocGlownyMagazynFilii(f), rez = UtworzNowaRezerwacje(f, k.Contractor.Id, 'N', 0, 1, w, mag, 0, ' ', false);
            OznaczRezerwacjeOnline(rez, o.OrderId, o.Comments);
            foreach (var p in o.Products)
                RezerwacjaArtykuluNaMagazynie(new PBR.Integrations.BaseLinker.DB.ProductDBCommands().GetProductsFromDB(new System.Collections.Generic.List<string> { p.Sku }).FirstOrDefault()?.Id ?? 0, mag, p.Quantity, true, false, 0, p.Price, p.Price, rez, w, 0, 'T', 0, ' ', null, f, null,
                    0, false, true, p.Price, false, -1, false);
            return GetReservationDetails(new[] { rez }, null)[0];
        }

        public OrderProcessingDetails[] GetReservationDetails(int[] dokmag_ids, string[] external_Ids) => _polaczenie.ZwrocTabele("select dokmag_id, numer, external_id from dokument_magazynowy " +
            "where rodzaj = 'RZ' and (dokmag_id = any(@p0) or external_id = any(@p1))", dokmag_ids ?? new int[0], external_Ids ?? new string[0]).Select()
            .Select(r => new OrderProcessingDetails { DocumentId = (int)r[0], DocumentNumber = r[1] as string, ExternalId = r[2] as string }).ToArray();
        #endregion
    }
}
