using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoCls;
using SelroTro.MotoCls.Terminal;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Abstractions.Articles;
using SelroTro.Ogolne.Models;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Magazyny, dane magazynowe artykułów, wydania, zwroty, przyjęcia i lokalizacje.
    /// </summary>
    public class SVMagazyn
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Lokalizacje

        /// <summary>
        /// Lokalizacje magazynu: "lok_id|kolejnosc|nazwa|opis|kod_kreskowy|komis|lada|zwroty|komis_temp|zwrot_tymcz".
        /// </summary>
        public string[] ZwrocLokalizacjeMagazynowe(int nrMagazynu)
        {
            return _polaczenie.ZwrocWiersze("select lok_id, kolejnosc, nazwa, opis, kod_kreskowy, komis, lada, zwroty, komis_temp, zwrot_tymcz from lokalizacja where nr_mag = @p0 " +
                "order by kolejnosc, nazwa", nrMagazynu);
        }

        /// <summary>
        /// Lokalizacje magazynu z artykułami o zerowym stanie, dla których nie są domyślne (te, które zdejmuje RemoveAllArticlesWithZeroLication):
        /// "lok_id|nazwa|liczba_artykulow".
        /// </summary>
        public string[] ZwrocLokalizacjeMagazynoweZZerowymiArtykulami(int nrMagazynu)
        {
            return _polaczenie.ZwrocWiersze("select l.lok_id, l.nazwa, count(*) from lokalizacja l join artykul_lokalizacja al on al.lok_id = l.lok_id where l.nr_mag = @p0 " +
                "and al.stan = 0 and al.domyslna = 'N' and al.komis_domyslna = 'N' group by l.lok_id order by l.kolejnosc, l.nazwa", nrMagazynu);
        }

        /// <summary>
        /// Słownik lokalizacji magazynu: "lok_id|nazwa".
        /// </summary>
        public string[] ZaladujSlownikLokalizacje(int nr_magazynu)
        {
            return _polaczenie.ZwrocWiersze("select lok_id, nazwa from lokalizacja where nr_mag = @p0 order by kolejnosc, nazwa", nr_magazynu);
        }

        public LocalisationDTO[] ReturnAllLocalisations()
        {
            return Lokalizacje("");
        }

        public LocalisationDTO[] GetAllLocalisationsBasedOnWarehouse(int warehouseId)
        {
            return Lokalizacje(" where nr_mag = @p0", warehouseId);
        }

        private LocalisationDTO[] Lokalizacje(string warunek, params object[] parametry)
        {
            return _polaczenie.ZwrocTabele("select lok_id, nazwa, nr_mag from lokalizacja" + warunek + " order by nr_mag, kolejnosc, nazwa", parametry).Rows.Cast<DataRow>()
                .Select(w => new LocalisationDTO { Id = (int)w[0], Name = (string)w[1], WarehouseId = (int)w[2] }).ToArray();
        }

        /// <summary>
        /// Zakłada lokalizację w magazynie (komisZwrot - znacznik zwrot_tymcz); zwraca jej lok_id, 0 - nazwa w magazynie zajęta.
        /// </summary>
        public int ZapiszLokalizacje(int kolejnosc, string nazwa, string opis, int nrMagazynu, string komis, string lada, string zwroty, string komisTemp, string komisZwrot)
        {
            return _polaczenie.ZwrocWartosc("insert into lokalizacja (kolejnosc, nazwa, opis, nr_mag, komis, lada, zwroty, komis_temp, zwrot_tymcz) " +
                "values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8) on conflict do nothing returning lok_id",
                kolejnosc, nazwa, opis, nrMagazynu, komis, lada, zwroty, komisTemp, komisZwrot) as int? ?? 0;
        }

        /// <summary>
        /// Import lokalizacji po nazwie: zakłada ją w magazynie (generujKodKreskowy - z kodem kreskowym "L" + lok_id) i zwraca jej lok_id;
        /// gdy lokalizacja o tej nazwie już jest - jej lok_id.
        /// </summary>
        public int ZapiszLokalizacje(string nazwa, int nrMagazynu, bool generujKodKreskowy)
        {
            return (int)_polaczenie.ZwrocWartosc("with n as (insert into lokalizacja (lok_id, nr_mag, nazwa, kod_kreskowy) select i, @p1, @p0, case when @p2 then 'L' || i end " +
                "from nextval('lokalizacja_lok_id_seq') i on conflict do nothing returning lok_id) " +
                "select lok_id from n union all select lok_id from lokalizacja where nr_mag = @p1 and nazwa = @p0", nazwa, nrMagazynu, generujKodKreskowy);
        }

        /// <summary>
        /// Zmienia dane lokalizacji; false - nie ma jej albo nazwa jest w jej magazynie zajęta.
        /// </summary>
        public bool AktualizujLokalizacje(int lokalizacjaId, int kolejnosc, string nazwa, string opis, string kodKreskowy, string komis, string lada, string zwroty, string komisTemp, string zwrotTymcz)
        {
            return _polaczenie.WykonajPolecenie("update lokalizacja l set kolejnosc = @p1, nazwa = @p2, opis = @p3, kod_kreskowy = @p4, komis = @p5, lada = @p6, zwroty = @p7, " +
                "komis_temp = @p8, zwrot_tymcz = @p9 where lok_id = @p0 and not exists (select 1 from lokalizacja z where z.nr_mag = l.nr_mag and z.nazwa = @p2 and z.lok_id <> @p0)",
                lokalizacjaId, kolejnosc, nazwa, opis, kodKreskowy, komis, lada, zwroty, komisTemp, zwrotTymcz) == 1;
        }

        /// <summary>
        /// Czy na lokalizacji leżą artykuły.
        /// </summary>
        public bool SprawdzCzyLokalizacjaUzywana(int lokalizacjaId)
        {
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from artykul_lokalizacja where lok_id = @p0)", lokalizacjaId);
        }

        /// <summary>
        /// Usuwa lokalizację; false - nie ma jej albo leżą na niej artykuły.
        /// </summary>
        public bool UsunLokalizacje(int lokalizacjaId)
        {
            return _polaczenie.WykonajPolecenie("delete from lokalizacja where lok_id = @p0 and not exists (select 1 from artykul_lokalizacja where lok_id = @p0)", lokalizacjaId) == 1;
        }

        /// <summary>
        /// Czy w magazynie jest już inna lokalizacja oznaczona jako lada.
        /// </summary>
        public bool SprawdzCzyZdefiniowanoJuzLade(int nrMagazynu, int lokalizacjaId)
        {
            return JestInnaZeZnacznikiem("lada", nrMagazynu, lokalizacjaId);
        }

        /// <summary>
        /// Czy w magazynie jest już inna lokalizacja zwrotów.
        /// </summary>
        public bool SprawdzCzyZdefiniowanoJuzZwroty(int nrMagazynu, int lokalizacjaId)
        {
            return JestInnaZeZnacznikiem("zwroty", nrMagazynu, lokalizacjaId);
        }

        /// <summary>
        /// Czy w magazynie jest już inna lokalizacja zwrotów tymczasowych (zwrot_tymcz).
        /// </summary>
        public bool CheckIfReturnStoreHouseIsDefined(int nrStoreHouse, int idLocation)
        {
            return JestInnaZeZnacznikiem("zwrot_tymcz", nrStoreHouse, idLocation);
        }

        private bool JestInnaZeZnacznikiem(string znacznik, int nrMagazynu, int lokalizacjaId)
        {
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from lokalizacja where nr_mag = @p0 and lok_id <> @p1 and " + znacznik + " = 'T')", nrMagazynu, lokalizacjaId);
        }

        /// <summary>
        /// Czy jest już (w którymkolwiek magazynie) tymczasowa lokalizacja komisowa.
        /// </summary>
        public bool SprawdzCzyJuzJestLokalizacjaKomisTemp()
        {
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from lokalizacja where komis_temp = 'T')");
        }

        /// <summary>
        /// Kładzie artykuł na lokalizację magazynu jego rekordu magazynowego magId ze stanem (w historii użytkownika jako 'D');
        /// false - już na niej leży albo lokalizacja jest w innym magazynie.
        /// </summary>
        public bool DodajLokalizacjaDoArtykulu(int artId, int lokalizacjaId, int magId, decimal stanLokalizacji, int userId)
        {
            return _polaczenie.WykonajPolecenie("with d as (insert into artykul_lokalizacja (art_id, lok_id, stan) select s.art_id, l.lok_id, @p3 from stan_magazynowy s " +
                "join lokalizacja l on l.nr_mag = s.nr_mag where s.mag_id = @p2 and s.art_id = @p0 and l.lok_id = @p1 on conflict do nothing returning art_id, lok_id, stan) " +
                "insert into lokalizacja_hist (art_id, lok_id, stan, uzyt_id, operacja) select art_id, lok_id, stan, @p4, 'D' from d", artId, lokalizacjaId, magId, stanLokalizacji, userId) == 1;
        }

        /// <summary>
        /// Lokalizacje artykułu w magazynie (magId - jego rekord magazynowy): "lok_id|nazwa|stan|domyslna|komis_domyslna".
        /// </summary>
        public string[] ZwrocLokalizacjeArtykulu(int magId)
        {
            return _polaczenie.ZwrocWiersze("select l.lok_id, l.nazwa, al.stan::text, al.domyslna, al.komis_domyslna from stan_magazynowy s join artykul_lokalizacja al on al.art_id = s.art_id " +
                "join lokalizacja l on l.lok_id = al.lok_id and l.nr_mag = s.nr_mag where s.mag_id = @p0 order by l.kolejnosc, l.nazwa", magId);
        }

        /// <summary>
        /// Zdejmuje artykuł rekordu magazynowego magId z lokalizacji (w historii jako 'U', bez użytkownika: 0).
        /// </summary>
        public bool UsunPowiazanieZLokalizacja(int magId, int lokalizacjaId)
        {
            return new SVArtykul().RemoveArticleFromLocalisation(new Article { Id = _polaczenie.ZwrocWartosc("select art_id from stan_magazynowy where mag_id = @p0", magId) as int? ?? 0 },
                lokalizacjaId, 0);
        }

        /// <summary>
        /// Ustawia lokalizację jako domyślną artykułu rekordu magazynowego magId w jego magazynie (kładąc go na nią, gdy na niej nie leży).
        /// </summary>
        public void UstawLokalizacjeJakoDomyslna(int magId, int lokalizacjaId, int userId)
        {
            foreach (DataRow w in _polaczenie.ZwrocTabele("select l.nazwa, s.nr_mag, s.art_id from stan_magazynowy s join lokalizacja l on l.nr_mag = s.nr_mag " +
                "where s.mag_id = @p0 and l.lok_id = @p1", magId, lokalizacjaId).Rows)
                new SVArtykul().UstawLokalizacjeArtykulow((string)w[0], (int)w[1], new[] { (int)w[2] });
        }

        /// <summary>
        /// Czy artykuł rekordu magazynowego magId leży na lokalizacji komisowej swojego magazynu.
        /// </summary>
        public bool SprawdzCzyArtykulMaLokalizacjeKomisowa(int magId)
        {
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from stan_magazynowy s join artykul_lokalizacja al on al.art_id = s.art_id " +
                "join lokalizacja l on l.lok_id = al.lok_id and l.nr_mag = s.nr_mag where s.mag_id = @p0 and l.komis = 'T')", magId);
        }

        /// <summary>
        /// Zapisuje stan artykułu rekordu magazynowego magId na lokalizacji (w historii użytkownika jako 'S' ze stanem poprzednim).
        /// </summary>
        public void ZapiszNowyStanLokalizacji(int magId, int lokalizacjaId, decimal stan, int userId)
        {
            _polaczenie.WykonajPolecenie("with z as (update artykul_lokalizacja n set stan = @p2 from artykul_lokalizacja o join stan_magazynowy s on s.art_id = o.art_id " +
                "where s.mag_id = @p0 and o.lok_id = @p1 and n.art_id = o.art_id and n.lok_id = o.lok_id returning n.art_id, n.lok_id, o.stan) " +
                "insert into lokalizacja_hist (art_id, lok_id, stan, uzyt_id, operacja) select art_id, lok_id, stan, @p3, 'S' from z", magId, lokalizacjaId, stan, userId);
        }

        /// <summary>
        /// Na ilu lokalizacjach magazynu leży artykuł.
        /// </summary>
        public int ZwrocIleLokalizacji(int artId, int nrMagazynu)
        {
            return (int)NaLokalizacjachArtykulu("count(*)::int", artId, nrMagazynu);
        }

        /// <summary>
        /// Stan artykułu na ladach magazynu.
        /// </summary>
        public decimal ZwrocStanNaLadzie(int art_id, int nr_magazynu)
        {
            return (decimal)NaLokalizacjachArtykulu("coalesce(sum(al.stan) filter (where l.lada = 'T'), 0)", art_id, nr_magazynu);
        }

        /// <summary>
        /// Czy domyślną lokalizacją artykułu w magazynie jest lada.
        /// </summary>
        public bool SprawdzCzyLadaDomyslna(int art_id, int nr_magazynu)
        {
            return (bool)NaLokalizacjachArtykulu("bool_or(l.lada = 'T' and al.domyslna = 'T') is true", art_id, nr_magazynu);
        }

        private object NaLokalizacjachArtykulu(string wynik, int artId, int nrMagazynu)
        {
            return _polaczenie.ZwrocWartosc("select " + wynik + " from artykul_lokalizacja al join lokalizacja l on l.lok_id = al.lok_id where al.art_id = @p0 and l.nr_mag = @p1",
                artId, nrMagazynu);
        }

        /// <summary>
        /// Lokalizacje artykułu w magazynie o nazwie warehouseName.
        /// </summary>
        public LocalisationExpandedDTO[] GetLocalisationsBasedOnArticleID(int articleID, string warehouseName)
        {
            return _polaczenie.ZwrocTabele("select l.lok_id, l.nazwa, l.nr_mag, m.nazwa, al.stan, al.domyslna from artykul_lokalizacja al join lokalizacja l on l.lok_id = al.lok_id " +
                "join magazyn m on m.nr_mag = l.nr_mag where al.art_id = @p0 and (@p1 = '' or m.nazwa = @p1) order by l.nr_mag, l.kolejnosc, l.nazwa", articleID, warehouseName)
                .Rows.Cast<DataRow>().Select(w => new LocalisationExpandedDTO { Id = (int)w[0], Name = (string)w[1], WarehouseId = (int)w[2], WarehouseName = w[3] as string,
                    Stock = (decimal)w[4], IsDefault = w[5].ToString() == "T" }).ToArray();
        }

        /// <summary>
        /// Lokalizacje artykułu we wszystkich magazynach.
        /// </summary>
        public LocalisationExpandedDTO[] GetLocalisationsBasedOnArticleID(int articleID)
        {
            return GetLocalisationsBasedOnArticleID(articleID, "");
        }

        /// <summary>
        /// Artykuły leżące na którejś z lokalizacji.
        /// </summary>
        public int[] GetArticlesForSelectedLocalisation(int[] localisations)
        {
            return _polaczenie.ZwrocTabele("select distinct art_id from artykul_lokalizacja where lok_id = any(@p0) order by art_id", localisations)
                .Rows.Cast<DataRow>().Select(w => (int)w[0]).ToArray();
        }

        /// <summary>
        /// Artykuły magazynu (po nazwie) filii, których stan magazynowy różni się od sumy stanów na ich lokalizacjach.
        /// </summary>
        public LocalisationStatus[] GetInconsitedWarehouseData(string warehouse, int branchId)
        {
            return StanyLokalizacji("m.nazwa = @p1 and x.ile > 0 and x.suma <> s.stan", branchId, warehouse).ToArray();
        }

        /// <summary>
        /// Artykuły leżące na którejś z lokalizacji (w magazynach filii), których stan magazynowy różni się od sumy stanów na ich lokalizacjach.
        /// </summary>
        public LocalisationStatus[] GetInconsitedWarehouseData(int[] localisations, int branchId)
        {
            return StanyLokalizacji("x.suma <> s.stan and exists (select 1 from artykul_lokalizacja z join lokalizacja zl on zl.lok_id = z.lok_id " +
                "where z.art_id = s.art_id and zl.nr_mag = s.nr_mag and z.lok_id = any(@p1))", branchId, localisations).ToArray();
        }

        /// <summary>
        /// Artykuły magazynu (po nazwie) filii ze stanem, a bez lokalizacji.
        /// </summary>
        public List<LocalisationStatus> GetAllArticlesWithoutLocalisations(int selectedBranch, string selectedWarehouse)
        {
            return StanyLokalizacji("m.nazwa = @p1 and x.ile = 0 and s.stan <> 0", selectedBranch, selectedWarehouse);
        }

        /// <summary>
        /// Stany magazynowe artykułów w magazynach filii (@p0) z sumą (suma) i liczbą (ile) ich lokalizacji w magazynie, spełniające warunek (@p1).
        /// </summary>
        private List<LocalisationStatus> StanyLokalizacji(string warunek, int filiaId, object parametr)
        {
            return _polaczenie.ZwrocTabele("select a.art_id, a.prefiks, a.indeks, a.nazwa, s.nr_mag, s.stan, x.suma from stan_magazynowy s join magazyn m on m.nr_mag = s.nr_mag " +
                "join artykul a on a.art_id = s.art_id cross join lateral (select coalesce(sum(al.stan), 0) as suma, count(*) as ile from artykul_lokalizacja al " +
                "join lokalizacja l on l.lok_id = al.lok_id where al.art_id = s.art_id and l.nr_mag = s.nr_mag) x where m.filia_id = @p0 and " + warunek +
                " order by s.nr_mag, a.prefiks, a.indeks", filiaId, parametr).Rows.Cast<DataRow>()
                .Select(w => new LocalisationStatus { ArticleId = (int)w[0], Prefix = (string)w[1], Index = (string)w[2], Name = w[3] as string, WarehouseId = (int)w[4],
                    WarehouseStock = (decimal)w[5], LocalisationStock = (decimal)w[6] }).ToList();
        }

        #endregion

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

        private const string Przyjecia = "select z.*, k.skrot, (select count(*) from zwrot_pozycja p where p.zwrot_id = z.zwrot_id) as pozycji " +
            "from zwrot z left join kontrahent k on k.kontr_id = z.kontr_id where ";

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
            return _polaczenie.ZwrocWiersze("with u as (update wydanie set status = @p1, weryfikowal = @p2, czas_statusu = now() where wydanie_id = @p0 returning wydanie_id) " +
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
            return _polaczenie.ZwrocWiersze("select uzyt_id || '|' || kod_kreskowy || '|' || concat_ws(' ', imie, nazwisko) from uzytkownik " +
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
            return _polaczenie.ZwrocWiersze("with r as (update dokument_pozycja p set ilosc = p.ilosc - b.ilosc from " + Lista + ", dokument z " +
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
        /// Zlecenie wydruku przyjęcia towaru z protokołu zwrotu (rodzaj 'ZW'); z kopią dwa egzemplarze.
        /// </summary>
        public bool WydrukujDokumentyPrzyjecia(int zwrot_id, int uzyt_id, int filia_id, bool kopia, string pc)
        {
            return _polaczenie.WykonajPolecenie(DoKolejki + "zwrot_id, 'ZW', @p4, @p2, case when @p3 then 2 else 1 end, @p1, 0, null " +
                "from zwrot where zwrot_id = @p0", zwrot_id, uzyt_id, filia_id, kopia, pc) > 0;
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
        /// Protokoły zwrotu filii, z których towaru jeszcze nie przyjęto, z liczbą pozycji.
        /// </summary>
        public DataSet ZwrocDokumentyPrzyjecia(int filia_id)
        {
            return Zestaw(_polaczenie.ZwrocTabele(Przyjecia + "z.filia_id = @p0 and z.czas_zatwierdzenia is null order by z.zwrot_id", filia_id));
        }

        /// <summary>
        /// Przyjmuje towar z protokołu zwrotu ze statusem przyjęcia: zatwierdza przyjęcie i zwiększa o pozycje stany głównego
        /// magazynu filii protokołu. Zwraca nowe stany "art_id|prefiks.indeks|stan"; pusto, gdy protokół był już przyjęty.
        /// </summary>
        public string[] PrzyjmijTowarNaMagazyn(int zwrot_id, int status, int uzyt_id)
        {
            return _polaczenie.ZwrocWiersze("with z as (update zwrot set status_przyjecia = @p1, zatwierdzil = @p2, czas_zatwierdzenia = now() where zwrot_id = @p0 and czas_zatwierdzenia is null " +
                "returning zwrot_id, (select m.nr_mag from magazyn m where m.filia_id = zwrot.filia_id order by m.glowny desc, m.nr_mag limit 1) as nr_mag), " +
                "s as (insert into stan_magazynowy (art_id, nr_mag, stan) select p.art_id, z.nr_mag, sum(p.ilosc) from zwrot_pozycja p join z on z.zwrot_id = p.zwrot_id " +
                "group by p.art_id, z.nr_mag on conflict (art_id, nr_mag) do update set stan = stan_magazynowy.stan + excluded.stan returning art_id, stan) " +
                "select s.art_id || '|' || a.prefiks || '.' || a.indeks || '|' || s.stan from s join artykul a on a.art_id = s.art_id order by s.art_id",
                zwrot_id, status, uzyt_id);
        }

        public DataSet ZwrocZatwierdzonePrzyjecia(DateTime dataOd, DateTime dataDo, int filia_id)
        {
            return Zestaw(_polaczenie.ZwrocTabele(Przyjecia + "z.filia_id = @p2 and z.czas_zatwierdzenia::date between @p0::date and @p1::date " +
                "order by z.czas_zatwierdzenia", dataOd, dataDo, filia_id));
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
                "from dokument_anulowany a join dokument_magazynowy d on d.dokmag_id = a.dok_id and a.rodzaj_dok <> 3 left join kontrahent k on k.kontr_id = d.kontr_id " +
                "where d.filia_id = @p2 and a.czas::date between @p0::date and @p1::date order by a.czas", dataOd, DataDo, filia_id));
        }

        private static DataSet Zestaw(DataTable tabela)
        {
            DataSet zestaw = new DataSet();
            zestaw.Tables.Add(tabela);
            return zestaw;
        }

        #endregion

        #region Magazyny, dane magazynowe, wersje terminali i blokady

        /// <summary>
        /// Kolumny magazynu według pozycji na liście ListaInsert / ListaUpdate.
        /// </summary>
        private static readonly string[] PolaMagazynu = { "filia_id", "nazwa", "skrot", "glowny", "terminal", "aktywny", "mp" };

        /// <summary>
        /// Kolumny danych magazynowych artykułu według pozycji na liście; pierwsze osiem to liczby (także z przecinkiem).
        /// </summary>
        private static readonly string[] PolaDanychMagazynowych =
            { "cena_zak_fifo", "cena_zak_ostatnia", "cena_zak_srednia", "stan", "stan_rezerwacji", "stan_wz", "stan_max", "stan_min", "lokalizacja" };

        /// <summary>
        /// Magazyny filii (filia_id &lt;= 0 - wszystkich) z nazwą filii; bez do_edycji tylko aktywne, z upr tylko w filiach,
        /// w których użytkownik ma to uprawnienie.
        /// </summary>
        public DataTable ZwrocDaneMagazynow(int uzyt_id, int filia_id, bool do_edycji, string upr)
        {
            return _polaczenie.ZwrocTabele("select m.*, f.skrot as filia from magazyn m left join filia f on f.filia_id = m.filia_id " +
                "where (@p1 <= 0 or m.filia_id = @p1) and (@p2 or m.aktywny = 'T') and (coalesce(@p3, '') = '' or exists " +
                "(select 1 from uprawnienie_uzytkownika u where u.uzyt_id = @p0 and u.filia_id = m.filia_id and u.kod = @p3)) order by m.nr_mag",
                uzyt_id, filia_id, do_edycji, upr);
        }

        /// <summary>
        /// 'T' zapisano, 'N' filia ma już magazyn o tej nazwie.
        /// </summary>
        public char ZapiszMagazyn(List<string> ListaInsert)
        {
            return _polaczenie.WykonajPolecenie("insert into magazyn (" + string.Join(", ", PolaMagazynu.Take(ListaInsert.Count)) + ") select " +
                string.Join(", ", WartosciMagazynu(ListaInsert.Count).Take(ListaInsert.Count)) +
                " where not exists (select 1 from magazyn where filia_id = nullif(@p0, '')::int and nazwa = @p1)", ListaInsert.ToArray<object>()) == 1 ? 'T' : 'N';
        }

        /// <summary>
        /// 'T' zapisano, 'N' brak magazynu albo inny magazyn filii ma tę nazwę.
        /// </summary>
        public char AktualizujMagazyn(List<string> ListaUpdate, int nr_mag)
        {
            string[] w = WartosciMagazynu(ListaUpdate.Count);
            return _polaczenie.WykonajPolecenie("update magazyn m set " + string.Join(", ", PolaMagazynu.Take(ListaUpdate.Count).Select((k, i) => k + " = " + w[i])) +
                " where nr_mag = @p" + ListaUpdate.Count + " and not exists (select 1 from magazyn d where d.nr_mag <> m.nr_mag and d.filia_id = " + w[0] +
                " and d.nazwa = " + w[1] + ")", ListaUpdate.Cast<object>().Concat(new object[] { nr_mag }).ToArray()) == 1 ? 'T' : 'N';
        }

        /// <summary>
        /// Wartości kolumn magazynu: parametry z listy o ile długiej, dalej dotychczasowe wartości (m.).
        /// </summary>
        private static string[] WartosciMagazynu(int ile)
        {
            return PolaMagazynu.Select((k, i) => i >= ile ? "m." + k : i == 0 ? "nullif(@p0, '')::int" : "@p" + i).ToArray();
        }

        /// <summary>
        /// Usuwa magazyn bez stanów (false, gdy ma stan albo go nie ma).
        /// </summary>
        public bool UsunMagazyn(int nr_mag)
        {
            return _polaczenie.WykonajPolecenie("delete from magazyn where nr_mag = @p0 and not exists " +
                "(select 1 from stan_magazynowy where nr_mag = @p0 and stan <> 0)", nr_mag) == 1;
        }

        /// <summary>
        /// Aktywne magazyny filii.
        /// </summary>
        public DataTable GetActiveDepots(int filia_id)
        {
            return _polaczenie.ZwrocTabele("select nr_mag, nazwa, skrot, glowny, terminal, mp from magazyn where filia_id = @p0 and aktywny = 'T' order by nr_mag", filia_id);
        }

        /// <summary>
        /// Magazyn główny filii, bez niego pierwszy jej magazyn; 0 gdy filia nie ma magazynów.
        /// </summary>
        public int ZwrocGlownyMagazynFilii(int filia_id)
        {
            return (int?)_polaczenie.ZwrocWartosc("select nr_mag from magazyn where filia_id = @p0 order by glowny desc, nr_mag limit 1", filia_id) ?? 0;
        }

        /// <summary>
        /// Aktywne magazyny filii użytkownika (uzytkownik_filia), z domyślną filią użytkownika.
        /// </summary>
        public DataTable ZwrocMagazynyDlaUzytkownika(int uzyt_id)
        {
            return _polaczenie.ZwrocTabele("select m.nr_mag, m.nazwa, m.skrot, m.filia_id, f.skrot as filia, uf.domyslna from uzytkownik_filia uf " +
                "join magazyn m on m.filia_id = uf.filia_id join filia f on f.filia_id = m.filia_id where uf.uzyt_id = @p0 and m.aktywny = 'T' order by m.nr_mag", uzyt_id);
        }

        public WarehouseSimpleDTO[] ReturnAllActiveWarehouses()
        {
            return _polaczenie.ZwrocTabele("select nr_mag, nazwa from magazyn where aktywny = 'T' order by nr_mag").Rows.Cast<DataRow>()
                .Select(w => new WarehouseSimpleDTO { Id = (int)w["nr_mag"], Name = w["nazwa"].ToString() }).ToArray();
        }

        public bool CzyObslugaTerminalowaAktywna(int nr_magazynu)
        {
            return _polaczenie.ZwrocWartosc("select 1 from magazyn where nr_mag = @p0 and terminal = 'T'", nr_magazynu) != null;
        }

        /// <summary>
        /// Dane magazynowe zestawu: zmienia wiersz mag_id, a gdy go nie ma (mag_id &lt;= 0), zakłada go dla art_id w nr_mag.
        /// </summary>
        public char AktualizujDaneMagazynoweZestawu(decimal cenaZakupuFIFO, decimal cenaZakupuOstatnia, decimal cenaZakupuSrednia, decimal stanCalkowity,
            decimal stanRezerwacji, decimal stanWZ, decimal stanMax, decimal stanMin, string lokalizacja, int nr_mag, int art_id, int mag_id, int uzyt_id)
        {
            List<string> dane = new[] { cenaZakupuFIFO, cenaZakupuOstatnia, cenaZakupuSrednia, stanCalkowity, stanRezerwacji, stanWZ, stanMax, stanMin }
                .Select(d => d.ToString()).Concat(new[] { lokalizacja }).ToList();
            return mag_id > 0 ? AktualizujDaneMagazynowe(dane, mag_id, uzyt_id) : ZapiszDaneMagazynowe(dane, nr_mag, art_id);
        }

        /// <summary>
        /// 'T' zapisano, 'N' brak wiersza mag_id.
        /// </summary>
        public char AktualizujDaneMagazynowe(List<string> ListaUpdate, int mag_id, int uzyt_id)
        {
            int n = ListaUpdate.Count;
            return _polaczenie.WykonajPolecenie("update stan_magazynowy set " + string.Join(", ", PolaDanychMagazynowych.Take(n).Select((k, i) => k + " = " + WartoscDanych(i))) +
                ", uzyt_id = @p" + (n + 1) + " where mag_id = @p" + n, ListaUpdate.Cast<object>().Concat(new object[] { mag_id, uzyt_id }).ToArray()) == 1 ? 'T' : 'N';
        }

        /// <summary>
        /// 'T' zapisano, 'N' artykuł ma już dane w tym magazynie.
        /// </summary>
        public char ZapiszDaneMagazynowe(List<string> ListaInsert, int nr_mag, int art_id)
        {
            int n = ListaInsert.Count;
            return _polaczenie.WykonajPolecenie("insert into stan_magazynowy (nr_mag, art_id" + string.Concat(PolaDanychMagazynowych.Take(n).Select(k => ", " + k)) +
                ") values (@p" + n + ", @p" + (n + 1) + string.Concat(PolaDanychMagazynowych.Take(n).Select((k, i) => ", " + WartoscDanych(i))) + ") on conflict do nothing",
                ListaInsert.Cast<object>().Concat(new object[] { nr_mag, art_id }).ToArray()) == 1 ? 'T' : 'N';
        }

        private static string WartoscDanych(int i)
        {
            return i < 8 ? "coalesce(replace(nullif(@p" + i + ", ''), ',', '.')::numeric, 0)" : "@p" + i;
        }

        /// <summary>
        /// Czy terminal blokuje jakiś dokument magazynowy.
        /// </summary>
        public bool IsAnyDocumentsBlockedByTerminal()
        {
            return _polaczenie.ZwrocWartosc("select 1 from dokument_magazynowy where blokada_terminal = 'T' limit 1") != null;
        }

        /// <summary>
        /// Czy terminal blokuje jakiś dokument magazynowy filii.
        /// </summary>
        public bool IsAnyDocumentsBlockedByTerminal(int filia_id)
        {
            return _polaczenie.ZwrocWartosc("select 1 from dokument_magazynowy where blokada_terminal = 'T' and filia_id = @p0 limit 1", filia_id) != null;
        }

        /// <summary>
        /// Zdejmuje blokadę terminala z dokumentu; 1 zdjęto, 0 dokument nie był zablokowany.
        /// </summary>
        public int OdblokujWZNaTerminal(int dokmagId)
        {
            return _polaczenie.WykonajPolecenie("update dokument_magazynowy set blokada_terminal = 'N' where dokmag_id = @p0 and blokada_terminal = 'T'", dokmagId);
        }

        #endregion

        #region Protokoły zwrotu

        /// <summary>
        /// Ile artykułu kontrahent może jeszcze zwrócić w filii: kupione na dokumentach sprzedaży (bez korekt) minus ilości
        /// z jego protokołów zwrotu (funkcja ilosc_do_zwrotu).
        /// </summary>
        public decimal ZwrocIloscMozliwaDoZwrotu(int art_id, int kontr_id, int filia_id)
        {
            return (decimal)_polaczenie.ZwrocWartosc("select ilosc_do_zwrotu(@p0, @p1, @p2)", art_id, kontr_id, filia_id);
        }

        public int UtworzProtokulZwrotu(int kontr_id, int uzyt_id, int filia_id)
        {
            return (int)_polaczenie.ZwrocWartosc("insert into zwrot (kontr_id, uzyt_id, filia_id) values (@p0, @p1, @p2) returning zwrot_id",
                kontr_id, uzyt_id, filia_id);
        }

        /// <summary>
        /// Nowa pozycja protokołu; -1, gdy ilość przekracza to, co kontrahent może jeszcze zwrócić.
        /// </summary>
        public int DodajPozycjeDoZwrotu(int art_id, int zwrot_id, decimal ilosc)
        {
            return (int?)_polaczenie.ZwrocWartosc("insert into zwrot_pozycja (zwrot_id, art_id, ilosc) select zwrot_id, @p0, @p2 from zwrot " +
                "where zwrot_id = @p1 and @p2 <= ilosc_do_zwrotu(@p0, kontr_id, filia_id) returning pozzwr_id", art_id, zwrot_id, ilosc) ?? -1;
        }

        public bool UsunProtokulZwrotu(int zwrot_id)
        {
            return _polaczenie.WykonajPolecenie("delete from zwrot where zwrot_id = @p0", zwrot_id) > 0;
        }

        public bool UstawStatusProtokoluZwrotu(int status, int zwrot_id)
        {
            return _polaczenie.WykonajPolecenie("update zwrot set status = @p0 where zwrot_id = @p1", status, zwrot_id) > 0;
        }

        /// <summary>
        /// Nowa ilość pozycji; false, gdy zwiększenie przekracza to, co kontrahent może jeszcze zwrócić.
        /// </summary>
        public bool EdytujPozycjeZwrotu(int pozzwr_id, decimal ilosc)
        {
            return _polaczenie.WykonajPolecenie("update zwrot_pozycja z set ilosc = @p1 from zwrot r where z.pozzwr_id = @p0 " +
                "and r.zwrot_id = z.zwrot_id and @p1 - z.ilosc <= ilosc_do_zwrotu(z.art_id, r.kontr_id, r.filia_id)", pozzwr_id, ilosc) > 0;
        }

        public bool UsunPozycjeZwrotu(int pozzwr_id)
        {
            return _polaczenie.WykonajPolecenie("delete from zwrot_pozycja where pozzwr_id = @p0", pozzwr_id) > 0;
        }

        /// <summary>
        /// Nagłówek protokołu filii z kontrahentem.
        /// </summary>
        public DataTable ZwrocSzczegolyProtokoluZwrotu(int zwrot_id, int filiaId)
        {
            return _polaczenie.ZwrocTabele("select r.*, k.skrot, k.nazwa, k.nip from zwrot r join kontrahent k using (kontr_id) " +
                "where r.zwrot_id = @p0 and r.filia_id = @p1", zwrot_id, filiaId);
        }

        public DataTable ZwrocPozycjieProtokoluZwrotu(int zwrot_id)
        {
            return _polaczenie.ZwrocTabele("select z.*, a.prefiks, a.indeks, a.nazwa from zwrot_pozycja z join artykul a using (art_id) " +
                "where z.zwrot_id = @p0 order by z.pozzwr_id", zwrot_id);
        }

        /// <summary>
        /// Pozycje artykułu na dokumentach sprzedaży kontrahenta, z korektami (dok_id_korygowany), od najnowszych.
        /// </summary>
        public DataTable ZwrocDokumentyPozycjiDoZwrotu(int art_id, int kontr_id)
        {
            return _polaczenie.ZwrocTabele("select d.dok_id, d.nr_dokumentu, d.typ, d.data, d.filia_id, d.dok_id_korygowany, p.poz_id, p.ilosc, p.cena " +
                "from dokument d join dokument_pozycja p using (dok_id) where p.art_id = @p0 and d.kontr_id = @p1 order by d.data desc, p.poz_id desc",
                art_id, kontr_id);
        }

        /// <summary>
        /// Wiąże pozycję zwrotu z pozycją korekty (ilość korekty, mag_sp: korekta na magazynie sprzedaży).
        /// </summary>
        public void PrzypiszKorekteDoZwrotu(int pozzwr_id, int pozkor_id, decimal ilosc, bool mag_sp)
        {
            _polaczenie.WykonajPolecenie("update zwrot_pozycja set pozkor_id = @p1, ilosc_kor = @p2, mag_sp = case when @p3 then 'T' else 'N' end " +
                "where pozzwr_id = @p0", pozzwr_id, pozkor_id, ilosc, mag_sp);
        }

        /// <summary>
        /// Przełącza status pozycji: 'N' otwarta ↔ 'T' rozliczona.
        /// </summary>
        public void ZmienStatusPozycjiZwrotu(int pozzwr_id)
        {
            _polaczenie.WykonajPolecenie("update zwrot_pozycja set status = case status when 'T' then 'N' else 'T' end where pozzwr_id = @p0", pozzwr_id);
        }

        #endregion

        /// <summary>
        /// Dokumenty (rezerwacje) oczekujące na artykuły podanych pozycji dostawy: poz_id pozycji dostawy, poz_ocz_id, dokmag_id, rodzaj, numer, kontr_id, ilosc.
        /// </summary>
        public DataTable ZwrocDokumentyOczekujaceDlaPozycji(int[] poz_id)
        {
            DataTable tabela = _polaczenie.ZwrocTabele("select p.pozmag_id as poz_id, o.poz_id as poz_ocz_id, d.dokmag_id, d.rodzaj, d.numer, d.kontr_id, o.ilosc " +
                "from dokmag_pozycja p join pozycja_oczekujaca o on o.art_id = p.art_id and o.pozmag_id is null join dokument_magazynowy d on d.dokmag_id = o.dokmag_id " +
                "where p.pozmag_id = any(@p0) order by p.pozmag_id, o.poz_id", poz_id);
            tabela.TableName = "DokumentyOczekujace";
            return tabela;
        }

        #region WSTerminal: rozkładanie dostaw PZD, lokalizacje i przesunięcia, zbieranie WZ

        private const string NaglowekPzd = "select d.dokmag_id, d.numer, d.data, d.kontr_id, k.skrot, d.nr_fak_dostawcy, d.komisowa from dokument_magazynowy d " +
            "left join kontrahent k using (kontr_id) where d.rodzaj = 'PZD' and d.status <> 'A' and d.filia_id = @p0 and ";

        private static ClDokumentyPzdNaglowek[] NaglowkiPzd(DataTable t)
        {
            return t.Rows.Cast<DataRow>().Select(w => new ClDokumentyPzdNaglowek { DokspId = (int)w[0], Numer = w[1] as string, Data = (DateTime)w[2],
                KontrId = w[3] as int? ?? 0, Dostawca = w[4] as string, NumerFakturyDostawcy = w[5] as string, Komis = (string)w[6] == "T" }).ToArray();
        }

        /// <summary>
        /// Dostawy PZD filii jeszcze niesprawdzone w magazynie (dostawa_sprawdzona 'M').
        /// </summary>
        public ClDokumentyPzdNaglowek[] ZwrocDokumentyPzDdoRozlozenia(int filiaId)
        {
            return NaglowkiPzd(_polaczenie.ZwrocTabele(NaglowekPzd + "not exists (select 1 from dostawa_sprawdzona s where s.dokmag_id = d.dokmag_id " +
                "and s.mag_pm = 'M') order by d.data, d.dokmag_id", filiaId));
        }

        /// <summary>
        /// Dostawy PZD filii w kolejce terminali (do_skanowania 'T'), jeszcze nie zeskanowane zbiorczo.
        /// </summary>
        public ClDokumentyPzdNaglowek[] ZwrocDokumentyPzDdoRozlozeniaTrybZbiorczy(int filiaId)
        {
            return NaglowkiPzd(_polaczenie.ZwrocTabele(NaglowekPzd + "d.do_skanowania = 'T' and d.skanowany = 'N' order by d.data, d.dokmag_id", filiaId));
        }

        /// <summary>
        /// Dostawa PZD filii o numerze albo numerze faktury dostawcy z kodu kreskowego (najnowsza); null - brak.
        /// </summary>
        public ClDokumentyPzdNaglowek ZwrocNaglowekPzdDokumentuSprzedazy(string kodKreskowy, int filiaId)
        {
            return NaglowkiPzd(_polaczenie.ZwrocTabele(NaglowekPzd + "@p1 in (d.numer, d.nr_fak_dostawcy) order by d.dokmag_id desc limit 1", filiaId, kodKreskowy)).FirstOrDefault();
        }

        /// <summary>
        /// Najstarsza niesprawdzona dostawa PZD filii z niedoskanowaną pozycją artykułu; null - brak.
        /// </summary>
        public ClDokumentyPzdNaglowek ZwrocNaglowekPzdDokumentuSprzedazyPoArtId(int artId, int filiaId)
        {
            return NaglowkiPzd(_polaczenie.ZwrocTabele(NaglowekPzd + "exists (select 1 from dostawa_skan s where s.dokmag_id = d.dokmag_id and s.art_id = @p1 " +
                "and s.zeskanowano < s.ilosc) and not exists (select 1 from dostawa_sprawdzona s where s.dokmag_id = d.dokmag_id and s.mag_pm = 'M') " +
                "order by d.data, d.dokmag_id limit 1", filiaId, artId)).FirstOrDefault();
        }

        /// <summary>
        /// Pozycje dostaw (pozycje "s.pozmag_id, s.dokmag_id" albo zbiorczo na artykuł "0, 0") z ilością zeskanowaną, rekordem magazynowym
        /// i lokalizacją domyślną artykułu w magazynie @p0; po "where" warunek.
        /// </summary>
        private ClDokumentPzDPozycja[] PozycjePzd(string pozycje, string warunek, params object[] p)
        {
            return _polaczenie.ZwrocTabele("select " + pozycje + ", s.art_id, s.prefiks, s.indeks, s.nazwa, sum(s.ilosc), sum(s.zeskanowano), m.mag_id, (select l.nazwa " +
                "from artykul_lokalizacja al join lokalizacja l using (lok_id) where al.art_id = s.art_id and l.nr_mag = @p0 order by al.domyslna desc, l.kolejnosc limit 1) " +
                "from dostawa_skan s join dokument_magazynowy d on d.dokmag_id = s.dokmag_id left join stan_magazynowy m on m.art_id = s.art_id and m.nr_mag = @p0 where " +
                warunek + " group by 1, 2, 3, 4, 5, 6, m.mag_id order by 1, 4, 5", p).Rows.Cast<DataRow>().Select(w => new ClDokumentPzDPozycja
            {
                PozId = (int)w[0], DokspId = (int)w[1], ArtId = (int)w[2], Prefiks = w[3] as string, Indeks = w[4] as string, Nazwa = w[5] as string,
                Ilosc = (decimal)w[6], IloscZeskanowana = (decimal)w[7], MagId = w[8] as int? ?? 0, Lokalizacja = w[9] as string
            }).ToArray();
        }

        public ClDokumentPzDPozycja[] ZwrocPozycjePzDdoRozlozenia(int dokspId, int nrMagazynu)
        {
            return PozycjePzd("s.pozmag_id, s.dokmag_id", "s.dokmag_id = @p1", nrMagazynu, dokspId);
        }

        private const string Zbiorcze = "d.rodzaj = 'PZD' and d.do_skanowania = 'T' and d.skanowany = 'N' and d.filia_id = (select filia_id from magazyn where nr_mag = @p0)";

        public ClDokumentPzDPozycja[] ZwrocPozycjePzDdoRozlozeniaTrybZbiorczy(int nrMagazynu)
        {
            return PozycjePzd("0, 0", Zbiorcze, nrMagazynu);
        }

        public ClDokumentPzDPozycja[] ZwrocPozycjePzDdoRozlozeniaTrybZbiorczySzczegolowo(int nrMagazynu)
        {
            return PozycjePzd("s.pozmag_id, s.dokmag_id", Zbiorcze, nrMagazynu);
        }

        /// <summary>
        /// Skan artykułu dostawy kładziony na lokalizację: trafia na pierwszą niedoskanowaną pozycję artykułu (skanowanie_dostawy z lok_id)
        /// i dolicza się do stanu lokalizacji (historia 'D'); false - artykułu nie ma w dostawie.
        /// </summary>
        public bool ZapiszSkanPozycjiDostawy(int dokspId, int artId, decimal ilosc, int uzytId, int lokalizacjaId, int magId, int nrMagazynu)
        {
            return _polaczenie.WykonajPolecenie("with s as (insert into skanowanie_dostawy (pozmag_id, ilosc, uzyt_id, lok_id) select pozmag_id, @p2, @p3, @p4 " +
                "from dostawa_skan where dokmag_id = @p0 and art_id = @p1 order by zeskanowano >= ilosc, pozmag_id limit 1 returning pozmag_id), " + NaLokalizacje +
                "select @p1, @p4, @p2 from s" + PoNaLokalizacji, dokspId, artId, ilosc, uzytId, lokalizacjaId) == 1;
        }

        /// <summary>
        /// Dolicza ilość @p2 artykułu @p1 do stanu lokalizacji @p4 i zapisuje w historii jako 'D' (użytkownik @p3); przed select.
        /// </summary>
        private const string NaLokalizacje = "l as (insert into artykul_lokalizacja (art_id, lok_id, stan) ";
        private const string PoNaLokalizacji = " on conflict (art_id, lok_id) do update set stan = artykul_lokalizacja.stan + excluded.stan returning art_id) " +
            "insert into lokalizacja_hist (art_id, lok_id, stan, uzyt_id, operacja) select art_id, @p4, @p2, @p3, 'D' from l";

        /// <summary>
        /// Dolicza ilość artykułu rekordu magazynowego do stanu lokalizacji jego magazynu; zwraca ją, wyjątek - lokalizacja z innego magazynu.
        /// </summary>
        public decimal AssignArticleLocation(int locationId, int articleDepotId, decimal quantityToAssign, int userId)
        {
            if (_polaczenie.WykonajPolecenie("with " + NaLokalizacje + "select s.art_id, o.lok_id, @p2 from stan_magazynowy s join lokalizacja o on o.nr_mag = s.nr_mag " +
                "where s.mag_id = @p1 and o.lok_id = @p4" + PoNaLokalizacji, 0, articleDepotId, quantityToAssign, userId, locationId) == 0)
                throw new Ogolne.Exceptions.BusinessLogicException("Lokalizacja nie należy do magazynu artykułu");
            return quantityToAssign;
        }

        public ProfiBiznesRynkowy.Depot.Definitions.Dto.ArticleDepotLocationDto[] QueryArticleDepotLocations(int articleDepotId)
        {
            return LokalizacjeTerminal("al.lok_id is not null", articleDepotId).Select(l => new ProfiBiznesRynkowy.Depot.Definitions.Dto.ArticleDepotLocationDto
            {
                LocationId = l.LokalizacjaId, LocationName = l.Nazwa, Quantity = l.Stan, IsDefault = l.Domyslna
            }).ToArray();
        }

        /// <summary>
        /// Lokalizacje ze stanem na nich artykułu rekordu magazynowego @p0 (0 i MagId 0 poza jego magazynem); po "where" warunek (al: artykuł na lokalizacji).
        /// </summary>
        private ClLokalizacja[] LokalizacjeTerminal(string warunek, params object[] p)
        {
            return _polaczenie.ZwrocTabele("select l.lok_id, l.nazwa, l.kod_kreskowy, l.komis, s.mag_id, coalesce(al.stan, 0), al.domyslna from lokalizacja l " +
                "left join stan_magazynowy s on s.nr_mag = l.nr_mag and s.mag_id = @p0 left join artykul_lokalizacja al on al.art_id = s.art_id and al.lok_id = l.lok_id " +
                "where " + warunek + " order by al.domyslna desc, l.kolejnosc, l.nazwa", p).Rows.Cast<DataRow>().Select(w => new ClLokalizacja
            {
                LokalizacjaId = (int)w[0], Nazwa = w[1] as string, KodKreskowy = w[2] as string, Komis = (string)w[3] == "T", MagId = w[4] as int? ?? 0,
                Stan = (decimal)w[5], Domyslna = w[6] as string == "T"
            }).ToArray();
        }

        /// <summary>
        /// Lokalizacje, na których leży artykuł rekordu magazynowego.
        /// </summary>
        public ClLokalizacja[] ZwrocLokalizacjeArtykuluTerminal(int magId)
        {
            return LokalizacjeTerminal("al.lok_id is not null", magId);
        }

        /// <summary>
        /// Lokalizacja docelowa przesunięcia artykułu ze źródłowej: inna jego lokalizacja (najpierw domyślna); null - nie ma.
        /// </summary>
        public ClLokalizacja ZwrocLokalizacjeDocelowaArtykuluTerminal(int magId, ClLokalizacja lokalizacjaZrodlowa)
        {
            return LokalizacjeTerminal("al.lok_id is not null and l.lok_id <> @p1", magId, lokalizacjaZrodlowa.LokalizacjaId).FirstOrDefault();
        }

        /// <summary>
        /// Lokalizacje magazynu artykułu, na których go nie ma.
        /// </summary>
        public ClLokalizacja[] ZwrocLokalizacjeBezTegoTowaru(int magId)
        {
            return LokalizacjeTerminal("s.mag_id is not null and al.lok_id is null", magId);
        }

        /// <summary>
        /// Lokalizacje artykułu ze stanem do zebrania (większym od 0).
        /// </summary>
        public ClLokalizacja[] ZwrocLokalizacjeWz(int magId)
        {
            return LokalizacjeTerminal("al.stan > 0", magId);
        }

        /// <summary>
        /// Lokalizacja ze stanem artykułu na niej (0, gdy na niej nie leży); null - nie ma lokalizacji.
        /// </summary>
        public ClLokalizacja ZwrocDaneLokalizacjiArtykuluTerminal(int magId, int lokalizacjaId)
        {
            return LokalizacjeTerminal("l.lok_id = @p1", magId, lokalizacjaId).FirstOrDefault();
        }

        public ClLokalizacja ZwrocDaneLokalizacjiTerminal(int lokalizacjaId)
        {
            return ZwrocDaneLokalizacjiArtykuluTerminal(0, lokalizacjaId);
        }

        /// <summary>
        /// Id lokalizacji magazynu o kodzie kreskowym; 0 - nie ma.
        /// </summary>
        public int ZwrocLokalizacjaIdNaPodstawieKodu(string kodKreskowyLokalizacji, int nrMagazynu)
        {
            return _polaczenie.ZwrocWartosc("select lok_id from lokalizacja where kod_kreskowy = @p0 and nr_mag = @p1", kodKreskowyLokalizacji, nrMagazynu) as int? ?? 0;
        }

        /// <summary>
        /// Przenosi ilość artykułu między lokalizacjami jego magazynu (historia: 'S' źródłowej ze stanem przed, 'D' docelowej); zwraca ją,
        /// wyjątek - za mały stan źródłowej albo docelowa spoza magazynu.
        /// </summary>
        public decimal TransferStockBetweenLocations(int articleDepotId, int sourceLocationId, int destinationLocationId, decimal quantity, int userId)
        {
            if (_polaczenie.WykonajPolecenie("with z as (update artykul_lokalizacja al set stan = al.stan - @p2 from stan_magazynowy s join lokalizacja o " +
                "on o.nr_mag = s.nr_mag and o.lok_id = @p4 where s.mag_id = @p0 and al.art_id = s.art_id and al.lok_id = @p1 and al.stan >= @p2 and @p1 <> @p4 " +
                "returning al.art_id, al.stan + @p2 as przed), h as (insert into lokalizacja_hist (art_id, lok_id, stan, uzyt_id, operacja) select art_id, @p1, przed, @p3, 'S' " +
                "from z), " + NaLokalizacje + "select art_id, @p4, @p2 from z" + PoNaLokalizacji, articleDepotId, sourceLocationId, quantity, userId, destinationLocationId) == 0)
                throw new Ogolne.Exceptions.BusinessLogicException("Za mały stan lokalizacji źródłowej albo zła lokalizacja docelowa");
            return quantity;
        }

        /// <summary>
        /// Ustawia stan artykułów artIds[i] na lokalizacjach lokalizacjeIds[i], na których leżą (historia 'S' ze stanem przed).
        /// </summary>
        public void ZmienStanCalkowityArtykulowDlaLokalizacji(int uzytId, int[] lokalizacjeIds, int[] magIds, int[] artIds, int nowyStanCalkowity)
        {
            _polaczenie.WykonajPolecenie("with z as (update artykul_lokalizacja n set stan = @p3 from artykul_lokalizacja o, unnest(@p1, @p2) x (lok_id, art_id) " +
                "where o.lok_id = x.lok_id and o.art_id = x.art_id and n.lok_id = o.lok_id and n.art_id = o.art_id returning n.art_id, n.lok_id, o.stan) " +
                "insert into lokalizacja_hist (art_id, lok_id, stan, uzyt_id, operacja) select art_id, lok_id, stan, @p0, 'S' from z", uzytId, lokalizacjeIds, artIds, nowyStanCalkowity);
        }

        /// <summary>
        /// Blokada dokumentu do edycji (blokada_dokumentu, rodzaj 'W' WZ, 'D' PZD): "" gdy się udało, inaczej login trzymającego.
        /// </summary>
        public string ZablokujDokumentDoEdycji(int dokmagId, string rodzaj, int uzytId)
        {
            return new SVDokument().ZablokujDokumentDoEdycji(dokmagId, rodzaj, uzytId);
        }

        public void ZwolnijDokumentDoEdycji(int dokmagId, string rodzaj, int uzytId)
        {
            new SVDokument().ZwolnijDokumentDoEdycji(dokmagId, rodzaj, true, uzytId);
        }

        /// <summary>
        /// Blokada WZ na terminalu (blokada_terminal, terminal_uzyt_id): "" gdy się udało (także gdy już ją miał), inaczej login trzymającego.
        /// </summary>
        public string ZalozBlokadaDokumentuWzTerminal(int dokmagId, int uzytId)
        {
            return Convert.ToString(_polaczenie.ZwrocWartosc("with u as (update dokument_magazynowy set blokada_terminal = 'T', terminal_uzyt_id = @p1 where dokmag_id = @p0 " +
                "and (blokada_terminal = 'N' or terminal_uzyt_id = @p1) returning 1) select coalesce(u.login, '?') from dokument_magazynowy d left join uzytkownik u " +
                "on u.uzyt_id = d.terminal_uzyt_id where d.dokmag_id = @p0 and not exists (select 1 from u)", dokmagId, uzytId));
        }

        public void ZdejmijBlokadaDokumentuWzTerminal(int dokmagId)
        {
            OdblokujWZNaTerminal(dokmagId);
        }

        /// <summary>
        /// WZ magazynu do zebrania (wydanie o statusie @p3 - 1, 0: 0 i 1); filtr 1 pomija WZ zablokowane na terminalu przez innych.
        /// </summary>
        public ClDokumentyWzNaglowek[] ZwrocDokumentyWzDdoZebrania(int filiaId, int nrMagazynu, int uzytId, int filtr)
        {
            return _polaczenie.ZwrocTabele("select d.dokmag_id, d.numer, d.data, k.skrot, w.status, w.priorytet, case when d.blokada_terminal = 'T' then coalesce(u.login, '?') else '' end " +
                "from wydanie w join dokument_magazynowy d using (dokmag_id) left join kontrahent k on k.kontr_id = d.kontr_id left join uzytkownik u on u.uzyt_id = d.terminal_uzyt_id " +
                "where d.filia_id = @p0 and d.nr_mag = @p1 and d.status <> 'A' and w.status < 2 and (@p3 <> 1 or d.blokada_terminal = 'N' or d.terminal_uzyt_id = @p2) " +
                "order by w.priorytet desc, w.wydanie_id", filiaId, nrMagazynu, uzytId, filtr).Rows.Cast<DataRow>().Select(w => new ClDokumentyWzNaglowek
            {
                DokmagId = (int)w[0], Numer = w[1] as string, Data = (DateTime)w[2], Kontrahent = w[3] as string, Status = (int)w[4], Priorytet = (int)w[5], Blokada = (string)w[6]
            }).ToArray();
        }

        /// <summary>
        /// Nieanulowana WZ o numerze (albo id) z kodu kreskowego; 0 - nie ma.
        /// </summary>
        public int ZwrocDokmagIdWzNaPodstawieKoduKreskowego(string kodKreskowy)
        {
            return _polaczenie.ZwrocWartosc("select dokmag_id from dokument_magazynowy where rodzaj = 'WZ' and status <> 'A' and @p0 in (numer, dokmag_id::text) " +
                "order by dokmag_id desc limit 1", kodKreskowy) as int? ?? 0;
        }

        /// <summary>
        /// Pozycje WZ z ilością zebraną i lokalizacjami artykułu w magazynie WZ; lokalizacjaId (0: wszystkie) - tylko artykuły na niej,
        /// komis - tylko leżące (true) albo nieleżące (false) na lokalizacji komisowej.
        /// </summary>
        public ClDokumentWzPozycja[] ZwrocPozycjeWzDoZebrania(int dokmagId, int lokalizacjaId, bool? komis = null)
        {
            return _polaczenie.ZwrocTabele("select p.pozmag_id, p.art_id, a.prefiks, a.indeks, a.nazwa, p.ilosc, coalesce((select sum(z.ilosc) from skanowanie_wz z " +
                "where z.pozmag_id = p.pozmag_id), 0), m.mag_id, (select string_agg(l.nazwa, ',' order by l.kolejnosc, l.nazwa) from artykul_lokalizacja al join lokalizacja l " +
                "using (lok_id) where al.art_id = p.art_id and l.nr_mag = d.nr_mag) from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) join artykul a " +
                "on a.art_id = p.art_id left join stan_magazynowy m on m.art_id = p.art_id and m.nr_mag = d.nr_mag where p.dokmag_id = @p0 and (@p1 = 0 or exists " +
                "(select 1 from artykul_lokalizacja al where al.art_id = p.art_id and al.lok_id = @p1)) and (@p2::boolean is null or @p2 = exists (select 1 " +
                "from artykul_lokalizacja al join lokalizacja l using (lok_id) where al.art_id = p.art_id and l.nr_mag = d.nr_mag and l.komis = 'T')) order by 9, 3, 4",
                dokmagId, lokalizacjaId, komis).Rows.Cast<DataRow>().Select(w => new ClDokumentWzPozycja
            {
                PozId = (int)w[0], ArtId = (int)w[1], Prefiks = w[2] as string, Indeks = w[3] as string, Nazwa = w[4] as string, Ilosc = (decimal)w[5],
                IloscZebrana = (decimal)w[6], MagId = w[7] as int? ?? 0, Lokalizacje = w[8] as string
            }).ToArray();
        }

        public ClDokumentWzPozycja[] ZwrocPozycjeWzDDoZebrania(int dokmagId, int lokalizacjaId, bool komis)
        {
            return ZwrocPozycjeWzDoZebrania(dokmagId, lokalizacjaId, komis);
        }

        /// <summary>
        /// Lokalizacje magazynu WZ z artykułami jej pozycji jeszcze do zebrania: ile pozycji i ilość do zebrania.
        /// </summary>
        public ClLokalizacjaZagregowanaWz[] QueryAvailableDepotLocationsForDocument(int dokmagId)
        {
            return _polaczenie.ZwrocTabele("select l.lok_id, l.nazwa, count(*)::int, sum(r.reszta) from (select p.art_id, d.nr_mag, p.ilosc - coalesce((select sum(z.ilosc) " +
                "from skanowanie_wz z where z.pozmag_id = p.pozmag_id), 0) as reszta from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) where p.dokmag_id = @p0) r " +
                "join artykul_lokalizacja al on al.art_id = r.art_id join lokalizacja l on l.lok_id = al.lok_id and l.nr_mag = r.nr_mag where r.reszta > 0 " +
                "group by l.lok_id order by l.kolejnosc, l.nazwa", dokmagId).Rows.Cast<DataRow>().Select(w => new ClLokalizacjaZagregowanaWz
            {
                LokalizacjaId = (int)w[0], Nazwa = w[1] as string, Pozycji = (int)w[2], Ilosc = (decimal)w[3]
            }).ToArray();
        }

        /// <summary>
        /// Skan zebrania ilości pozycji WZ z lokalizacji (0: bez lokalizacji): zapis w skanowanie_wz i zdjęcie ze stanu lokalizacji (historia 'S');
        /// zwraca ilość pozycji jeszcze do zebrania, wyjątek - ilość większa niż do zebrania albo niż stan lokalizacji.
        /// </summary>
        public decimal PerformDepotReleaseUsingScanner(int pozId, int magId, decimal ilosc, int uzytId, int lokalizacjaId)
        {
            return _polaczenie.ZwrocWartosc("with p as (select * from (select pozmag_id, art_id, ilosc - coalesce((select sum(ilosc) from skanowanie_wz z where z.pozmag_id = p.pozmag_id), 0) " +
                "as reszta from dokmag_pozycja p where pozmag_id = @p0) p where reszta >= @p1), " +
                "l as (update artykul_lokalizacja al set stan = al.stan - @p1 from p where al.art_id = p.art_id and al.lok_id = @p3 and al.stan >= @p1 " +
                "returning al.art_id, al.stan + @p1 as przed), h as (insert into lokalizacja_hist (art_id, lok_id, stan, uzyt_id, operacja) select art_id, @p3, przed, @p2, 'S' from l), " +
                "s as (insert into skanowanie_wz (pozmag_id, ilosc, uzyt_id) select pozmag_id, @p1, @p2 from p where @p3 = 0 or exists (select 1 from l) returning ilosc) " +
                "select p.reszta - s.ilosc from p, s", pozId, ilosc, uzytId, lokalizacjaId) as decimal?
                ?? throw new Ogolne.Exceptions.BusinessLogicException("Ilość większa niż do zebrania albo niż stan lokalizacji");
        }

        #endregion

        #region WSTerminal: artykuł po kodzie kreskowym
        private const string ArtykulPoKodzie = "select a.art_id, s.mag_id, a.prefiks, a.indeks, a.nazwa, coalesce(s.stan, 0)::text as stan, coalesce(l.stan, 0)::text from kod_kreskowy k join artykul a on a.art_id = k.art_id " +
            "left join stan_magazynowy s on s.art_id = a.art_id and s.nr_mag = @p0 left join artykul_lokalizacja l on l.art_id = a.art_id and l.lok_id = @p1 where k.kod = @p2";

        /// <summary>Artykuł o kodzie kreskowym ze stanem w magazynie; null, gdy kodu nie ma.</summary>
        public MotoCls.Terminal.ClArtykul ZwrocPrefiksIndeksDlaKodKreskowy(string kodKreskowy, int nrMagazynu)
        {
            return _polaczenie.ZwrocTabele(ArtykulPoKodzie, nrMagazynu, 0, kodKreskowy).Rows.Cast<DataRow>().Select(w => new MotoCls.Terminal.ClArtykul
            {
                ArtId = (int)w["art_id"], MagId = w["mag_id"] as int? ?? 0, Prefiks = (string)w["prefiks"], Indeks = (string)w["indeks"], Nazwa = w["nazwa"] as string, Stan = Convert.ToDecimal(w["stan"], System.Globalization.CultureInfo.InvariantCulture)
            }).FirstOrDefault();
        }

        /// <summary>Artykuł o kodzie kreskowym: "art_id|mag_id|prefiks|indeks|nazwa|stan w magazynie|stan w lokalizacji"; "", gdy kodu nie ma.</summary>
        public string ZwrocDaneArtykuluDlaKodKreskowy(int nrMagazynu, int lokalizacjaId, string kodKreskowy)
        {
            return _polaczenie.ZwrocWiersze(ArtykulPoKodzie, nrMagazynu, lokalizacjaId, kodKreskowy).FirstOrDefault() ?? "";
        }
        #endregion

        #region WSMotoKlient: stany filii
        /// <summary>Stany artykułów pozycji w filiach ("skrot:stan;…", stan wolny od rezerwacji).</summary>
        public void ZwrocStanNaMagazyniePHFilie(List<Cls.CLZamowienie> lista)
        {
            foreach (var z in lista.Where(z => z.ArtId > 0))
                z.StanyFilii = string.Join(";", _polaczenie.ZwrocWiersze("select f.skrot || ':' || coalesce(sum(s.stan - s.stan_rezerwacji), 0)::float8 from filia f " +
                    "join magazyn m on m.filia_id = f.filia_id left join stan_magazynowy s on s.nr_mag = m.nr_mag and s.art_id = @p0 group by f.filia_id order by f.filia_id", z.ArtId));
        }
        #endregion
    }
}
