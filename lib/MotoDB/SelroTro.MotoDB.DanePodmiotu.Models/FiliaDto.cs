namespace SelroTro.MotoDB.DanePodmiotu.Models
{
    /// <summary>
    /// Filia (oddział) podmiotu z danymi adresowymi; Centrala "T" oznacza siedzibę firmy.
    /// </summary>
    public class FiliaDto
    {
        public int FiliaId { get; set; }

        public string Skrot { get; set; }

        public string Nazwa { get; set; }

        public string Ulica { get; set; }

        public string KodPocztowy { get; set; }

        public string Miejscowosc { get; set; }

        public string Nip { get; set; }

        public string Centrala { get; set; }
    }
}
