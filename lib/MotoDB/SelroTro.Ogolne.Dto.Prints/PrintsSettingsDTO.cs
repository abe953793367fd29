/*
 * Print settings: the number of copies and the footer text.
 */
namespace SelroTro.Ogolne.Dto.Prints
{
    public class PrintsSettingsDTO
    {
        public int Copies { get; set; }
        public string Footer { get; set; }
    }
}
