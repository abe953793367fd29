/*
 * Maps purchase rows straight into purchase documents through MapowanieWierszy.Lista, without the
 * grouping by document that FakturaJpkFactory applies to invoices.
 */
using System.Collections.Generic;
using System.Data;
using AutoMapper;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.Ogolne.Integracje.Accounting.Jpk;

namespace ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Factories
{
    /// <summary>
    /// Dokumenty zakupu JPK z wierszy JpkOrderRepository.
    /// </summary>
    public class ZamowienieJpkFactory
    {
        public ZamowienieJpkFactory(IMapper mapper)
        {
        }

        public List<ZamowienieJpk> Utworz(DataTable wiersze) => MapowanieWierszy.Lista<ZamowienieJpk>(wiersze);
    }
}
