/*
 * Carries a print template's type, name and template text.
 */
namespace SelroTro.Ogolne.Dto.Prints
{
    /// <summary>Szablon wydruku rodzaju dokumentu.</summary>
    public class PrintTemplateDTO
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public string Template { get; set; }
    }
}
