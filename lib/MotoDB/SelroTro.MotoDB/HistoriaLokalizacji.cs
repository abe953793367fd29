/*
 * Reads an article's history for display. Location entries come from lokalizacja_hist, joined to
 * location and user names, and stock changes in one warehouse come from stan_magazynowy_hist. Each
 * method runs one query and maps its rows to list items in history order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Historia artykułu: zdjęcia z lokalizacji i zerowania stanów na nich (lokalizacja_hist) oraz zmiany stanów
    /// magazynowych (stan_magazynowy_hist, zapisywane przez wyzwalacz na stan_magazynowy).
    /// </summary>
    public class HistoriaLokalizacji
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        public List<HistoryofArticleLocalization> ListOfArticleHistory(int artId)
        {
            // The left joins keep entries whose location or user row no longer exists. A missing
            // warehouse number, stock or user id then maps to 0, and a missing name maps to null.
            return _polaczenie.ZwrocTabele("select h.lok_id, l.nazwa, l.nr_mag, h.stan, h.uzyt_id, u.login, h.operacja, h.czas from lokalizacja_hist h " +
                "left join lokalizacja l on l.lok_id = h.lok_id left join uzytkownik u on u.uzyt_id = h.uzyt_id where h.art_id = @p0 order by h.czas", artId).Rows.Cast<DataRow>()
                .Select(w => new HistoryofArticleLocalization { LocationId = (int)w["lok_id"], Location = w["nazwa"] as string, WareHouseId = w["nr_mag"] as int? ?? 0,
                    Stock = w["stan"] as decimal? ?? 0, UserId = w["uzyt_id"] as int? ?? 0, User = w["login"] as string, Operation = w["operacja"].ToString(), Date = (DateTime)w["czas"] }).ToList();
        }

        /// <summary>
        /// Zmiany stanu artykułu w magazynie, od najstarszej.
        /// </summary>
        public List<HistoryChangesInArticleCount> GetListOfArticleCountChanges(int artId, int magazynId)
        {
            // Ordered by hist_id, not by czas; magazynId is matched against nr_mag.
            return _polaczenie.ZwrocTabele("select stan_przed, stan_po, czas from stan_magazynowy_hist where art_id = @p0 and nr_mag = @p1 order by hist_id", artId, magazynId)
                .Rows.Cast<DataRow>().Select(w => new HistoryChangesInArticleCount { StockBefore = (decimal)w[0], StockAfter = (decimal)w[1], Date = (DateTime)w[2] }).ToList();
        }
    }
}
