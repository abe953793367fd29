namespace SelroTro.MotoDB.MaterialMovment
{
    /// <summary>
    /// Zapisany dokument MM: jego id i numer ("" w przygotowaniu), przy wystawieniu WZ magazynu źródłowego i PZ docelowego.
    /// </summary>
    public class MaterialMovementCreationInfo
    {
        public int DokspId { get; set; }

        public string Numer { get; set; }

        public int WzId { get; set; }

        public int PzId { get; set; }
    }
}
