using System;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Uzgodnienie z księgowością Xpertis: dokumenty zaksięgowane tam (xpertis_dokument, wypełniana importem) kontra dokumenty sprzedaży tej bazy.
    /// </summary>
    public class SVEkspertis
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Różnice dokumentów rodzaju typDokumentu z okresu, po numerze: "znacznik|numer|data|wartosc netto w PB|kwota w Xpertis",
        /// znacznik 'PB' tylko w tej bazie, 'XP' tylko w Xpertis, 'KW' różne kwoty.
        /// </summary>
        public string[] ZwrocRoznice(DateTime dataOd, DateTime dataDo, string typDokumentu)
        {
            return _polaczenie.ZwrocTabele(
                "select concat(case when x.numer is null then 'PB' when p.numer is null then 'XP' else 'KW' end, '|', coalesce(p.numer, x.numer), '|', " +
                "coalesce(p.data, x.data), '|', p.wartosc, '|', x.kwota) from (select d.nr_dokumentu as numer, d.data, round(coalesce(sum(dp.ilosc * dp.cena), 0), 2) as wartosc " +
                "from dokument d left join dokument_pozycja dp using (dok_id) where d.typ = @p2 and d.data between @p0::date and @p1::date group by d.dok_id) p " +
                "full join (select * from xpertis_dokument where typ = @p2 and data between @p0::date and @p1::date) x on x.numer = p.numer " +
                "where p.wartosc is distinct from x.kwota order by 1", dataOd, dataDo, typDokumentu)
                .Rows.Cast<DataRow>().Select(w => (string)w[0]).ToArray();
        }
    }
}
