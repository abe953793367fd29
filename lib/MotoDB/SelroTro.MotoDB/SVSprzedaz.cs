using SelroTro.MotoDB.Utilities.ConnectionHandler;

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
        /// na dokumentach sprzedaży, dostaje doksp_id. False, gdy nic nie podpięto.
        /// </summary>
        private bool Podepnij(int[] dokmag_id_lista, int[] poz_id_lista, int doksp_id, bool zdejmij_ze_stanu, string rodzajMag)
        {
            return (long)_polaczenie.ZwrocWartosc("with w as (select p.* from dokmag_pozycja p join dokument_magazynowy m using (dokmag_id) join dokument d " +
                "on d.kontr_id = m.kontr_id where d.dok_id = @p0 and d.w_przygotowaniu = 'T' and m.dokmag_id = any(@p1) and (cardinality(@p2) = 0 or p.pozmag_id = any(@p2)) " +
                "and m.rodzaj = @p4 and m.status <> 'A' and m.doksp_id is null and " + PozycjaWolna + "), " +
                "i as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki, pozmag_id, ze_stanu) select @p0, w.art_id, w.ilosc, w.cena, a.nr_stawki, " +
                "w.pozmag_id, case when @p3 then 'T' else 'N' end from w join artykul a on a.art_id = w.art_id), " +
                "m as (update dokument_magazynowy m set doksp_id = @p0 where dokmag_id in (select dokmag_id from w) and not exists (select 1 from dokmag_pozycja p " +
                "where p.dokmag_id = m.dokmag_id and p.pozmag_id not in (select pozmag_id from w) and " + PozycjaWolna + ")) select count(*) from w",
                doksp_id, dokmag_id_lista, poz_id_lista, zdejmij_ze_stanu, rodzajMag) > 0;
        }

        public bool UsunPozycjeZDokSp(int[] poz_lista, int doksp_id, int sposob_podsumowania, string rodzaj, int uzyt_id)
        {
            return UsunPozycje(doksp_id, "p.poz_id = any(@p1)", poz_lista);
        }

        public bool OdepnijWZOdPrzygotowania(int doksp_id, int dokmag_id, int uzyt_id, int sposob_podsumowania)
        {
            return UsunPozycje(doksp_id, "p.pozmag_id in (select pozmag_id from dokmag_pozycja where dokmag_id = @p1)", dokmag_id);
        }

        /// <summary>
        /// Usuwa pozycje (warunek) z dokumentu w przygotowaniu (zdjęty stan wraca); ich WZ znów są do zafakturowania.
        /// </summary>
        private bool UsunPozycje(int doksp_id, string warunek, object wybor)
        {
            return (long)_polaczenie.ZwrocWartosc("with u as (delete from dokument_pozycja p using dokument d where d.dok_id = p.dok_id and d.dok_id = @p0 " +
                "and d.w_przygotowaniu = 'T' and " + warunek + " returning p.pozmag_id), m as (update dokument_magazynowy set doksp_id = null where doksp_id = @p0 " +
                "and dokmag_id in (select dokmag_id from dokmag_pozycja where pozmag_id in (select pozmag_id from u))) select count(*) from u", doksp_id, wybor) > 0;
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
            return SkasujPrzygotowany(doksp_id, skasowac_pozycje, mm ? new[] { "MM" } : new[] { "FA", "PG" });
        }

        public bool SkasujDokumentSpPrzygotowanieBezPozycji(int docId)
        {
            return SkasujPrzygotowany(docId, false, new[] { "FA", "PG", "MM" });
        }

        private bool SkasujPrzygotowany(int doksp_id, bool z_pozycjami, string[] typy)
        {
            return _polaczenie.WykonajPolecenie("delete from dokument where dok_id = @p0 and w_przygotowaniu = 'T' and dok_id_korygowany is null and typ = any(@p2) " +
                "and (@p1 or not exists (select 1 from dokument_pozycja where dok_id = @p0))", doksp_id, z_pozycjami, typy) > 0;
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
        /// kontrId (0: bez zmiany), paragon oznaczony jako fiskalny; wierzytelność na wartość brutto z terminem dokumentu (gdy nie późniejszy
        /// niż dziś: dziś plus dni sposobu płatności) i zlecenie wydruku (parametry wydruk_zf, PDF przy drukPdf "T"). Zwraca id dokumentu.
        /// </summary>
        public int WystawDokumentSp(int doksp_id_przyg, decimal kurs, int id_tabeli_kursu, int sposob_podsumowania, int uzyt_id, string stacja, string wydruk_zf,
            string drukPdf, System.DateTime data_sprzedazy, int kontrId)
        {
            object id = _polaczenie.ZwrocWartosc("with d as (update dokument set w_przygotowaniu = 'N', nr_dokumentu = nastepny_numer(case typ when 'PG' then 'P' else 'F' end, " +
                "filia_id), data = current_date, data_sprzedazy = @p7, kurs = @p1, id_tabeli_kursu = @p2, kontr_id = coalesce(nullif(@p8, 0), kontr_id), zmienil = @p3, " +
                "fiskalny = case when typ = 'PG' then 'T' else fiskalny end, wydrukow = wydrukow + 1 where dok_id = @p0 and w_przygotowaniu = 'T' and typ in ('FA', 'PG') " +
                "and dok_id_korygowany is null and exists (select 1 from dokument_pozycja where dok_id = @p0) returning *), " +
                "w as (insert into wierzytelnosc (kontr_id, filia_id, nr_dokumentu, kwota, termin_platnosci, sposob_plat_id) select d.kontr_id, d.filia_id, d.nr_dokumentu, " +
                "(select sum(round(p.ilosc * p.cena * (100 + coalesce(v.procent, 0)) / 100, 2)) from dokument_pozycja p left join stawka_vat v on v.nr_stawki = p.nr_stawki " +
                "where p.dok_id = d.dok_id), case when d.termin_platnosci > current_date then d.termin_platnosci else current_date + coalesce(s.dni, 0) end, d.sposob_plat_id " +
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
        /// Id dokumentu, gdy jest już wystawiony, inaczej 0.
        /// </summary>
        public int SprawszCzyDokumentJestJuzWystawiony(int doksp_id_przyg)
        {
            return (int)_polaczenie.ZwrocWartosc("select coalesce(max(dok_id), 0) from dokument where dok_id = @p0 and w_przygotowaniu = 'N'", doksp_id_przyg);
        }

        /// <summary>
        /// Anuluje wystawioną FA/PG o numerze kontrahenta (dokument_anulowany rodzaj_dok 3 z uwagami) i usuwa jej wierzytelność. Poza
        /// faktura_paragonowa (faktura do paragonu: towar zostaje sprzedany) anuluje też jej WZ i oddaje zdjęty stan; z utworz_rezerwacje
        /// towar z każdej WZ trafia na nową RZ. Zwraca id nowych RZ albo anulowanych WZ, null gdy nie anulowano; lokalizacjaZwroty:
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
                "r as (insert into dokument_magazynowy (dokmag_id, rodzaj, numer, filia_id, nr_mag, kontr_id, uzyt_id, nr_waluty, kurs, docelowo) " +
                "select id, 'RZ', nastepny_numer('R', filia_id), filia_id, nr_mag, kontr_id, @p3, nr_waluty, kurs, docelowo from n), " +
                "q as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) select n.id, x.art_id, x.ilosc, x.cena from n join dokmag_pozycja x on x.dokmag_id = n.dokmag_id) " +
                "select case when not exists (select 1 from d) then null when @p5 then array(select id from n order by id) else array(select dokmag_id from z order by 1) end",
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
    }
}
