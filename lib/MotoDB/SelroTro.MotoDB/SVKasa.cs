using System;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Kasa.Models;
using SelroTro.MotoDB.Uzytkownik;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Kasa: raporty kasowe, kasy wewnętrzne, dokumenty kasowe KP/KW z pozycjami, przesunięcia, wydruki i raporty.
    /// </summary>
    public class SVKasa
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Przegląd, przesunięcia, wydruki i raportowanie

        /// <summary>
        /// Dokumenty kasowe z raportu, kasy wewnętrznej i raportu wewnętrznego (0 - bez filtra: @p0, @p1, @p2).
        /// </summary>
        private const string Dokumenty = " from dokument_kasowy d left join raport_kasowy_wew w on w.rapwew_id = d.rapwew_id" +
            " left join kasa_wew kw on kw.kasawew_id = w.kasawew_id left join uzytkownik u on u.uzyt_id = d.uzyt_id" +
            " where (@p0 = 0 or d.rap_id = @p0) and (@p1 = 0 or w.kasawew_id = @p1) and (@p2 = 0 or d.rapwew_id = @p2)";

        /// <summary>
        /// Przeglądarka dokumentów kasowych z wartością (suma pozycji nieusuniętych); puste listy wystawiających i kas nie filtrują.
        /// </summary>
        public DataTable ZwrocDokumentyKasowe(int rap_id, int kasawew_id, int rapwew_id, int[] wystawil_ids, int[] kasa_ids)
        {
            DataTable t = _polaczenie.ZwrocTabele("select d.dok_id, d.dok_nr, d.rodzaj, d.status, d.data, d.rap_id, d.rapwew_id, w.kasawew_id, kw.nazwa kasa," +
                " d.kontr_id, k.nazwa kontrahent, d.uzyt_id, u.login wystawil, d.uwagi, d.usuniety, (select coalesce(sum(p.wartosc), 0)" +
                " from dokument_kasowy_pozycja p where p.dok_id = d.dok_id and p.usunieta = 'N') wartosc" +
                Dokumenty.Replace(" where", " left join kontrahent k on k.kontr_id = d.kontr_id where") +
                " and (cardinality(@p3) = 0 or d.uzyt_id = any(@p3)) and (cardinality(@p4) = 0 or w.kasawew_id = any(@p4)) order by d.dok_id",
                rap_id, kasawew_id, rapwew_id, wystawil_ids ?? new int[0], kasa_ids ?? new int[0]);
            t.TableName = "DokumentyKasowe";
            return t;
        }

        /// <summary>
        /// Użytkownicy, którzy wystawili dokumenty kasowe z przeglądanego zakresu.
        /// </summary>
        public UserDBO[] GetUsersForGivenCashDocument(int reportId, int internalCashRegisterId, int internalReportId)
        {
            return _polaczenie.ZwrocTabele("select distinct u.uzyt_id, coalesce(u.imie || ' ' || u.nazwisko, u.login)" + Dokumenty + " and u.uzyt_id is not null order by 1",
                reportId, internalCashRegisterId, internalReportId).Rows.Cast<DataRow>()
                .Select(r => new UserDBO { Id = (int)r[0], Name = (string)r[1] }).ToArray();
        }

        /// <summary>
        /// Kasy wewnętrzne dokumentów kasowych z przeglądanego zakresu.
        /// </summary>
        public CashRegisterDBO[] GetCashRegistersForGivenCashDocument(int reportId, int internalCashRegisterId, int internalReportId)
        {
            return _polaczenie.ZwrocTabele("select distinct kw.kasawew_id, kw.nazwa" + Dokumenty + " and kw.kasawew_id is not null order by 1",
                reportId, internalCashRegisterId, internalReportId).Rows.Cast<DataRow>()
                .Select(r => new CashRegisterDBO { Id = (int)r[0], Name = (string)r[1] }).ToArray();
        }

        /// <summary>
        /// Przesunięcie środków między raportami wewnętrznymi w jednej transakcji: KW z pozycją w raporcie źródłowym
        /// i KP z pozycją w docelowym (KP.dokid_old = id KW). Zwraca {błąd, id KW}; błąd, gdy któryś raport nie jest otwarty.
        /// </summary>
        public string[] StworzDokumentPrzesunieciaKasowego(int rap_id, int uzyt_id, int filia_id, int rapwew_id_zr, int rapwew_id_doc, string opis, decimal wartosc, string pc)
        {
            try
            {
                return _polaczenie.WykonajWTransakcji(t =>
                {
                    if (Convert.ToInt32(t.ZwrocWartosc("select count(*) from raport_kasowy_wew where rapwew_id in (@p0, @p1) and stan = 'O'", rapwew_id_zr, rapwew_id_doc)) != 2)
                        return new[] { "Raporty wewnętrzne muszą być różne i otwarte", "" };
                    int kw = 0;
                    foreach (var (rodzaj, rapwew) in new[] { ("W", rapwew_id_zr), ("P", rapwew_id_doc) })
                    {
                        int id = (int)t.ZwrocWartosc("with d as (insert into dokument_kasowy (dok_nr, rap_id, rapwew_id, rodzaj, status, uzyt_id, filia_id, uwagi, dokid_old)" +
                            " values (nastepny_numer('K' || @p3, @p2), @p0, @p4, @p3, 'Z', @p1, @p2, @p5, nullif(@p7, 0)) returning dok_id)" +
                            " insert into dokument_kasowy_pozycja (dok_id, poz_nr, opis, wartosc, uzyt_id) select dok_id, 1, @p5, @p6, @p1 from d returning dok_id",
                            rap_id, uzyt_id, filia_id, rodzaj, rapwew, opis, wartosc, kw);
                        kw = kw == 0 ? id : kw;
                    }
                    return new[] { "", kw.ToString() };
                });
            }
            catch (Exception ex)
            {
                return new[] { ex.Message, "" };
            }
        }

        /// <summary>
        /// Zapisuje protokół przekazania środków między raportami (przy zmianie kontrahenta).
        /// </summary>
        public void ZapiszProtokolRaportowy(int rap_zrodlo_id, int rap_docelowo_id, int uzyt_id, decimal wartosc, int filia_id, string pc)
        {
            _polaczenie.WykonajPolecenie("insert into protokol_raportowy (rap_zrodlo_id, rap_docelowo_id, uzyt_id, wartosc, filia_id, pc) values (@p0, @p1, @p2, @p3, @p4, @p5)",
                rap_zrodlo_id, rap_docelowo_id, uzyt_id, wartosc, filia_id, pc);
        }

        /// <summary>
        /// Zlecenie wydruku raportu kasowego (rodzaj 'RK') w kolejce wydruku; false, gdy raportu nie ma.
        /// </summary>
        public bool DrukujRaportKasowy(int rap_id, int uzyt_id, int filia_id, string stacja)
        {
            return _polaczenie.WykonajPolecenie("insert into kolejka_wydruku (dok_id, rodzaj, uzyt_id, filia_id, stacja) select rap_id, 'RK', @p1, @p2, @p3" +
                " from raport_kasowy where rap_id = @p0", rap_id, uzyt_id, filia_id, stacja) == 1;
        }

        /// <summary>
        /// Zlecenie wydruku (albo PDF) dokumentu kasowego jako 'KP'/'KW'; false, gdy nie ma nieusuniętego dokumentu tego rodzaju.
        /// </summary>
        public bool WydrukujDokumentKasowy(int dok_id, char rodzaj, int uzyt_id, string stacja, int filia_id, bool pdf)
        {
            return _polaczenie.WykonajPolecenie("insert into kolejka_wydruku (dok_id, rodzaj, uzyt_id, stacja, filia_id, pdf) select dok_id, 'K' || rodzaj, @p2, @p3, @p4, @p5" +
                " from dokument_kasowy where dok_id = @p0 and rodzaj = @p1 and usuniety = 'N'", dok_id, rodzaj.ToString(), uzyt_id, stacja, filia_id, pdf ? "T" : "N") == 1;
        }

        /// <summary>
        /// Raporty kasowe otwarte w zakresie dat (raport i kasa: 0 - wszystkie) z sumami KP (przychod) i KW (rozchod).
        /// </summary>
        public DataTable ZwrocRaportyKasoweEksport(int rap_id, int kasa_id, DateTime dataOd, DateTime dataDo)
        {
            DataTable t = _polaczenie.ZwrocTabele("select r.rap_id, r.nr_kasy, r.filia_id, r.uzyt_id, r.stan, r.data_otw, r.data_zam," +
                " coalesce(sum(p.wartosc) filter (where d.rodzaj = 'P'), 0) przychod, coalesce(sum(p.wartosc) filter (where d.rodzaj = 'W'), 0) rozchod" +
                " from raport_kasowy r left join dokument_kasowy d on d.rap_id = r.rap_id and d.usuniety = 'N'" +
                " left join dokument_kasowy_pozycja p on p.dok_id = d.dok_id and p.usunieta = 'N'" +
                " where (@p0 = 0 or r.rap_id = @p0) and (@p1 = 0 or r.nr_kasy = @p1) and r.data_otw::date between @p2 and @p3 group by r.rap_id order by r.rap_id",
                rap_id, kasa_id, dataOd.Date, dataDo.Date);
            t.TableName = "RaportyKasowe";
            return t;
        }

        /// <summary>
        /// Skasowane spłaty: usunięte pozycje (albo pozycje usuniętych dokumentów) kasowe płacące dokumenty sprzedaży, z dni data_od..data_do filii (0 - wszystkie).
        /// </summary>
        public DataTable RaportSkasowaneSplaty(DateTime data_od, DateTime data_do, int filia_id)
        {
            DataTable t = _polaczenie.ZwrocTabele("select p.poz_id, d.dok_id, d.dok_nr, d.rodzaj, d.data, d.filia_id, d.kontr_id, k.nazwa kontrahent, p.opis, p.wartosc," +
                " p.doksp_id, s.nr_dokumentu, coalesce(d.zmienil, d.uzyt_id) uzyt_id from dokument_kasowy_pozycja p join dokument_kasowy d on d.dok_id = p.dok_id" +
                " left join kontrahent k on k.kontr_id = d.kontr_id left join dokument s on s.dok_id = p.doksp_id" +
                " where p.doksp_id is not null and 'T' in (p.usunieta, d.usuniety) and d.data::date between @p0 and @p1 and (@p2 = 0 or d.filia_id = @p2) order by p.poz_id",
                data_od.Date, data_do.Date, filia_id);
            t.TableName = "SkasowaneSplaty";
            return t;
        }
        #endregion
    }
}
