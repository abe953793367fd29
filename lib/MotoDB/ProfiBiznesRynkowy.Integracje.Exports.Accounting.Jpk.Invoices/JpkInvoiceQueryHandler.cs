/*
 * Produces the period's sales invoices for JPK by passing the date range to JpkInvoiceRepository
 * and the resulting row table to FakturaJpkFactory. ExportJpkV7MQueryHandler calls it with the
 * query's DateFrom and DateTo.
 */
using System;
using System.Collections.Generic;
using ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Factories;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.Ogolne.Integracje.Accounting.Jpk;

namespace ProfiBiznesRynkowy.Integracje.Exports.Accounting.Jpk.Invoices
{
    /// <summary>
    /// Faktury sprzedaży okresu do JPK.
    /// </summary>
    public class JpkInvoiceQueryHandler
    {
        private readonly JpkInvoiceRepository _repozytorium;
        private readonly FakturaJpkFactory _fabryka;

        public JpkInvoiceQueryHandler(JpkInvoiceRepository repozytorium, FakturaJpkFactory fabryka)
        {
            _repozytorium = repozytorium;
            _fabryka = fabryka;
        }

        public List<FakturaJpk> Handle(DateTime od, DateTime @do) => _fabryka.Utworz(_repozytorium.Pobierz(od, @do));
    }
}
