namespace SelroTro.MotoDB.ResponseObjects
{
    /// <summary>
    /// Obrót pracownika na artykule (indeks: prefiks.indeks).
    /// </summary>
    public class UserTurnoverReportLoadIndexesDto
    {
        public int UzytId { get; set; }

        public string Indeks { get; set; }

        public string Nazwa { get; set; }

        public decimal Ilosc { get; set; }

        public decimal Wartosc { get; set; }
    }
}
