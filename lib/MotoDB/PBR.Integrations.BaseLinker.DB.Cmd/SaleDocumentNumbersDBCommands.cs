/*
 * Links warehouse documents of kind RZ to an external order id and reads back the reservation, WZ
 * and invoice numbers for given external ids or WZ numbers. Zapisz writes external_id only on RZ
 * rows matched by the caller's condition, with @p0 as the number and @p1 as the external id.
 */
using System.Linq;
using PBR.Integrations.BaseLinker.Common.Entities;

namespace PBR.Integrations.BaseLinker.DB.Cmd
{
    /// <summary>Numery zamówienia: RZ z external_id, WZ z niej (dokmag_id_zrodlowy) i jej dokument sprzedaży; Update* nadają external_id RZ (null: nie ma jej).</summary>
    public class SaleDocumentNumbersDBCommands
    {
        private readonly SelroTro.MotoDB.Utilities.ConnectionHandler.SimpleConnectionHandler _polaczenie = new SelroTro.MotoDB.Utilities.ConnectionHandler.SimpleConnectionHandler();

        public OrderProcessingDocumentNumbers UpdateDocumentXExternalReservation(OrderProcessingDocumentNumbers n) => Zapisz("numer = @p0", n.ReservationNumber, n);
        public OrderProcessingDocumentNumbers UpdateDocumentXExternal(OrderProcessingDocumentNumbers n) => Zapisz("dokmag_id in (select dokmag_id_zrodlowy from dokument_magazynowy where numer = @p0)", n.WZNumber, n);
        public OrderProcessingDocumentNumbers[] GetDocumentNumbersWithExternalId(string[] externalIds) => Wczytaj("r.external_id", externalIds);
        public OrderProcessingDocumentNumbers[] GetDocumentNumbersWithWZNumber(string[] wzNumbers) => Wczytaj("w.numer", wzNumbers);
        /// <summary>
        /// Returns the highest dokmag_id among documents carrying the external id or either number,
        /// or 0 when none match.
        /// </summary>
        public int GetLatestDocumentId(OrderProcessingDocumentNumbers n) => (int)_polaczenie.ZwrocWartosc("select coalesce(max(dokmag_id), 0) from dokument_magazynowy where external_id = @p0 or numer in (@p1, @p2)",
            n.ExternalId, n.ReservationNumber, n.WZNumber);

        private OrderProcessingDocumentNumbers Zapisz(string w, string nr, OrderProcessingDocumentNumbers n) =>
            _polaczenie.WykonajPolecenie("update dokument_magazynowy set external_id = @p1 where rodzaj = 'RZ' and " + w, nr, n.ExternalId) > 0 ? n : null;
        /// <summary>
        /// Yields one entry per WZ made from the reservation, so an RZ with two WZ gives two
        /// entries and one with none gives null WZ and invoice numbers; filtering on w.numer keeps
        /// only RZ that have that WZ.
        /// </summary>
        private OrderProcessingDocumentNumbers[] Wczytaj(string pole, string[] p) => _polaczenie.ZwrocTabele("select r.external_id, r.numer, w.numer, d.nr_dokumentu from dokument_magazynowy r left join " +
            "dokument_magazynowy w on w.dokmag_id_zrodlowy = r.dokmag_id left join dokument d on d.dok_id = w.doksp_id where r.rodzaj = 'RZ' and " + pole + " = any(@p0)", (object)p).Select()
            .Select(w => new OrderProcessingDocumentNumbers { ExternalId = w[0] as string, ReservationNumber = w[1] as string, WZNumber = w[2] as string, InvoiceNumber = w[3] as string }).ToArray();
    }
}
