using System;

namespace SelroTro.MotoDB
{
    public static class ObjectExtensions
    {
        /// <summary>Wartość pola (int, bigint, numeric) jako int.</summary>
        public static int ToInt(this object o) => Convert.ToInt32(o);
    }
}
