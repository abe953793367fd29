/*
 * Builds the sales document value report as a single-table DataSet from one grouped query,
 * filtered by date range, document type letter, branch, customer and customer kind.
 */
using System;
using System.Data;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.Reports
{
    /// <summary>
    /// Raport wartości dokumentów sprzedaży.
    /// </summary>
    public class GeneratorRaportuWartosciDokumentow
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>Netto i marża dokumentów; rodzajDok: pierwsza litera typu (F, P), rodzZaf: rodzaje kontrahenta (O/D/S); puste, 0: wszystkie.</summary>
        public DataSet RaportWartosciDokumentow(DateTime dataOd, DateTime dataDo, char[] rodzajDok, int[] nrFilii, int kontr_id, string[] rodzZaf)
        {
            // The arguments bind in order as @p0…@p5, so dataOd and dataDo are @p0 and @p1. The
            // chars are joined into one string: {'F','P'} gives "FP", and typ "FK" passes because
            // its first letter F is in it. Null arrays become empty ones, so cardinality 0
            // switches those filters off. kontr_id 0 matches every customer.
            return new DataSet { Tables = { _polaczenie.ZwrocTabele("select d.typ, d.nr_dokumentu, d.data, d.filia_id, k.skrot, " + SVRaport.Netto + " as netto, round(sum(" + SVRaport.Marza + "), 2) as marza" +
                SVRaport.Pozycje + " and (@p2 = '' or position(left(d.typ, 1) in @p2) > 0) and (cardinality(@p3) = 0 or d.filia_id = any(@p3)) and @p4 in (0, d.kontr_id) " +
                "and (cardinality(@p5) = 0 or k.rodzaj = any(@p5)) group by d.dok_id, k.kontr_id order by 1, 3, d.dok_id", dataOd, dataDo, new string(rodzajDok), nrFilii ?? new int[0], kontr_id, rodzZaf ?? new string[0]) } };
        }
    }
}
