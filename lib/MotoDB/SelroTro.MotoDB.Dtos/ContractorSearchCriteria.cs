namespace SelroTro.MotoDB.Dtos
{
    /// <summary>
    /// Dodatkowe warunki strony kontrahentów; puste pole nie zawęża wyniku.
    /// </summary>
    public class ContractorSearchCriteria
    {
        public string Nip { get; set; }

        public string Fiks { get; set; }

        public string Miejscowosc { get; set; }
    }
}
