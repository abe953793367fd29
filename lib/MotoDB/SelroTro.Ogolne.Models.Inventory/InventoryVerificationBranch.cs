/*
 * Plain settable record holding a branch's numeric id, its symbol and its name.
 */
namespace SelroTro.Ogolne.Models.Inventory
{
    /// <summary>
    /// Filia.
    /// </summary>
    public class InventoryVerificationBranch
    {
        public int BranchId { get; set; }

        public string Symbol { get; set; }

        public string Name { get; set; }
    }
}
