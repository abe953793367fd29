namespace SelroTro.Ogolne.Dto.Slowniki
{
    /// <summary>
    /// Atrybut kontrahenta ze słownika atrybutów.
    /// </summary>
    public class AttributeDto
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
