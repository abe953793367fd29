/*
 * Data-only header of a delivery document: its ids, number, date, supplier, supplier invoice
 * number and a Komis flag, with no validation.
 */
using System;

namespace SelroTro.MotoCls.Terminal
{
    /// <summary>
    /// Nagłówek dokumentu dostawy (PZD).
    /// </summary>
    public class ClDokumentyPzdNaglowek
    {
        public int DokspId { get; set; }

        public string Numer { get; set; }

        public DateTime Data { get; set; }

        public int KontrId { get; set; }

        public string Dostawca { get; set; }

        public string NumerFakturyDostawcy { get; set; }

        public bool Komis { get; set; }
    }
}
