/*
 * Generic reflection mapper used by the JPK and Xpertis repositories. Each row becomes a new T,
 * and only properties whose names match columns are filled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace SelroTro.MotoDB.Exports.Accounting.Jpk
{
    /// <summary>
    /// Wiersze tabeli na obiekty: kolumna na właściwość o tej samej nazwie (bez względu na wielkość liter).
    /// </summary>
    public static class MapowanieWierszy
    {
        public static List<T> Lista<T>(DataTable tabela) where T : new()
        {
            return tabela.Rows.Cast<DataRow>().Select(w =>
            {
                T o = new T();
                foreach (DataColumn k in tabela.Columns)
                {
                    // The property is looked up again for every column of every row. Columns with
                    // no matching public instance property are ignored.
                    PropertyInfo p = typeof(T).GetProperty(k.ColumnName, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);
                    // DBNull leaves the property at its default. ChangeType targets the underlying
                    // type of a nullable property, so a bigint value fills an int? property, and
                    // it throws when a value cannot convert.
                    if (p != null && w[k] != DBNull.Value)
                        p.SetValue(o, Convert.ChangeType(w[k], Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType, CultureInfo.InvariantCulture));
                }
                return o;
            }).ToList();
        }
    }
}
