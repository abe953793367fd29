/*
 * Per-branch flags for splitting WZ and for warehouse handling.
 */
namespace SelroTro.Ogolne.Dto
{
    /// <summary>Ustawienia WMS filii.</summary>
    public class WMSSettingsDto
    {
        public int FiliaId { get; set; }
        public bool RozdzielenieWZ { get; set; }
        public bool ObslugaMagazynowa { get; set; }
    }
}
