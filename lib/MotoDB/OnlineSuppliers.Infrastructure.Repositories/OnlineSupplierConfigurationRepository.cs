/*
 * Reads and writes a contractor's online supplier settings: the configuration text on kontrahent,
 * the interface-type supplier row for a branch, the interface number, and the FTP access fields.
 * Each member runs one query of its own.
 */
using System.Linq;
using OnlineSuppliers.Structures.Dto;
using ProfiBiznesRynkowy.OnlineSuppliers.Infrastructure.Repositories;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace OnlineSuppliers.Infrastructure.Repositories
{
    /// <summary>Konfiguracja dostawcy; dostęp FTP to dane_polaczenia "adres|login|hasło".</summary>
    public class OnlineSupplierConfigurationRepository
    {
        IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        public string GetSupplierConfigurationForContractor(int contractorId) => (string)_polaczenie.ZwrocWartosc("select konfiguracja_dostawcy from kontrahent where kontr_id = @p0", contractorId);
        /// <summary>
        /// Only rows of the given branch with rodzaj 'I' match. With none, FirstOrDefault yields
        /// null.
        /// </summary>
        public SupplierConfiguration GetSupplierConfigurationObject(int contractorId, int branchId) =>
            OnlineSupplierRepository.Mapuj<SupplierConfiguration>(OnlineSupplierRepository.Sql + "kontr_id = @p0 and o.filia_id = @p1 and o.rodzaj = 'I'", contractorId, branchId).FirstOrDefault();
        /// <summary>
        /// coalesce over max always returns one non-null row, so the int cast gets 0 both for an
        /// unknown contractor and for a null number.
        /// </summary>
        public int GetSupplierInterfaceId(int contractorId) => (int)_polaczenie.ZwrocWartosc("select coalesce(max(nr_interfejsu), 0) from kontrahent where kontr_id = @p0", contractorId);
        /// <summary>
        /// If the contractor has several supplier rows, min picks the lowest dane_polaczenia. The
        /// text is split on '|', so a value with three fields gives a three-element array.
        /// </summary>
        public string[] GetSupplierFTPAccessData(int contractorId) => (string[])_polaczenie.ZwrocWartosc("select string_to_array(min(dane_polaczenia), '|') from dostawca_online where kontr_id = @p0", contractorId);
        public void SaveSupplierConfiguration(int contractorId, string configuration) => _polaczenie.WykonajPolecenie("update kontrahent set konfiguracja_dostawcy = @p1 where kontr_id = @p0", contractorId, configuration);
    }
}
