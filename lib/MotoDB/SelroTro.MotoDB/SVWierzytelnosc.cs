using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Import;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Dto.Payment;
using SelroTro.Raporty.Models;

namespace SelroTro.MotoDB
{
    public class SVWierzytelnosc
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Niezapłacone wierzytelności kontrahentów; obsluga_id i sposob_plat zawężają wynik, gdy są dodatnie.
        /// </summary>
        public DataTable ZwrocWierzytelnosciKontrahenta(int[] kontr_id, int obsluga_id, int sposob_plat)
        {
            return _polaczenie.ZwrocTabele(
                "select w.*, w.kwota - w.zaplacono as pozostalo, current_date - w.termin_platnosci as dni_po_terminie, k.skrot " +
                "from wierzytelnosc w join kontrahent k on k.kontr_id = w.kontr_id where w.kontr_id = any(@p0) and w.kwota > w.zaplacono " +
                "and (@p1 <= 0 or k.obsluga_id = @p1) and (@p2 <= 0 or w.sposob_plat_id = @p2) order by w.termin_platnosci",
                kontr_id, obsluga_id, sposob_plat);
        }

        /// <summary>
        /// Stan spłaty wierzytelności w SQL-u: 'T' spłacona, 'C' częściowo, 'N' nie.
        /// </summary>
        private const string Splacona = "case when w.zaplacono >= w.kwota then 'T' when w.zaplacono > 0 then 'C' else 'N' end";

        /// <summary>
        /// Kolumny, po których można sortować stronę, z ich typem w SQL-u.
        /// </summary>
        private static readonly Dictionary<string, string> _kolumnySortu = new Dictionary<string, string>
        {
            { "wierz_id", "int" }, { "nr_dokumentu", "text" }, { "skrot", "text" }, { "kwota", "numeric" }, { "termin_platnosci", "date" }, { "data", "date" }
        };

        /// <summary>
        /// Strona wierzytelności (najwyżej ile) po wierzytelności wierz_id o wartości sortowania wart_sort (dol_gora: dalej w dół listy, inaczej
        /// strona przed nią; ostatnia: koniec listy). typ 'W' to wierzytelności z WZ, 'F' pozostałe; splacona 'T'/'N'; dataOd/dataDo (rrrr-mm-dd)
        /// dotyczą daty wierzytelności. Wiersz: wierz_id;nr_dokumentu;skrot;kwota;zaplacono;termin_platnosci;splacona;numer_przewozowy.
        /// </summary>
        public string[] ZwrocWierzytelnosciStrona(int wierz_id, string poleSort, string wart_sort, bool dol_gora, char typ, int ile, int kontr_id, char splacona,
            bool przeterminowane, int[] filia_id, bool splacone_czesciowe, int sposob_plat, bool ostatnia, string filtr, string dataOd, string dataDo)
        {
            string typSortu;
            if (poleSort == null || !_kolumnySortu.TryGetValue(poleSort, out typSortu))
            {
                poleSort = "wierz_id";
                typSortu = "int";
            }
            bool wstecz = ostatnia || (!dol_gora && wierz_id > 0);
            return (string[])_polaczenie.ZwrocWartosc(string.Format(
                "select coalesce(array_agg(concat_ws(';', wierz_id, nr_dokumentu, skrot, kwota, zaplacono, termin_platnosci, splacona, numer_przewozowy) " +
                "order by {0}, wierz_id), '{{}}') from (select * from (select w.*, k.skrot, " + Splacona + " as splacona from wierzytelnosc w " +
                "join kontrahent k on k.kontr_id = w.kontr_id) v where (@p0 <= 0 or @p12 or ({0}, wierz_id) {1} (@p1::{2}, @p0)) " +
                "and (@p3 not in ('W', 'F') or wz = case @p3 when 'W' then 'T' else 'N' end) and (@p4 <= 0 or kontr_id = @p4) " +
                "and (@p5 not in ('T', 'N') or splacona = @p5) and (not @p6 or (splacona <> 'T' and termin_platnosci < current_date)) " +
                "and (cardinality(@p7) = 0 or filia_id = any(@p7)) and (not @p8 or splacona = 'C') and (@p9 <= 0 or sposob_plat_id = @p9) " +
                "and (coalesce(@p10, '') = '' or nr_dokumentu ilike '%' || @p10 || '%' or skrot ilike '%' || @p10 || '%') " +
                "and coalesce(data >= nullif(@p13, '')::date, true) and coalesce(data <= nullif(@p14, '')::date, true) order by {0} {3}, wierz_id {3} limit @p11) s",
                poleSort, dol_gora ? ">" : "<", typSortu, wstecz ? "desc" : ""),
                wierz_id, wart_sort, dol_gora, typ, kontr_id, splacona, przeterminowane, filia_id ?? new int[0], splacone_czesciowe, sposob_plat, filtr, ile,
                ostatnia, dataOd, dataDo);
        }

