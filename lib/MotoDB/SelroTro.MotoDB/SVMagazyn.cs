using System;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Models;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Magazyn: magazyny, dane magazynowe artykułów, wydania, braki, przyjęcia, zwroty, lokalizacje i blokady terminali.
    /// </summary>
    public class SVMagazyn
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Wydanie, braki, wydruki i przyjęcia

        /// <summary>
        /// Wydania dokumentów WZ (status wydania: 0 do wydania, 1 w kompletacji, 2 wydane); po "where" warunek.
        /// </summary>
        private const string Wydania = "select w.*, d.numer, d.data, d.nr_mag, d.doksp_id, d.kontr_id, k.skrot, k.nazwa " +
            "from wydanie w join dokument_magazynowy d on d.dokmag_id = w.dokmag_id left join kontrahent k on k.kontr_id = d.kontr_id where ";

        private const string Braki = "select b.*, d.dokmag_id, d.numer, k.skrot, a.art_id, a.prefiks, a.indeks, a.nazwa, p.ilosc as ilosc_pozycji " +
            "from wydanie_brak b join wydanie w on w.wydanie_id = b.wydanie_id join dokument_magazynowy d on d.dokmag_id = w.dokmag_id join dokmag_pozycja p on p.pozmag_id = b.pozmag_id " +
            "join artykul a on a.art_id = p.art_id left join kontrahent k on k.kontr_id = d.kontr_id where ";

        /// <summary>
        /// Lista pozycji z @p0 ("id_pozycji|ilosc") jako tabela b (id, ilosc).
        /// </summary>
        private const string Lista = "(select split_part(r, '|', 1)::int as id, replace(split_part(r, '|', 2), ',', '.')::numeric as ilosc from unnest(@p0::text[]) r) b";

        private const string Przyjecia = "select d.*, k.skrot from dokument_magazynowy d left join kontrahent k on k.kontr_id = d.kontr_id where d.rodzaj = 'PZ' and ";

        private const string DoKolejki = "insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, kopie, uzyt_id, priorytet, parametry) select ";

        public DataSet ZwrocDokumentyDoWydania(int filia_id)
        {
            return Zestaw(_polaczenie.ZwrocTabele(Wydania + "d.filia_id = @p0 and w.status < 2 and d.status <> 'A' order by w.priorytet desc, w.wydanie_id", filia_id));
        }

        public DataSet ZwrocDokumentyWydaniaHistoryczne(DateTime dataOd, DateTime dataDo, int filia_id)
        {
            return Zestaw(_polaczenie.ZwrocTabele(Wydania + "d.filia_id = @p2 and w.status = 2 and w.czas_statusu::date between @p0::date and @p1::date order by w.czas_statusu",
                dataOd, dataDo, filia_id));
        }

        public DataTable ZwrocSzczegolyDokumentuWydania(int wydanie_id)
        {
            return _polaczenie.ZwrocTabele(Wydania + "w.wydanie_id = @p0", wydanie_id);
        }

        /// <summary>
        /// Pozycje WZ wydania z niezgłoszonymi do WZ brakami i lokalizacjami artykułu w magazynie, w kolejności lokalizacji.
        /// </summary>
        public DataSet ZwrocPozycjeDoWydania(int wydanie_id)
        {
            return Zestaw(_polaczenie.ZwrocTabele("select p.pozmag_id, p.art_id, a.prefiks, a.indeks, a.nazwa, p.ilosc, p.cena, " +
                "coalesce((select sum(b.ilosc) from wydanie_brak b where b.pozmag_id = p.pozmag_id and b.uwzgledniony = 'N'), 0) as brak, " +
                "(select string_agg(l.nazwa, ',' order by l.nazwa) from artykul_lokalizacja al join lokalizacja l on l.lok_id = al.lok_id " +
                "where al.art_id = p.art_id and l.nr_mag = d.nr_mag) as lokalizacja from wydanie w join dokument_magazynowy d on d.dokmag_id = w.dokmag_id " +
                "join dokmag_pozycja p on p.dokmag_id = d.dokmag_id join artykul a on a.art_id = p.art_id where w.wydanie_id = @p0 " +
                "order by lokalizacja, a.prefiks, a.indeks", wydanie_id));
        }

        /// <summary>
        /// Wydanie dla WZ (nieanulowanej), o ile go jeszcze nie ma.
        /// </summary>
        public void UtworzDokumentDoWydania(int dokmag_id, int uzyt_id)
        {
            _polaczenie.WykonajPolecenie("insert into wydanie (dokmag_id, uzyt_id) select dokmag_id, @p1 from dokument_magazynowy " +
                "where dokmag_id = @p0 and rodzaj = 'WZ' and status <> 'A' on conflict (dokmag_id) do nothing", dokmag_id, uzyt_id);
        }

        /// <summary>
        /// Ustawia status wydania i sprawdzającego; zwraca niezgłoszone do WZ braki "pozmag_id|prefiks.indeks|ilosc|brak".
        /// </summary>
        public string[] WeryfikujDokumentWydania(int wydanie_id, int status, int uzyt_id)
        {
            return Wiersze("with u as (update wydanie set status = @p1, weryfikowal = @p2, czas_statusu = now() where wydanie_id = @p0 returning wydanie_id) " +
                "select b.pozmag_id || '|' || a.prefiks || '.' || a.indeks || '|' || p.ilosc || '|' || b.ilosc from u " +
                "join wydanie_brak b on b.wydanie_id = u.wydanie_id and b.uwzgledniony = 'N' join dokmag_pozycja p on p.pozmag_id = b.pozmag_id " +
                "join artykul a on a.art_id = p.art_id order by b.pozmag_id", wydanie_id, status, uzyt_id);
        }

        public void UstawStatusWydaniaDokumentu(int status, int wydanie_id)
        {
            _polaczenie.WykonajPolecenie("update wydanie set status = @p0, czas_statusu = now() where wydanie_id = @p1", status, wydanie_id);
        }

        /// <summary>
        /// Numer wydania WZ; 0 gdy WZ nie ma wydania.
        /// </summary>
        public int SprawdzWydanieDokumentu(int Dokmag_id)
        {
            return (int)_polaczenie.ZwrocWartosc("select coalesce((select wydanie_id from wydanie where dokmag_id = @p0), 0)", Dokmag_id);
        }

        /// <summary>
        /// Kody kreskowe aktywnych użytkowników: "uzyt_id|kod_kreskowy|imie nazwisko".
        /// </summary>
        public string[] ZwrocSlownikUzytkownikKod()
        {
            return Wiersze("select uzyt_id || '|' || kod_kreskowy || '|' || concat_ws(' ', imie, nazwisko) from uzytkownik " +
                "where aktywny = 'T' and coalesce(kod_kreskowy, '') <> '' order by uzyt_id");
        }

        public DataSet ZwrocZgloszoneBrakiMagazynowe(DateTime dataOd, DateTime dataDo, int filia_id)
        {
            return Zestaw(_polaczenie.ZwrocTabele(Braki + "d.filia_id = @p2 and b.czas::date between @p0::date and @p1::date order by b.brak_id", dataOd, dataDo, filia_id));
        }

        public DataSet WczytajBrakiDlaDokumentu(int wydanie_id)
        {
            return Zestaw(_polaczenie.ZwrocTabele(Braki + "b.wydanie_id = @p0 order by b.brak_id", wydanie_id));
        }

        /// <summary>
        /// Zastępuje niezgłoszone do WZ braki wydania podanymi ("pozmag_id|ilosc"); pomija pozycje spoza WZ wydania
        /// i braki większe od ilości pozycji.
        /// </summary>
        public void ZapiszBrakiWydania(string[] listaPoz, int wydanie_id, int uzyt_id)
        {
            _polaczenie.WykonajPolecenie("with s as (delete from wydanie_brak where wydanie_id = @p1 and uwzgledniony = 'N') " +
                "insert into wydanie_brak (wydanie_id, pozmag_id, ilosc, uzyt_id) select w.wydanie_id, p.pozmag_id, b.ilosc, @p2 from " + Lista +
                " join dokmag_pozycja p on p.pozmag_id = b.id join wydanie w on w.dokmag_id = p.dokmag_id " +
                "where w.wydanie_id = @p1 and b.ilosc > 0 and b.ilosc <= p.ilosc", listaPoz, wydanie_id, uzyt_id);
        }

        /// <summary>
        /// Zmniejsza pozycje WZ o braki ("pozmag_id|ilosc", nie większe od pozycji) i przenosi je na WZ kontrahenta braków
        /// (numer "BRAKI/numer WZ"); sposob_podsumowania 1 - dopisuje do dzisiejszej otwartej WZ braków tego kontrahenta
        /// w magazynie, inny - zawsze nowa WZ. Zwraca numer WZ braków, 0 gdy nic nie zmniejszono.
        /// </summary>
        public int UwzglednnijBrakiWZ(string[] lista_pozycji, int dokmag_id, int sposob_podsumowania, int uzyt_id, int filia_id, int nr_magazynu, int nr_waluty, int kontr_braki_id)
        {
            return (int?)_polaczenie.ZwrocWartosc("with r as (update dokmag_pozycja p set ilosc = p.ilosc - b.ilosc from " + Lista +
                " where p.pozmag_id = b.id and p.dokmag_id = @p1 and b.ilosc > 0 and b.ilosc <= p.ilosc returning p.pozmag_id, p.art_id, b.ilosc, p.cena), " +
                "s as (select dokmag_id from dokument_magazynowy where @p2 = 1 and rodzaj = 'WZ' and kontr_id = @p7 and nr_mag = @p5 and status = 'N' " +
                "and data = current_date and numer like 'BRAKI/%' and exists (select 1 from r) order by dokmag_id desc limit 1), " +
                "n as (insert into dokument_magazynowy (rodzaj, numer, filia_id, nr_mag, kontr_id, uzyt_id, nr_waluty) " +
                "select 'WZ', left('BRAKI/' || coalesce(numer, ''), 50), @p4, @p5, @p7, @p3, @p6 from dokument_magazynowy " +
                "where dokmag_id = @p1 and exists (select 1 from r) and not exists (select 1 from s) returning dokmag_id), " +
                "d as (select dokmag_id from s union all select dokmag_id from n), " +
                "x as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) select d.dokmag_id, r.art_id, r.ilosc, r.cena from d, r), " +
                "u as (update wydanie_brak set uwzgledniony = 'T' where uwzgledniony = 'N' and pozmag_id in (select pozmag_id from r)) " +
                "select dokmag_id from d", lista_pozycji, dokmag_id, sposob_podsumowania, uzyt_id, filia_id, nr_magazynu, nr_waluty, kontr_braki_id) ?? 0;
        }

        /// <summary>
        /// Zmniejsza pozycje dokumentu sprzedaży kontrahenta kontr_id o braki ("poz_id|ilosc", nie większe od pozycji)
        /// i przenosi je na dokument kontrahenta braków (numer "BRAKI/numer skrot"); sposob_podsumowania jak w UwzglednnijBrakiWZ.
        /// Zwraca przeniesione pozycje "dok_id|art_id|ilosc".
        /// </summary>
        public string[] UwzglednnijBrakiSP(string[] lista_pozycji, int doksp_id, string numer, int kontr_id, string skrot, int kontr_braki_id, int sposob_podsumowania, int uzyt_id, int filia_id, int nr_magazynu)
        {
            return Wiersze("with r as (update dokument_pozycja p set ilosc = p.ilosc - b.ilosc from " + Lista + ", dokument z " +
                "where z.dok_id = p.dok_id and z.kontr_id = @p3 and p.poz_id = b.id and p.dok_id = @p1 and b.ilosc > 0 and b.ilosc <= p.ilosc " +
                "returning p.art_id, b.ilosc, p.cena, p.nr_stawki, z.typ, z.nr_waluty), " +
                "s as (select dok_id from dokument where @p6 = 1 and kontr_id = @p5 and nr_mag = @p9 and data = current_date " +
                "and nr_dokumentu like 'BRAKI/%' and exists (select 1 from r) order by dok_id desc limit 1), " +
                "n as (insert into dokument (kontr_id, nr_dokumentu, typ, nr_waluty, filia_id, nr_mag, uzyt_id) " +
                "select @p5, left(concat('BRAKI/', @p2, ' ', @p4), 50), typ, nr_waluty, @p8, @p9, @p7 from r where not exists (select 1 from s) limit 1 returning dok_id), " +
                "d as (select dok_id from s union all select dok_id from n), " +
                "x as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki) select d.dok_id, r.art_id, r.ilosc, r.cena, r.nr_stawki from d, r " +
                "returning dok_id, art_id, ilosc) select dok_id || '|' || art_id || '|' || ilosc from x order by art_id",
                lista_pozycji, doksp_id, numer, kontr_id, skrot, kontr_braki_id, sposob_podsumowania, uzyt_id, filia_id, nr_magazynu);
        }

        /// <summary>
        /// Usuwa niezgłoszone do WZ braki wydań dokumentu sprzedaży (towar przyjęto podczas sprawdzania) i podaje artykuły
        /// z lokalizacją zwrotów ich magazynu; false gdy braków nie było.
        /// </summary>
        public bool UsunBrakiDlaPozycjiPrzyjmowanychPodczasSprawdzania(int dokspId, int uzytId, out LokalizacjaZwroty[] lokalizacjaZwroty)
        {
            lokalizacjaZwroty = _polaczenie.ZwrocTabele("with u as (delete from wydanie_brak b using wydanie w, dokument_magazynowy d, dokmag_pozycja p " +
                "where w.wydanie_id = b.wydanie_id and d.dokmag_id = w.dokmag_id and p.pozmag_id = b.pozmag_id and d.doksp_id = @p0 and b.uwzgledniony = 'N' " +
                "returning p.art_id, b.ilosc, d.nr_mag) select u.art_id, u.ilosc, coalesce(l.lok_id, 0) as lok_id, l.nazwa from u left join lateral " +
                "(select lok_id, nazwa from lokalizacja where nr_mag = u.nr_mag and zwroty = 'T' order by lok_id limit 1) l on true order by u.art_id", dokspId)
                .Rows.Cast<DataRow>().Select(w => new LokalizacjaZwroty
                {
                    ArtId = (int)w["art_id"], Ilosc = (decimal)w["ilosc"], LokalizacjaId = (int)w["lok_id"], Nazwa = w["nazwa"] as string
                }).ToArray();
            return lokalizacjaZwroty.Length > 0;
        }

        /// <summary>
        /// Zlecenie wydruku dokumentu wydania: dok_id albo (0) WZ wydania, rodzaj wydruku, dwie kopie z kopią kierowcy.
        /// </summary>
        public bool WydrukujDokumentyWydania(int wydanie_id, int dok_id, int uzyt_id, int filia_id, string pc_id, bool kopia_kierowcy, string rodzaj)
        {
            return _polaczenie.WykonajPolecenie(DoKolejki + "case when @p1 > 0 then @p1 else dokmag_id end, @p6, @p4, @p3, case when @p5 then 2 else 1 end, @p2, 0, null " +
                "from wydanie where wydanie_id = @p0", wydanie_id, dok_id, uzyt_id, filia_id, pc_id, kopia_kierowcy, rodzaj) > 0;
        }

        /// <summary>
        /// Ponowne zlecenie wydruku WZ z priorytetem; numer zlecenia, 0 gdy nie ma dokumentu.
        /// </summary>
        public int WydrukujPonownieDokumentWydania(int dokmag_id, int priorytet, string rodzaj_wz, int filia_id, string pc_id, int uzyt_id)
        {
            return (int?)_polaczenie.ZwrocWartosc(DoKolejki + "dokmag_id, @p2, @p4, @p3, 1, @p5, @p1, null from dokument_magazynowy where dokmag_id = @p0 returning druk_id",
                dokmag_id, priorytet, rodzaj_wz, filia_id, pc_id, uzyt_id) ?? 0;
        }

        /// <summary>
        /// Zlecenie wydruku dokumentu przyjęcia PZ (zwrot_id to jego dokmag_id); z kopią dwa egzemplarze.
        /// </summary>
        public bool WydrukujDokumentyPrzyjecia(int zwrot_id, int uzyt_id, int filia_id, bool kopia, string pc)
        {
            return _polaczenie.WykonajPolecenie(DoKolejki + "dokmag_id, 'PZ', @p4, @p2, case when @p3 then 2 else 1 end, @p1, 0, null " +
                "from dokument_magazynowy where dokmag_id = @p0 and rodzaj = 'PZ'", zwrot_id, uzyt_id, filia_id, kopia, pc) > 0;
        }

        /// <summary>
        /// Zlecenie wydruku CMR dokumentu; dla programu drukującego parametry "rodzaj_wydruku|stan_przed|stan_po|znacznik".
        /// </summary>
        public bool DrukujDokumentCMR(int dok_id, string rodzaj, string stacja, string stan_przed, string stan_po, int uzyt_id, string rodzaj_wydruku, string znacznik, int filia_wydruk)
        {
            return _polaczenie.WykonajPolecenie(DoKolejki + "@p0, @p1, @p2, @p8, 1, @p5, 0, concat_ws('|', @p6, @p3, @p4, @p7)",
                dok_id, rodzaj, stacja, stan_przed, stan_po, uzyt_id, rodzaj_wydruku, znacznik, filia_wydruk) > 0;
        }

        /// <summary>
        /// Nieprzyjęte (status 'N') dokumenty PZ filii.
        /// </summary>
        public DataSet ZwrocDokumentyPrzyjecia(int filia_id)
        {
            return Zestaw(_polaczenie.ZwrocTabele(Przyjecia + "d.filia_id = @p0 and d.status = 'N' order by d.dokmag_id", filia_id));
        }

        /// <summary>
        /// Przyjmuje PZ (zwrot_id to jej dokmag_id) ze statusem przyjęcia: zatwierdza ją i zwiększa stany magazynu o pozycje.
        /// Zwraca nowe stany "art_id|prefiks.indeks|stan"; pusto, gdy PZ nie czekała na przyjęcie.
        /// </summary>
        public string[] PrzyjmijTowarNaMagazyn(int zwrot_id, int status, int uzyt_id)
        {
            return Wiersze("with d as (update dokument_magazynowy set status = 'Z', status_przyjecia = @p1, zatwierdzil = @p2, czas_zatwierdzenia = now() " +
                "where dokmag_id = @p0 and rodzaj = 'PZ' and status = 'N' returning dokmag_id, nr_mag), " +
                "s as (insert into stan_magazynowy (art_id, nr_mag, stan) select p.art_id, d.nr_mag, sum(p.ilosc) from dokmag_pozycja p join d on d.dokmag_id = p.dokmag_id " +
                "group by p.art_id, d.nr_mag on conflict (art_id, nr_mag) do update set stan = stan_magazynowy.stan + excluded.stan returning art_id, stan) " +
                "select s.art_id || '|' || a.prefiks || '.' || a.indeks || '|' || s.stan from s join artykul a on a.art_id = s.art_id order by s.art_id",
                zwrot_id, status, uzyt_id);
        }

        public DataSet ZwrocZatwierdzonePrzyjecia(DateTime dataOd, DateTime dataDo, int filia_id)
        {
            return Zestaw(_polaczenie.ZwrocTabele(Przyjecia + "d.filia_id = @p2 and d.status = 'Z' and d.czas_zatwierdzenia::date between @p0::date and @p1::date " +
                "order by d.czas_zatwierdzenia", dataOd, dataDo, filia_id));
        }

        /// <summary>
        /// Anuluje dokument magazynowy (rodzaj_dok 1 - WZ, 2 - PZ) i zapisuje to z uwagami; przyjęta PZ zdejmuje swoje ilości
        /// ze stanów, WZ stanów nie zmienia (znika z wydań). False, gdy dokumentu tego rodzaju nie ma albo już jest anulowany.
        /// </summary>
        public bool AnulujDokumentMagazynowy(int rodzaj_dok, int dok_id, int uzyt_id, string uwagi)
        {
            return _polaczenie.WykonajPolecenie("with d as (update dokument_magazynowy d set status = 'A' from dokument_magazynowy o " +
                "where o.dokmag_id = d.dokmag_id and d.dokmag_id = @p1 and d.status <> 'A' and d.rodzaj = case @p0 when 1 then 'WZ' when 2 then 'PZ' end " +
                "returning d.dokmag_id, d.nr_mag, d.rodzaj, o.status as byl), " +
                "s as (update stan_magazynowy s set stan = s.stan - p.ilosc from (select p.art_id, d.nr_mag, sum(p.ilosc) as ilosc from dokmag_pozycja p " +
                "join d on d.dokmag_id = p.dokmag_id where d.rodzaj = 'PZ' and d.byl = 'Z' group by p.art_id, d.nr_mag) p where s.art_id = p.art_id and s.nr_mag = p.nr_mag) " +
                "insert into dokument_anulowany (rodzaj_dok, dok_id, uzyt_id, uwagi) select @p0, dokmag_id, @p2, @p3 from d", rodzaj_dok, dok_id, uzyt_id, uwagi) > 0;
        }

        public DataSet ZwrocAnulowaneDokumenty(DateTime dataOd, DateTime DataDo, int filia_id)
        {
            return Zestaw(_polaczenie.ZwrocTabele("select a.*, d.rodzaj, d.numer, d.data, d.nr_mag, k.skrot " +
                "from dokument_anulowany a join dokument_magazynowy d on d.dokmag_id = a.dok_id left join kontrahent k on k.kontr_id = d.kontr_id " +
                "where d.filia_id = @p2 and a.czas::date between @p0::date and @p1::date order by a.czas", dataOd, DataDo, filia_id));
        }

        private static DataSet Zestaw(DataTable tabela)
        {
            DataSet zestaw = new DataSet();
            zestaw.Tables.Add(tabela);
            return zestaw;
        }

        private string[] Wiersze(string sql, params object[] parametry)
        {
            return _polaczenie.ZwrocTabele(sql, parametry).Rows.Cast<DataRow>().Select(w => w[0].ToString()).ToArray();
        }

        #endregion
    }
}
