using System.Data;
using System.Linq;
using SelroTro.MotoDB;

namespace SelroTro.ObiektyDanych
{
    /// <summary>Dostawca on-line filii (wiersz dostawca_online): adresy usług i dane logowania.</summary>
    public class CLDostawcaOnLine
    {
        public string WS1 { get; set; }
        public string WS2 { get; set; }
        public string KomisFiks { get; set; }
        public string KomisMotonet { get; set; }
        public string KomisPin { get; set; }
        public int KontrId { get; set; }

        /// <summary>Dostawca MPF filii (rodzaj 'M'); null, gdy go nie ma.</summary>
        public static CLDostawcaOnLine ZwrocDostawceMPF(int filiaId)
        {
            DataRow r = new SVDostawa().ZwrocDostawceMpf(filiaId).Rows.Cast<DataRow>().FirstOrDefault();
            return r == null ? null : new CLDostawcaOnLine { WS1 = r["adres_ws1"] as string, WS2 = r["adres_ws2"] as string, KomisFiks = r["fiks"] as string,
                KomisMotonet = r["motonet"] as string, KomisPin = r["pin"] as string, KontrId = (int)r["kontr_id"] };
        }
    }
}
