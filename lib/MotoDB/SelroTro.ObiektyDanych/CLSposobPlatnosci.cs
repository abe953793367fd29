/*
 * Wraps one row of sposob_platnosci, keeping its id and the first character of two flag columns.
 */
using System.Data;

namespace SelroTro.ObiektyDanych
{
    /// <summary>Sposób płatności ze słownika sposob_platnosci.</summary>
    public class CLSposobPlatnosci
    {
        public int NrSposobuPlatnosci { get; set; }
        public char KartaPlatnicza { get; set; }
        public char Gotowka { get; set; }

        public CLSposobPlatnosci(DataRow dr)
        {
            NrSposobuPlatnosci = (int)dr["sposob_plat_id"];
            // Only the first character is kept. An empty value, including DBNull, whose ToString
            // is empty, throws IndexOutOfRangeException.
            KartaPlatnicza = dr["karta_platnicza"].ToString()[0];
            Gotowka = dr["gotowka"].ToString()[0];
        }
    }
}
