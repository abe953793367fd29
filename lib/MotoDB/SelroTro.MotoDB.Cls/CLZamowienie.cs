namespace SelroTro.MotoDB.Cls
{
    /// <summary>
    /// Pozycja zamówienia / zapytania klienta: wiersz pytania, wiersz odpowiedzi i wpis w ws_log.
    /// </summary>
    public class CLZamowienie
    {
        public string WierszPytanie { get; set; }

        public string WierszOdpowiedz { get; set; }

        public int LogId { get; set; }
    }
}
