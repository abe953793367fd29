/*
 * Forwards market-complaint operations over SOAP to SVReklamacjeRynek: loading, creating, editing,
 * status changes, printing, edit locking, deletion, history, and building a WZD document from an
 * existing one. Each method first calls the inherited SprawdzAutoryzacje and, on false, returns a
 * value that depends on the return type. That is null for the DataTable and the WZD method, an
 * empty string for the other string results, false for bools, 0 from UtworzReklamacjeRynek, and
 * nothing for the void release. A new SVReklamacjeRynek is created for each call, so this class
 * holds no state between requests.
 */
using System;
using System.Data;

namespace SelroTro.ProfiBiznesWS
{
    using SelroTro.MotoDB;
    using System.Web;
    using System.Web.Services;

    /// <summary>
    /// Usługa webowa reklamacji
    /// </summary>
    [WebService(Namespace = "http://parts-service.example/")]
    public class WSReklamacje : WSBazowy
    {
        /// <summary>
        /// rekl_id, kontr_id and status are forwarded unchanged; how zero ids or an empty status
        /// filter the result is left to SVReklamacjeRynek.
        /// </summary>
        [WebMethod]
        public System.Data.DataTable ZaladujReklamacjeRynek(int rekl_id, int kontr_id, string status)
        {
            if(!this.SprawdzAutoryzacje())
                return null;

            return new SVReklamacjeRynek().ZaladujReklamacjeRynek(rekl_id, kontr_id, status);
        }

        /// <summary>
        /// status is optional with default "T" for C# callers, and the other 24 arguments are
        /// matched by position. ilosc is an int near the end here but a decimal in a different slot
        /// in UtworzReklamacjeRynek, so the two argument lists cannot be copied between the
        /// methods.
        /// </summary>
        [WebMethod]
        public bool EdytujReklamacjeRynek(int rekl_id, string numer_fabryczny, string marka, string model, string rok_produkcji, string numer_nadwozia, string numer_silnika, string montaz_warsztat, string montaz_adres, DateTime montaz_data, int montaz_stan_licznika, string demontaz_warsztat, string demontaz_adres, DateTime demontaz_data, int demontaz_stan_licznika, string opis_wady, string wykrycie_wady, string uwagi, string wymiana_korekta, decimal czy_zwrot_kosztow, string czy_montowane, string uwagi_operator, DateTime termin_rozpatrzenia, int ilosc, string status = "T")
        {
            if(!this.SprawdzAutoryzacje())
                return false;

            return new SVReklamacjeRynek().EdytujReklamacjeRynek(rekl_id, numer_fabryczny, marka, model, rok_produkcji, numer_nadwozia, numer_silnika, montaz_warsztat, montaz_adres, montaz_data, montaz_stan_licznika, demontaz_warsztat, demontaz_adres, demontaz_data, demontaz_stan_licznika, opis_wady, wykrycie_wady, uwagi, wymiana_korekta, czy_zwrot_kosztow, czy_montowane, uwagi_operator, termin_rozpatrzenia, ilosc, status);
        }

        /// <summary>
        /// Refusal returns 0. Besides the fields shared with EdytujReklamacjeRynek, this method
        /// takes poz_id, kontr_id, art_id, numer_dokumentu_sp, data_sprzedazy, filia_id and
        /// uzyt_id. All 30 arguments are passed by position.
        /// </summary>
        [WebMethod]
        public int UtworzReklamacjeRynek(int poz_id, string numer_fabryczny, string marka, string model, string rok_produkcji, string numer_nadwozia, string numer_silnika, string montaz_warsztat, string montaz_adres, DateTime montaz_data, int montaz_stan_licznika, string demontaz_warsztat, string demontaz_adres, DateTime demontaz_data, int demontaz_stan_licznika, string opis_wady, string wykrycie_wady, string uwagi, string wymiana_korekta, decimal czy_zwrot_kosztow, decimal ilosc, string czy_montowane, int kontr_id, string uwagi_operator, int art_id, string numer_dokumentu_sp, DateTime data_sprzedazy, DateTime termin_rozpatrzenia, int filia_id, int uzyt_id)
        {
            if(!this.SprawdzAutoryzacje())
                return 0;

            return new SVReklamacjeRynek().UtworzReklamacjeRynek(poz_id, numer_fabryczny, marka, model, rok_produkcji, numer_nadwozia, numer_silnika, montaz_warsztat, montaz_adres, montaz_data, montaz_stan_licznika, demontaz_warsztat, demontaz_adres, demontaz_data, demontaz_stan_licznika, opis_wady, wykrycie_wady, uwagi, wymiana_korekta, czy_zwrot_kosztow, ilosc, czy_montowane, kontr_id, uwagi_operator, art_id, numer_dokumentu_sp, data_sprzedazy, termin_rozpatrzenia, filia_id, uzyt_id);
        }

