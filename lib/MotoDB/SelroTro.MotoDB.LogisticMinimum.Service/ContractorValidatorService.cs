using SelroTro.MotoDB.LogisticMinimum.Models;

namespace SelroTro.MotoDB.LogisticMinimum.Service
{
    /// <summary>
    /// Czy kontrahenta obowiązuje minimum logistyczne (ma dodatni wariant podstawowy).
    /// </summary>
    public class ContractorValidatorService
    {
        public bool HasMinimum(MLContractor contractor)
        {
            return contractor.MinLogicDictionary.TryGetValue(0, out var minimum) && minimum.Value > 0;
        }
    }
}
