/*
 * Advances the numbering for a document type inside one transaction, then reads back the counter
 * row that this same transaction just wrote.
 */
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.Numeration
{
    public class NumerationRepository
    {
        /// <summary>Bierze kolejny numer rodzaju (nastepny_numer, rejestr domyślny) i zwraca jego {N}.</summary>
        public int GetNextNumberForCreatingDocument(string docType) => new SimpleConnectionHandler().WykonajWTransakcji(p =>
        {
            p.ZwrocWartosc("select nastepny_numer(@p0, null)", docType);
            // The xmin filter matches only a numeracja row version written by the current
            // transaction, so this read has to run in the same transaction as the preceding call.
            return (int)p.ZwrocWartosc("select numer from numeracja where rodzaj = @p0 and xmin = pg_current_xact_id()::xid", docType);
        });
    }
}
