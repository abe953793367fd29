namespace SelroTro.MotoDB.Serwis
{
    /// <summary>Żądanie portalu klienta: kontrahent po FIKS-ie i numerze Motonet.</summary>
    public class UwierzytelnienieZadanie
    {
        public string Fiks { get; set; }
        public string NrMotonet { get; set; }
    }
}
