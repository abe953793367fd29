/*
 * Lists the active interface-type suppliers of one branch for the order pipeline. It appends
 * OnlineSupplierRepository.Po after the filter.
 */
using OnlineSuppliers.Structures.Dto;
using ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories;

namespace OnlineSuppliers.Infrastructure.Repositories
{
    public class OnlineSupplierPipelineRepository
    {
        public OnlineSupplierForPipeline[] GetSuppliersForOrderPipeline(int branchId) =>
            OnlineSupplierRepository.Mapuj<OnlineSupplierForPipeline>(OnlineSupplierRepository.Sql + "o.filia_id = @p0 and o.rodzaj = 'I' and o.aktywny = 'T'" + OnlineSupplierRepository.Po, branchId);
    }
}