        /// <summary>
        /// Spłaty wierzytelności od najstarszej.
        /// </summary>
        public DataTable ZwrocListeSplatWierzytelnosci(int wierz_id)
        {
            return ZwrocListeSplatWierzytelnosciCala(new[] { wierz_id });
        }

        public DataTable ZwrocListeSplatWierzytelnosciCala(int[] listaWierzId)
        {
            return _polaczenie.ZwrocTabele("select * from splata where wierz_id = any(@p0) order by wierz_id, data, splata_id", listaWierzId);
        }

        /// <summary>
        /// Nadpłata kontrahenta (0 gdy go nie ma).
        /// </summary>
        public decimal ZwrocNadplateKontrahenta(int KontrId)
        {
            return (decimal)(_polaczenie.ZwrocWartosc("select nadplata from kontrahent where kontr_id = @p0", KontrId) ?? 0m);
        }

        /// <summary>
        /// Wierzytelność dokumentu o numerze, 0 gdy jej nie ma.
        /// </summary>
        public int ZwrocWierzIdDlaDokumentu(string dokument)
        {
            return (int)_polaczenie.ZwrocWartosc("select coalesce(min(wierz_id), 0) from wierzytelnosc where nr_dokumentu = @p0", dokument);
        }

        /// <summary>
        /// Zapisuje spłatę i podnosi zaplacono o wart; spłata całkowita spłaca całą kwotę. false gdy nie ma wierzytelności.
        /// </summary>
        public bool ZapiszSplate(int wierz_id, decimal wart, decimal wartPLN, DateTime data, bool splata_calkowita, char import, int uzyt_id, int nrSposobPlatnosci)
        {
            return ZapiszSplateImport(wierz_id, wart, wartPLN, data, splata_calkowita, import, uzyt_id, nrSposobPlatnosci) != ' ';
        }

        /// <summary>
        /// Jak ZapiszSplate; zwraca stan spłaty wierzytelności po niej ('T', 'C', 'N'), ' ' gdy nie ma wierzytelności.
        /// </summary>
        public char ZapiszSplateImport(int wierz_id, decimal wart, decimal wartPLN, DateTime data, bool splata_calkowita, char import, int uzyt_id, int nrSposobPlatnosci = 0)
        {
            object stan = _polaczenie.ZwrocWartosc("with s as (insert into splata (wierz_id, kwota, kwota_pln, data, calkowita, import, uzyt_id, sposob_plat_id) " +
                "select wierz_id, @p1, @p2, @p3, case when @p4 then 'T' else 'N' end, case when @p5 = 'T' then 'T' else 'N' end, @p6, nullif(@p7, 0) " +
                "from wierzytelnosc where wierz_id = @p0 returning wierz_id) update wierzytelnosc w set zaplacono = case when @p4 then greatest(w.kwota, w.zaplacono + @p1) " +
                "else w.zaplacono + @p1 end from s where w.wierz_id = s.wierz_id returning " + Splacona,
                wierz_id, wart, wartPLN, data.Date, splata_calkowita, import.ToString(), uzyt_id, nrSposobPlatnosci);
            return stan == null ? ' ' : ((string)stan)[0];
        }

