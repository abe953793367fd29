namespace SelroTro.MotoDB.Kontrahent.Commands
{
    /// <summary>Tryb poleceń kontrahenta; ECOMERCE: tylko odbiorcy (rodzaj 'O').</summary>
    public enum ContractorECommerceDBCommandsMode
    {
        ECOMERCE
    }
}
