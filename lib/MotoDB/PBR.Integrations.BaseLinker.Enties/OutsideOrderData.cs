namespace PBR.Integrations.BaseLinker.Enties
{
    /// <summary>Dane zamówienia z zewnątrz; CzyBaselinker: zamówienie z BaseLinkera.</summary>
    public class OutsideOrderData
    {
        public bool CzyBaselinker { get; set; }
    }
}
