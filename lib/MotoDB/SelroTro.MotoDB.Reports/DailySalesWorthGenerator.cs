/*
 * Computes one day's net value, rounded margin and distinct document count as a single SQL array,
 * built from SVRaport's shared query fragments.
 */
using System;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.Reports
{
    /// <summary>
    /// Obrót dzienny filii.
    /// </summary>
    public class DailySalesWorthGenerator
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>{ netto, marża, liczba dokumentów } dnia w filii (0: wszystkich).</summary>
        public decimal[] ReturnDailyTurnover(DateTime date, int branchId)
        {
            // The date fills both @p0 and @p1 of SVRaport.Pozycje; a branchId of 0 matches every
            // branch through "in (0, filia_id)", and coalesce returns zeros for a day without
            // sales.
            return (decimal[])_polaczenie.ZwrocWartosc("select array[coalesce(" + SVRaport.Netto + ", 0), coalesce(round(sum(" + SVRaport.Marza + "), 2), 0), count(distinct d.dok_id)]" +
                SVRaport.Pozycje + " and @p2 in (0, d.filia_id)", date, date, branchId);
        }
    }
}
