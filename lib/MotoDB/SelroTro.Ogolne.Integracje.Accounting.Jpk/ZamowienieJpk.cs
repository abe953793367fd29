using System;

namespace SelroTro.Ogolne.Integracje.Accounting.Jpk
{
    /// <summary>
    /// Dokument zakupu (PZ) do ewidencji zakupu JPK_V7M: dostawca i sumy netto/VAT.
    /// </summary>
    public class ZamowienieJpk
    {
        public string Numer { get; set; }
        public DateTime Data { get; set; }
        public string Dostawca { get; set; }
        public string NipDostawcy { get; set; }
        public decimal Netto { get; set; }
        public decimal Vat { get; set; }
    }
}
