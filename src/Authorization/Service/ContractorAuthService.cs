/*
 * Loads contractor rows from the database layer by fiks and motonet number and maps the first row
 * into a Contractor, returning null when nothing matches.
 */
using SelroTro.MotoDB;
using SelroTro.ProfiBiznesWS.Authorization.Models;
using System.Data;

namespace SelroTro.ProfiBiznesWS.Authorization.Service
{
    public class ContractorAuthService : IContractorAuthService
    {

        public Contractor GetContractor(string fiks, string motonet)
        {
            SVKontrahent service = new SVKontrahent();
            DataTable data = service.ZaladujKontrahentaAktywny(fiks, motonet);
            // An empty table yields null, which ContractorAuthorization turns into an exception;
            // when several rows come back only the first is used.
            if (data.Rows.Count == 0)
                return null;

            return MapFromDataRow(data.Rows[0]);
        }

        /// <summary>
        /// Flag columns map to true only when their text is exactly "T"; a DBNull column turns into
        /// an empty string through ToString, giving false or an empty number, while kontr_id is
        /// unboxed directly and throws unless it holds an int.
        /// </summary>
        private Contractor MapFromDataRow(DataRow dr_kontr)
        {
            return new Contractor()
            {
                ID = (int)dr_kontr["kontr_id"],
                Active = dr_kontr["aktywny"].ToString() == "T",
                FiksNumber = dr_kontr["fiks"].ToString(),
                MotoNetNumber = dr_kontr["nr_motonet"].ToString(),
                MotoProfitProgram = dr_kontr["motoprofit"].ToString() == "T",
                PinNumber = dr_kontr["PIN"].ToString(),
                DownloadInvoice = dr_kontr["pobieranie_faktur"].ToString() == "T",
            };
        }
    }
}
