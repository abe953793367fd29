using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Models.Documents;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Dokumenty: słownik adnotacji. Statusy zapisu: 'T' zapisano, 'N' nie zapisano (nazwa zajęta albo brak adnotacji).
    /// </summary>
    public class SVDokument
    {
        private const string KolumnyAdnotacji =
            "aktywna, nazwa, tekst, na_fv, na_wz, na_faex, na_fp, nr_waluty, skonterm, kontr_id, uzyt_id, " +
            "przedprocesowe, przypomnienie, taxfree_stopka, split_payment_value, split_payment_currency, split_payment_pln";

        private const string WartosciAdnotacji = "@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16";

        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Adnotacje: tylko aktywne (aktywna) albo wszystkie.
        /// </summary>
        public DataTable ZaladujAdnotacje(bool aktywna)
        {
            return _polaczenie.ZwrocTabele("select * from adnotacja where not @p0 or aktywna = 'T' order by nazwa", aktywna);
        }

        /// <summary>
        /// Nowa adnotacja o wolnej nazwie.
        /// </summary>
        public char ZapiszAdnotacje(DocAnnotation adnotacja)
        {
            return _polaczenie.WykonajPolecenie(
                "insert into adnotacja (" + KolumnyAdnotacji + ") select " + WartosciAdnotacji +
                " where not exists (select 1 from adnotacja where nazwa = @p1)", Wartosci(adnotacja)) > 0 ? 'T' : 'N';
        }

        /// <summary>
        /// Zmienia adnotacje AdnId; z SprawdzNazwe tylko gdy nazwa jest wolna.
        /// </summary>
        public char AktualizujAdnotacje(DocAnnotation adnotacja)
        {
            return _polaczenie.WykonajPolecenie(
                "update adnotacja set (" + KolumnyAdnotacji + ") = (" + WartosciAdnotacji + ") where adn_id = @p17 " +
                "and not (@p18 and exists (select 1 from adnotacja where nazwa = @p1 and adn_id <> @p17))",
                Wartosci(adnotacja).Concat(new object[] { adnotacja.AdnId, adnotacja.SprawdzNazwe }).ToArray()) > 0 ? 'T' : 'N';
        }

        public bool UsunAdnotacje(int adn_id)
        {
            return _polaczenie.WykonajPolecenie("delete from adnotacja where adn_id = @p0", adn_id) > 0;
        }

        private static object[] Wartosci(DocAnnotation a)
        {
            return new object[]
            {
                a.Aktywna, a.Nazwa, a.Tekst, a.NaFV, a.NaWZ, a.NaFAEx, a.NaFP, a.NrWaluty, a.Skonterm, a.KontrId, a.UzytId,
                a.Przedprocesowe, a.Przypomnienie, a.TaxfreeStopka, a.SplitPaymentValue, a.SplitPaymentCurrency, a.SplitPaymentPLN
            };
        }

        #region KSeF i podzielona płatność

        /// <summary>
        /// Adres faktury w KSeF: ustawienie ksef_link z numerem KSeF dokumentu; "" bez numeru.
        /// </summary>
        public string ZwrocUrlFaKsef(int dokspId)
        {
            return (string)_polaczenie.ZwrocWartosc("select u.wartosc || d.ksef_numer from dokument d, ustawienia u where u.nazwa = 'ksef_link' and d.dok_id = @p0", dokspId) ?? "";
        }

        /// <summary>
        /// Liczba dokumentów z błędem KSeF.
        /// </summary>
        public int ZliczBledyKsef()
        {
            return System.Convert.ToInt32(_polaczenie.ZwrocWartosc("select count(*) from dokument where ksef_blad is not null"));
        }

        /// <summary>
        /// Numer KSeF (NIP-RRRRMMDD-12 znaków hex-2 znaki hex) zapisuje w ksef_numer i kasuje błąd; każdy inny tekst to błąd wysyłki (ksef_blad).
        /// </summary>
        public void ZapiszNumerKsefNaDoksp(int doksp_id, string numerKsef)
        {
            bool numer = System.Text.RegularExpressions.Regex.IsMatch(numerKsef ?? "", "^[0-9]{10}-[0-9]{8}-[0-9A-F]{12}-[0-9A-F]{2}$");
            _polaczenie.WykonajPolecenie("update dokument set ksef_numer = coalesce(@p1, ksef_numer), ksef_blad = @p2 where dok_id = @p0",
                doksp_id, numer ? numerKsef : null, numer ? null : numerKsef);
        }

        /// <summary>
        /// Czy dokument sprzedaży ma mechanizm podzielonej płatności (mpp 'T').
        /// </summary>
        public bool CheckDocumentWithMpp(int id)
        {
            return _polaczenie.ZwrocWartosc("select mpp = 'T' from dokument where dok_id = @p0", id) as bool? ?? false;
        }

        /// <summary>
        /// Znacznik "MPP" dokumentu z podzieloną płatnością, inaczej "".
        /// </summary>
        public string GetMppSPtagFromDocument(int dokId)
        {
            return CheckDocumentWithMpp(dokId) ? "MPP" : "";
        }

        #endregion
    }
}
