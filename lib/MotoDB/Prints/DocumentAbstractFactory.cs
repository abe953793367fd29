/*
 * Renders one issued sales document as simple HTML and can store that HTML back on the document
 * row.
 */
using System.Linq;
using System.Net;
using Prints.DTO;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace Prints
{
    /// <summary>Dokument sprzedaży jako HTML.</summary>
    public class DocumentAbstractFactory
    {
        private readonly Document _d;
        public bool Error => _d == null;

        public DocumentAbstractFactory(int docId, string type, string templateConfig, string rodzajWydruku, bool showInRealTime)
        {
            // Loads the document only if the query yields an int; an empty type matches any type,
            // and the document's own contractor id, 0 when null, is passed on so the reader's
            // contractor filter matches.
            if (new SimpleConnectionHandler().ZwrocWartosc("select coalesce(kontr_id, 0) from dokument where dok_id = @p0 and @p1 in ('', typ)", docId, type ?? "") is int k)
                _d = new DocumentReader().GetDocumentByID(k, docId);
        }

        public string GetHtml() => $"<html><body><h1>{_d.Type} {_d.Number}</h1><p>{_d.Date:yyyy-MM-dd}</p><table>" + string.Concat(_d.Positions.Select(p =>
            $"<tr><td>{p.Article}</td><td>{WebUtility.HtmlEncode(p.Name)}</td><td>{p.Quantity}</td><td>{p.Price}</td></tr>")) + $"</table><p>Netto: {_d.NetValue}</p></body></html>";

        public void SaveToDb() => new SimpleConnectionHandler().WykonajPolecenie("update dokument set html = @p1 where dok_id = @p0", _d.Id, GetHtml());
    }
}
