namespace SelroTro.Ogolne.Enums
{
    /// <summary>
    /// Kontrahenci: wszyscy, w programie MotoProfit, spoza niego.
    /// </summary>
    public enum ContractorKind
    {
        All,
        MotoProfit,
        NotMotoProfit
    }
}
