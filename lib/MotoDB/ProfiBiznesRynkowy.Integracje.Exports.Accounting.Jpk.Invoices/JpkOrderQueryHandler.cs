/*
 * Produces the period's purchase documents by passing the date range to JpkOrderRepository and the
 * returned row table to ZamowienieJpkFactory. ExportJpkV7MQueryHandler uses the result for the
 * purchase records and their VAT total.
 */
using System;
using System.Collections.Generic;
using ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Factories;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.Ogolne.Integracje.Accounting.Jpk;

namespace ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Invoices
{
    /// <summary>
    /// Dokumenty zakupu okresu do JPK_V7M.
    /// </summary>
    public class JpkOrderQueryHandler
    {
        private readonly JpkOrderRepository _repozytorium;
        private readonly ZamowienieJpkFactory _fabryka;

        public JpkOrderQueryHandler(JpkOrderRepository repozytorium, ZamowienieJpkFactory fabryka)
        {
            _repozytorium = repozytorium;
            _fabryka = fabryka;
        }

        public List<ZamowienieJpk> Handle(DateTime od, DateTime @do) => _fabryka.Utworz(_repozytorium.Pobierz(od, @do));
    }
}
