/*
 * Stores and reads market complaints and copies WZD warehouse documents, each method sending one
 * parameterized SQL statement through the shared handler, with @p0, @p1 and so on bound by
 * position to the arguments after the SQL text. Deletion only writes the user into usunal, and
 * listing, editing, status changes and deletion all skip rows where it is set. Edit locks sit in
 * blokada_dokumentu under kind 'REK', taken and released through SVDokument and shown by the list
 * query as the holder's login. New complaints and copied WZD documents draw their numbers from the
 * branch register through nastepny_numer.
 */
using System;
using System.Data;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Reklamacje rynkowe (reklamacja, numer z rejestru REK, blokada_dokumentu rodzaju 'REK'); zmiany zapisuje wyzwalacz w reklamacja_hist.
    /// </summary>
    public class SVReklamacjeRynek
    {
        /// <summary>
        /// One handler per instance, used by every method; no other state is kept between calls.
        /// </summary>
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>Reklamacje nieusunięte według filtra (0, "": wszystkie) z artykułem, kontrahentem i loginem blokującego.</summary>
        public DataTable ZaladujReklamacjeRynek(int rekl_id, int kontr_id, string status)
        {
            // Each filter has the form "@p in (sentinel, column)", so 0 or "" matches every row
            // and any other value matches exactly; a null status becomes "" and so means no
            // filter. Example: (0, 5, "") returns all non-deleted complaints of contractor 5 by
            // id. The left joins keep complaints with no article, contractor or lock; blokada is
            // non-null only while someone holds the 'REK' lock on that id.
            return _polaczenie.ZwrocTabele("select r.*, a.prefiks, a.indeks, a.nazwa, k.skrot, u.login as blokada from reklamacja r left join artykul a using (art_id) " +
                "left join kontrahent k using (kontr_id) left join blokada_dokumentu b on b.dok_id = r.rekl_id and b.rodzaj = 'REK' left join uzytkownik u on u.uzyt_id = b.uzyt_id " +
                "where r.usunal is null and @p0 in (0, r.rekl_id) and @p1 in (0, r.kontr_id) and @p2 in ('', r.status) order by r.rekl_id", rekl_id, kontr_id, status ?? "");
        }

        /// <summary>Zapisuje formularz reklamacji (status null: bez zmiany).</summary>
        public bool EdytujReklamacjeRynek(int rekl_id, string numer_fabryczny, string marka, string model, string rok_produkcji, string numer_nadwozia, string numer_silnika, string montaz_warsztat, string montaz_adres, DateTime montaz_data, int montaz_stan_licznika, string demontaz_warsztat, string demontaz_adres, DateTime demontaz_data, int demontaz_stan_licznika, string opis_wady, string wykrycie_wady, string uwagi, string wymiana_korekta, decimal czy_zwrot_kosztow, string czy_montowane, string uwagi_operator, DateTime termin_rozpatrzenia, int ilosc, string status)
        {
            // Columns and values pair up by position, so @p1 to @p24 follow the argument order and
            // @p0 is the id in the where clause. coalesce(@p24, status) keeps the stored status
            // for a null argument, while every other column is overwritten, nulls included. True
            // only when the id exists and is not soft-deleted.
            return _polaczenie.WykonajPolecenie("update reklamacja set (numer_fabryczny, marka, model, rok_produkcji, numer_nadwozia, numer_silnika, montaz_warsztat, montaz_adres, " +
                "montaz_data, montaz_stan_licznika, demontaz_warsztat, demontaz_adres, demontaz_data, demontaz_stan_licznika, opis_wady, wykrycie_wady, uwagi, wymiana_korekta, " +
                "czy_zwrot_kosztow, czy_montowane, uwagi_operator, termin_rozpatrzenia, ilosc, status) = (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, " +
                "@p14, @p15, @p16, @p17, @p18, @p19, @p20, @p21, @p22, @p23, coalesce(@p24, status)) where rekl_id = @p0 and usunal is null", rekl_id, numer_fabryczny, marka, model,
                rok_produkcji, numer_nadwozia, numer_silnika, montaz_warsztat, montaz_adres, montaz_data, montaz_stan_licznika, demontaz_warsztat, demontaz_adres, demontaz_data,
                demontaz_stan_licznika, opis_wady, wykrycie_wady, uwagi, wymiana_korekta, czy_zwrot_kosztow, czy_montowane, uwagi_operator, termin_rozpatrzenia, ilosc, status) > 0;
        }

        /// <summary>Zakłada reklamację (status 'T') z numerem z rejestru REK filii; zwraca jej id.</summary>
        public int UtworzReklamacjeRynek(int poz_id, string numer_fabryczny, string marka, string model, string rok_produkcji, string numer_nadwozia, string numer_silnika, string montaz_warsztat, string montaz_adres, DateTime montaz_data, int montaz_stan_licznika, string demontaz_warsztat, string demontaz_adres, DateTime demontaz_data, int demontaz_stan_licznika, string opis_wady, string wykrycie_wady, string uwagi, string wymiana_korekta, decimal czy_zwrot_kosztow, decimal ilosc, string czy_montowane, int kontr_id, string uwagi_operator, int art_id, string numer_dokumentu_sp, DateTime data_sprzedazy, DateTime termin_rozpatrzenia, int filia_id, int uzyt_id)
        {
            // The thirty values bind @p0 to @p29 in argument order; numer is computed by
            // nastepny_numer('REK', @p28), where @p28 is filia_id, so each branch uses its own
            // register. The returned rekl_id is unboxed with (int), so the insert must produce a
            // row.
            return (int)_polaczenie.ZwrocWartosc("insert into reklamacja (poz_id, numer_fabryczny, marka, model, rok_produkcji, numer_nadwozia, numer_silnika, montaz_warsztat, " +
                "montaz_adres, montaz_data, montaz_stan_licznika, demontaz_warsztat, demontaz_adres, demontaz_data, demontaz_stan_licznika, opis_wady, wykrycie_wady, uwagi, " +
                "wymiana_korekta, czy_zwrot_kosztow, ilosc, czy_montowane, kontr_id, uwagi_operator, art_id, numer_dokumentu_sp, data_sprzedazy, termin_rozpatrzenia, filia_id, " +
                "uzyt_id, numer) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16, @p17, @p18, @p19, @p20, @p21, @p22, @p23, " +
                "@p24, @p25, @p26, @p27, @p28, @p29, nastepny_numer('REK', @p28)) returning rekl_id", poz_id, numer_fabryczny, marka, model, rok_produkcji, numer_nadwozia,
                numer_silnika, montaz_warsztat, montaz_adres, montaz_data, montaz_stan_licznika, demontaz_warsztat, demontaz_adres, demontaz_data, demontaz_stan_licznika, opis_wady,
                wykrycie_wady, uwagi, wymiana_korekta, czy_zwrot_kosztow, ilosc, czy_montowane, kontr_id, uwagi_operator, art_id, numer_dokumentu_sp, data_sprzedazy,
                termin_rozpatrzenia, filia_id, uzyt_id);
        }

        /// <summary>
        /// Changes only the status, accepting any string and leaving the form fields as they are;
        /// false when the id is missing or soft-deleted.
        /// </summary>
        public bool ZmienStatusReklamacjiRynek(int rekl_id, string status)
        {
            return _polaczenie.WykonajPolecenie("update reklamacja set status = @p1 where rekl_id = @p0 and usunal is null", rekl_id, status) > 0;
        }

        /// <summary>Dostawca sprzedanej pozycji (z PZ, z której ją sprzedano): "kontr_id|skrot", "" gdy go nie ma.</summary>
        public string ZwrocDostawceReklRyn(int poz_id)
        {
            // The chain runs from the sold position through pozmag_id_dost to the warehouse
            // position it was delivered on, then to that document's contractor. All joins are
            // inner, so a position without a delivery link gives no rows, and string.Join of the
            // empty array gives "".
            return string.Join("", _polaczenie.ZwrocWiersze("select k.kontr_id, k.skrot from dokument_pozycja s join dokmag_pozycja p on p.pozmag_id = s.pozmag_id_dost " +
                "join dokument_magazynowy d using (dokmag_id) join kontrahent k on k.kontr_id = d.kontr_id where s.poz_id = @p0", poz_id));
        }

        /// <summary>Zleca wydruk reklamacji (kolejka_wydruku, rodzaj 'REK').</summary>
        public bool DrukujReklamacjeRynek(int rekl_id, string stacja, int uzyt_id, int filia_id)
        {
            // insert ... select from reklamacja queues nothing for an unknown id, which makes the
            // result false; @p3 comes before @p2 to match the column order filia_id, uzyt_id.
            return _polaczenie.WykonajPolecenie("insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, uzyt_id) select rekl_id, 'REK', @p1, @p3, @p2 from reklamacja " +
                "where rekl_id = @p0", rekl_id, stacja, uzyt_id, filia_id) > 0;
        }

        /// <summary>"" gdy się udało, inaczej login trzymającego blokadę.</summary>
        public string ZablokujReklamacjeRynkDoEdycji(int rekl_id, int uzyt_id)
        {
            // Uses the same 'REK' kind that ZaladujReklamacjeRynek joins on, so a lock taken here
            // appears as blokada in the list.
            return new SVDokument().ZablokujDokumentDoEdycji(rekl_id, "REK", uzyt_id);
        }

        public void ZwolnijReklamacjeRynkDoEdycji(int rekl_id)
        {
            // The last two arguments are always false and 0 from this class.
            new SVDokument().ZwolnijDokumentDoEdycji(rekl_id, "REK", false, 0);
        }

        /// <summary>Oznacza reklamację jako usuniętą przez uzyt_id.</summary>
        public bool UsunReklamacjeRynek(int rekl_id, int uzyt_id)
        {
            // Once usunal holds a user id the row drops out of every other query here, and
            // deleting the same id again returns false.
            return _polaczenie.WykonajPolecenie("update reklamacja set usunal = @p1 where rekl_id = @p0 and usunal is null", rekl_id, uzyt_id) > 0;
        }

        public DataTable ZwrocHistorieReklamacji(int rekl_id)
        {
            // Rows come back in hist_id order; the left join keeps entries whose user has no
            // uzytkownik row.
            return _polaczenie.ZwrocTabele("select h.*, u.login from reklamacja_hist h left join uzytkownik u using (uzyt_id) where h.rekl_id = @p0 order by h.hist_id", rekl_id);
        }

        /// <summary>
        /// Kopiuje WZD originalWzD z pozycjami na nowy, zatwierdzony WZD (numer z rejestru WZD filii), dopisuje positionReg do powiązań pozycji
        /// artykułu positionArt, zdejmuje towar ze stanu i przy wydrukFizyczny "T" zleca wydruk. Zwraca "rodzaj numer", null gdy nie ma takiego WZD.
        /// </summary>
        public string UtworzNowyDokWzDTylkoDlaReg(int originalWzD, int positionReg, int positionArt, int userId, string stacja, string wydrukFizyczny, int filiaId)
        {
            // d copies the WZD row through jsonb_populate_record, which keeps every field except
            // those listed: a new id from the sequence, a new WZD number, today, status 'Z', user,
            // branch and zero prints. p copies every position onto the new id and appends
            // positionReg to powiazania for article positionArt; concat_ws skips null, so '12,15'
            // becomes '12,15,40' and null becomes '40'. s subtracts each article's summed quantity
            // from stock, creating a negative row when none exists. k queues a print only for 'T'.
            // A missing or non-WZD id leaves d empty, so nothing is written and null returns.
            return (string)_polaczenie.ZwrocWartosc("with d as (insert into dokument_magazynowy select (jsonb_populate_record(o, jsonb_build_object('dokmag_id', " +
                "nextval(pg_get_serial_sequence('dokument_magazynowy', 'dokmag_id')), 'numer', nastepny_numer('WZD', @p6), 'data', current_date, 'status', 'Z', 'uzyt_id', @p3, " +
                "'filia_id', @p6, 'wydrukow', 0))).* from dokument_magazynowy o where dokmag_id = @p0 and rodzaj = 'WZD' returning *), p as (insert into dokmag_pozycja " +
                "select (jsonb_populate_record(q, jsonb_build_object('pozmag_id', nextval(pg_get_serial_sequence('dokmag_pozycja', 'pozmag_id')), 'dokmag_id', d.dokmag_id, " +
                "'zmienil', @p3, 'powiazania', case when q.art_id = @p2 then concat_ws(',', q.powiazania, @p1) else q.powiazania end))).* from d, dokmag_pozycja q " +
                "where q.dokmag_id = @p0 returning *), s as (insert into stan_magazynowy (art_id, nr_mag, stan) select p.art_id, d.nr_mag, -sum(p.ilosc) from p, d group by 1, 2 " +
                "on conflict (art_id, nr_mag) do update set stan = stan_magazynowy.stan + excluded.stan), k as (insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, " +
                "uzyt_id) select dokmag_id, 'WZD', @p4, filia_id, @p3 from d where @p5 = 'T') select rodzaj || ' ' || numer from d",
                originalWzD, positionReg, positionArt, userId, stacja, wydrukFizyczny ?? "", filiaId);
        }
    }
}
