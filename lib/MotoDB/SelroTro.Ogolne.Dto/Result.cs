namespace SelroTro.Ogolne.Dto
{
    /// <summary>
    /// Wynik operacji bez danych: HasError i opis błędu.
    /// </summary>
    public class Result
    {
        public bool HasError { get; set; }

        public string Error { get; set; }
    }
}
