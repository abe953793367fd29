/*
 * Handles product returns and complaints through web methods that keep no state between calls, so
 * each can be called alone and in any order. Only the article search reaches the database, through
 * SVArtykul. The eligibility and submission checks answer from the parity of the given id. The
 * listing, status and protocol methods build DataTables of one five-column shape filled with fixed
 * rows.
 */
using SelroTro.Ogolne;
using SelroTro.Ogolne.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Services;

namespace SelroTro.ProfiBiznesWS
{
    [WebService(Namespace = "http://selrotro.pl/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class WSEZwroty : System.Web.Services.WebService
    {
        #region Zwroty

        /// <summary>
        /// Returns true for even ids only: 4 gives true, 7 gives false. Negative ids follow the
        /// same rule, because -3 % 2 is -1.
        /// </summary>
        [WebMethod]
        public bool CzyObslugujeEzwroty(int idKlienta)
        {
            return idKlienta%2 == 0;
        }

        [WebMethod]
        public DataTable WyszukajArtykul(string prefix, string index, string nazwa)
        {
            // Columns added without a type hold strings, while the typed ones make Rows.Add
            // convert values. Row values must therefore come in exactly this column order.
            DataTable dane = new DataTable("Wyszukaj_artykul");
            dane.Columns.Add("Prefiks");
            dane.Columns.Add("Indeks");
            dane.Columns.Add("Nazwa");
            dane.Columns.Add("Ilosc", typeof (double));
            dane.Columns.Add("Cena", typeof (double));
            dane.Columns.Add("Numer FA/PG");
            dane.Columns.Add("Data wystawienia", typeof (DateTime));

            // With no filter at all, the empty but fully shaped table is returned and the database
            // is never queried.
            if (String.IsNullOrEmpty(prefix) && String.IsNullOrEmpty(index) && String.IsNullOrEmpty(nazwa))
            {
                return dane;
            }

            // Null filters become empty strings, so the query always gets three non-null
            // arguments.
            var artykuly = new MotoDB.SVArtykul().ZwrocListeArtykulowDoZwrotu(prefix ?? "", index ?? "", nazwa ?? "");

            // A null result leaves the table empty instead of throwing. Each article becomes one
            // row, matched to the columns by position.
            if(artykuly != null)
                artykuly.ForEach(f => dane.Rows.Add(f.Prefiks, f.Indeks, f.Nazwa, f.MozliwaIlosc, f.Cena, f.NumerFA_PG, f.DataWystawieniaDokumentu));
            
            return dane;
        }

        [WebMethod]
        public bool ZgloszenieZwrotu(int idPozycji, double iloscDoZwrotu)
        {
            // A zero quantity is rejected too, as are ids of 0 and below, so callers get an
            // ArgumentException rather than false.
            if (idPozycji < 1 || iloscDoZwrotu <= 0)
            {
                throw new ArgumentException("idPozycji jest mniejsza od 1 lub ilość do zwortu jest mniejsza od 0");
            }
            
            // For valid input the answer depends on parity alone: id 10 gives true and id 11 gives
            // false.
            return idPozycji%2 == 0; // są zwroty i nie ma
        }

        [WebMethod]
        public DataTable ListaZgloszonychPozycjiDoZwrotu()
        {
            DataTable dane = new DataTable("Lista zgłoszonych pozycji");
            dane.Columns.Add("Prefiks");
            dane.Columns.Add("Indeks");
            dane.Columns.Add("Ilosc", typeof (double));
            dane.Columns.Add("Cena", typeof (double));
            // The status column is typed by the StatusZwrotu enum. The int 100 is converted to
            // double when the row is added.
            dane.Columns.Add("Status zwrotu", typeof (StatusZwrotu));

            dane.Rows.Add("ELR", "591.076", 100, 50.01, StatusZwrotu.ZakonczoneSukcesem);
            dane.Rows.Add("ELR", "591.076", 100, 99.01, StatusZwrotu.ZakonczoneSukcesem);

            return dane;
        }

        [WebMethod]
        public List<int> UwtorzProtokolZwrotu(int[] listaPozycji)
        {
            // Next excludes its upper bound, so the list holds 3 to 44 numbers, each from 1000000
            // to 9999998. Values are drawn independently and may repeat.
            var random = new Random();
            var liczba = random.Next(3, 45);
            var result = new List<int>(liczba);

            for (int k = 0; k < liczba; k++)
                result.Add(random.Next(1000000, 9999999));

            return result;
        }

        [WebMethod]
        public bool ZglosReklamacje(int idPozycji, double iloscDoZwrotu)
        {
            // Uses the same validation and parity answer as ZgloszenieZwrotu: id 2 with quantity
            // 1.5 gives true, while quantity 0 throws.
            if (idPozycji < 1 || iloscDoZwrotu <= 0)
            {
                throw new ArgumentException("idPozycji jest mniejsza od 1 lub ilość do zwortu jest mniejsza od 0");
            }
            
            return idPozycji%2 == 0; // są zwroty i nie ma
        }

        [WebMethod]
        public DataTable PobierzStatusyZwrotow(DateTime odDnia, DateTime doDnia, string prefiks, string indeks)
        {
            // Uses the same five-column layout as the other listings, so callers can read all
            // these tables with one schema.
            DataTable dane = new DataTable("Statusy zwrotów");
            dane.Columns.Add("Prefiks");
            dane.Columns.Add("Indeks");
            dane.Columns.Add("Ilosc", typeof (double));
            dane.Columns.Add("Cena", typeof (double));
            dane.Columns.Add("Status zwrotu", typeof (StatusZwrotu));

            dane.Rows.Add("ELR", "591.076", 100, 50.01, StatusZwrotu.Otwarty);
            dane.Rows.Add("ELR", "591.076", 100, 99.01, StatusZwrotu.ZakonczoneSukcesem);

            return dane;
        }

        [WebMethod]
        public DataTable PobierzStatusyReklamacji(DateTime odDnia, DateTime doDnia, string prefiks, string indeks)
        {
            DataTable dane = new DataTable("Statusy reklamacji");
            dane.Columns.Add("Prefiks");
            dane.Columns.Add("Indeks");
            dane.Columns.Add("Ilosc", typeof (double));
            dane.Columns.Add("Cena", typeof (double));
            dane.Columns.Add("Status zwrotu", typeof (StatusZwrotu));

            dane.Rows.Add("ABC", "43-300", 100, 100.01, StatusZwrotu.Zakonczone);
            dane.Rows.Add("ABC", "43-300", 100, 05.99, StatusZwrotu.Rozpatrywane);

            return dane;
        }

        [WebMethod]
        public DataTable SzczegolyProtokoluZwrotu(string numerProtokołu)
        {
            // A null protocol number concatenates as an empty string, which leaves nothing after
            // "nr. " in the table name.
            DataTable dane = new DataTable("Protokół zwrotu nr. " + numerProtokołu);
            dane.Columns.Add("Prefiks");
            dane.Columns.Add("Indeks");
            dane.Columns.Add("Ilosc", typeof (double));
            dane.Columns.Add("Cena", typeof (double));
            dane.Columns.Add("Status zwrotu", typeof (StatusZwrotu));

            dane.Rows.Add("DEF", "012345", 33, 10.10, StatusZwrotu.Zakonczone);
            dane.Rows.Add("DEF", "000.1111", 22, 7.00, StatusZwrotu.Rozpatrywane);

            return dane;
        }

        [WebMethod]
        public DataTable SzczegolyProtokoluReklamacji(string numerProtokołuReklamacji)
        {
            // Has the same layout and rows as SzczegolyProtokoluZwrotu; only the table name
            // differs.
            DataTable dane = new DataTable("Protokół reklamacji nr. " + numerProtokołuReklamacji);
            dane.Columns.Add("Prefiks");
            dane.Columns.Add("Indeks");
            dane.Columns.Add("Ilosc", typeof (double));
            dane.Columns.Add("Cena", typeof (double));
            dane.Columns.Add("Status zwrotu", typeof (StatusZwrotu));

            dane.Rows.Add("DEF", "012345", 33, 10.10, StatusZwrotu.Zakonczone);
            dane.Rows.Add("DEF", "000.1111", 22, 7.00, StatusZwrotu.Rozpatrywane);

            return dane;
        }

        #endregion
    }
}
