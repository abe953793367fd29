using System.Collections.Generic;

namespace SelroTro.MotoDB.LogisticMinimum.Models
{
    /// <summary>
    /// Kontrahent z jego minimami logistycznymi według numeru wariantu (minimum_logistyczne.nr; 0 to podstawowy).
    /// </summary>
    public class MLContractor
    {
        public int Id { get; set; }

        public Dictionary<int, MinLogicValue> MinLogicDictionary { get; set; }
    }
}
