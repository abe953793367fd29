/*
 * Loads every logistic-minimum row of one contractor into a dictionary keyed by variant number,
 * each entry holding value, days and creation date. With no rows the contractor still comes back,
 * with an empty dictionary.
 */
using System.Data;
using System.Linq;
using SelroTro.MotoDB.LogisticMinimum.Models;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.LogisticMinimum.Service
{
    /// <summary>
    /// Odczyt minimów logistycznych kontrahenta (minimum_logistyczne).
    /// </summary>
    public class MLContractorHandler
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        public MLContractor GetContractor(int contractorId)
        {
            // Each call runs a new query, and ToDictionary throws if two rows of the contractor
            // share the same nr.
            return new MLContractor
            {
                Id = contractorId,
                MinLogicDictionary = _polaczenie.ZwrocTabele("select nr, wartosc, dni, data_utworzenia from minimum_logistyczne where kontr_id = @p0", contractorId)
                    .Rows.Cast<DataRow>().ToDictionary(w => (int)w["nr"], w => new MinLogicValue
                    { Value = (decimal)w["wartosc"], Days = (int)w["dni"], CreateDate = (System.DateTime)w["data_utworzenia"] })
            };
        }
    }
}
