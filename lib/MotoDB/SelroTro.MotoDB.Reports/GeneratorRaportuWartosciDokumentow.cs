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

        /// <summary>Dokumenty rodzajów rodzajDok (pierwsza litera typu: F, P), filii, kontrahenta i rodzajów kontrahenta rodzZaf (O/D/S): netto i marża; puste, 0: wszystkie.</summary>
        public DataSet RaportWartosciDokumentow(DateTime dataOd, DateTime dataDo, char[] rodzajDok, int[] nrFilii, int kontr_id, string[] rodzZaf)
        {
            return new DataSet { Tables = { _polaczenie.ZwrocTabele("select d.typ, d.nr_dokumentu, d.data, d.filia_id, k.skrot, round(sum(p.ilosc * p.cena), 2) as netto, " +
                "round(sum(" + SVRaport.Marza + "), 2) as marza from dokument d join dokument_pozycja p using (dok_id) join artykul a using (art_id) " +
                "left join kontrahent k on k.kontr_id = d.kontr_id where " + SVRaport.Obrot + " and (@p2 = '' or position(left(d.typ, 1) in @p2) > 0) " +
                "and (cardinality(@p3) = 0 or d.filia_id = any(@p3)) and @p4 in (0, d.kontr_id) and (cardinality(@p5) = 0 or k.rodzaj = any(@p5)) " +
                "group by d.dok_id, k.kontr_id order by d.typ, d.data, d.dok_id", dataOd, dataDo, new string(rodzajDok), nrFilii ?? new int[0], kontr_id, rodzZaf ?? new string[0]) } };
        }
    }
}
