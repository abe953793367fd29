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
        /// Kasuje WZ z pozycjami (zapisanymi w wz_pozycja_skasowana z powodem) i podaje zdjęte artykuły z lokalizacją zwrotów magazynu;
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
        private int UsunZWZ(int dokmag_id, int[] doksp_id_lista, int[] pozycje, string[] powody, bool usun_pusta, int uzyt_id, out MotoCls.LokalizacjaZwroty[] zwroty, out bool skasowana)
        {
            System.Data.DataTable t = _polaczenie.ZwrocTabele("with d as (select dokmag_id, nr_mag from dokument_magazynowy w where dokmag_id = @p0 and rodzaj = 'WZ' " +
                "and not exists (select 1 from dokument s where s.dok_id = any(@p1::int[] || w.doksp_id) and s.w_przygotowaniu = 'N')), " +
                "x as (delete from dokmag_pozycja p using d where p.dokmag_id = d.dokmag_id and (@p2::int[] is null or p.pozmag_id = any(@p2::int[])) returning p.pozmag_id, " +
                "p.dokmag_id, p.art_id, p.ilosc, d.nr_mag, (@p3::text[])[coalesce(array_position(@p2::int[], p.pozmag_id), 1)] as powod), " +
                "s as (insert into wz_pozycja_skasowana (pozmag_id, dokmag_id, art_id, ilosc, powod, uzyt_id) select pozmag_id, dokmag_id, art_id, ilosc, powod, @p5 from x), " +
                "h as (delete from dokument_magazynowy w where @p4 and dokmag_id in (select dokmag_id from d) and not exists (select 1 from dokmag_pozycja p " +
                "where p.dokmag_id = w.dokmag_id and p.pozmag_id not in (select pozmag_id from x)) returning 1) " +
                "select g.*, (select count(*) from x) as n, (select count(*) from h) as h from (select 1) o left join (select z.art_id, sum(z.ilosc) as ilosc, " +
                "coalesce(l.lok_id, 0) as lok_id, l.nazwa from x z" + LokalizacjaZwrotow + " group by 1, 3, 4) g on true order by g.art_id",
                dokmag_id, doksp_id_lista ?? new int[0], pozycje, powody, usun_pusta, uzyt_id);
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
        /// Przygotowana korekta z pozycjami dostaje numer z rejestru 'A' i datę, jej wartość zmienia wierzytelność korygowanego dokumentu,
        /// przy drukuj idzie do kolejki wydruków. Zwraca numer i jej id; "" i -1, gdy to nie przygotowana korekta z pozycjami.
        /// </summary>
        private string Wystaw(int doksp_id, int uzyt_id, string stacja, bool drukuj, out int doksp_id_new)
        {
            System.Data.DataTable t = _polaczenie.ZwrocTabele("with k as (update dokument set w_przygotowaniu = 'N', nr_dokumentu = nastepny_numer('A', filia_id), " +
                "data = current_date, zmienil = @p1 where dok_id = @p0 and dok_id_korygowany is not null and w_przygotowaniu = 'T' and exists (select 1 from dokument_pozycja " +
                "where dok_id = @p0) returning dok_id, nr_dokumentu, typ, filia_id, dok_id_korygowany), w as (update wierzytelnosc w set kwota = w.kwota + " +
                "(select sum(ilosc * cena) from dokument_pozycja where dok_id = @p0) from k join dokument d on d.dok_id = k.dok_id_korygowany " +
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
                "select n.id, art_id, -ilosc, cena, nr_stawki from n, r), w as (update wierzytelnosc w set kwota = w.kwota - (select sum(ilosc * cena) from r) from f " +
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
    }
}
