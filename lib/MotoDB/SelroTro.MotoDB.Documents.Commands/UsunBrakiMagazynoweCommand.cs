namespace SelroTro.MotoDB.Documents.Commands
{
    /// <summary>
    /// Usunięcie braków wydania WZ, których jeszcze nie uwzględniono na WZ.
    /// </summary>
    public class UsunBrakiMagazynoweCommand
    {
        public int DokmagId { get; set; }
    }
}
