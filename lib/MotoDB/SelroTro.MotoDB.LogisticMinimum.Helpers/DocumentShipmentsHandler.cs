/*
 * Computes and stores the expected shipment dates of warehouse documents.
 * GenerateExpectedShipmentDate asks the injected MLContractorHandler for the contractor's
 * logistic-minimum variants, adds the chosen variant's day count to the selected date and moves a
 * weekend result to Monday. UpdateShipmentExpectedDate then writes a whole batch of such dates in
 * one statement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelroTro.MotoDB.LogisticMinimum.Service;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.LogisticMinimum.Helpers
{
    /// <summary>
    /// Przewidywane daty wysyłki dokumentów według wariantów minimum logistycznego kontrahenta.
    /// </summary>
    public class DocumentShipmentsHandler
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        private readonly MLContractorHandler _kontrahenci;

        public DocumentShipmentsHandler(MLContractorHandler handler)
        {
            _kontrahenci = handler;
        }

        public void UpdateShipmentExpectedDate(List<Models.ShipmentDateDetails> details)
        {
            // The two arrays are unnested side by side, so the n-th date goes to the n-th document
            // id. Ids with no row in dokument_magazynowy are skipped without error.
            _polaczenie.WykonajPolecenie("update dokument_magazynowy d set data_wysylki = c.data from unnest(@p0, @p1) c (id, data) where d.dokmag_id = c.id",
                details.Select(d => d.DocumentId).ToArray(), details.Select(d => d.ExpectedDate).ToArray());
        }

        /// <summary>
        /// Data wybrana plus dni wariantu selectedItem kontrahenta (bez wariantu: sama data), z weekendu przesunięta na poniedziałek.
        /// </summary>
        public DateTime GenerateExpectedShipmentDate(int selectedItem, int contractorId, DateTime selectedDate)
        {
            // The time of day is dropped first, and a variant number the contractor lacks adds 0
            // days.
            var data = selectedDate.Date.AddDays(_kontrahenci.GetContractor(contractorId).MinLogicDictionary.TryGetValue(selectedItem, out var wariant) ? wariant.Days : 0);
            // Saturday gains 2 days and Sunday 1, for example Friday plus 1 day lands on Saturday
            // and becomes Monday.
            return data.AddDays(data.DayOfWeek == DayOfWeek.Saturday ? 2 : data.DayOfWeek == DayOfWeek.Sunday ? 1 : 0);
        }
    }
}
