/*
 * Binds the shared JPK_FA builder to JpkFa1, so Handle produces a variant-1 file. Invoices and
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
    /// JPK_FA (1); mapper nieużywany (obiekty XML budowane ręcznie).
    /// </summary>
    public class JpkFaExportQueryHandler_v1 : JpkFaExportQueryHandler<JpkFa1>
    {
        public JpkFaExportQueryHandler_v1(MainBranchRepository centrala, JpkInvoiceQueryHandler faktury, IMapper mapper) : base(centrala, faktury)
        {
        }
    }
}
