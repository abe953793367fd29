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
        private static string Rezerwuj(string pozycje)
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
        /// Anuluje otwartą RZ albo RZO (status 'A', wpis w dokument_anulowany z rodzaj_dok 3) i zwalnia jej rezerwacje; przy oczekujace usuwa jej pozycje oczekujące.
        /// </summary>
        public bool SkasujRezerwacje(int dokmag_id, int uzyt_id, int sposob_podsumowania, int filia_id, bool oczekujace)
        {
            return _polaczenie.WykonajPolecenie("with d as (update dokument_magazynowy set status = 'A', zmienil = @p1 where dokmag_id = @p0 and rodzaj in ('RZ', 'RZO') " +
                "and status = 'N' returning dokmag_id, nr_mag), " + Rezerwuj("select p.art_id, p.zest_id, d.nr_mag, -p.ilosc as ilosc from dokmag_pozycja p join d using (dokmag_id)") +
                ", o as (delete from pozycja_oczekujaca where @p2 and dokmag_id in (select dokmag_id from d)) " +
                "insert into dokument_anulowany (rodzaj_dok, dok_id, uzyt_id) select 3, dokmag_id, @p1 from d", dokmag_id, uzyt_id, oczekujace) > 0;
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
    }
}
