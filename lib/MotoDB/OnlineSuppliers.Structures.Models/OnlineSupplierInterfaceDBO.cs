/*
 * Pairs a supplier interface number with its name.
 */
namespace OnlineSuppliers.Structures.Models
{
    public class OnlineSupplierInterfaceDBO
    {
        public int nr_interfejsu { get; set; }
        public string nazwa { get; set; }
    }
}
