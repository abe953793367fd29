namespace SelroTro.MotoDB.Serwis
{
    /// <summary>Żądanie portalu klienta z danymi kontrahenta (fiks, numer Motonet).</summary>
    public class UwierzytelnienieZadanie
    {
        public string Fiks { get; set; }
        public string NrMotonet { get; set; }
    }
}
