/*
 * Supplies the RW section rows of the JPK_MAG export by handing the query straight to the release
 * repository. ExportJpkMagQueryHandler calls Handle alongside the PZ and WZ repositories and drops
 * the section when the list is empty.
 */
using System.Collections.Generic;
using AutoMapper;
using ProfiBiznesRynkowy.Integrations.Jpk.Definitions.Queries;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Exports.Accounting.Jpk.JpkDepot;
using SelroTro.Ogolne.Integracje.Accounting.Jpk;

namespace ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Depot.Queries
{
    /// <summary>
    /// Pozycje rozchodów wewnętrznych (sekcja RW JPK_MAG).
    /// </summary>
    public class JpkDepotReleaseDocumentsQueryHandler
    {
        private readonly JpkDepotReleaseRepository _repozytorium;

        public JpkDepotReleaseDocumentsQueryHandler(JpkDepotReleaseRepository repozytorium, MainBranchRepository centrala, IMapper mapper)
        {
            _repozytorium = repozytorium;
        }

        public List<PozycjaMagJpk> Handle(ExportJpkMagQuery query) => _repozytorium.Pobierz(query);
    }
}
