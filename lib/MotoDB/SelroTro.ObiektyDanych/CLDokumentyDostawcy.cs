using System;
using System.Linq;
using SelroTro.MotoDB;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne;
using SelroTro.UslugiZewnetrzne;

namespace SelroTro.ObiektyDanych
{
    /// <summary>Zakładanie dokumentów dostawy (PZD) z faktur dostawcy.</summary>
    public class CLDokumentyDostawcy
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        private int _kontrId;

        public CLDokumentyDostawcy(bool podglad) { }

        public void UstawKontrahenta(int kontrId) { _kontrId = kontrId; }

        /// <summary>
        /// Dla każdej niepobranej faktury zakłada w filii CLOgolne.AktualnieWybranaFilia PZD (numer faktury, komisowa wg komis) z jej pozycji
        /// "prefiks.indeks|ilosc|cena" (artykuły spoza kartoteki pomija); zwraca id PZD.
        /// </summary>
        public string[] DodanieFaktur(CLDostawcaFakturaMP ws, NiepobraneDokumentyOdpowiedz niepobrane, bool komis, bool elektroniczny, out bool placeniePrzezKase)
        {
            placeniePrzezKase = false;
            return niepobrane.Dokumenty.Select(numer => new SVDostawa().UtworzNowePzD(_polaczenie.ZwrocWiersze("select a.art_id || '|' || split_part(w, '|', 2) || '|' || " +
                "split_part(w, '|', 3) || '|' from unnest(@p0::text[]) w join artykul a on a.prefiks || '.' || a.indeks = split_part(w, '|', 1)", new object[] { ws.OdczytajFakture(numer) }),
                _kontrId, DateTime.Today, 1, 1, 0, DateTime.Today, null, 'N', 0, numer, 0, 0, 0, elektroniczny ? 'T' : 'N', CLOgolne.AktualnieWybranaFilia, 'P',
                false, komis, false, false, false, null, out _).ToString()).ToArray();
        }
    }
}
