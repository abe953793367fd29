namespace SelroTro.UslugiZewnetrzne
{
    /// <summary>Stan pozycji w magazynie partnera (nieznana lub pominięta: 0) i jej zastępnik.</summary>
    public class StanCenaZam
    {
        public decimal Stan { get; set; }
        public string NrMotonetZast { get; set; }
        public string PrefiksZast { get; set; }
        public string IndeksZast { get; set; }
        public string NazwaZast { get; set; }
    }
}
