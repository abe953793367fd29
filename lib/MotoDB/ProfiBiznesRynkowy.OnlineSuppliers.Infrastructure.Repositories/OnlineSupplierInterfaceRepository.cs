/*
 * Reads every supplier interface from interfejs_dostawcy, ordered by nr_interfejsu and mapped
 * through OnlineSupplierRepository.Mapuj.
 */
using OnlineSuppliers.Structures.Models;

namespace ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories
{
    public class OnlineSupplierInterfaceRepository
    {
        public OnlineSupplierInterfaceDBO[] GetSupplierInterfaces() => OnlineSupplierRepository.Mapuj<OnlineSupplierInterfaceDBO>("select * from interfejs_dostawcy order by nr_interfejsu");
    }
}
