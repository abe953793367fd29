/*
 * Reads the WMS flags of branches from the filia table, either for all branches at once or as a
 * single yes/no check for one branch.
 */
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Dto;

namespace SelroTro.MotoDB.WMSSettings
{
    /// <summary>Ustawienia WMS filii (filia.wms_*).</summary>
    public class WMSBranchSettings
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// The flags are compared with 'T' in SQL, so they arrive as booleans ready for the casts.
        /// </summary>
        public WMSSettingsDto[] ZwrocUstawieniaWMSFilii() => _polaczenie.ZwrocTabele("select filia_id, wms_rozdzielenie_wz = 'T', wms_obsluga_magazynowa = 'T' from filia order by filia_id")
            .Select().Select(r => new WMSSettingsDto { FiliaId = (int)r[0], RozdzielenieWZ = (bool)r[1], ObslugaMagazynowa = (bool)r[2] }).ToArray();

        /// <summary>
        /// An unknown id or a flag other than 'T' returns no row. ZwrocWartosc then gives null, and
        /// the result is false.
        /// </summary>
        public bool CzyRozdzielenieWZ(int filiaId) => _polaczenie.ZwrocWartosc("select 1 from filia where filia_id = @p0 and wms_rozdzielenie_wz = 'T'", filiaId) != null;

        public bool CzyObslugaMagazynowa(int filiaId) => _polaczenie.ZwrocWartosc("select 1 from filia where filia_id = @p0 and wms_obsluga_magazynowa = 'T'", filiaId) != null;
    }
}
