namespace SelroTro.Ogolne.Dto.Artykuly
{
    /// <summary>
    /// Numer artykułu w postaci prefiksu i indeksu.
    /// </summary>
    public class NumerMotonetDto
    {
        public string Prefiks { get; set; }

        public string Indeks { get; set; }
    }
}
