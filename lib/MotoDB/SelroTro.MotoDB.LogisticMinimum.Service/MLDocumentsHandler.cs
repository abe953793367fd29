/*
 * Lists a contractor's open RZ documents dated on or after a given day, each valued by summing
 * quantity times price over its positions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.LogisticMinimum.Models;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.LogisticMinimum.Service
{
    /// <summary>
    /// Niewysłane dokumenty kontrahenta: otwarte rezerwacje RZ od podanej daty.
    /// </summary>
    public class MLDocumentsHandler
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        public List<MLDocument> GetUnshippedDocuments(int contractorId, DateTime from)
        {
            // The left join with coalesce keeps documents that have no positions and values them
            // at 0. The cast compares only the day part of from.
            return _polaczenie.ZwrocTabele("select d.dokmag_id, coalesce(sum(p.ilosc * p.cena), 0) as netto from dokument_magazynowy d " +
                "left join dokmag_pozycja p using (dokmag_id) where d.kontr_id = @p0 and d.rodzaj = 'RZ' and d.status = 'N' and d.data >= @p1::date group by d.dokmag_id",
                contractorId, from).Rows.Cast<DataRow>().Select(w => new MLDocument { Id = (int)w["dokmag_id"], NetValue = (decimal)w["netto"] }).ToList();
        }
    }
}
