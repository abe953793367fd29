using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Artykuły.
    /// </summary>
    public class SVArtykul
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Jednostki miary: "nr_jm|jm|domyslna|aktywna".
        /// </summary>
        public string[] ZwrocSlownikJednostkiMiar()
        {
            return _polaczenie.ZwrocTabele("select nr_jm || '|' || jm || '|' || domyslna || '|' || aktywna from jednostka_miary order by jm")
                .Rows.Cast<DataRow>().Select(w => w[0].ToString()).ToArray();
        }
    }
}
