/*
 * Binds the shared JPK_FA builder to JpkFa2, so Handle produces a variant-2 file. Invoices and
 * rows get typ="G", the header currency is PLN and StawkiPodatku is filled, while KodWaluty and
 * P_18A are left out.
 */
using AutoMapper;
using ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Invoices;
using ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml;
using SelroTro.MotoDB.Exports.Accounting.Jpk;

namespace ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Queries.Handlers
{
    /// <summary>
    /// JPK_FA (2); mapper nieużywany (obiekty XML budowane ręcznie).
    /// </summary>
    public class JpkFaExportQueryHandler_v2 : JpkFaExportQueryHandler<JpkFa2>
    {
        public JpkFaExportQueryHandler_v2(MainBranchRepository centrala, JpkInvoiceQueryHandler faktury, IMapper mapper) : base(centrala, faktury)
        {
        }
    }
}