        /// <summary>
        /// typ 'N' ustawia nadpłatę kontrahenta na nadplata, inny ją o tyle zwiększa.
        /// </summary>
        public void AktualizujNadplateKontrahenta(int KontrId, decimal nadplata, char typ)
        {
            _polaczenie.WykonajPolecenie("update kontrahent set nadplata = case when @p2 = 'N' then 0 else nadplata end + @p1 where kontr_id = @p0", KontrId, nadplata, typ.ToString());
        }

        /// <summary>
        /// Dopisuje wpłatę do nadpłaty kontrahenta.
        /// </summary>
        public void ZapiszNadplateKontrahenta(int KontrId, decimal Wplacono)
        {
            AktualizujNadplateKontrahenta(KontrId, Wplacono, 'D');
        }

        /// <summary>
        /// Usuwa spłatę (zapisaną w splata_skasowana z uzyt_id usuwającego) i obniża zaplacono wierzytelności. splacona_wierz jest
        /// stanem po stronie klienta; stan liczy się z kwot.
        /// </summary>
        public bool UsunSplate(int splata_id, int wierz_id, char splacona_wierz, int uzyt_id)
        {
            return UsunSplaty("splata_id = @p0 and wierz_id = @p1", splata_id, wierz_id, uzyt_id) > 0;
        }

        /// <summary>
        /// Usuwa wszystkie spłaty wierzytelności bez śladu i zeruje jej zaplacono; false gdy nie ma wierzytelności.
        /// </summary>
        public bool UsunSplatyWierzytelnosci(int wierz_id)
        {
            return _polaczenie.WykonajPolecenie("with s as (delete from splata where wierz_id = @p0) update wierzytelnosc set zaplacono = 0 where wierz_id = @p0", wierz_id) > 0;
        }

        /// <summary>
        /// Usuwa wszystkie spłaty wierzytelności, zapisując je w splata_skasowana, i obniża zaplacono o ich sumę; false gdy nie było spłat.
        /// </summary>
        public bool UsunSplatyWierzytelnosciNew(int wierz_id)
        {
            return UsunSplaty("wierz_id = @p1", 0, wierz_id, 0) > 0;
        }

        /// <summary>
        /// Usuwa spłaty spełniające warunek (@p0 splata_id, @p1 wierz_id), zapisuje je w splata_skasowana (usunal @p2) i obniża zaplacono.
        /// </summary>
        private int UsunSplaty(string warunek, int splata_id, int wierz_id, int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie("with s as (delete from splata where " + warunek + " returning *), " +
                "k as (insert into splata_skasowana (splata_id, wierz_id, filia_id, kwota, kwota_pln, data, uzyt_id, usunal) select s.splata_id, s.wierz_id, " +
                "w.filia_id, s.kwota, s.kwota_pln, s.data, s.uzyt_id, nullif(@p2, 0) from s join wierzytelnosc w on w.wierz_id = s.wierz_id on conflict do nothing) " +
                "update wierzytelnosc w set zaplacono = greatest(w.zaplacono - x.suma, 0) from (select wierz_id, sum(kwota) as suma from s group by wierz_id) x " +
                "where w.wierz_id = x.wierz_id", splata_id, wierz_id, uzyt_id);
        }

        /// <summary>
        /// Rozliczenie wierzytelności dokumentu sprzedaży: kwota, zapłacono, pozostało, termin; null gdy jej nie ma.
        /// </summary>
        public string ZwrocInformacjeRozliczenie(int doksp_id)
        {
            return (string)_polaczenie.ZwrocWartosc("select format('Kwota: %s, zapłacono: %s, pozostało: %s, termin: %s', w.kwota, w.zaplacono, w.kwota - w.zaplacono, " +
                "w.termin_platnosci) from wierzytelnosc w join dokument d on d.kontr_id = w.kontr_id and d.nr_dokumentu = w.nr_dokumentu where d.dok_id = @p0", doksp_id);
        }

