using System;
using SelroTro.MotoDB;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Abstractions.Inventory;
using SelroTro.Ogolne.Models.Inventory;

namespace SelroTro.RemanentRynek.Services
{
    /// <summary>Zamykanie, cofanie i zerowanie skanów inwentaryzacji lokalizacji.</summary>
    public class PartialInventoryService : IGenerateInventoryDocuments
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>Różnice policzonych pozycji lokalizacji idą na zamknięte +R/-R i do stanu, policzone ilości na lokalizację (historia 'S'); jej migawka i stan znikają.</summary>
        public void ClosePartialInventory(ClosePartialInventoryDTO c)
        {
            _polaczenie.WykonajPolecenie("with r as (select art_id, r.nr_mag, policzono - stan d, cena, filia_id, case when policzono > stan then '+R' else '-R' end k " +
                "from remanent_snapshot r join magazyn m on m.nr_mag = r.nr_mag where lok_id = @p0 and policzono <> stan), " +
                "dk as (insert into dokument_magazynowy (rodzaj, numer, filia_id, nr_mag, status, uzyt_id) select k, nastepny_numer(k, filia_id), filia_id, nr_mag, 'Z', @p1 " +
                "from (select distinct k, filia_id, nr_mag from r) x returning dokmag_id, rodzaj), p as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, nazwa) " +
                "select dokmag_id, r.art_id, abs(d), cena, nazwa from r join dk on rodzaj = k join artykul a on a.art_id = r.art_id), s as (insert into stan_magazynowy (art_id, nr_mag, stan) " +
                "select art_id, nr_mag, d from r on conflict (art_id, nr_mag) do update set stan = stan_magazynowy.stan + excluded.stan), " +
                "l as (update artykul_lokalizacja a set stan = r.policzono from remanent_snapshot r where r.lok_id = @p0 and a.lok_id = r.lok_id and a.art_id = r.art_id " +
                "and r.policzono is not null returning a.*), h as (insert into lokalizacja_hist (art_id, lok_id, stan, uzyt_id, operacja) select art_id, lok_id, stan, @p1, 'S' from l), " +
                "u as (delete from remanent_snapshot where lok_id = @p0) delete from remanent_lokalizacja where lok_id = @p0", c.LocalisationId, c.UserId);
        }

        /// <summary>Usuwa skany użytkownika na lokalizacji i odejmuje je od policzonych ilości.</summary>
        public void ResetPartialRemanentScan(int userId, int localisationId)
        {
            _polaczenie.WykonajPolecenie("with d as (delete from remanent_skan s using remanent_snapshot r where r.rs_id = s.rs_id and r.lok_id = @p1 and uzyt_id = @p0 " +
                "returning s.rs_id, ilosc) update remanent_snapshot r set policzono = policzono - x.i from (select rs_id, sum(ilosc) i from d group by 1) x where r.rs_id = x.rs_id",
                userId, localisationId);
        }

        /// <summary>Porzuca inwentaryzację lokalizacji bez dokumentów.</summary>
        public void RevertInventoryProcess(int localisationId)
        {
            _polaczenie.WykonajPolecenie("with u as (delete from remanent_snapshot where lok_id = @p0) delete from remanent_lokalizacja where lok_id = @p0", localisationId);
        }

        /// <summary>"" gdy użytkownik może liczyć lokalizację, inaczej powód.</summary>
        public string CheckIfPartialRemanentCanBeStarted(int localisationId, int userId)
        {
            return (string)_polaczenie.ZwrocWartosc("select case when l.lok_id is null then 'Brak lokalizacji' when s.uzyt_id <> @p1 then 'Lokalizację liczy ' || coalesce(u.login, '') else '' end " +
                "from (select) d left join lokalizacja l on l.lok_id = @p0 left join remanent_lokalizacja s on s.lok_id = l.lok_id left join uzytkownik u on u.uzyt_id = s.uzyt_id", localisationId, userId);
        }

        /// <summary>Lokalizacja w toku (1) i migawka jej artykułów ze stanami lokalizacji.</summary>
        public void BeginTemporaryInventory(int userId, int localisationId) => new SVRemanentRynek().OtworzLokalizacje(localisationId, userId, false);

        /// <summary>Skan: 0 zapisany, 1 zapisany ponad stan, 2 artykułu nie ma w migawce lokalizacji, 3 liczy ją ktoś inny.</summary>
        public byte AddPositionToLocalisationPartialInventory(int localisationId, int articleId, decimal qty, int userId) =>
            Convert.ToByte(new SVRemanentRynek().SkanujLokalizacje(localisationId, articleId, qty, userId)[0]);

        /// <summary>Ile użytkownik zeskanował artykułu na lokalizacji.</summary>
        public decimal GetAmountOfArticles(ref int artId, ref int localisationId, ref int userId) => new SVRemanentRynek().Zeskanowano(artId, 0, localisationId, userId);

        /// <summary>Kładzie artykuł na lokalizacji i dodaje go do jej migawki; 1 dodano.</summary>
        public int AddNewArticleToLocalisationPartialInventory(int artId, int localisationId, int warehouseId, int userId) =>
            new SVRemanentRynek().DodajZLokalizacji(warehouseId, localisationId, artId, userId, true);

        /// <summary>Różnice lokalizacji na +R/-R (ClosePartialInventory); zwraca jej migawkę (0 brak).</summary>
        public int GeneratePartialRemanentDocument(int localisationId, int userId)
        {
            int mig = Convert.ToInt32(_polaczenie.ZwrocWartosc("select coalesce(max(mig_id), 0) from remanent_migawka where lok_id = @p0 and zamknieta = 'N'", localisationId));
            ClosePartialInventory(new ClosePartialInventoryDTO { LocalisationId = localisationId, UserId = userId });
            return mig;
        }

        /// <summary>Zamyka migawkę lokalizacji, z której powstały dokumenty.</summary>
        public void FinishLocalInventory(int userId, int localisationId, int migawka)
        {
            _polaczenie.WykonajPolecenie("update remanent_migawka set zamknieta = 'T' where mig_id = @p0 and lok_id = @p1", migawka, localisationId);
        }

        /// <summary>Czy jakaś lokalizacja jest w trakcie inwentaryzacji.</summary>
        public bool IsDuringPartialInventory() => (bool)_polaczenie.ZwrocWartosc("select exists (select from remanent_lokalizacja where status > 0)");
    }
}
