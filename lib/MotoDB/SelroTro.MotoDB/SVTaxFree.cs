using System;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Dokumenty Tax Free (taxfree) wystawiane do paragonów podróżnym (taxfree_kontrahent, dane paszportu); pozycja paragonu
    /// może być tylko na jednym dokumencie Tax Free (taxfree_pozycja). Rozliczony dokument nie daje się usunąć.
    /// </summary>
    public class SVTaxFree
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        private static readonly string Podrozny = Pola("nazwisko", "imie", "panstwo", "kod", "miasto", "ulica", "nr_paszportu");

        /// <summary>
        /// Wyrażenie SQL łączące kolumny w wiersz "a|b|…" (null jako pusty tekst).
        /// </summary>
        private static string Pola(params string[] kolumny)
        {
            return "concat(" + string.Join(", '|', ", kolumny) + ")";
        }

        private static readonly string Pozycja = Pola("p.poz_id", "a.prefiks || '.' || a.indeks", "a.nazwa", "p.ilosc", "p.cena", "s.procent");

        /// <summary>
        /// Dokumenty filii z okresu, rozliczone albo nie: "tf_id|numer|data_wystawienia|nr paragonu|nazwisko imie|nr_paszportu|wartosc|rozliczony".
        /// </summary>
        public string[] ZwrocDokumentyTaxFree(int filia_id, DateTime dataOd, DateTime dataDo, bool czyRozliczone)
        {
            return _polaczenie.ZwrocWiersze("select " + Pola("t.tf_id", "t.numer", "t.data_wystawienia", "d.nr_dokumentu", "concat_ws(' ', k.nazwisko, k.imie)", "k.nr_paszportu",
                "(select round(sum(p.ilosc * dp.cena), 2) from taxfree_pozycja p join dokument_pozycja dp using (poz_id) where p.tf_id = t.tf_id)", "t.rozliczony") +
                " from taxfree t join dokument d on d.dok_id = t.doksp_id left join taxfree_kontrahent k using (tf_kontr_id) " +
                "where t.filia_id = @p0 and t.data_wystawienia between @p1::date and @p2::date and (t.rozliczony = 'T') = @p3 order by t.tf_id",
                filia_id, dataOd, dataDo, czyRozliczone);
        }

        public void ZmienStatusRozliczenia(int taxfreeId, bool czyRozliczone)
        {
            _polaczenie.WykonajPolecenie("update taxfree set rozliczony = case when @p1 then 'T' else 'N' end where tf_id = @p0", taxfreeId, czyRozliczone);
        }

        /// <summary>
        /// Nagłówek: "tf_id|filia_id|numer|doksp_id|nr paragonu|data_wystawienia|tf_kontr_id|rozliczony|wydrukow"; null, gdy go nie ma.
        /// </summary>
        public string ZwrocWybranyDokumentTaxFree(int tf_id)
        {
            return (string)_polaczenie.ZwrocWartosc("select " + Pola("t.tf_id", "t.filia_id", "t.numer", "t.doksp_id", "d.nr_dokumentu", "t.data_wystawienia",
                "t.tf_kontr_id", "t.rozliczony", "t.wydrukow") + " from taxfree t join dokument d on d.dok_id = t.doksp_id where t.tf_id = @p0", tf_id);
        }

        /// <summary>
        /// Podróżny: "nazwisko|imie|panstwo|kod|miasto|ulica|nr_paszportu"; null, gdy go nie ma.
        /// </summary>
        public string ZaladujDaneKontrahenta(int tf_kontr_id)
        {
            return (string)_polaczenie.ZwrocWartosc("select " + Podrozny + " from taxfree_kontrahent where tf_kontr_id = @p0", tf_kontr_id);
        }

        /// <summary>
        /// Nowy podróżny (tf_kontr_id &lt;= 0) albo zmiana danych; false, gdy paszport ma już inny podróżny albo nie ma takiego podróżnego.
        /// </summary>
        public bool ZapisKontrahentaTaxFree(int tf_kontr_id, string nazwisko, string imie, string panstwo, string kod, string miasto, string ulica,
            string nr_paszportu, int uzyt_id, out int o_tf_kontr_id)
        {
            o_tf_kontr_id = Convert.ToInt32(_polaczenie.ZwrocWartosc(
                "with w as (select 1 where not exists (select 1 from taxfree_kontrahent where nr_paszportu = @p7 and tf_kontr_id <> @p0)), " +
                "n as (insert into taxfree_kontrahent (nazwisko, imie, panstwo, kod, miasto, ulica, nr_paszportu, uzyt_id) " +
                "select @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8 from w where @p0 <= 0 returning tf_kontr_id), " +
                "u as (update taxfree_kontrahent set (nazwisko, imie, panstwo, kod, miasto, ulica, nr_paszportu, uzyt_id) = (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8) " +
                "where tf_kontr_id = @p0 and exists (select 1 from w) returning tf_kontr_id) " +
                "select coalesce((select * from n), (select * from u), -1)", tf_kontr_id, nazwisko, imie, panstwo, kod, miasto, ulica, nr_paszportu, uzyt_id));
            return o_tf_kontr_id > 0;
        }

        /// <summary>
        /// Aktywni podróżni: "tf_kontr_id|nazwisko|imie|panstwo|kod|miasto|ulica|nr_paszportu".
        /// </summary>
        public string[] DajKontrahentowTaxFree()
        {
            return _polaczenie.ZwrocWiersze("select tf_kontr_id || '|' || " + Podrozny + " from taxfree_kontrahent where aktywny = 'T' order by nazwisko, imie, tf_kontr_id");
        }

        /// <summary>
        /// Pozycje paragonu: "poz_id|prefiks.indeks|nazwa|ilosc|cena|stawka VAT %|tf_id dokumentu Tax Free, na którym już jest (puste, gdy wolna)".
        /// </summary>
        public string[] DajPozycjeWybranegoParagonu(int doksp_id)
        {
            return _polaczenie.ZwrocWiersze("select " + Pola(Pozycja, "(select t.tf_id from taxfree_pozycja t where t.poz_id = p.poz_id)") + " from dokument_pozycja p join artykul a using (art_id) " +
                "left join stawka_vat s on s.nr_stawki = p.nr_stawki where p.dok_id = @p0 order by p.poz_id", doksp_id);
        }

        /// <summary>
        /// Pozycje dokumentu Tax Free: "poz_id|prefiks.indeks|nazwa|ilosc|cena|stawka VAT %".
        /// </summary>
        public string[] DajPozycjeWybranegoTaxFree(int tf_id)
        {
            return _polaczenie.ZwrocWiersze("select " + Pozycja.Replace("p.ilosc", "t.ilosc") +
                " from taxfree_pozycja t join dokument_pozycja p using (poz_id) join artykul a using (art_id) left join stawka_vat s on s.nr_stawki = p.nr_stawki " +
                "where t.tf_id = @p0 order by p.poz_id", tf_id);
        }

        /// <summary>
        /// Zapisuje dokument (tf_id &lt;= 0: nowy, numer pusty: kolejny z rejestru "TF") z pozycjami paragonu doksp_id "poz_id|ilosc" (inne pozycje pomija);
        /// zwraca tf_id, a 0, gdy nie ma dokumentu tf_id albo pozycje są już na innym dokumencie Tax Free (pozycjeUzyte, nic nie zapisuje).
        /// </summary>
        public int AktualizujTaxFree(int tf_id, int filia_id, string numer, int doksp_id, DateTime data_wystawienia, int tf_kontr_id, string[] pozycje,
            int uzyt_id, out int[] pozycjeUzyte)
        {
            int[] poz = pozycje.Select(p => int.Parse(p.Split('|')[0])).ToArray();
            decimal[] ilosci = pozycje.Select(p => decimal.Parse(p.Split('|')[1], System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            pozycjeUzyte = _polaczenie.ZwrocWiersze("select poz_id from taxfree_pozycja where poz_id = any(@p0) and tf_id <> @p1 order by poz_id", poz, tf_id)
                .Select(int.Parse).ToArray();
            if (pozycjeUzyte.Length > 0)
                return 0;
            return Convert.ToInt32(_polaczenie.ZwrocWartosc(
                "with n as (insert into taxfree (tf_id, filia_id, numer, doksp_id, data_wystawienia, tf_kontr_id, uzyt_id) " +
                "select i, @p1, coalesce(nullif(@p2, ''), nastepny_numer('TF', @p1)), @p3, @p4, @p5, @p6 from nextval('taxfree_tf_id_seq') i where @p0 <= 0 returning tf_id), " +
                "u as (update taxfree set (filia_id, numer, doksp_id, data_wystawienia, tf_kontr_id, uzyt_id) = (@p1, coalesce(nullif(@p2, ''), numer), @p3, @p4, @p5, @p6) " +
                "where tf_id = @p0 returning tf_id), t as (select * from n union all select * from u), " +
                "d as (delete from taxfree_pozycja where tf_id in (select * from t)), " +
                "p as (insert into taxfree_pozycja (tf_id, poz_id, ilosc) select t.tf_id, z.poz_id, z.ilosc from t, unnest(@p7, @p8) z(poz_id, ilosc) " +
                "join dokument_pozycja dp on dp.poz_id = z.poz_id and dp.dok_id = @p3) select coalesce((select * from t), 0)",
                tf_id, filia_id, numer, doksp_id, data_wystawienia, tf_kontr_id, uzyt_id, poz, ilosci));
        }

        /// <summary>
        /// Zlecenie wydruku dokumentu (rodzaj 'TF') w kolejce wydruków stanowiska stacja.
        /// </summary>
        public bool Drukuj_TaxFree(int tf_id, string stacja, int uzyt_id, int filia_id)
        {
            return _polaczenie.WykonajPolecenie("insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, uzyt_id) " +
                "select tf_id, 'TF', @p1, @p3, @p2 from taxfree where tf_id = @p0", tf_id, stacja, uzyt_id, filia_id) > 0;
        }

        /// <summary>
        /// Usuwa nierozliczony dokument z pozycjami.
        /// </summary>
        public bool UsunTaxFree(int tf_id)
        {
            return _polaczenie.WykonajPolecenie("delete from taxfree where tf_id = @p0 and rozliczony = 'N'", tf_id) > 0;
        }

        /// <summary>
        /// 1 usunięto, 0 podróżny ma dokumenty Tax Free, więc tylko przestaje być aktywny, -1 nie ma takiego podróżnego.
        /// </summary>
        public int UsunKontrahent(int tf_kontr_id, int uzyt_id)
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc(
                "with d as (delete from taxfree_kontrahent k where tf_kontr_id = @p0 and not exists (select 1 from taxfree t where t.tf_kontr_id = k.tf_kontr_id) returning 1), " +
                "u as (update taxfree_kontrahent set aktywny = 'N', uzyt_id = @p1 where tf_kontr_id = @p0 and not exists (select 1 from d) returning 0) " +
                "select coalesce((select * from d), (select * from u), -1)", tf_kontr_id, uzyt_id));
        }

        /// <summary>
        /// Odnotowuje wydruk: licznik wydrukow, kto i kiedy drukował.
        /// </summary>
        public void UstawDaneWydruku(int tfId, int uzytId)
        {
            _polaczenie.WykonajPolecenie("update taxfree set wydrukow = wydrukow + 1, uzyt_id_wydruku = @p1, data_wydruku = now() where tf_id = @p0", tfId, uzytId);
        }
    }
}
