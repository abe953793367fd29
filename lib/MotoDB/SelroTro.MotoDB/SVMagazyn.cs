using System.Collections.Generic;
using System.Data;
using System.Linq;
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
            return Wiersze("select lok_id, kolejnosc, nazwa, opis, kod_kreskowy, komis, lada, zwroty, komis_temp, zwrot_tymcz from lokalizacja where nr_mag = @p0 " +
                "order by kolejnosc, nazwa", nrMagazynu);
        }

        /// <summary>
        /// Lokalizacje magazynu z artykułami o zerowym stanie, dla których nie są domyślne (te, które zdejmuje RemoveAllArticlesWithZeroLication):
        /// "lok_id|nazwa|liczba_artykulow".
        /// </summary>
        public string[] ZwrocLokalizacjeMagazynoweZZerowymiArtykulami(int nrMagazynu)
        {
            return Wiersze("select l.lok_id, l.nazwa, count(*) from lokalizacja l join artykul_lokalizacja al on al.lok_id = l.lok_id where l.nr_mag = @p0 " +
                "and al.stan = 0 and al.domyslna = 'N' and al.komis_domyslna = 'N' group by l.lok_id order by l.kolejnosc, l.nazwa", nrMagazynu);
        }

        /// <summary>
        /// Słownik lokalizacji magazynu: "lok_id|nazwa".
        /// </summary>
        public string[] ZaladujSlownikLokalizacje(int nr_magazynu)
        {
            return Wiersze("select lok_id, nazwa from lokalizacja where nr_mag = @p0 order by kolejnosc, nazwa", nr_magazynu);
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
            return Wiersze("select l.lok_id, l.nazwa, al.stan::text, al.domyslna, al.komis_domyslna from stan_magazynowy s join artykul_lokalizacja al on al.art_id = s.art_id " +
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

        /// <summary>
        /// Wiersze wyniku jako "pole|pole|…".
        /// </summary>
        private string[] Wiersze(string sql, params object[] parametry)
        {
            return _polaczenie.ZwrocTabele(sql, parametry).Rows.Cast<DataRow>().Select(w => string.Join("|", w.ItemArray)).ToArray();
        }

        #endregion
    }
}
