/*
 * An annotation record passed around as one object: name and text, per-document-type print flags,
 * currency, discount term, owning ids and split-payment settings. The constructor only copies its
 * nineteen arguments into the matching properties. It validates nothing, and every property stays
 * settable afterwards.
 */
namespace SelroTro.Ogolne.Models.Documents
{
    /// <summary>
    /// Adnotacja drukowana na dokumentach (FV, WZ, FA eksportowa, FP) ze skontem i podzieloną płatnością.
    /// </summary>
    public class DocAnnotation
    {
        /// <summary>
        /// Arguments are positional and many share the char type (aktywna, naFV, naWZ, naFAEx,
        /// naFP, przedprocesowe, przypomnienie, taxfreeStopka), so a swapped order still compiles.
        /// Callers must keep this exact sequence.
        /// </summary>
        public DocAnnotation(char aktywna, string nazwa, string tekst, char naFV, char naWZ, char naFAEx, char naFP, int nrWaluty,
            bool sprawdzNazwe, string skonterm, int adnId, int kontrId, int uzytId, char przedprocesowe, char przypomnienie,
            char taxfreeStopka, decimal splitPaymentValue, bool splitPaymentCurrency, bool splitPaymentPLN)
        {
            Aktywna = aktywna;
            Nazwa = nazwa;
            Tekst = tekst;
            NaFV = naFV;
            NaWZ = naWZ;
            NaFAEx = naFAEx;
            NaFP = naFP;
            NrWaluty = nrWaluty;
            SprawdzNazwe = sprawdzNazwe;
            Skonterm = skonterm;
            AdnId = adnId;
            KontrId = kontrId;
            UzytId = uzytId;
            Przedprocesowe = przedprocesowe;
            Przypomnienie = przypomnienie;
            TaxfreeStopka = taxfreeStopka;
            SplitPaymentValue = splitPaymentValue;
            SplitPaymentCurrency = splitPaymentCurrency;
            SplitPaymentPLN = splitPaymentPLN;
        }

        public char Aktywna { get; set; }

        public string Nazwa { get; set; }

        public string Tekst { get; set; }

        public char NaFV { get; set; }

        public char NaWZ { get; set; }

        public char NaFAEx { get; set; }

        public char NaFP { get; set; }

        public int NrWaluty { get; set; }

        /// <summary>
        /// Czy przy aktualizacji sprawdzać, że nazwa jest wolna.
        /// </summary>
        public bool SprawdzNazwe { get; set; }

        public string Skonterm { get; set; }

        public int AdnId { get; set; }

        public int KontrId { get; set; }

        public int UzytId { get; set; }

        public char Przedprocesowe { get; set; }

        public char Przypomnienie { get; set; }

        public char TaxfreeStopka { get; set; }

        public decimal SplitPaymentValue { get; set; }

        /// <summary>
        /// SplitPaymentCurrency and SplitPaymentPLN are independent bools; nothing here ties them
        /// to each other or to SplitPaymentValue.
        /// </summary>
        public bool SplitPaymentCurrency { get; set; }

        public bool SplitPaymentPLN { get; set; }
    }
}
