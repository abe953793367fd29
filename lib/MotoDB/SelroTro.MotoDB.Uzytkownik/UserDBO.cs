namespace SelroTro.MotoDB.Uzytkownik
{
    /// <summary>
    /// Użytkownik (wystawiający dokumenty kasowe): identyfikator i nazwa.
    /// </summary>
    public class UserDBO
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
