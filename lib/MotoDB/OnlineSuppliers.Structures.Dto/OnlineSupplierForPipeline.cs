/*
 * Reuses every OnlineSupplierDBO column unchanged as the pipeline supplier type.
 */
namespace OnlineSuppliers.Structures.Dto
{
    public class OnlineSupplierForPipeline : Models.OnlineSupplierDBO
    {
    }
}
