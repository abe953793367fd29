/*
 * Static forwarder to the contractor's own ValidateForCreate.
 */
namespace SelroTro.MotoDB.Extensions
{
    public static class ECommerceExtension
    {
        public static string ValidateForCreate(MotoCls.Models.Contractor.Contractor c) => c.ValidateForCreate();
    }
}
