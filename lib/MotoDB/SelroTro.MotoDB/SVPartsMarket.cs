/*
 * Supports scanning shop goods for the mail-order clients. The Pozycje constant is a shared common
 * table "w" that lists the uninvoiced WZ lines of clients with mupa 'T', together with how much of
 * each line has been scanned. The loading methods read from w, ZapiszArtykulSkanMuPa adds scans to
 * mupa_skan against it, and ZafakturujZeskanowaneMuPa turns fully scanned lines into an invoice
 * through SVSprzedaz. Once any dokument_pozycja refers to a line, the line drops out of w, so it
 * can no longer be scanned or invoiced.
 */
using System;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Skład korespondencyjny marketu (MuPa): skany (mupa_skan) pozycji niezafakturowanych WZ klientów z kontrahent.mupa 'T'.
    /// </summary>
    public class SVPartsMarket
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        /// <summary>
        /// Lines without a scan row get skan 0 and skan_id 0. Documents in status 'A' are skipped.
        /// Every text appended after this constant must start either with select or with ", name as
        /// (…)" to continue the with clause.
        /// </summary>
        private const string Pozycje = "with w as (select p.pozmag_id, p.art_id, a.nazwa, a.prefiks || '.' || a.indeks ind, p.ilosc::int ilosc, coalesce(s.ilosc, 0) skan, " +
            "coalesce(s.skan_id, 0) skan_id, m.numer, m.dokmag_id, m.uwagi, k.kontr_id, k.skrot from dokmag_pozycja p join dokument_magazynowy m using (dokmag_id) " +
            "join kontrahent k on k.kontr_id = m.kontr_id join artykul a on a.art_id = p.art_id left join mupa_skan s on s.pozmag_id = p.pozmag_id where k.mupa = 'T' " +
            "and m.rodzaj = 'WZ' and m.status <> 'A' and not exists (select 1 from dokument_pozycja x where x.pozmag_id = p.pozmag_id)) ";

        /// <summary>
        /// Iloosc is the quantity still to scan; for example, 5 on the document and 2 scanned gives
        /// 3. ListaKontrahentow counts how many different clients are waiting for the same article.
        /// </summary>
        public DataTable ZaladujPozycjeDoSkanowaniaMuPa() => _polaczenie.ZwrocTabele(Pozycje + "select skan_id \"Skan_ID\", art_id \"ART_ID\", nazwa \"Art_Title\", ind \"Art_Index\", " +
            "ilosc - skan \"Iloosc\", numer \"Doc_Number\", skrot \"Kontr_skrot\", dokmag_id \"Doc_ID\", uwagi \"UwagiObslugi\", ilosc \"IloscNaDokumencie\", skan \"IloscZeskanowana\", " +
            "(select count(distinct kontr_id) from w x where x.art_id = w.art_id)::int \"ListaKontrahentow\" from w order by dokmag_id, pozmag_id");

        /// <summary>
        /// The inner join on skan_id keeps only lines that already have a scan row; lines carrying
        /// skan_id 0 fall out.
        /// </summary>
        public DataTable ZaladujPozycjeZeskanowaneMuPa() => _polaczenie.ZwrocTabele(Pozycje + "select skan \"Ilosc\", w.art_id \"Art_ID\", w.nazwa \"Art_Tytul\", ind \"ArtIndex\", " +
            "k.nazwa \"NazwaKontrahenta\", s.data \"PierwszeZeskanowanie\", skan_id \"ID\" from w join mupa_skan s using (skan_id) join kontrahent k using (kontr_id) order by skan_id");

        public DataTable ZaladujKlientowMuPa() => _polaczenie.ZwrocTabele("select kontr_id \"ID\", nazwa \"Nazwa\" from kontrahent where mupa = 'T' order by nazwa");

        /// <summary>
        /// Dolicza skan towaru (art_id, 0: z kodu EAN) do najstarszej niepełnej pozycji; numer skanu albo komunikat, lista_kontr: klienci towaru.
        /// </summary>
        public string ZapiszArtykulSkanMuPa(string kod, int art_id, int ilosc, int uzyt_id, out string[] lista_kontr)
        {
            // The article comes from art_id, or from the barcode kod when art_id is 0. The set c
            // holds that article's lines still short of their quantity. The scan goes to the
            // lowest pozmag_id in c, and a repeat scan of the same line adds to its existing row:
            // two scans of 1 on a line of 3 leave ilosc 2. The statement always yields one row
            // holding the skan_id (null when c is empty) and the short names of the clients in c.
            DataRow r = _polaczenie.ZwrocTabele(Pozycje + ", c as (select w.* from w where art_id = coalesce(nullif(@p1, 0), (select art_id from kod_kreskowy where kod = @p0)) and ilosc > skan), " +
                "s as (insert into mupa_skan (pozmag_id, ilosc, uzyt_id) select pozmag_id, @p2, @p3 from c order by pozmag_id limit 1 on conflict (pozmag_id) do update set " +
                "ilosc = mupa_skan.ilosc + excluded.ilosc, uzyt_id = excluded.uzyt_id returning skan_id) select (select skan_id from s), array(select distinct skrot from c)",
                kod, art_id, ilosc, uzyt_id).Rows[0];
            // lista_kontr is filled even when nothing was scanned, so the caller can still show
            // which clients wait for the article.
            lista_kontr = (string[])r[1];
            return r[0] is DBNull ? "Brak towaru do zeskanowania" : r[0].ToString();
        }

        /// <summary>
        /// Returns true only when a row was deleted; the line's scanned quantity in w then falls
        /// back to 0.
        /// </summary>
        public bool UsunSkanMuPa(int skan_id) => _polaczenie.WykonajPolecenie("delete from mupa_skan where skan_id = @p0", skan_id) > 0;

        /// <summary>Faktura z pozycji WZ kontrahenta zeskanowanych w całości; false, gdy ich nie ma.</summary>
        public bool ZafakturujZeskanowaneMuPa(int kontr_id, int uzyt_id, int sposob_podsumowania, int filia_id)
        {
            // Takes only lines scanned at least up to their document quantity. The client's
            // payment method is read as well, defaulting to 1 when unset.
            DataRow[] p = _polaczenie.ZwrocTabele(Pozycje + "select pozmag_id, dokmag_id, coalesce(k.sposob_plat_id, 1) from w join kontrahent k using (kontr_id) " +
                "where kontr_id = @p0 and skan >= ilosc", kontr_id).Select();
            // false means no document was created.
            if (p.Length == 0)
                return false;
            SVSprzedaz sp = new SVSprzedaz();
            // The invoice is first created in preparation, using the payment method from the first
            // row; every row belongs to the same client.
            int dok = sp.UtworzDokumentSpPrzygot('F', kontr_id, 1, 1, 0, 0, (int)p[0][2], DateTime.Today, 'N', "", 'N', "", DateTime.Today, uzyt_id, 0, sposob_podsumowania, filia_id, "");
            // Each line is passed together with its WZ id as two parallel arrays built in the same
            // row order.
            sp.PodepnijPozycjeDoSpKlient(p.Select(r => (int)r[0]).ToArray(), p.Select(r => (int)r[1]).ToArray(), dok, "F", sposob_podsumowania, false, uzyt_id);
            // The result is true only when WystawDokumentSp returns more than zero.
            return sp.WystawDokumentSp(dok, 1, 0, sposob_podsumowania, uzyt_id, "", "", "N", DateTime.Today, 0) > 0;
        }
    }
}
