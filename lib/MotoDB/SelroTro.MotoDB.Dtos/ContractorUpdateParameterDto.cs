namespace SelroTro.MotoDB.Dtos
{
    /// <summary>
    /// Zmieniane pole kontrahenta (pole_id, wartosc).
    /// </summary>
    public class ContractorUpdateParameterDto : ContractorInsertParameterDto
    {
    }
}
