/*
 * Assembles a JPK_MAG document for one warehouse and period. Company data from
 * MainBranchRepository feeds both the header, built with the default currency, and the entity
 * block, and the warehouse name is looked up by the query's DepotId. The receipt, issue and
 * internal release rows are then fetched and turned into XML sections.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Depot.Queries;
using ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Queries;
using ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Xml;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Exports.Accounting.Jpk.JpkDepot;
using SelroTro.Ogolne.Integracje.Accounting.Jpk;

namespace ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Queries.Handlers
{
    /// <summary>
    /// JPK_MAG (1) magazynu za okres: sekcje PZ, WZ i RW tych rodzajów, które mają dokumenty.
    /// </summary>
    public class ExportJpkMagQueryHandler
    {
        private readonly MainBranchRepository _centrala;
        private readonly JpkDepotGoodsReceiptRepository _przyjecia;
        private readonly JpkDepotReleaseDocumentsQueryHandler _rozchody;
        private readonly JpkDepotGoodsIssueRepository _wydania;
        private readonly CurrencyRepository _waluty;

        public ExportJpkMagQueryHandler(MainBranchRepository centrala, JpkDepotGoodsReceiptRepository przyjecia, JpkDepotReleaseDocumentsQueryHandler rozchody,
            JpkDepotGoodsIssueRepository wydania, IMapper mapper, CurrencyRepository waluty)
        {
            _centrala = centrala;
            _przyjecia = przyjecia;
            _rozchody = rozchody;
            _wydania = wydania;
            _waluty = waluty;
        }

        public JpkMag Handle(ExportJpkMagQuery query)
        {
            var jpk = new JpkMag();
            FirmaJpk f = _centrala.Pobierz();
            jpk.Naglowek = JpkNaglowek.Utworz(jpk, query, f, _waluty.Domyslna());
            jpk.Podmiot1 = JpkNaglowek.Podmiot(f);
            jpk.Magazyn = _centrala.NazwaMagazynu(query.DepotId);
            // All three lists are fetched on every call; the keys are the section names passed to
            // SekcjaMag.
            var sekcje = new Dictionary<string, List<PozycjaMagJpk>>
                { { "PZ", _przyjecia.Pobierz(query) }, { "WZ", _wydania.Pobierz(query) }, { "RW", _rozchody.Handle(query) } };
            // Only non-empty lists become sections, so a period with receipts only yields a single
            // PZ section.
            jpk.Dokumenty = sekcje.Where(s => s.Value.Count > 0).Select(s => JpkElementy.SekcjaMag(jpk.Ns, s.Key, s.Value)).ToArray();
            return jpk;
        }
    }
}