        /// <summary>
        /// Zapisuje numer listu przewozowego na wierzytelnościach; false gdy żadnej nie zmieniono.
        /// </summary>
        public bool ZapiszNumerPrzewozowy(int[] lista_wierz, string numer)
        {
            return _polaczenie.WykonajPolecenie("update wierzytelnosc set numer_przewozowy = @p1 where wierz_id = any(@p0)", lista_wierz ?? new int[0], numer) > 0;
        }

        /// <summary>
        /// Numer przewozowy wierzytelności dokumentu sprzedaży i jej id (wierz_id bez zmian i null, gdy jej nie ma).
        /// </summary>
        public string ZaladujNumerPrzewozowy(int doksp_id, ref int wierz_id)
        {
            DataRow w = _polaczenie.ZwrocTabele("select w.wierz_id, w.numer_przewozowy from wierzytelnosc w join dokument d on d.kontr_id = w.kontr_id " +
                "and d.nr_dokumentu = w.nr_dokumentu where d.dok_id = @p0", doksp_id).Rows.Cast<DataRow>().FirstOrDefault();
            if (w == null) return null;
            wierz_id = (int)w["wierz_id"];
            return w["numer_przewozowy"] as string;
        }

        /// <summary>
        /// Stan spłaty dokumentu o numerze: 'T', 'C' (częściowo), 'N'; pusty gdy nie ma wierzytelności.
        /// </summary>
        public string SprawdzCzySplacone(string nr_dok)
        {
            return (string)_polaczenie.ZwrocWartosc("select " + Splacona + " from wierzytelnosc w where nr_dokumentu = @p0 order by wierz_id limit 1", nr_dok) ?? "";
        }

        /// <summary>
        /// Niezapłacone kwoty kontrahentów (z przeterminowaną częścią i najdłuższym przeterminowaniem) według filtra, od największej.
        /// </summary>
        public List<RaportDebt> RaportDebt(RaportDebtDetalis raportDebtDetalis)
        {
            RaportDebtDetalis f = raportDebtDetalis ?? new RaportDebtDetalis();
            return _polaczenie.ZwrocTabele("select w.kontr_id, k.skrot, sum(w.kwota - w.zaplacono) as do_zaplaty, coalesce(sum(w.kwota - w.zaplacono) " +
                "filter (where w.termin_platnosci < current_date), 0) as przeterminowane, greatest(max(current_date - w.termin_platnosci), 0) as dni " +
                "from wierzytelnosc w join kontrahent k on k.kontr_id = w.kontr_id where w.kwota > w.zaplacono and (@p0 <= 0 or w.kontr_id = @p0) " +
                "and (@p1 <= 0 or w.filia_id = @p1) group by w.kontr_id, k.skrot having @p2 <= 0 or max(current_date - w.termin_platnosci) >= @p2 order by 3 desc",
                f.KontrId, f.FiliaId, f.MinDniPoTerminie).Rows.Cast<DataRow>().Select(r => new RaportDebt
                {
                    KontrId = (int)r["kontr_id"], Skrot = r["skrot"] as string, DoZaplaty = (decimal)r["do_zaplaty"],
                    Przeterminowane = (decimal)r["przeterminowane"], DniPoTerminie = (int)r["dni"]
                }).ToList();
        }

        #region WSMotoKlient: import spłat
        /// <summary>Spłaty importowane (import 'T') wierzytelności o numerach dokumentów; odpowiedź wymienia numery bez wierzytelności.</summary>
        public ImportPaymentsResponse ImportPayments(Payment[] payments) => new ImportPaymentsResponse { NotImported = payments
            .Where(p => ZapiszSplateImport(ZwrocWierzIdDlaDokumentu(p.DocumentNumber), p.Amount, p.Amount, p.Date, false, 'T', 0) == ' ').Select(p => p.DocumentNumber).ToArray() };
        #endregion
    }
}
