namespace SelroTro.Ogolne.Models.Reports
{
    /// <summary>
    /// Pracownik obsługujący kontrahentów (uzytkownik).
    /// </summary>
    public class CustomerStaff
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
