/*
 * Maps podgrupa_rabatowa onto SubGroup, whose parent is the discount group number nr_grupy.
 */
using SelroTro.KsztaltowanieCeny.Repository.Models;

namespace SelroTro.KsztaltowanieCeny.Repository.Services.Branches
{
    public class SubGroupService : Galaz<SubGroup>
    {
        public SubGroupService() : base("podgrupa_rabatowa", "id", "nr_grupy", "nazwa nr_grupy", "Name ParentID") { }
    }
}
