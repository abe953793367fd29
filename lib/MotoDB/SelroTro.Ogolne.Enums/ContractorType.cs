namespace SelroTro.Ogolne.Enums
{
    /// <summary>
    /// Rodzaj kontrahenta (kontrahent.rodzaj): odbiorca O, dostawca D, swój S.
    /// </summary>
    public enum ContractorType
    {
        Recipient = 'O',
        Supplier = 'D',
        Own = 'S'
    }
}
