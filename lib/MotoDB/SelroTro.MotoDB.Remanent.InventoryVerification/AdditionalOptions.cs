/*
 * Supplies reference data for inventory verification, here the list of branches.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Models.Inventory;

namespace SelroTro.MotoDB.Remanent.InventoryVerification
{
    /// <summary>
    /// Dane pomocnicze weryfikacji remanentu.
    /// </summary>
    public class AdditionalOptions
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Wszystkie filie.
        /// </summary>
        public List<InventoryVerificationBranch> GetAllBranches()
        {
            // Reads every branch ordered by id; the name may be null, while the symbol is cast
            // directly.
            return _polaczenie.ZwrocTabele("select filia_id, skrot, nazwa from filia order by filia_id").Rows.Cast<DataRow>()
                .Select(w => new InventoryVerificationBranch { BranchId = (int)w[0], Symbol = (string)w[1], Name = w[2] as string }).ToList();
        }
    }
}
