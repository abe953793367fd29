/*
 * Carries the fields printed on a WZ label as plain settable properties: document number and date,
 * shipping number, and the recipient's short name, name and address.
 */
using System;

namespace SelroTro.Ogolne.Dto.Dokument
{
    /// <summary>
    /// Dane etykiety WZ: dokument, odbiorca (kontrahent) i liczba pozycji.
    /// </summary>
    public class WydrukDataDto
    {
        public string Numer { get; set; }

        public DateTime Data { get; set; }

        public string NumerPrzewozowy { get; set; }

        public string Skrot { get; set; }

        public string Nazwa { get; set; }

        public string Ulica { get; set; }

        public string KodPocztowy { get; set; }

        public string Miejscowosc { get; set; }

        /// <summary>
        /// Count of the document's positions.
        /// </summary>
        public int Pozycji { get; set; }
    }
}
