/*
 * Reads issued sales documents for a contractor. Both readers append their own condition to the
 * shared Sql prefix, which filters by contractor and skips documents still in preparation, and map
 * rows by column name through Dokument.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Prints.DTO;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace Prints
{
    /// <summary>Wystawione dokumenty sprzedaży kontrahenta do wydruku.</summary>
    public class DocumentReader
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        /// <summary>
        /// Contractor 0 matches documents with no contractor; netto is the sum of quantity times
        /// price, 0 for a document without positions.
        /// </summary>
        private const string Sql = "select d.dok_id, d.typ, d.nr_dokumentu, d.data, (select coalesce(sum(p.ilosc * p.cena), 0) from dokument_pozycja p where p.dok_id = d.dok_id) netto " +
            "from dokument d where coalesce(d.kontr_id, 0) = @p0 and d.w_przygotowaniu = 'N' and ";

        private static T Dokument<T>(DataRow w) where T : DocumentHeader, new() =>
            new T { Id = (int)w["dok_id"], Type = (string)w["typ"], Number = w["nr_dokumentu"] as string, Date = (DateTime)w["data"], NetValue = (decimal)w["netto"] };

        /// <summary>Dokument kontrahenta z pozycjami; null, gdy kontrahent nie ma takiego wystawionego dokumentu.</summary>
        public Document GetDocumentByID(int contractorId, int id)
        {
            var d = _polaczenie.ZwrocTabele(Sql + "d.dok_id = @p1", contractorId, id).Rows.Cast<DataRow>().Select(Dokument<Document>).FirstOrDefault();
            if (d != null)
                d.Positions = _polaczenie.ZwrocTabele("select a.prefiks || '.' || a.indeks, coalesce(p.nazwa, a.nazwa), p.ilosc, p.cena from dokument_pozycja p " +
                    "join artykul a on a.art_id = p.art_id where p.dok_id = @p0 order by p.poz_id", id).Rows.Cast<DataRow>()
                    .Select(w => new DocumentPosition { Article = (string)w[0], Name = w[1] as string, Quantity = (decimal)w[2], Price = (decimal)w[3] }).ToList();
            return d;
        }

        /// <summary>Nagłówki dokumentów kontrahenta typu (pusty: każdego) z miesiąca.</summary>
        public List<DocumentHeader> GetDocumentsHeaders(int contractorId, string type, int month, int year) => _polaczenie.ZwrocTabele(Sql +
            "@p1 in ('', d.typ) and extract(month from d.data) = @p2 and extract(year from d.data) = @p3 order by d.data, d.dok_id", contractorId, type ?? "", month, year)
            .Rows.Cast<DataRow>().Select(Dokument<DocumentHeader>).ToList();
    }
}
