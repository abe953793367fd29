using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoCls.Terminal;
using SelroTro.MotoDB.Dtos;
using SelroTro.MotoDB.ExternalServices.ConfirmDeliveryOnline;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Dostawy: dokumenty PZD (dokument_magazynowy, rodzaj 'PZD') i ich pozycje, przyjęcia PZ, skanowanie, zwroty do dostawców.
    /// </summary>
    public class SVDostawa
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Ceny i marże dostawy

        /// <summary>
        /// Cena zbytu pozycji dostawy dokdost_id z ceny zakupu powiększonej o marżę (w procentach).
        /// </summary>
        public void UstawMarzeDlaDOstawy(decimal marza, int dokdost_id)
        {
            _polaczenie.WykonajPolecenie("update dokmag_pozycja set cena_zbytu = round(cena * (1 + @p0 / 100), 2) where dokmag_id = @p1", marza, dokdost_id);
        }

        /// <summary>
        /// Ceny zakupu artykułów o numerach Motonet ("prefiks.indeks") z listy; listaCen[i] dla listaMotonet[i].
        /// </summary>
        public void AktualizujCenyPzw(string[] listaMotonet, decimal[] listaCen)
        {
            _polaczenie.WykonajPolecenie("update artykul a set cena_zakupu = c.cena from unnest(@p0, @p1) c (nr, cena) where a.prefiks || '.' || a.indeks = c.nr",
                listaMotonet, listaCen);
        }

        #endregion

        #region Skanowanie i sprawdzanie dostawy, kolejka terminala

        /// <summary>
        /// Skan artykułu (prefiks+indeks albo kod kreskowy) w dostawie: ilość trafia na pierwszą jeszcze niedoskanowaną pozycję artykułu;
        /// zwraca pozycje artykułu w dostawie jako "pozmag_id|art_id|prefiks|indeks|ilosc|zeskanowano" (pusta tablica: artykułu nie ma
        /// w dostawie). Z potwierdzDostawe dostawa jest potwierdzana dostawcy.
        /// </summary>
        public string[] SkanujPozycjeDostawy(string prefiks, string indeks, string kodKreskowy, decimal iloscSkanowana, int dostawaId, int magUzytId,
            int sposob_podsumowania, bool komis, bool potwierdzDostawe)
        {
            object art_id = _polaczenie.ZwrocWartosc(
                "insert into skanowanie_dostawy (pozmag_id, ilosc, komis, uzyt_id) select pozmag_id, @p3, @p6, @p5 from dostawa_skan where dokmag_id = @p4 " +
                "and art_id in (select art_id from artykul where prefiks = @p0 and indeks = @p1 union select art_id from kod_kreskowy where kod = @p2) " +
                "order by zeskanowano >= ilosc, pozmag_id limit 1 returning (select art_id from dokmag_pozycja p where p.pozmag_id = skanowanie_dostawy.pozmag_id)",
                prefiks, indeks, kodKreskowy, iloscSkanowana, dostawaId, magUzytId, komis ? "T" : "N");
            if (potwierdzDostawe)
                new ConfirmDeliveryOnlineService().ConfirmDelivery(dostawaId);
            return _polaczenie.ZwrocTabele("select pozmag_id, art_id, prefiks, indeks, ilosc, zeskanowano from dostawa_skan where dokmag_id = @p0 " +
                "and art_id = @p1 order by pozmag_id", dostawaId, art_id ?? 0).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
        }

        /// <summary>
        /// Skan podanej ilości na pozycji dostawy ze znacznikiem; false, gdy pozycji nie ma.
        /// </summary>
        public bool ZapiszSkanowaniePozycji(int pozId, decimal iloscSkanowana, char znacznikSkan, int magUzytId, bool komis)
        {
            return _polaczenie.WykonajPolecenie("insert into skanowanie_dostawy (pozmag_id, ilosc, znacznik, uzyt_id, komis) " +
                "select pozmag_id, @p1, @p2, @p3, @p4 from dokmag_pozycja where pozmag_id = @p0",
                pozId, iloscSkanowana, znacznikSkan.ToString(), magUzytId, komis ? "T" : "N") > 0;
        }

        /// <summary>
        /// Skany (palety) pozycji artykułu w dostawie.
        /// </summary>
        public DataTable AktualizujListeZeskanowanychPozycjiDostawy(int artId, int dostId)
        {
            return TabelaSkanowania("SkanyDostawy", "select s.poz_skan_id, s.pozmag_id, s.ilosc, s.znacznik, s.komis, s.paleta_id, s.uzyt_id, s.czas " +
                "from skanowanie_dostawy s join dokmag_pozycja p on p.pozmag_id = s.pozmag_id where p.art_id = @p0 and p.dokmag_id = @p1 order by s.poz_skan_id",
                artId, dostId);
        }

        /// <summary>
        /// Zapis plusa (towaru spoza pozycji dostawy) zeskanowanego w dostawie.
        /// </summary>
        public void ZapiszSkanowaniePlusDostawy(int ilosc, string opis, int doksp_id, int paletaDostId)
        {
            _polaczenie.WykonajPolecenie("insert into dostawa_plus (ilosc, opis, dokmag_id, paleta_id) values (@p0, @p1, @p2, @p3)", ilosc, opis, doksp_id, paletaDostId);
        }

        /// <summary>
        /// Usuwa jeden skan pozycji dostawy; false, gdy skan nie należy do pozycji.
        /// </summary>
        public bool UsunPojenynczySkan(int poz_skan_id, int pozdost_id)
        {
            return _polaczenie.WykonajPolecenie("delete from skanowanie_dostawy where poz_skan_id = @p0 and pozmag_id = @p1", poz_skan_id, pozdost_id) > 0;
        }

        /// <summary>
        /// Pozycje dostawy zeskanowane w ilości mniejszej niż w dostawie (brak = ilosc - zeskanowano).
        /// </summary>
        public DataTable ZwrocBrakiWDostawie(int doksp_id)
        {
            return TabelaSkanowania("Braki", "select *, ilosc - zeskanowano as brak from dostawa_skan where dokmag_id = @p0 and zeskanowano < ilosc order by pozmag_id", doksp_id);
        }

        /// <summary>
        /// Plusy dostawy: pozycje zeskanowane ponad ilość oraz towar spoza pozycji (pozmag_id puste, opis).
        /// </summary>
        public DataTable ZwrocPlusyWDostawie(int doksp_id)
        {
            return TabelaSkanowania("Plusy", "select pozmag_id, art_id, prefiks, indeks, nazwa as opis, zeskanowano - ilosc as plus from dostawa_skan where dokmag_id = @p0 " +
                "and zeskanowano > ilosc union all select null, null, null, null, opis, ilosc from dostawa_plus where dokmag_id = @p0 order by 1, 5", doksp_id);
        }

        /// <summary>
        /// Plusy w innych dostawach tego samego dostawcy na artykuły brakujące w tej dostawie.
        /// </summary>
        public DataTable ZwrocPlusyWDostawieInne(int doksp_id)
        {
            return TabelaSkanowania("PlusyInne", "select s.dokmag_id, d.numer, s.pozmag_id, s.art_id, s.prefiks, s.indeks, s.zeskanowano - s.ilosc as plus " +
                "from dostawa_skan s join dokument_magazynowy d on d.dokmag_id = s.dokmag_id join dokument_magazynowy t on t.dokmag_id = @p0 " +
                "and t.kontr_id = d.kontr_id and t.dokmag_id <> d.dokmag_id where d.rodzaj = 'PZD' and s.zeskanowano > s.ilosc " +
                "and s.art_id in (select art_id from dostawa_skan where dokmag_id = @p0 and zeskanowano < ilosc) order by s.pozmag_id", doksp_id);
        }

        /// <summary>
        /// Dostawy (PZD), w których artykuł był skanowany.
        /// </summary>
        public DataTable ZwrocDokumentyDostawySkanowanejPozycji(int art_id)
        {
            return TabelaSkanowania("DostawyArtykulu", "select d.dokmag_id, d.numer, d.data, d.kontr_id, s.pozmag_id, s.ilosc, s.zeskanowano from dostawa_skan s " +
                "join dokument_magazynowy d on d.dokmag_id = s.dokmag_id where d.rodzaj = 'PZD' and s.art_id = @p0 and s.zeskanowano <> 0 order by d.dokmag_id", art_id);
        }

        /// <summary>
        /// Skany pozycji dostawy z nazwiskiem skanującego.
        /// </summary>
        public DataTable ZwrocSzczegolySkanowaniaPozycjiDostawy(int poz_id)
        {
            return TabelaSkanowania("SkanyPozycji", "select s.poz_skan_id, s.ilosc, s.znacznik, s.komis, s.paleta_id, s.uzyt_id, u.nazwisko || ' ' || u.imie as uzytkownik, s.czas " +
                "from skanowanie_dostawy s left join uzytkownik u on u.uzyt_id = s.uzyt_id where s.pozmag_id = @p0 order by s.poz_skan_id", poz_id);
        }

        /// <summary>
        /// Znacznik sprawdzenia dostawy (mag_pm: miejsce, 'M' magazyn); false, gdy już jest.
        /// </summary>
        public bool UstawZnacznikSprawdzonejDostawy(int doksp_id, int uzyt_id, string mag_pm, string dane_do_akt_pz)
        {
            return _polaczenie.WykonajPolecenie("insert into dostawa_sprawdzona (dokmag_id, uzyt_id, mag_pm, dane_do_akt_pz) values (@p0, @p1, @p2, @p3) " +
                "on conflict do nothing", doksp_id, uzyt_id, mag_pm, dane_do_akt_pz) > 0;
        }

        /// <summary>
        /// Kto sprawdził dostawę: "nazwisko imie|mag_pm|czas" (pusta tablica: niesprawdzona).
        /// </summary>
        public string[] SprawdzZnacznikSprawdzonejDostawy(int doksp_id)
        {
            return _polaczenie.ZwrocTabele("select coalesce(u.nazwisko || ' ' || u.imie, ''), s.mag_pm, s.czas from dostawa_sprawdzona s " +
                "left join uzytkownik u on u.uzyt_id = s.uzyt_id where s.dokmag_id = @p0 order by s.czas", doksp_id)
                .Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
        }

        /// <summary>
        /// Usuwa znacznik sprawdzenia dostawy; false, gdy go nie było.
        /// </summary>
        public bool UsunZnacznikSprawdzonejDostawy(int doksp_id, string mag_pm)
        {
            return _polaczenie.WykonajPolecenie("delete from dostawa_sprawdzona where dokmag_id = @p0 and mag_pm = @p1", doksp_id, mag_pm) > 0;
        }

        /// <summary>
        /// Dodaje dostawy do kolejki skanowania terminali i usuwa z niej inne.
        /// </summary>
        public void ZapiszDostawyDoSkanowania(int[] addItems, int[] removeItems)
        {
            _polaczenie.WykonajPolecenie("update dokument_magazynowy set do_skanowania = case when dokmag_id = any(@p0) then 'T' else 'N' end " +
                "where dokmag_id = any(@p0) or dokmag_id = any(@p1)", addItems ?? new int[0], removeItems ?? new int[0]);
        }

        /// <summary>
        /// Dostawy w kolejce skanowania terminali.
        /// </summary>
        public int[] ZwrocAktualneDostawyDoSkanowaniaTerminal()
        {
            return _polaczenie.ZwrocTabele("select dokmag_id from dokument_magazynowy where do_skanowania = 'T' order by dokmag_id")
                .Rows.Cast<DataRow>().Select(r => (int)r[0]).ToArray();
        }

        /// <summary>
        /// Koniec skanowania zbiorczego dostawy: schodzi z kolejki terminali jako zeskanowana.
        /// </summary>
        public void UstawStatusSkanowanieZbiorczeDostaw(int dokstId)
        {
            _polaczenie.WykonajPolecenie("update dokument_magazynowy set do_skanowania = 'N', skanowany = 'T' where dokmag_id = @p0", dokstId);
        }

        private DataTable TabelaSkanowania(string nazwa, string sql, params object[] parametry)
        {
            DataTable tabela = _polaczenie.ZwrocTabele(sql, parametry);
            tabela.TableName = nazwa;
            return tabela;
        }

        #endregion

        #region Braki i nadwyżki, zwroty do dostawcy, zamiana towarowa

        /// <summary>
        /// Dopisuje do otwartego dokumentu WZD pozycję zwracającą towar pozycji PZ (lub dostawy) pozzr_id (0: bez źródła) i zdejmuje ją
        /// ze stanu magazynu WZD; -1, gdy nie ma takiego WZD albo źródło nie ma już tyle do zwrotu (jego ilość bez innych pozycji WZD).
        /// </summary>
        private int DodajPozycjeWzd(int dokWZD_id, int art_id, int pozzr_id, decimal ilosc, decimal cena, int nr_stawki, int uzyt_id, string uwagi, int poz_id_reg = 0)
        {
            return (int?)_polaczenie.ZwrocWartosc("with d as (select dokmag_id, nr_mag from dokument_magazynowy where dokmag_id = @p0 and rodzaj = 'WZD' and status <> 'A' " +
                "and (@p2 = 0 or @p3 <= (select z.ilosc - coalesce(sum(w.ilosc), 0) from dokmag_pozycja z left join dokmag_pozycja w on w.pozmag_id_zrodlo = z.pozmag_id " +
                "and exists (select from dokument_magazynowy r where r.dokmag_id = w.dokmag_id and r.rodzaj = 'WZD' and r.status <> 'A') where z.pozmag_id = @p2 group by z.ilosc))), " +
                "i as (insert into dokmag_pozycja (dokmag_id, art_id, pozmag_id_zrodlo, ilosc, cena, nr_stawki, zmienil, uwagi, poz_id_reg) " +
                "select dokmag_id, @p1, nullif(@p2, 0), @p3, @p4, @p5, @p6, @p7, nullif(@p8, 0) from d returning pozmag_id), " +
                "s as (insert into stan_magazynowy (art_id, nr_mag, stan) select @p1, nr_mag, -@p3 from d on conflict (art_id, nr_mag) do update set stan = stan_magazynowy.stan + excluded.stan) " +
                "select pozmag_id from i", dokWZD_id, art_id, pozzr_id, ilosc, cena, nr_stawki, uzyt_id, (object)uwagi ?? DBNull.Value, poz_id_reg) ?? -1;
        }

        /// <summary>
        /// Zmienia ilość pozycji poz_id nieanulowanych WZD na ilosc (0 i mniej: usuwa je; uwagi null: bez zmiany); różnica wraca na stan
        /// magazynu WZD, a towar zdjęty z WZD na pierwszą lokalizację zwrotów magazynu. Zwraca zdjęty towar z lokalizacją (LokalizacjaId 0,
        /// gdy magazyn jej nie ma), null gdy nie było żadnej takiej pozycji.
        /// </summary>
        private MotoCls.LokalizacjaZwroty[] ZmienPozycjeWzd(int[] poz_id, decimal ilosc, int uzyt_id, string uwagi, IConnectionHandler t = null)
        {
            DataRow[] r = (t ?? _polaczenie).ZwrocTabele("with p as (select p.pozmag_id, p.art_id, d.nr_mag, p.ilosc - greatest(@p1, 0) as roznica, l.lok_id, l.nazwa " +
                "from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) left join lateral (select lok_id, nazwa from lokalizacja where nr_mag = d.nr_mag " +
                "and zwroty = 'T' order by lok_id limit 1) l on true where p.pozmag_id = any(@p0) and d.rodzaj = 'WZD' and d.status <> 'A'), " +
                "u as (update dokmag_pozycja x set ilosc = @p1, zmienil = @p2, uwagi = coalesce(@p3, uwagi) from p where x.pozmag_id = p.pozmag_id and @p1 > 0), " +
                "x as (delete from dokmag_pozycja x using p where x.pozmag_id = p.pozmag_id and @p1 <= 0), " +
                "s as (insert into stan_magazynowy (art_id, nr_mag, stan) select art_id, nr_mag, sum(roznica) from p group by 1, 2 on conflict (art_id, nr_mag) do update set stan = stan_magazynowy.stan + excluded.stan), " +
                "a as (insert into artykul_lokalizacja (art_id, lok_id, stan) select art_id, lok_id, sum(roznica) from p where roznica > 0 and lok_id is not null group by 1, 2 " +
                "on conflict (art_id, lok_id) do update set stan = artykul_lokalizacja.stan + excluded.stan) select art_id, roznica, coalesce(lok_id, 0), nazwa from p",
                poz_id, ilosc, uzyt_id, (object)uwagi ?? DBNull.Value).Rows.Cast<DataRow>().ToArray();
            return r.Length == 0 ? null : r.Where(w => (decimal)w[1] > 0).Select(w => new MotoCls.LokalizacjaZwroty
            { ArtId = (int)w[0], Ilosc = (decimal)w[1], LokalizacjaId = (int)w[2], Nazwa = w[3] as string }).ToArray();
        }

        /// <summary>
        /// Pozycje dokumentów braków (WZD z braki 'T') dostawy dok_id z artykułem i pozycją dostawy, której brakuje (ilosc_dostawy).
        /// </summary>
        public DataTable ZaladujBrakiWDostwaie(int dok_id)
        {
            DataTable t = _polaczenie.ZwrocTabele("select p.*, d.numer, a.prefiks, a.indeks, a.nazwa as nazwa_artykulu, z.ilosc as ilosc_dostawy from dokmag_pozycja p " +
                "join dokument_magazynowy d using (dokmag_id) join artykul a on a.art_id = p.art_id left join dokmag_pozycja z on z.pozmag_id = p.pozmag_id_zrodlo " +
                "where d.dokmag_id_zrodlowy = @p0 and d.braki = 'T' and d.status <> 'A' order by p.pozmag_id", dok_id);
            t.TableName = "Braki";
            return t;
        }

        /// <summary>
        /// Zmienia nagłówek dokumentu braków dokBr_id dostawy dokDost_id: data, kurs, dostawca, magazyn, numer faktury dostawcy i powiązane PZD/PZ.
        /// </summary>
        public bool EdytujDokumentBrakow(int dokDost_id, int dokPz_id, int dokBr_id, DateTime dataPZ, decimal kurs, int kontr_id, int uzyt_id, int nr_magazynu,
            int filia_id, int sposob_podsumowania, string nr_fak_Dost, string NumerPzD, string NumerPz)
        {
            return _polaczenie.WykonajPolecenie("update dokument_magazynowy set data = @p1, kurs = @p2, kontr_id = @p3, nr_mag = @p4, nr_fak_dostawcy = @p5, " +
                "nr_dok_powiazanego = @p6, dokmag_id_zrodlowy = @p7, zmienil = @p8 where dokmag_id = @p0 and rodzaj = 'WZD' and braki = 'T'",
                dokBr_id, dataPZ, kurs, kontr_id, nr_magazynu, (object)nr_fak_Dost ?? DBNull.Value, NumerPzD + "/" + NumerPz, dokDost_id, uzyt_id) > 0;
        }

        /// <summary>
        /// Ustala brak pozycji dostawy poz_id na ilosc w dokumencie braków dokmag_id (0: nowy dokument braków dostawy doksp_id na jej
        /// dostawcę i magazyn); towar brakujący schodzi ze stanu, a odnaleziony (mniejszy brak) wraca na lokalizację zwrotów (lokalizacjaZwroty).
        /// </summary>
        public bool AktualizujPozycjeBraki_WZD(int dokmag_id, int doksp_id, int poz_id, decimal ilosc, int uzyt_id, int sposob_pods, int filia_id, bool braki,
            string uwagi, out MotoCls.LokalizacjaZwroty[] lokalizacjaZwroty)
        {
            lokalizacjaZwroty = new MotoCls.LokalizacjaZwroty[0];
            if (dokmag_id == 0)
                dokmag_id = (int)_polaczenie.ZwrocWartosc("insert into dokument_magazynowy (rodzaj, numer, kontr_id, filia_id, nr_mag, uzyt_id, braki, " +
                    "dokmag_id_zrodlowy) select 'WZD', nastepny_numer('WZD', filia_id), kontr_id, filia_id, nr_mag, @p1, 'T', dokmag_id from dokument_magazynowy " +
                    "where dokmag_id = @p0 returning dokmag_id", doksp_id, uzyt_id);
            object poz = _polaczenie.ZwrocWartosc("select pozmag_id from dokmag_pozycja where dokmag_id = @p0 and pozmag_id_zrodlo = @p1", dokmag_id, poz_id);
            if (poz != null)
                return (lokalizacjaZwroty = ZmienPozycjeWzd(new[] { (int)poz }, ilosc, uzyt_id, uwagi)) != null;
            DataRow z = _polaczenie.ZwrocTabele("select art_id, cena, nr_stawki from dokmag_pozycja where pozmag_id = @p0", poz_id).Rows[0];
            return ilosc <= 0 || DodajPozycjeWzd(dokmag_id, (int)z[0], poz_id, ilosc, (decimal)z[1], (int)z[2], uzyt_id, uwagi) > 0;
        }

        /// <summary>
        /// Wydziela z pozycji braków poz_id (dokumentu dokmag_id, o ilości ilosc_stara) nową pozycję o ilości ilosc_nowa; pozycji zostaje reszta.
        /// </summary>
        public bool RozdzielPozycjeBraki(int dokmag_id, int doksp_id, int poz_id, decimal ilosc_stara, decimal ilosc_nowa, int uzyt_id, int sposob_podsum, int filia_id)
        {
            return _polaczenie.WykonajPolecenie("with p as (update dokmag_pozycja set ilosc = ilosc - @p3, zmienil = @p4 where pozmag_id = @p1 and dokmag_id = @p0 " +
                "and ilosc = @p2 and @p3 > 0 and @p3 < @p2 returning *) insert into dokmag_pozycja (dokmag_id, art_id, pozmag_id_zrodlo, ilosc, cena, nr_stawki, uwagi, zmienil) " +
                "select dokmag_id, art_id, pozmag_id_zrodlo, @p3, cena, nr_stawki, uwagi, @p4 from p", dokmag_id, poz_id, ilosc_stara, ilosc_nowa, uzyt_id) > 0;
        }

        /// <summary>
        /// Usuwa pozycję poz_id dokumentu braków dokmag_id; odnaleziony towar wraca na stan i lokalizację zwrotów (lokalizacjaZwroty).
        /// </summary>
        public bool SkasujPozycjeBraki_WZD(int dokmag_id, int doksp_id, int poz_id, int sposob_podsum, int uzyt_id, int filia_id, bool braki, string uwagi,
            out MotoCls.LokalizacjaZwroty[] lokalizacjaZwroty)
        {
            lokalizacjaZwroty = ZmienPozycjeWzd(_polaczenie.ZwrocTabele("select pozmag_id from dokmag_pozycja where pozmag_id = @p0 and dokmag_id = @p1", poz_id, dokmag_id)
                .Rows.Cast<DataRow>().Select(r => (int)r[0]).ToArray(), 0, uzyt_id, uwagi);
            return lokalizacjaZwroty != null;
        }

        /// <summary>
        /// Usuwa dokument braków z pozycjami (towar wraca na stan i lokalizację zwrotów) i zapisuje go w dokmag_skasowany (rodzaj 'WZD', uwagi);
        /// 1 usunięto, 0 nie ma takiego dokumentu.
        /// </summary>
        public int SkasujDokumentBraki_WZD(int dokmag_id, int uzyt_id, int sposob_podsumowania, int filia_id, bool braki, string uwagi,
            out MotoCls.LokalizacjaZwroty[] lokalizacjaZwroty)
        {
            MotoCls.LokalizacjaZwroty[] l = null;
            int wynik = _polaczenie.WykonajWTransakcji(t =>
            {
                l = ZmienPozycjeWzd(t.ZwrocTabele("select pozmag_id from dokmag_pozycja where dokmag_id = @p0", dokmag_id).Rows.Cast<DataRow>().Select(r => (int)r[0]).ToArray(),
                    0, uzyt_id, uwagi, t) ?? new MotoCls.LokalizacjaZwroty[0];
                return t.WykonajPolecenie("with d as (delete from dokument_magazynowy where dokmag_id = @p0 and rodzaj = 'WZD' and braki = 'T' returning *) " +
                    "insert into dokmag_skasowany (dokmag_id, rodzaj, numer, data, kontr_id, filia_id, uzyt_id, uwagi) select dokmag_id, rodzaj, numer, data, kontr_id, " +
                    "filia_id, @p1, @p2 from d", dokmag_id, uzyt_id, (object)uwagi ?? DBNull.Value);
            });
            lokalizacjaZwroty = l;
            return wynik;
        }

        /// <summary>
        /// Dokumenty braków filii usunięte w dniach od–do: "dokmag_id|numer|data|kontr_id|uzyt_id|czas|uwagi".
        /// </summary>
        public string[] ZaladujSkasowaneBraki(DateTime data_skas_od, DateTime data_skas_do, int filia_id)
        {
            return _polaczenie.ZwrocTabele("select dokmag_id, numer, data, kontr_id, uzyt_id, czas, uwagi from dokmag_skasowany where rodzaj = 'WZD' and filia_id = @p2 " +
                "and czas::date between @p0 and @p1 order by czas", data_skas_od.Date, data_skas_do.Date, filia_id).Rows.Cast<DataRow>()
                .Select(r => string.Join("|", r.ItemArray)).ToArray();
        }

        /// <summary>
        /// Plusy (pozycje PZD/PZ dostawcy z ilosc_plus &gt; 0) i braki (pozycje jego otwartych dokumentów braków) jako tabele "Plusy" i "Braki".
        /// </summary>
        public DataSet ZaladujPlusyBraki(int kontr_id)
        {
            const string Pozycje = "select p.*, d.rodzaj, d.numer, d.data, a.prefiks, a.indeks, a.nazwa as nazwa_artykulu from dokmag_pozycja p join dokument_magazynowy d " +
                "using (dokmag_id) join artykul a on a.art_id = p.art_id where d.kontr_id = @p0 and d.status <> 'A' and ";
            DataSet s = new DataSet("PlusyBraki");
            s.Tables.Add(_polaczenie.ZwrocTabele(Pozycje + "d.rodzaj in ('PZD', 'PZ') and p.ilosc_plus > 0 order by p.pozmag_id", kontr_id));
            s.Tables[0].TableName = "Plusy";
            s.Tables.Add(_polaczenie.ZwrocTabele(Pozycje + "d.rodzaj = 'WZD' and d.braki = 'T' order by p.pozmag_id", kontr_id));
            s.Tables[1].TableName = "Braki";
            return s;
        }

        /// <summary>
        /// Ustawia ilość nadwyżki (plusa) na pozycji dostawy poz_id.
        /// </summary>
        public bool ZmienIloscPlus(int poz_id, decimal ile_plus, int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie("update dokmag_pozycja set ilosc_plus = @p1, zmienil = @p2 where pozmag_id = @p0", poz_id, ile_plus, uzyt_id) > 0;
        }

        /// <summary>
        /// Zakłada pusty, otwarty dokument zwrotu do dostawcy (WZD, autoWzd: automatyczny) z numerem z rejestru WZD; zwraca numer.
        /// </summary>
        public string ZapiszNoweWzDZwrot(int kontr_id, decimal netto, decimal vat, string uwagi, char drukowanie_uwag, decimal kurs, int nr_waluty, int id_tab_kursu,
            int uzyt_id, int filia_id, int nr_magazynu, string nr_dok_powiazanego, int sposob_pods, string nr_fak_Dost, bool autoWzd, out int dokWZZwrotu_id)
        {
            DataRow r = _polaczenie.ZwrocTabele("insert into dokument_magazynowy (rodzaj, numer, kontr_id, filia_id, nr_mag, uzyt_id, uwagi, drukowanie_uwag, kurs, nr_waluty, " +
                "id_tabeli_kursu, nr_dok_powiazanego, nr_fak_dostawcy, automatyczny) values ('WZD', nastepny_numer('WZD', @p1), @p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, " +
                "@p9, @p10, @p11) returning dokmag_id, numer", kontr_id, filia_id, nr_magazynu, uzyt_id, (object)uwagi ?? DBNull.Value, drukowanie_uwag.ToString(), kurs, nr_waluty,
                id_tab_kursu, (object)nr_dok_powiazanego ?? DBNull.Value, (object)nr_fak_Dost ?? DBNull.Value, autoWzd ? "T" : "N").Rows[0];
            dokWZZwrotu_id = (int)r[0];
            return (string)r[1];
        }

        /// <summary>
        /// Zapisuje uwagi (i kontrahenta, walutę, gdy podane) WZD, przy zamknij zatwierdza go (status Z), przy wydanie zakłada jego wydanie
        /// z magazynu, przy drukuj zleca wydruk 'WZD' (fizycznie: na drukarkę, inaczej PDF). Zwraca numer, null gdy nie ma takiego WZD.
        /// </summary>
        private string ZapiszWzd(int dokmag_id, int uzyt_id, string stacja, bool drukuj, string uwagi, char drukowanie_uwag, object kontr_id, object nr_waluty,
            bool fizycznie, bool wydanie, bool zamknij)
        {
            return (string)_polaczenie.ZwrocWartosc("with d as (update dokument_magazynowy set uwagi = @p4, drukowanie_uwag = @p5, kontr_id = coalesce(@p6, kontr_id), " +
                "nr_waluty = coalesce(@p7, nr_waluty), status = case when @p10 then 'Z' else status end, zmienil = @p1, wydrukow = wydrukow + case when @p3 then 1 else 0 end " +
                "where dokmag_id = @p0 and rodzaj = 'WZD' and status <> 'A' returning *), k as (insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, uzyt_id, pdf) " +
                "select dokmag_id, 'WZD', @p2, filia_id, @p1, case when @p8 then 'N' else 'T' end from d where @p3), " +
                "w as (insert into wydanie (dokmag_id, uzyt_id) select dokmag_id, @p1 from d where @p9 on conflict do nothing) select numer from d",
                dokmag_id, uzyt_id, (object)stacja ?? DBNull.Value, drukuj, (object)uwagi ?? DBNull.Value, drukowanie_uwag.ToString(), kontr_id, nr_waluty, fizycznie, wydanie, zamknij);
        }

        /// <summary>
        /// Zatwierdza WZD zwrotu (status Z) i zleca jego wydruk; dokmag_new: id WZD (-1, gdy go nie ma). Zwraca numer WZD ("" gdy go nie ma).
        /// </summary>
        public string WydrukujUtworzWZdlaZwrotu(int dokmag_id, int uzyt_id, string stacja, int filia_id, bool drukuj_wz, string Uwagi, int Kontr_id, char Drukowanie_Uwag,
            int Nr_magazynu, bool drukuj_fizycznie_wz, int sposob_podsumowania, int nr_waluty, bool wydanie_magazynowe, out int dokmag_new)
        {
            string numer = ZapiszWzd(dokmag_id, uzyt_id, stacja, drukuj_wz, Uwagi, Drukowanie_Uwag, Kontr_id, nr_waluty, drukuj_fizycznie_wz, wydanie_magazynowe, true);
            dokmag_new = numer == null ? -1 : dokmag_id;
            return numer ?? "";
        }

        /// <summary>
        /// Zmienia uwagi WZD zwrotu i zleca jego wydruk (drukuj_wz).
        /// </summary>
        public bool EdytujWZdlaZwrotu(int dokmag_id, int uzyt_id, string stacja, int filia_id, bool drukuj_wz, string uwagi, int sposob_podsumowania, char drukowanie_Uwag,
            bool drukuj_fizycznie_wz, bool wydanie_magazynowe)
        {
            return ZapiszWzd(dokmag_id, uzyt_id, stacja, drukuj_wz, uwagi, drukowanie_Uwag, DBNull.Value, DBNull.Value, drukuj_fizycznie_wz, wydanie_magazynowe, false) != null;
        }

        /// <summary>
        /// Usuwa WZD zwrotu z pozycjami; ich towar wraca na stan (i lokalizację zwrotów).
        /// </summary>
        public bool SkasujDokumentWZdlaZrotu(int Dokmag_id, int uzyt_id)
        {
            return _polaczenie.WykonajWTransakcji(t =>
            {
                ZmienPozycjeWzd(t.ZwrocTabele("select pozmag_id from dokmag_pozycja where dokmag_id = @p0", Dokmag_id).Rows.Cast<DataRow>().Select(r => (int)r[0]).ToArray(), 0, uzyt_id, null, t);
                return t.WykonajPolecenie("delete from dokument_magazynowy where dokmag_id = @p0 and rodzaj = 'WZD'", Dokmag_id) > 0;
            });
        }

        /// <summary>
        /// Zmienia magazyn WZD, który nie ma jeszcze pozycji.
        /// </summary>
        public bool ZmienMagazynNaNowymPustymWzD(int dokmag_id, int nr_mag_new)
        {
            return _polaczenie.WykonajPolecenie("update dokument_magazynowy d set nr_mag = @p1 where dokmag_id = @p0 and rodzaj = 'WZD' " +
                "and not exists (select from dokmag_pozycja p where p.dokmag_id = d.dokmag_id)", dokmag_id, nr_mag_new) > 0;
        }

        /// <summary>
        /// Pozycja zwrotu na WZD dokWZD_id towaru z pozycji PZ pozzr_id (0: bez źródła); zdejmuje go ze stanu magazynu WZD, a w zamianie
        /// towarowej dokZt_id ten sam towar przychodzi pozycją ZT. Zwraca jej id, -1 gdy się nie da.
        /// </summary>
        public int UtworzPozycjeZwrotu(int art_id, int pozzr_id, DateTime dataPz, decimal ilosc, decimal cena, int nr_stawki_vat, int uzyt_id, int nr_mag, int dokWZD_id,
            string tryb, int kontr_id, int dokZt_id)
        {
            int poz = DodajPozycjeWzd(dokWZD_id, art_id, pozzr_id, ilosc, cena, nr_stawki_vat, uzyt_id, null);
            if (poz > 0)
                _polaczenie.WykonajPolecenie("insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, nr_stawki, zmienil) select dokmag_id, @p1, @p2, @p3, @p4, @p5 " +
                    "from dokument_magazynowy where dokmag_id = @p0 and rodzaj = 'ZT'", dokZt_id, art_id, ilosc, cena, nr_stawki_vat, uzyt_id);
            return poz;
        }

        /// <summary>
        /// Pozycje zwrotu artykułu (z pozycji pozzr_id) i jego regeneracji reg_id (z pozRegZr_id, cena_reg, powiązana przez poz_id_reg): {id, id regeneracji}.
        /// </summary>
        public int[] UtworzPozycjeZwrotuZRegeneracja(int art_id, int reg_id, int pozzr_id, int pozRegZr_id, DateTime dataPz, decimal ilosc, decimal cena, decimal cena_reg,
            int nr_stawki_vat, int uzyt_id, int nr_magazynu, int dokWZD_id, string tryb, int kontr_id, int dokDost_id)
        {
            int reg = DodajPozycjeWzd(dokWZD_id, reg_id, pozRegZr_id, ilosc, cena_reg, nr_stawki_vat, uzyt_id, null);
            return new[] { DodajPozycjeWzd(dokWZD_id, art_id, pozzr_id, ilosc, cena, nr_stawki_vat, uzyt_id, null, Math.Max(reg, 0)), reg };
        }

        /// <summary>
        /// Zmienia ilość pozycji zwrotu; zdjęty z niej towar wraca na stan i lokalizację zwrotów (lokalizacjaZwroty).
        /// </summary>
        public bool EdytujPozycjeZwrotu(int poz_id, decimal ilosc, int nr_mag, string tryb, int uzyt_id, int sposob_podsumowania, int filia_id,
            out MotoCls.LokalizacjaZwroty lokalizacjaZwroty)
        {
            MotoCls.LokalizacjaZwroty[] l = ZmienPozycjeWzd(new[] { poz_id }, ilosc, uzyt_id, null);
            lokalizacjaZwroty = l?.FirstOrDefault();
            return l != null;
        }

        /// <summary>
        /// Usuwa pozycję zwrotu; jej towar wraca na stan i lokalizację zwrotów (lokalizacjaZwroty).
        /// </summary>
        public bool UsunPozycjeZwrotu(int poz_id, int art_id, int pozzr_id, decimal ilosc, int nr_mag, int dokmag_id, int uzyt_id, int sposob_podsumowania, int filia_id,
            out MotoCls.LokalizacjaZwroty lokalizacjaZwroty)
        {
            return EdytujPozycjeZwrotu(poz_id, 0, nr_mag, null, uzyt_id, sposob_podsumowania, filia_id, out lokalizacjaZwroty);
        }

        /// <summary>
        /// Pozycje PZ (przy rodzaj 'MM': MM) źródła z ilością jeszcze do zwrotu (bez pozycji nieanulowanych WZD); kontr_id, nr_magazynu 0: każdy.
        /// </summary>
        private const string DoZwrotuWzd = "select * from (select d.dokmag_id, d.numer, d.data, d.nr_fak_dostawcy, p.pozmag_id, p.art_id, p.cena, p.nr_stawki, p.ilosc - " +
            "coalesce((select sum(w.ilosc) from dokmag_pozycja w join dokument_magazynowy r using (dokmag_id) where w.pozmag_id_zrodlo = p.pozmag_id and r.rodzaj = 'WZD' " +
            "and r.status <> 'A'), 0) as do_zwrotu from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) where d.rodzaj = @p0 and d.status <> 'A' " +
            "and @p1 in (0, d.kontr_id) and @p2 in (0, d.filia_id) and @p3 in (0, d.nr_mag)) x where do_zwrotu > 0 ";

        /// <summary>
        /// Dokumenty rodzaju rodzaj (PZ, MM) dostawcy w filii i magazynie (0: każdym), z których zostało coś do zwrotu (do_zwrotu: ilość łącznie).
        /// </summary>
        public DataTable ZaladujDokumentyDoZwrotu(string rodzaj, int kontr_id, int filia_id, int nr_magazynu)
        {
            DataTable t = _polaczenie.ZwrocTabele("select dokmag_id, numer, data, nr_fak_dostawcy, sum(do_zwrotu) as do_zwrotu from (" + DoZwrotuWzd + ") y " +
                "group by 1, 2, 3, 4 order by data, dokmag_id", rodzaj, kontr_id, filia_id, nr_magazynu);
            t.TableName = "DokumentyDoZwrotu";
            return t;
        }

        /// <summary>
        /// Wystawia dokument sprzedaży w przygotowaniu po jego kursie (WystawDokumentSp, bez wydruk_fiz PDF); zwraca jego id, -1 gdy go nie ma.
        /// </summary>
        public int ZapiszDokumentZwrotu(int doksp_id_przyg, int uzyt_id, string stacja, int sposob_pods, bool wydruk_fiz)
        {
            DataRow d = _polaczenie.ZwrocTabele("select kurs, coalesce(id_tabeli_kursu, 0) from dokument where dok_id = @p0", doksp_id_przyg).Rows.Cast<DataRow>().FirstOrDefault();
            try
            {
                return d == null ? -1 : new SVSprzedaz().WystawDokumentSp(doksp_id_przyg, (decimal)d[0], (int)d[1], sposob_pods, uzyt_id, stacja, null, wydruk_fiz ? "N" : "T", DateTime.Today, 0);
            }
            catch (Ogolne.Exceptions.BusinessLogicException)
            {
                return -1;
            }
        }

        /// <summary>
        /// Dopisuje do WZD dokmag_id zwrot ilości artykułu prefiks.indeks z PZ dostawcy (zwrotzPzm: z MM; faDost: tylko PZ z tym numerem faktury
        /// dostawcy) w magazynie, najstarsze najpierw. Zwraca dopisane pozycje "pozmag_id|art_id|ilosc|pozmag_id_zrodlo|numer_pz"; pusto gdy nic.
        /// </summary>
        public string[] ImportujArtykulDoZwrotu(string prefiks, string indeks, decimal ilosc, string faDost, int KontrId, int nrMagazynu, int dokmag_id, int uzyt_id, bool zwrotzPzm)
        {
            List<string> wynik = new List<string>();
            foreach (DataRow r in _polaczenie.ZwrocTabele(DoZwrotuWzd + "and art_id = (select art_id from artykul where prefiks = @p4 and indeks = @p5) " +
                "and coalesce(@p6, '') in ('', nr_fak_dostawcy) order by data, pozmag_id", zwrotzPzm ? "MM" : "PZ", zwrotzPzm ? 0 : KontrId, 0, nrMagazynu, prefiks, indeks,
                (object)faDost ?? DBNull.Value).Rows)
            {
                decimal ile = Math.Min(ilosc, (decimal)r["do_zwrotu"]);
                int poz = ile > 0 ? DodajPozycjeWzd(dokmag_id, (int)r["art_id"], (int)r["pozmag_id"], ile, (decimal)r["cena"], (int)r["nr_stawki"], uzyt_id, null) : -1;
                if (poz < 0)
                    continue;
                ilosc -= ile;
                wynik.Add($"{poz}|{r["art_id"]}|{ile}|{r["pozmag_id"]}|{r["numer"]}");
            }
            return wynik.ToArray();
        }

        /// <summary>
        /// Usuwa PZ zamiany towarowej @p0 (dokmag_id_zrodlowy), zdejmując jego towar ze stanu.
        /// </summary>
        private const string UsunPzZamiany = "with l as (select p.art_id, d.nr_mag, -sum(p.ilosc) from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) " +
            "where d.rodzaj = 'PZ' and d.dokmag_id_zrodlowy = @p0 group by 1, 2), s as (insert into stan_magazynowy (art_id, nr_mag, stan) select * from l " +
            "on conflict (art_id, nr_mag) do update set stan = stan_magazynowy.stan + excluded.stan) delete from dokument_magazynowy where rodzaj = 'PZ' and dokmag_id_zrodlowy = @p0";

        /// <summary>
        /// Zapisuje zamianę towarową: dokument ZT dokzt_id (0: nowy) z pozycjami towaru przychodzącego od kontrDoc_id i WZD dokwzd_id z towarem
        /// wracającym do kontrZr_id. Poza w_przygotowaniu zatwierdza WZD, zleca wydruk ZT i (na nowo) tworzy PZ z pozycji ZT na stan magazynu
        /// (aktualizacja_cenZak: też ceny zakupu artykułów). Zwraca ids ZT, WZD (-1 gdy go nie ma) i PZ (-1 gdy go nie utworzono).
        /// </summary>
        public bool ZapiszDokumentZamianyTowarowej(int dokwzd_id, int dokzt_id, int uzyt_id, string stacja, int filia_id, string uwagi, int kontrZr_id, int kontrDoc_id,
            int nr_magazynu, int sposob_podsumowania, int nr_waluty, bool aktualizacja_stanow, bool aktualizacja_cenZak, char aktualizacja_zamowien, bool w_przygotowaniu,
            out int dokZt_id_new, out int dokWzd_id_new, out int dokPZ_id_new)
        {
            int[] id = _polaczenie.WykonajWTransakcji(t =>
            {
                int zt = (int)t.ZwrocWartosc("with u as (update dokument_magazynowy set uwagi = @p1, kontr_id = @p2, nr_mag = @p4, nr_waluty = @p5, zmienil = @p6 " +
                    "where dokmag_id = @p0 and rodzaj = 'ZT' returning dokmag_id), i as (insert into dokument_magazynowy (rodzaj, numer, uwagi, kontr_id, filia_id, nr_mag, " +
                    "nr_waluty, uzyt_id) select 'ZT', nastepny_numer('ZT', @p3), @p1, @p2, @p3, @p4, @p5, @p6 where not exists (select from u) returning dokmag_id) " +
                    "select dokmag_id from u union all select dokmag_id from i", dokzt_id, (object)uwagi ?? DBNull.Value, kontrDoc_id, filia_id, nr_magazynu, nr_waluty, uzyt_id);
                int wzd = (int?)t.ZwrocWartosc("update dokument_magazynowy set dokmag_id_zrodlowy = @p1, kontr_id = @p2, zmienil = @p3, status = case when @p4 then status " +
                    "else 'Z' end where dokmag_id = @p0 and rodzaj = 'WZD' and status <> 'A' returning dokmag_id", dokwzd_id, zt, kontrZr_id, uzyt_id, w_przygotowaniu) ?? -1;
                t.WykonajPolecenie(UsunPzZamiany, zt);
                int pz = w_przygotowaniu ? -1 : (int)t.ZwrocWartosc("with z as (update dokument_magazynowy set status = 'Z', wydrukow = wydrukow + 1 where dokmag_id = @p0 " +
                    "returning *), k as (insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, uzyt_id) select dokmag_id, 'ZT', @p1, filia_id, @p2 from z), " +
                    "d as (insert into dokument_magazynowy (rodzaj, numer, kontr_id, filia_id, nr_mag, nr_waluty, uzyt_id, status, dokmag_id_zrodlowy) select 'PZ', " +
                    "nastepny_numer('PZ', filia_id), kontr_id, filia_id, nr_mag, nr_waluty, @p2, 'Z', dokmag_id from z returning dokmag_id, nr_mag), " +
                    "p as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, nr_stawki, pozmag_id_zrodlo, zmienil) select d.dokmag_id, p.art_id, p.ilosc, p.cena, " +
                    "p.nr_stawki, p.pozmag_id, @p2 from d, dokmag_pozycja p where p.dokmag_id = @p0 returning art_id, ilosc, cena), " +
                    "s as (insert into stan_magazynowy (art_id, nr_mag, stan) select art_id, (select nr_mag from d), sum(ilosc) from p group by 1 " +
                    "on conflict (art_id, nr_mag) do update set stan = stan_magazynowy.stan + excluded.stan), " +
                    "c as (update artykul a set cena_zakupu = p.cena from p where a.art_id = p.art_id and @p3) select dokmag_id from d",
                    zt, (object)stacja ?? DBNull.Value, uzyt_id, aktualizacja_cenZak);
                return new[] { zt, wzd, pz };
            });
            dokZt_id_new = id[0];
            dokWzd_id_new = id[1];
            dokPZ_id_new = id[2];
            return true;
        }

        /// <summary>
        /// Zapisuje zmienioną zamianę towarową jak ZapiszDokumentZamianyTowarowej (PZ powstaje na nowo).
        /// </summary>
        public bool EdytujDokumentZamianyTowarowej(int dokwzd_id, int dokzt_id, int uzyt_id, string stacja, int filia_id, string uwagi, int kontrDoc_id, int kontrZr_id,
            int nr_magazynu, int sposob_podsumowania, int nr_waluty, bool aktualizacja_stanow, bool aktualizacja_cenZak, char aktualizacja_zamowien, bool w_przygotowaniu,
            out int dokZt_id_new, out int dokPZ_id_new)
        {
            return ZapiszDokumentZamianyTowarowej(dokwzd_id, dokzt_id, uzyt_id, stacja, filia_id, uwagi, kontrZr_id, kontrDoc_id, nr_magazynu, sposob_podsumowania,
                nr_waluty, aktualizacja_stanow, aktualizacja_cenZak, aktualizacja_zamowien, w_przygotowaniu, out dokZt_id_new, out _, out dokPZ_id_new);
        }

        /// <summary>
        /// Usuwa zamianę towarową: jej PZ (towar schodzi ze stanu), WZD (towar wraca na stan) i dokument ZT; false, gdy nie ma takiego ZT.
        /// </summary>
        public bool UsunDokumentZT(int dokZT_id, int dokWzD_id)
        {
            return _polaczenie.WykonajWTransakcji(t =>
            {
                t.WykonajPolecenie(UsunPzZamiany, dokZT_id);
                ZmienPozycjeWzd(t.ZwrocTabele("select pozmag_id from dokmag_pozycja where dokmag_id = @p0", dokWzD_id).Rows.Cast<DataRow>().Select(r => (int)r[0]).ToArray(), 0, 0, null, t);
                return t.WykonajPolecenie("delete from dokument_magazynowy where dokmag_id = @p0 and rodzaj = 'WZD' or dokmag_id = @p1 and rodzaj = 'ZT'", dokWzD_id, dokZT_id) > 0;
            });
        }

        #endregion

        #region Mapowanie symboli, dostawcy, przegląd dostaw

        /// <summary>
        /// Zapisuje symbole dostawcy kontrId artykułów (artykul_dostawca); pary już zapisane pomija.
        /// </summary>
        public void ZapiszMapowania(int kontrId, DostawcaArtMapDto[] mapowanie)
        {
            _polaczenie.WykonajPolecenie("insert into artykul_dostawca (art_id, kontr_id, symbol) select a, @p0, s from unnest(@p1, @p2) u (a, s) on conflict do nothing",
                kontrId, mapowanie.Select(m => m.ArtId).ToArray(), mapowanie.Select(m => m.Symbol).ToArray());
        }

        /// <summary>
        /// Dodaje artykułowi artId symbol dostawcy kontrId (gdy już jest: nic).
        /// </summary>
        public void ZapiszMapowaniePojedyncze(int kontrId, int artId, string symbol)
        {
            _polaczenie.WykonajPolecenie("insert into artykul_dostawca (art_id, kontr_id, symbol) values (@p1, @p0, @p2) on conflict do nothing", kontrId, artId, symbol);
        }

        /// <summary>
        /// Zastępuje symbole dostawcy kontrId artykułu artId jednym: symbol.
        /// </summary>
        public void AktualizujMapowaniePojedyncze(int kontrId, int artId, string symbol)
        {
            _polaczenie.WykonajWTransakcji(p => p.WykonajPolecenie("delete from artykul_dostawca where kontr_id = @p0 and art_id = @p1", kontrId, artId)
                + p.WykonajPolecenie("insert into artykul_dostawca (art_id, kontr_id, symbol) values (@p1, @p0, @p2)", kontrId, artId, symbol));
        }

        /// <summary>
        /// art_id artykułu o symbolu dostawcy kontrId (bez względu na wielkość liter) albo null.
        /// </summary>
        public string ZwrocArtykulNaPodstawieSymbolu(int kontrId, string symbol)
        {
            return _polaczenie.ZwrocWartosc("select min(art_id)::text from artykul_dostawca where kontr_id = @p0 and upper(symbol) = upper(@p1)", kontrId, symbol) as string;
        }

        /// <summary>
        /// Dostawcy internetowi filii (dostawca_online rodzaj 'I') z adresami usług i danymi logowania.
        /// </summary>
        public DataTable PobierzDostawcowInternetowych(int filia_id) => DostawcyOnline(filia_id, "I");

        /// <summary>
        /// Dostawcy filii pytani o stany i ceny (rodzaj 'S').
        /// </summary>
        public DataTable ZwrocDostawcowOnLineStanCeny(int filia_id) => DostawcyOnline(filia_id, "S");

        /// <summary>
        /// Dostawca MPF filii (rodzaj 'M').
        /// </summary>
        public DataTable ZwrocDostawceMpf(int filiaId) => DostawcyOnline(filiaId, "M");

        private DataTable DostawcyOnline(int filia_id, string rodzaj)
        {
            return _polaczenie.ZwrocTabele("select o.*, k.skrot, k.nazwa from dostawca_online o join kontrahent k using (kontr_id) " +
                "where o.filia_id = @p0 and o.rodzaj = @p1 order by k.skrot", filia_id, rodzaj);
        }

        /// <summary>
        /// Nieanulowane PZ kontrahenta w filii przyjęte bez dokumentu dostawy (żadna pozycja nie wskazuje pozycji PZD), z wartością.
        /// </summary>
        public DataTable ZwrocDokumentyPZKontrahneta(int kontr_id, int filia_id)
        {
            return _polaczenie.ZwrocTabele("select d.dokmag_id, d.numer, d.data, d.nr_mag, d.nr_fak_dostawcy, coalesce(sum(p.ilosc * p.cena), 0) as wartosc " +
                "from dokument_magazynowy d left join dokmag_pozycja p using (dokmag_id) where d.rodzaj = 'PZ' and d.kontr_id = @p0 and d.filia_id = @p1 " +
                "and d.status <> 'A' group by d.dokmag_id having count(p.pozmag_id_zrodlo) = 0 order by d.data, d.dokmag_id", kontr_id, filia_id);
        }

        /// <summary>
        /// Pozycje nieanulowanych PZ artykułu w magazynie, najnowsze najpierw.
        /// </summary>
        public DataTable ZwrocDostawyDlaArtykulu(int art_id, int nr_magazynu)
        {
            return _polaczenie.ZwrocTabele("select p.pozmag_id, d.dokmag_id, d.numer, d.data, k.skrot as dostawca, d.nr_fak_dostawcy, p.ilosc, p.cena " +
                "from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) left join kontrahent k on k.kontr_id = d.kontr_id " +
                "where p.art_id = @p0 and d.nr_mag = @p1 and d.rodzaj = 'PZ' and d.status <> 'A' order by d.data desc, p.pozmag_id desc", art_id, nr_magazynu);
        }

        /// <summary>
        /// Co wiąże pozycję PZ: pozycje sprzedaży z niej (typ dokumentu) i pozycje nieanulowanych dokumentów magazynowych
        /// (zwroty WZD, ZD, korekty) na nią wskazujące.
        /// </summary>
        public DataTable ZwrocBlokadyDostawy(int poz_id_pz)
        {
            return _polaczenie.ZwrocTabele("select d.typ::text as rodzaj, d.dok_id as id, d.nr_dokumentu::text as numer, d.data, p.ilosc from dokument_pozycja p " +
                "join dokument d using (dok_id) where p.pozmag_id_dost = @p0 union all select m.rodzaj, m.dokmag_id, m.numer, m.data, z.ilosc from dokmag_pozycja z " +
                "join dokument_magazynowy m using (dokmag_id) where z.pozmag_id_zrodlo = @p0 and m.status <> 'A' order by 4, 2", poz_id_pz);
        }

        /// <summary>
        /// Pozycje nieanulowanych PZ przyjętych z dostawy (PZD) dokspId: wiersze "pozmag_id|art_id|prefiks|indeks|ilosc|cena".
        /// </summary>
        public string[] ZwrocPozycjeNaRw(int dokspId)
        {
            return _polaczenie.ZwrocWiersze("select z.pozmag_id, z.art_id, a.prefiks, a.indeks, z.ilosc, z.cena from dokmag_pozycja p join dokmag_pozycja z " +
                "on z.pozmag_id_zrodlo = p.pozmag_id join dokument_magazynowy r on r.dokmag_id = z.dokmag_id join artykul a on a.art_id = z.art_id " +
                "where p.dokmag_id = @p0 and r.rodzaj = 'PZ' and r.status <> 'A' order by z.pozmag_id", dokspId);
        }

        /// <summary>
        /// Otwarte (status 'N') dostawy PZD dostawcy w filii: tylko komisowe, tylko zwykłe albo (obie flagi false) wszystkie.
        /// </summary>
        public ClDokumentyPzdNaglowek[] GetUncheckedPzDDocumentsPerUser(int contractorId, int branchId, bool showOnlyComissionDelivery, bool showOnlyNormalDelivery)
        {
            return _polaczenie.ZwrocTabele("select d.dokmag_id, d.numer, d.data, d.kontr_id, k.skrot, d.nr_fak_dostawcy, d.komisowa from dokument_magazynowy d " +
                "join kontrahent k using (kontr_id) where d.rodzaj = 'PZD' and d.status = 'N' and d.kontr_id = @p0 and d.filia_id = @p1 " +
                "and (not @p2 or d.komisowa = 'T') and (not @p3 or d.komisowa = 'N') order by d.data, d.dokmag_id",
                contractorId, branchId, showOnlyComissionDelivery, showOnlyNormalDelivery).Rows.Cast<DataRow>().Select(w => new ClDokumentyPzdNaglowek
            {
                DokspId = (int)w[0], Numer = w[1] as string, Data = (DateTime)w[2], KontrId = (int)w[3], Dostawca = w[4] as string,
                NumerFakturyDostawcy = w[5] as string, Komis = (string)w[6] == "T"
            }).ToArray();
        }

        #endregion

        #region Dokument dostawy, pozycje, przyjęcie na PZ

        /// <summary>
        /// Ilość pozycji PZD p przyjęta już na nieanulowane PZ.
        /// </summary>
        internal const string Przyjeto = "coalesce((select sum(z.ilosc) from dokmag_pozycja z join dokument_magazynowy r using (dokmag_id) " +
            "where z.pozmag_id_zrodlo = p.pozmag_id and r.rodzaj = 'PZ' and r.status <> 'A'), 0)";

        /// <summary>
        /// Zakłada dokument dostawy PZD (numer z rejestru "PZD" filii) z pozycjami "art_id|ilosc|cena|nr_stawki" (nr_stawki pusty:
        /// stawka artykułu); zwraca jego id.
        /// </summary>
        public int UtworzNowePzD(string[] pozycje, int kontr_id, DateTime dataTrans, int nr_waluty, decimal kurs, int nr_sposobu_platnosci, DateTime termin_platnosci,
            string uwagi, char drukowanie_uwag, int uzyt_id, string numer_fakDost, int id_tabeli_kursu, decimal wartosc, int sposob_podsumowania, char elektroniczny,
            int filia_id, char rodzaj_pz, bool zerowy_vat, bool fa_komis, bool wz_komis, bool kontrola_detalu, bool marza_narzut, string numerKsef, out string numerPzD)
        {
            DataRow d = _polaczenie.ZwrocTabele("with d as (insert into dokument_magazynowy (rodzaj, numer, filia_id, kontr_id, data_transakcji, nr_waluty, kurs, " +
                "sposob_plat_id, termin_platnosci, uwagi, drukowanie_uwag, uzyt_id, nr_fak_dostawcy, id_tabeli_kursu, wartosc, elektroniczny, rodzaj_pz, zerowy_vat, " +
                "komisowa, wz_komis, kontrola_detalu, marza_narzut, numer_ksef) values ('PZD', nastepny_numer('PZD', @p0), @p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, " +
                "@p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16, @p17, @p18, @p19, @p20) returning dokmag_id, numer), " +
                "p as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, nr_stawki, zmienil) select d.dokmag_id, a.art_id, split_part(w, '|', 2)::numeric, " +
                "split_part(w, '|', 3)::numeric, coalesce(nullif(split_part(w, '|', 4), '')::int, a.nr_stawki), @p9 from d, unnest(@p21::text[]) with ordinality w (w, n) " +
                "join artykul a on a.art_id = split_part(w, '|', 1)::int order by n) select * from d", filia_id, kontr_id, dataTrans, nr_waluty, kurs, nr_sposobu_platnosci,
                termin_platnosci, uwagi, drukowanie_uwag.ToString(), uzyt_id, numer_fakDost, id_tabeli_kursu, wartosc, elektroniczny.ToString(), rodzaj_pz.ToString(),
                zerowy_vat ? "T" : "N", fa_komis ? "T" : "N", wz_komis ? "T" : "N", kontrola_detalu ? "T" : "N", marza_narzut ? "T" : "N", numerKsef,
                pozycje ?? new string[0]).Rows[0];
            numerPzD = (string)d["numer"];
            return (int)d["dokmag_id"];
        }

        /// <summary>
        /// Zapisuje nagłówek otwartego PZD doksp_id (numerPzD pusty i rodzaj_pz null: bez zmiany); false, gdy takiego nie ma.
        /// </summary>
        public bool AktualizujPzD(int doksp_id, int kontr_id, DateTime dataTrans, int nr_waluty, decimal kurs, decimal netto, decimal vat, int nr_sposobu_platnosci,
            DateTime termin_platnosci, string uwagi, char drukowanie_uwag, string numer_fakDost, int id_tabeli_kursu, decimal wartosc, int uzyt_id,
            int sposob_podsumowania, int filia_id, bool zerowy_vat, string kontr_skrot, string numerPzD, char? rodzaj_pz)
        {
            return _polaczenie.WykonajPolecenie("update dokument_magazynowy set kontr_id = @p1, data_transakcji = @p2, nr_waluty = @p3, kurs = @p4, netto = @p5, vat = @p6, " +
                "sposob_plat_id = @p7, termin_platnosci = @p8, uwagi = @p9, drukowanie_uwag = @p10, nr_fak_dostawcy = @p11, id_tabeli_kursu = @p12, wartosc = @p13, " +
                "zmienil = @p14, filia_id = @p15, zerowy_vat = @p16, kontr_skrot = @p17, numer = coalesce(nullif(@p18, ''), numer), rodzaj_pz = coalesce(@p19, rodzaj_pz) " +
                "where dokmag_id = @p0 and rodzaj = 'PZD' and status = 'N'", doksp_id, kontr_id, dataTrans, nr_waluty, kurs, netto, vat, nr_sposobu_platnosci, termin_platnosci,
                uwagi, drukowanie_uwag.ToString(), numer_fakDost, id_tabeli_kursu, wartosc, uzyt_id, filia_id, zerowy_vat ? "T" : "N", kontr_skrot, numerPzD,
                rodzaj_pz?.ToString()) > 0;
        }

        /// <summary>
        /// Kasuje PZD, z którego nic nie przyjęto na PZ: permanentnie usuwa, inaczej anuluje (z_pozycjami: bez pozycji); zapisuje
        /// go w dokmag_skasowany (rodzaj 'PZD', wartość pozycji). False, gdy takiego PZD nie ma albo coś z niego przyjęto.
        /// </summary>
        public bool SkasujDokumentDostawy(int doksp_id, bool permanentnie, bool z_pozycjami, int uzyt_id)
        {
            return (long)_polaczenie.ZwrocWartosc("with d as (select * from dokument_magazynowy d where dokmag_id = @p0 and rodzaj = 'PZD' and status <> 'A' " +
                "and not exists (select 1 from dokmag_pozycja p where p.dokmag_id = d.dokmag_id and " + Przyjeto + " > 0)), " +
                "s as (insert into dokmag_skasowany (dokmag_id, rodzaj, numer, data, kontr_id, filia_id, wartosc, uzyt_id) select dokmag_id, 'PZD', numer, data, kontr_id, " +
                "filia_id, coalesce((select sum(ilosc * cena) from dokmag_pozycja p where p.dokmag_id = d.dokmag_id), 0), @p3 from d returning dokmag_id), " +
                "p as (delete from dokmag_pozycja where dokmag_id in (select dokmag_id from d) and @p2 and not @p1), " +
                "u as (update dokument_magazynowy set status = 'A', zmienil = @p3 where dokmag_id in (select dokmag_id from d) and not @p1), " +
                "x as (delete from dokument_magazynowy where dokmag_id in (select dokmag_id from d) and @p1) select count(*) from s",
                doksp_id, permanentnie, z_pozycjami, uzyt_id) > 0;
        }

        /// <summary>
        /// Stawki VAT pozycji PZD: stawkaVatExp - zerowa eksportowa (0%, zwrotna), inaczej stawki artykułów; false, gdy PZD nie ma pozycji.
        /// </summary>
        public bool AktualizujStawkiVatPozycji(int doksp_id, bool stawkaVatExp)
        {
            return _polaczenie.WykonajPolecenie("update dokmag_pozycja p set nr_stawki = case when @p1 then (select min(nr_stawki) from stawka_vat where procent = 0 " +
                "and zwrotna = 'T') else a.nr_stawki end from artykul a where a.art_id = p.art_id and p.dokmag_id = @p0", doksp_id, stawkaVatExp) > 0;
        }

        /// <summary>
        /// Nieanulowane PZD i PZ (poza doksp_id) z tym numerem faktury dostawcy, z dostawcą (kontr_id, skrot).
        /// </summary>
        public DataTable SprawdzNumerFakturyDostawcy(string numer, int doksp_id)
        {
            return _polaczenie.ZwrocTabele("select d.dokmag_id, d.rodzaj, d.numer, d.data, d.kontr_id, k.skrot from dokument_magazynowy d left join kontrahent k using (kontr_id) " +
                "where d.nr_fak_dostawcy = @p0 and d.dokmag_id <> @p1 and d.rodzaj in ('PZD', 'PZ') and d.status <> 'A' order by d.dokmag_id", numer, doksp_id);
        }

        /// <summary>
        /// Dodaje pozycję do otwartego PZD doksp_id (ilosc_w_dostawie: ilość z dokumentu dostawcy, ceny zbytu i bazowa); brak magazynu
        /// PZD uzupełnia nr_magazynu. Zwraca id pozycji, 0 gdy PZD nie ma.
        /// </summary>
        public int UtworzPozycjeDostawy(int art_id, decimal ilosc, decimal ilosc_w_dostawie, decimal cena, int nr_stawki_vat, int uzyt_id, int doksp_id, int nr_magazynu,
            decimal cenaZbytu, decimal cenaBazowa)
        {
            return (int?)_polaczenie.ZwrocWartosc("with d as (update dokument_magazynowy set nr_mag = coalesce(nr_mag, @p7) where dokmag_id = @p6 and rodzaj = 'PZD' " +
                "and status = 'N' returning dokmag_id) insert into dokmag_pozycja (dokmag_id, art_id, ilosc, ilosc_w_dostawie, cena, nr_stawki, zmienil, cena_zbytu, cena_bazowa) " +
                "select dokmag_id, @p0, @p1, @p2, @p3, @p4, @p5, @p8, @p9 from d returning pozmag_id", art_id, ilosc, ilosc_w_dostawie, cena, nr_stawki_vat, uzyt_id,
                doksp_id, nr_magazynu, cenaZbytu, cenaBazowa) ?? 0;
        }

        /// <summary>
        /// Dodaje do PZD pozycję artykułu i pozycję jego regeneracji reg_id (cenaReg), powiązane przez poz_id_reg; zwraca {id pozycji, id regeneracji}.
        /// </summary>
        public int[] UtworzPozycjeDostawyZRegeneracja(int art_id, int reg_id, decimal ilosc, decimal ilosc_w_dostawie, decimal cena, decimal cenaReg, int nr_stawki_vat,
            int uzyt_id, int doksp_id, int nr_magazynu, decimal cenaZbytu)
        {
            return (int[])_polaczenie.ZwrocWartosc("with d as (update dokument_magazynowy set nr_mag = coalesce(nr_mag, @p9) where dokmag_id = @p8 and rodzaj = 'PZD' " +
                "and status = 'N' returning dokmag_id), r as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, ilosc_w_dostawie, cena, nr_stawki, zmienil) " +
                "select dokmag_id, @p1, @p2, @p3, @p5, @p6, @p7 from d returning dokmag_id, pozmag_id), a as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, " +
                "ilosc_w_dostawie, cena, nr_stawki, zmienil, cena_zbytu, poz_id_reg) select dokmag_id, @p0, @p2, @p3, @p4, @p6, @p7, @p10, pozmag_id from r returning pozmag_id) " +
                "select array[a.pozmag_id, r.pozmag_id] from a, r", art_id, reg_id, ilosc, ilosc_w_dostawie, cena, cenaReg, nr_stawki_vat, uzyt_id, doksp_id, nr_magazynu,
                cenaZbytu) ?? new int[0];
        }

        /// <summary>
        /// Zmienia pozycję poz_id otwartego PZD doksp_id (i jej regenerację pozreg_id: ta sama ilość, cenaReg); ilość nie mniejsza
        /// niż przyjęta już na PZ. Zwraca id pozycji, 0 gdy nie zmieniono.
        /// </summary>
        public int EdytujPozycjeDostawy(int poz_id, int pozreg_id, decimal ilosc, decimal ilosc_w_dostawie, decimal cena, decimal cenaReg, int nr_stawki_vat, int uzyt_id,
            int doksp_id, decimal cenaZbytu, int sposob_podsumowania, string uwagi, bool komis, decimal cenaBazowa)
        {
            return (int?)_polaczenie.ZwrocWartosc("with a as (update dokmag_pozycja p set ilosc = @p2, ilosc_w_dostawie = @p3, cena = @p4, nr_stawki = @p6, zmienil = @p7, " +
                "cena_zbytu = @p9, uwagi = @p10, cena_bazowa = @p11 from dokument_magazynowy d where p.pozmag_id = @p0 and d.dokmag_id = p.dokmag_id and d.dokmag_id = @p8 " +
                "and d.rodzaj = 'PZD' and d.status = 'N' and @p2 >= " + Przyjeto + " returning p.pozmag_id), r as (update dokmag_pozycja set ilosc = @p2, " +
                "ilosc_w_dostawie = @p3, cena = @p5, nr_stawki = @p6, zmienil = @p7 where pozmag_id = @p1 and dokmag_id = @p8 and exists (select 1 from a)) select pozmag_id from a",
                poz_id, pozreg_id, ilosc, ilosc_w_dostawie, cena, cenaReg, nr_stawki_vat, uzyt_id, doksp_id, cenaZbytu, uwagi, cenaBazowa) ?? 0;
        }

        /// <summary>
        /// Usuwa pozycję otwartego PZD i jej regenerację; false, gdy ich nie ma albo coś z nich przyjęto na PZ.
        /// </summary>
        public bool UsunPozycjeDostawy(int Poz_id, int PozReg_id, bool kaucja, int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie("delete from dokmag_pozycja p using dokument_magazynowy d where p.pozmag_id in (@p0, @p1) and d.dokmag_id = p.dokmag_id " +
                "and d.rodzaj = 'PZD' and d.status = 'N' and not exists (select 1 from dokmag_pozycja z where z.pozmag_id_zrodlo in (@p0, @p1))", Poz_id, PozReg_id) > 0;
        }

        /// <summary>
        /// PZ (numer z rejestru "PZ" filii PZD) do magazynu nr_magazynu z pozostałych do przyjęcia ilości wybranych pozycji otwartego PZD
        /// (pozmag_id_zrodlo): podnosi stany, przy aktualizacja_cenZak ceny zakupu (ostatnią, średnią ważoną, FIFO gdy brak), przy
        /// aktualizacja_zam 'T' przypisuje pozycje oczekujące dostawcy. zakoncz_pz zamyka PZD (status 'Z'), dostawaWTrakciePrzyjecia
        /// oznacza je jako przyjmowane w trakcie dostawy. Zwraca numer PZ; "" i dokpz_id 0, gdy nie ma nic do przyjęcia.
        /// </summary>
        public string UtworzCzesciowePZ(int[] lista_pozidpzd, int pzd_id, int uzyt_id, int sposob_podsumowania, bool aktualizacja_cenZak, char aktualizacja_zam, string uwagi,
            char drukowanie_uwag, int nr_magazynu, bool zakoncz_pz, char rodzaj_pz, bool komis_przyjecie, bool aktualizacja_cenBazowych, out int dokpz_id,
            bool dostawaWTrakciePrzyjecia = false)
        {
            const string Wybrane = "from dokmag_pozycja p where p.dokmag_id = @p0 and p.pozmag_id = any(@p1) and p.ilosc > " + Przyjeto;
            DataRow pz = _polaczenie.WykonajWTransakcji(p =>
            {
                DataRow d = p.ZwrocTabele("insert into dokument_magazynowy (rodzaj, numer, filia_id, nr_mag, kontr_id, status, uzyt_id, nr_waluty, kurs, nr_fak_dostawcy, " +
                    "uwagi, drukowanie_uwag, komisowa, dokmag_id_zrodlowy, rodzaj_pz, doksp_id) select 'PZ', nastepny_numer('PZ', filia_id), filia_id, @p2, kontr_id, 'Z', " +
                    "coalesce(nullif(@p3, 0), uzyt_id), nr_waluty, kurs, nr_fak_dostawcy, @p4, @p5, @p6, dokmag_id, coalesce(nullif(@p7, ' '), rodzaj_pz), doksp_id " +
                    "from dokument_magazynowy d where dokmag_id = @p0 and rodzaj = 'PZD' and status = 'N' and exists (select 1 " + Wybrane + ") returning dokmag_id, numer, " +
                    "kontr_id, filia_id, uzyt_id", pzd_id, lista_pozidpzd ?? new int[0], nr_magazynu, uzyt_id, uwagi, drukowanie_uwag.ToString(), komis_przyjecie ? "T" : "N",
                    rodzaj_pz.ToString()).Rows.Cast<DataRow>().FirstOrDefault();
                if (d != null)
                    p.WykonajPolecenie("with x as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, nr_stawki, pozmag_id_zrodlo, zmienil) select @p2, art_id, " +
                        "p.ilosc - " + Przyjeto + ", cena, nr_stawki, pozmag_id, @p4 " + Wybrane + " returning art_id, ilosc, cena, pozmag_id), " +
                        "s as (insert into stan_magazynowy as s (art_id, nr_mag, stan, cena_zak_ostatnia, cena_zak_srednia, cena_zak_fifo) select art_id, @p3, sum(ilosc), " +
                        "max(cena), round(sum(ilosc * cena) / sum(ilosc), 2), max(cena) from x group by art_id on conflict (art_id, nr_mag) do update set stan = s.stan + excluded.stan, " +
                        "cena_zak_ostatnia = case when @p5 then excluded.cena_zak_ostatnia else s.cena_zak_ostatnia end, cena_zak_srednia = case when @p5 then " +
                        "round((greatest(s.stan, 0) * coalesce(s.cena_zak_srednia, 0) + excluded.stan * excluded.cena_zak_srednia) / (greatest(s.stan, 0) + excluded.stan), 2) " +
                        "else s.cena_zak_srednia end, cena_zak_fifo = case when @p5 then coalesce(s.cena_zak_fifo, excluded.cena_zak_fifo) else s.cena_zak_fifo end), " +
                        "o as (update pozycja_oczekujaca o set pozmag_id = x.pozmag_id from x where @p6 = 'T' and o.pozmag_id is null and o.art_id = x.art_id " +
                        "and o.kontr_id = @p7 and o.filia_id = @p8) update dokument_magazynowy set status = case when @p9 then 'Z' else status end, " +
                        "w_trakcie_przyjecia = case when @p10 then 'T' else w_trakcie_przyjecia end where dokmag_id = @p0", pzd_id, lista_pozidpzd, d["dokmag_id"], nr_magazynu,
                        d["uzyt_id"], aktualizacja_cenZak, aktualizacja_zam.ToString(), d["kontr_id"], d["filia_id"], zakoncz_pz, dostawaWTrakciePrzyjecia);
                return d;
            });
            dokpz_id = pz == null ? 0 : (int)pz["dokmag_id"];
            return pz == null ? "" : (string)pz["numer"];
        }

        /// <summary>
        /// Kończy przyjmowanie dostawy w trakcie jej trwania: zdejmuje znacznik i zamyka PZD (status 'Z').
        /// </summary>
        public void ZakonczPrzyjmowanieWTrakcieDostawy(int dokDostId)
        {
            _polaczenie.WykonajPolecenie("update dokument_magazynowy set w_trakcie_przyjecia = 'N', status = 'Z' where dokmag_id = @p0 and rodzaj = 'PZD' and status = 'N'", dokDostId);
        }

        /// <summary>
        /// PZD z Moto Factory: jak UtworzNowePzD, bez VAT zerowego, komisu, kontroli detalu i KSeF.
        /// </summary>
        public int PrzyjmijPzDMotoFactory(string[] pozycje, int kontr_id, DateTime dataTrans, int nr_waluty, decimal kurs, int nr_sposobu_platnosci, DateTime termin_platnosci,
            string uwagi, char drukowanie_uwag, int uzyt_id, string numer_fakDost, int id_tabeli_kursu, decimal wartosc, int sposob_podsumowania, char elektroniczny,
            int filia_id, char rodzaj_pz, bool marza_narzut, out string numerPzD)
        {
            return UtworzNowePzD(pozycje, kontr_id, dataTrans, nr_waluty, kurs, nr_sposobu_platnosci, termin_platnosci, uwagi, drukowanie_uwag, uzyt_id, numer_fakDost,
                id_tabeli_kursu, wartosc, sposob_podsumowania, elektroniczny, filia_id, rodzaj_pz, false, false, false, false, marza_narzut, null, out numerPzD);
        }

        /// <summary>
        /// PZ z Moto Factory: jak UtworzCzesciowePZ przez wystawiającego PZD, z aktualizacją cen zakupu i zamówień, bez zamykania PZD.
        /// </summary>
        public string UtworzCzesciowePZMotoFactory(int[] listaPozidpzd, int pzdId, int nrMagazynu, out int dokpzId)
        {
            return UtworzCzesciowePZ(listaPozidpzd, pzdId, 0, 0, true, 'T', null, 'N', nrMagazynu, false, ' ', false, false, out dokpzId);
        }

        #endregion
    

        #region WSTerminal: rozkładanie dostaw PZD

        /// <summary>
        /// Skan pozycji dostawy do komisu na lokalizację komisową magazynu artykułu (rekord magId): skanowanie_dostawy z komis 'T' i lok_id,
        /// dolicza się do stanu lokalizacji (historia 'D'); zwraca ilość, wyjątek - lokalizacja niekomisowa albo spoza magazynu.
        /// </summary>
        public decimal PrzypiszDostaweKomis(int magId, int lokalizacjaId, int pozId, decimal iloscSkan, int uzytId)
        {
            if (_polaczenie.WykonajPolecenie("with s as (insert into skanowanie_dostawy (pozmag_id, ilosc, komis, uzyt_id, lok_id) select p.pozmag_id, @p3, 'T', @p4, l.lok_id " +
                "from dokmag_pozycja p join stan_magazynowy m on m.mag_id = @p0 and m.art_id = p.art_id join lokalizacja l on l.lok_id = @p1 and l.nr_mag = m.nr_mag " +
                "and l.komis = 'T' where p.pozmag_id = @p2 returning pozmag_id), l as (insert into artykul_lokalizacja (art_id, lok_id, stan) select p.art_id, @p1, @p3 " +
                "from s join dokmag_pozycja p using (pozmag_id) on conflict (art_id, lok_id) do update set stan = artykul_lokalizacja.stan + excluded.stan returning art_id) " +
                "insert into lokalizacja_hist (art_id, lok_id, stan, uzyt_id, operacja) select art_id, @p1, @p3, @p4, 'D' from l", magId, lokalizacjaId, pozId, iloscSkan, uzytId) == 0)
                throw new Ogolne.Exceptions.BusinessLogicException("To nie jest lokalizacja komisowa magazynu artykułu");
            return iloscSkan;
        }

        #endregion
    }
}
