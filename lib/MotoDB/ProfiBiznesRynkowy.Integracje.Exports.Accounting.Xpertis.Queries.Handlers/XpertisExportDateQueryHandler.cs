/*
 * Answers an Xpertis export query for one day. It passes the date and type to the Xpertis
 * repository and wraps the returned documents together with the date.
 */
using AutoMapper;
using ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Invoices;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.Ogolne.Integracje.Accounting.Xpertis;
using SelroTro.Ogolne.Integracje.Accounting.Xpertis.Repositories;

namespace ProfiBiznesRynkowy.Integracje.Exports.Accounting.Xpertis.Queries.Handlers
{
    /// <summary>
    /// Eksport Xpertis za dzień: dokumenty z repozytorium wersji (sumy liczone w SQL; repozytorium faktur JPK niepotrzebne).
    /// </summary>
    public class XpertisExportDateQueryHandler
    {
        private readonly IXpertisDtoRepository _repozytorium;

        public XpertisExportDateQueryHandler(IMapper mapper, IXpertisDtoRepository repozytorium, JpkInvoiceRepository faktury, JpkInvoiceQueryHandler fakturyJpk)
        {
            _repozytorium = repozytorium;
        }

        /// <summary>
        /// Date in the output drops the time of day, but Pobierz receives query.Date unchanged, so
        /// any time part still reaches the repository.
        /// </summary>
        public XpertisOutput Handle(XpertisExportQuery query) =>
            new XpertisOutput { Date = query.Date.Date, Documents = _repozytorium.Pobierz(query.Date, query.Type) };
    }
}