        /// <summary>
        /// The status string is forwarded as given; a refused call returns false.
        /// </summary>
        [WebMethod]
        public bool ZmienStatusReklamacjiRynek(int rekl_id, string status)
        {
            if (!this.SprawdzAutoryzacje())
                return false;

            return new SVReklamacjeRynek().ZmienStatusReklamacjiRynek(rekl_id, status);
        }
        
        /// <summary>
        /// Refusal returns an empty string rather than null, unlike ZaladujReklamacjeRynek, so
        /// callers checking for null will not see it.
        /// </summary>
        [WebMethod]
        public string ZwrocDostawceReklRyn(int poz_id)
        {
            if (!this.SprawdzAutoryzacje())
                return "";

            return new SVReklamacjeRynek().ZwrocDostawceReklRyn(poz_id);
        }

        /// <summary>
        /// stacja, uzyt_id and filia_id are passed with the complaint id; refusal returns false.
        /// </summary>
        [WebMethod]
        public bool DrukujReklamacjeRynek(int rekl_id, string stacja, int uzyt_id, int filia_id)
        {
            if (!this.SprawdzAutoryzacje())
                return false;

            return new SVReklamacjeRynek().DrukujReklamacjeRynek(rekl_id, stacja, uzyt_id, filia_id);
        }

        /// <summary>
        /// This lock and ZwolnijReklamacjeRynkDoEdycji below both key on rekl_id. Only the lock
        /// takes uzyt_id and returns a string, which is empty when the call is refused.
        /// </summary>
        [WebMethod]
        public string ZablokujReklamacjeRynkDoEdycji(int rekl_id, int uzyt_id)
        {
            if (!this.SprawdzAutoryzacje())
                return "";

            return new SVReklamacjeRynek().ZablokujReklamacjeRynkDoEdycji(rekl_id, uzyt_id);
        }

        /// <summary>
        /// Returns nothing, so a refused release gives the caller no indication either way.
        /// </summary>
        [WebMethod]
        public void ZwolnijReklamacjeRynkDoEdycji(int rekl_id)
        {
            if (!this.SprawdzAutoryzacje())
                return;

            new SVReklamacjeRynek().ZwolnijReklamacjeRynkDoEdycji(rekl_id);
        }

        /// <summary>
        /// uzyt_id is forwarded with the complaint id; refusal returns false.
        /// </summary>
        [WebMethod]
        public bool UsunReklamacjeRynek(int rekl_id, int uzyt_id)
        {
            if (!this.SprawdzAutoryzacje())
                return false;

            return new SVReklamacjeRynek().UsunReklamacjeRynek(rekl_id, uzyt_id);
        }

        [WebMethod]
        public DataTable ZwrocHistorieReklamacji(int rekl_id)
        {
            // Returns the history as a DataTable, or null when refused.
            if(!this.SprawdzAutoryzacje())
                return null;

            return new SVReklamacjeRynek().ZwrocHistorieReklamacji(rekl_id);
        }

        /// <summary>
        /// Tworzy nowy dokument WZD poprzez skopiowanie nagłówka oraz
        /// wszystkich pozycji z dokumentu, którego ID jest przekazywane w
        /// parametrze <c>originalWzD</c>, aktualizuje pole powiązań poprzez
        /// dopisanie numeru pozycji reklamacji rynkowej (przekazywany w 
        /// parametrze <c>positionReg</c>) do pola powiązań pozycji stworzonego
        /// dokumentu, która ma id artykułu zgodny z przekazywanym poprzez 
        /// parametr <c>positionArt</c> a następnie finalizuje dokument.
        /// </summary>
        /// <param name="originalWzD">
        /// ID dokumentu źródłowego do skopiowania
        /// </param>
        /// <param name="positionReg">
        /// Pozycja reklamacji rynkowej, która generuje wydanie
        /// </param>
        /// <param name="positionArt">
        /// Pozycja artykułu reklamacji rynkowej
        /// </param>
        /// <param name="userId">
        /// ID użytkownika tworzącego dokument
        /// </param>
        /// <param name="stacja">
        /// Nazwa komputera z którego są wykonywane operacje wydruku dokumentu
        /// </param>
        /// <param name="wydrukFizyczny">
        /// Czy dokument ma zostać wydrukowany (T - tak, N - nie)
        /// </param>
        /// <returns>Prefiks i numer nowego dokumentu</returns>
        [WebMethod]
        public string UtworzNowyDokWzDTylkoDlaReg(int originalWzD, int positionReg, int positionArt, int userId, string stacja, string wydrukFizyczny, int filiaId)
        {
            // Refusal returns null; otherwise all seven arguments go to SVReklamacjeRynek in
            // declared order, with filiaId last after wydrukFizyczny.
            if(!this.SprawdzAutoryzacje())
                return null;
            else
                return new SVReklamacjeRynek().UtworzNowyDokWzDTylkoDlaReg(originalWzD, positionReg, positionArt, userId, stacja, wydrukFizyczny, filiaId);
        }
    }
}
