using System;
using System.Data;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Kolejka wydruków (kolejka_wydruku), którą opróżnia program drukujący; status: 'N' nowy, 'W' wydrukowany,
    /// 'B' błąd wydruku, 'P' błąd drukarki. Zmiany użytkowników w kolejce trafiają do kolejka_wydruku_zmiana.
    /// </summary>
    public class SVKontrolaWydruku
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        private const string WDniach = "czas::date between @p0::date and @p1::date";

        public DataTable ZwrocLogiWydruku(DateTime dataOd, DateTime dataDo)
        {
            return _polaczenie.ZwrocTabele("select * from kolejka_wydruku where " + WDniach + " order by druk_id", dataOd, dataDo);
        }

        /// <summary>
        /// Niewydrukowane zlecenia filii: BledneDrukowanie - błędy wydruku, BledyPrinterow - błędy drukarki, Wszystko - wszystko
        /// niewydrukowane (także oczekujące); inna wartość nie zwraca nic.
        /// </summary>
        public DataTable ZwrocBledyWydruku(DateTime dataOd, DateTime dataDo, string coPobrac, int filiaId)
        {
            return _polaczenie.ZwrocTabele("select * from kolejka_wydruku where " + WDniach + " and filia_id = @p3 and case @p2 " +
                "when 'BledneDrukowanie' then status = 'B' when 'BledyPrinterow' then status = 'P' when 'Wszystko' then status <> 'W' else false end order by druk_id",
                dataOd, dataDo, coPobrac, filiaId);
        }

        /// <summary>
        /// Wykonuje SQL przysłany przez klienta tak, jak jest, i zapisuje go jako zmianę użytkownika.
        /// </summary>
        public void PrzeniesDoDruku(string sql, int uzyt_id)
        {
            _polaczenie.WykonajPolecenie(sql);
            _polaczenie.WykonajPolecenie("insert into kolejka_wydruku_zmiana (uzyt_id, operacja, opis) values (@p0, 'S', @p1)", uzyt_id, sql);
        }

        /// <summary>
        /// Ustawia zleceniu status i drukarkę, kasując błąd; przy czyLogowac zapisuje zmianę użytkownika.
        /// </summary>
        public void PonownieDrukuj(int druk_id, int uzyt_id, string status, bool czyLogowac, string drukarka)
        {
            _polaczenie.WykonajPolecenie("with z as (update kolejka_wydruku set status = @p2, drukarka = @p3, blad = null where druk_id = @p0 returning druk_id) " +
                "insert into kolejka_wydruku_zmiana (druk_id, uzyt_id, operacja, opis) select druk_id, @p1, 'P', @p2 || ' ' || @p3 from z where @p4",
                druk_id, uzyt_id, status, drukarka, czyLogowac);
        }

        public void UsunZKolejki(int druk_id, int uzyt_id)
        {
            _polaczenie.WykonajPolecenie("with u as (delete from kolejka_wydruku where druk_id = @p0 returning druk_id) " +
                "insert into kolejka_wydruku_zmiana (druk_id, uzyt_id, operacja) select druk_id, @p1, 'U' from u", druk_id, uzyt_id);
        }

        /// <summary>
        /// Najmniejszy i największy numer zlecenia z podanych dni (do pobierania fragmentami); false i -1, gdy nie ma żadnego.
        /// </summary>
        public bool ZwrocMinMaxID(DateTime dataOd, DateTime dataDo, out int Min_ID, out int Max_ID)
        {
            DataRow w = _polaczenie.ZwrocTabele("select coalesce(min(druk_id), -1), coalesce(max(druk_id), -1) from kolejka_wydruku where " + WDniach, dataOd, dataDo).Rows[0];
            Min_ID = (int)w[0];
            Max_ID = (int)w[1];
            return Min_ID > 0;
        }

        /// <summary>
        /// Zlecenia filii z okna numerów i dni, tylko rodzajów dokumentów wymienionych w PrawoDoDok (np. "FA,WZ,KP").
        /// </summary>
        public DataTable PobierzDaneFragment(int Min_ID, int Max_ID, string PrawoDoDok, DateTime dataOd, DateTime dataDo, int filiaId)
        {
            return _polaczenie.ZwrocTabele("select * from kolejka_wydruku where druk_id between @p2 and @p3 and " + WDniach +
                " and rodzaj = any(string_to_array(@p4, ',')) and filia_id = @p5 order by druk_id", dataOd, dataDo, Min_ID, Max_ID, PrawoDoDok, filiaId);
        }
    }
}
