using System.Data;
using System.Linq;
using SelroTro.MotoCls;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.ProceduryVATGTU
{
    /// <summary>
    /// Kody GTU nadane dokumentom, osobno dla każdej pary (dok_id, doc_type).
    /// </summary>
    public class GTUCodeValueRepository
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Pierwszy kod GTU dokumentu albo "" gdy dokument go nie ma.
        /// </summary>
        public string GetDocumentGTUValue(int dokId, string docType)
        {
            return _polaczenie.ZwrocWartosc("select min(kod) from gtu_dokument where dok_id = @p0 and doc_type = @p1", dokId, docType) as string ?? "";
        }

        /// <summary>
        /// Kody GTU dokumentu z opisami ze słownika kodów.
        /// </summary>
        public GTUKod[] GetDocumentGTUValues(int dokId, string docType)
        {
            return _polaczenie.ZwrocTabele(
                "select v.kod, (select d.opis from gtu_definicja d where d.kod = v.kod order by d.data_usuniecia desc nulls first limit 1) as opis " +
                "from gtu_dokument v where v.dok_id = @p0 and v.doc_type = @p1 order by v.kod", dokId, docType)
                .Rows.Cast<DataRow>().Select(r => new GTUKod { Kod = (string)r["kod"], Opis = r["opis"] as string }).ToArray();
        }

        /// <summary>
        /// Ustawia dokumentowi jeden kod GTU w miejsce dotychczasowych; pusty kod je usuwa.
        /// </summary>
        public void SetDocumentGTUValue(string gtuCode, int dokId, string docType, int userId)
        {
            SetDocumentGTUValues(string.IsNullOrEmpty(gtuCode) ? new GTUKod[0] : new[] { new GTUKod { Kod = gtuCode } }, dokId, docType, userId);
        }

        /// <summary>
        /// Zastępuje kody GTU dokumentu podanymi.
        /// </summary>
        public void SetDocumentGTUValues(GTUKod[] gtuCodes, int dokId, string docType, int userId)
        {
            _polaczenie.WykonajWTransakcji(p =>
            {
                p.WykonajPolecenie("delete from gtu_dokument where dok_id = @p0 and doc_type = @p1", dokId, docType);
                return p.WykonajPolecenie(
                    "insert into gtu_dokument (dok_id, doc_type, kod, uzyt_id) select distinct @p0, @p1, k, @p3 from unnest(@p2) k",
                    dokId, docType, (gtuCodes ?? new GTUKod[0]).Select(g => g.Kod).ToArray(), userId);
            });
        }

        /// <summary>
        /// Przepina kody GTU z dokumentu oldDokId na newDokId.
        /// </summary>
        public void UpdateDokId(int oldDokId, int newDokId)
        {
            _polaczenie.WykonajPolecenie("update gtu_dokument set dok_id = @p1 where dok_id = @p0", oldDokId, newDokId);
        }
    }
}
