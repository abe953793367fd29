using System;

namespace SelroTro.MotoDB.LogisticMinimum.Models
{
    /// <summary>
    /// Wariant minimum logistycznego: wartość netto, dni do wysyłki, od kiedy obowiązuje.
    /// </summary>
    public class MinLogicValue
    {
        public decimal Value { get; set; }

        public int Days { get; set; }

        public DateTime CreateDate { get; set; }
    }
}
