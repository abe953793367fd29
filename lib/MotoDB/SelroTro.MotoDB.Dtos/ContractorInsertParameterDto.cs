namespace SelroTro.MotoDB.Dtos
{
    /// <summary>
    /// Pole kontrahenta (pole_id, wartosc); numery pól zna SVKontrahent.
    /// </summary>
    public class ContractorInsertParameterDto
    {
        public int FieldId { get; set; }

        public string Value { get; set; }
    }
}
