namespace SelroTro.Ogolne.Dto.Generics
{
    /// <summary>
    /// Wynik operacji: dane albo opis błędu (HasError).
    /// </summary>
    public class Result<T>
    {
        public T Data { get; set; }

        public bool HasError { get; set; }

        public string Error { get; set; }
    }
}
