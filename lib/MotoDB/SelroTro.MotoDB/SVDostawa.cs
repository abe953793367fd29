using System.Data;
using System.Linq;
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
    }
}
