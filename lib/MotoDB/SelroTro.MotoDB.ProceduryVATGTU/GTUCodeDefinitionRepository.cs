/*
 * Manages GTU code definitions in gtu_definicja, with a separate set per kind letter. The public
 * methods only fix the kind and pass it to Pobierz, Dodaj and Usun. Deletion is soft: it stamps
 * the deleting user and time. Every read filters on data_usuniecia being null, so removed codes
 * leave the lists but stay in the table, and Dodaj can bring them back.
 */
using System.Data;
using System.Linq;
using SelroTro.MotoCls;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.ProceduryVATGTU
{
    /// <summary>
    /// Kody GTU dostępne osobno dla artykułów (rodzaj 'A'), dokumentów sprzedaży ('S') i dokumentów
    /// zakupu ('Z'). Usunięty kod zostaje w tabeli z użytkownikiem i czasem usunięcia.
    /// </summary>
    public class GTUCodeDefinitionRepository
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        public GTUKod[] GetArticleGTU() { return Pobierz("A"); }

        public GTUKod[] GetSalesDocumentGTU() { return Pobierz("S"); }

        public GTUKod[] GetPurchaseDocumentGTU() { return Pobierz("Z"); }

        public void AddArticleGTU(GTUKod[] gtuList, int userId) { Dodaj("A", gtuList, userId); }

        public void AddSalesDocumentGTU(GTUKod[] gtuList, int userId) { Dodaj("S", gtuList, userId); }

        public void AddPurchaseDocumentGTU(GTUKod[] gtuList, int userId) { Dodaj("Z", gtuList, userId); }

        public void DelArticleGTU(GTUKod kod, int userId) { Usun("A", kod, userId); }

        public void DelSalesDocGTU(GTUKod kod, int userId) { Usun("S", kod, userId); }

        public void DelPurchaseDocGTU(GTUKod kod, int userId) { Usun("Z", kod, userId); }

        /// <summary>
        /// Kod GTU dokumentu (sprzedaży lub zakupu) o podanym kodzie albo null.
        /// </summary>
        public GTUKod GetDocumentGtuByCode(string code)
        {
            // A code defined for both S and Z returns the S row, because ordering by kind puts S
            // first and limit 1 keeps it. Returns null when the code is missing or deleted.
            return Kody(_polaczenie.ZwrocTabele(
                "select kod, opis from gtu_definicja where kod = @p0 and rodzaj in ('S', 'Z') and data_usuniecia is null order by rodzaj limit 1", code))
                .FirstOrDefault();
        }

        private GTUKod[] Pobierz(string rodzaj)
        {
            // Only codes that are not deleted, sorted by code.
            return Kody(_polaczenie.ZwrocTabele("select kod, opis from gtu_definicja where rodzaj = @p0 and data_usuniecia is null order by kod", rodzaj));
        }

        /// <summary>
        /// Dodaje kody (kod już obecny dostaje nowy opis, usunięty wraca).
        /// </summary>
        private void Dodaj(string rodzaj, GTUKod[] lista, int userId)
        {
            // Unnest pairs codes and descriptions by position. A conflict on (rodzaj, kod) turns a
            // re-added code into an update that sets the new adder and time and clears both
            // deletion fields. In PostgreSQL, a list that repeats a code makes the statement fail.
            _polaczenie.WykonajPolecenie(
                "insert into gtu_definicja (rodzaj, kod, opis, uzyt_id_dodal) select @p0, k, o, @p3 from unnest(@p1, @p2) as t(k, o) " +
                "on conflict (rodzaj, kod) do update set opis = excluded.opis, uzyt_id_dodal = excluded.uzyt_id_dodal, data_dodania = now(), " +
                "uzyt_id_usunal = null, data_usuniecia = null",
                rodzaj, lista.Select(g => g.Kod).ToArray(), lista.Select(g => g.Opis).ToArray(), userId);
        }

        private void Usun(string rodzaj, GTUKod kod, int userId)
        {
            // Codes already deleted are left alone, so the first deleter and time stay, and an
            // unknown code changes nothing.
            _polaczenie.WykonajPolecenie(
                "update gtu_definicja set uzyt_id_usunal = @p2, data_usuniecia = now() where rodzaj = @p0 and kod = @p1 and data_usuniecia is null",
                rodzaj, kod.Kod, userId);
        }

        private static GTUKod[] Kody(DataTable tabela)
        {
            // The description may be null, while the code is cast directly.
            return tabela.Rows.Cast<DataRow>().Select(r => new GTUKod { Kod = (string)r["kod"], Opis = r["opis"] as string }).ToArray();
        }
    }
}
