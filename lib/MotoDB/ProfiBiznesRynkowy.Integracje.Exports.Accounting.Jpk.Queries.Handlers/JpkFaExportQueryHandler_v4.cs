/*
 * Binds the shared JPK_FA builder to JpkFa4, so Handle produces a variant-4 file. Each invoice
 * gets its own KodWaluty and P_18A set to "false", with no typ attribute, header currency or
 * StawkiPodatku.
 */
using AutoMapper;
using ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Invoices;
using ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml;
using SelroTro.MotoDB.Exports.Accounting.Jpk;

namespace ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Queries.Handlers
{
    /// <summary>
    /// JPK_FA (4); mapper nieużywany (obiekty XML budowane ręcznie).
    /// </summary>
    public class JpkFaExportQueryHandler_v4 : JpkFaExportQueryHandler<JpkFa4>
    {
        public JpkFaExportQueryHandler_v4(MainBranchRepository centrala, JpkInvoiceQueryHandler faktury, IMapper mapper) : base(centrala, faktury)
        {
        }
    }
}
