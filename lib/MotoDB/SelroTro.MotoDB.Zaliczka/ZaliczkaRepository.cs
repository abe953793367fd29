/*
 * Stores and reads rows of the zaliczka table. Every read goes through Zwroc, which appends a
 * WHERE fragment and maps the rows in zal_id order.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoCls;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.Zaliczka
{
    /// <summary>Zaliczki (tabela zaliczka).</summary>
    public class ZaliczkaRepository
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        private List<WplaconaZaliczka> Zwroc(string warunek, params object[] p) => _polaczenie.ZwrocTabele("select dok_id, rodzaj_dok, poz_id, kwota, rozliczona = 'T' from zaliczka where " + warunek + " order by zal_id", p)
            .Rows.Cast<DataRow>().Select(w => new WplaconaZaliczka { DokId = (int)w[0], RodzajDok = (string)w[1], PozId = (int)w[2], Kwota = (decimal)w[3], Rozliczona = (bool)w[4] }).ToList();

        /// <summary>
        /// The values follow the table's column order, with the first column left to its default.
        /// </summary>
        public void Add(WplaconaZaliczka z) => _polaczenie.WykonajPolecenie("insert into zaliczka values (default, @p0, @p1, @p2, @p3)", z.DokId, z.RodzajDok, z.PozId, z.Kwota);

        /// <summary>
        /// Rows arrive in zal_id order, so the last one has the highest zal_id; the result is null
        /// when the position has none.
        /// </summary>
        public WplaconaZaliczka GetForPosition(int pozId) => Zwroc("poz_id = @p0", pozId).LastOrDefault();

        public List<WplaconaZaliczka> GetForDokument(int dokId, string rodzajDok) => Zwroc("dok_id = @p0 and rodzaj_dok = @p1", dokId, rodzajDok);

        public void Rozlicz(int dokId) => _polaczenie.WykonajPolecenie("update zaliczka set rozliczona = 'T' where dok_id = @p0", dokId);
    }
}
