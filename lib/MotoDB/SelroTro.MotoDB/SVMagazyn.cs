using System.Data;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Magazyn: magazyny, dane magazynowe artykułów, wydania, przyjęcia, protokoły zwrotu i lokalizacje.
    /// </summary>
    public class SVMagazyn
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Protokoły zwrotu

        /// <summary>
        /// Ile artykułu kontrahent może jeszcze zwrócić w filii: kupione na dokumentach sprzedaży (bez korekt) minus ilości
        /// z jego protokołów zwrotu (funkcja ilosc_do_zwrotu).
        /// </summary>
        public decimal ZwrocIloscMozliwaDoZwrotu(int art_id, int kontr_id, int filia_id)
        {
            return (decimal)_polaczenie.ZwrocWartosc("select ilosc_do_zwrotu(@p0, @p1, @p2)", art_id, kontr_id, filia_id);
        }

        public int UtworzProtokulZwrotu(int kontr_id, int uzyt_id, int filia_id)
        {
            return (int)_polaczenie.ZwrocWartosc("insert into zwrot (kontr_id, uzyt_id, filia_id) values (@p0, @p1, @p2) returning zwrot_id",
                kontr_id, uzyt_id, filia_id);
        }

        /// <summary>
        /// Nowa pozycja protokołu; -1, gdy ilość przekracza to, co kontrahent może jeszcze zwrócić.
        /// </summary>
        public int DodajPozycjeDoZwrotu(int art_id, int zwrot_id, decimal ilosc)
        {
            return (int?)_polaczenie.ZwrocWartosc("insert into zwrot_pozycja (zwrot_id, art_id, ilosc) select zwrot_id, @p0, @p2 from zwrot " +
                "where zwrot_id = @p1 and @p2 <= ilosc_do_zwrotu(@p0, kontr_id, filia_id) returning pozzwr_id", art_id, zwrot_id, ilosc) ?? -1;
        }

        public bool UsunProtokulZwrotu(int zwrot_id)
        {
            return _polaczenie.WykonajPolecenie("delete from zwrot where zwrot_id = @p0", zwrot_id) > 0;
        }

        public bool UstawStatusProtokoluZwrotu(int status, int zwrot_id)
        {
            return _polaczenie.WykonajPolecenie("update zwrot set status = @p0 where zwrot_id = @p1", status, zwrot_id) > 0;
        }

        /// <summary>
        /// Nowa ilość pozycji; false, gdy zwiększenie przekracza to, co kontrahent może jeszcze zwrócić.
        /// </summary>
        public bool EdytujPozycjeZwrotu(int pozzwr_id, decimal ilosc)
        {
            return _polaczenie.WykonajPolecenie("update zwrot_pozycja z set ilosc = @p1 from zwrot r where z.pozzwr_id = @p0 " +
                "and r.zwrot_id = z.zwrot_id and @p1 - z.ilosc <= ilosc_do_zwrotu(z.art_id, r.kontr_id, r.filia_id)", pozzwr_id, ilosc) > 0;
        }

        public bool UsunPozycjeZwrotu(int pozzwr_id)
        {
            return _polaczenie.WykonajPolecenie("delete from zwrot_pozycja where pozzwr_id = @p0", pozzwr_id) > 0;
        }

        /// <summary>
        /// Nagłówek protokołu filii z kontrahentem.
        /// </summary>
        public DataTable ZwrocSzczegolyProtokoluZwrotu(int zwrot_id, int filiaId)
        {
            return _polaczenie.ZwrocTabele("select r.*, k.skrot, k.nazwa, k.nip from zwrot r join kontrahent k using (kontr_id) " +
                "where r.zwrot_id = @p0 and r.filia_id = @p1", zwrot_id, filiaId);
        }

        public DataTable ZwrocPozycjieProtokoluZwrotu(int zwrot_id)
        {
            return _polaczenie.ZwrocTabele("select z.*, a.prefiks, a.indeks, a.nazwa from zwrot_pozycja z join artykul a using (art_id) " +
                "where z.zwrot_id = @p0 order by z.pozzwr_id", zwrot_id);
        }

        /// <summary>
        /// Pozycje artykułu na dokumentach sprzedaży kontrahenta, z korektami (dok_id_korygowany), od najnowszych.
        /// </summary>
        public DataTable ZwrocDokumentyPozycjiDoZwrotu(int art_id, int kontr_id)
        {
            return _polaczenie.ZwrocTabele("select d.dok_id, d.nr_dokumentu, d.typ, d.data, d.filia_id, d.dok_id_korygowany, p.poz_id, p.ilosc, p.cena " +
                "from dokument d join dokument_pozycja p using (dok_id) where p.art_id = @p0 and d.kontr_id = @p1 order by d.data desc, p.poz_id desc",
                art_id, kontr_id);
        }

        /// <summary>
        /// Wiąże pozycję zwrotu z pozycją korekty (ilość korekty, mag_sp: korekta na magazynie sprzedaży).
        /// </summary>
        public void PrzypiszKorekteDoZwrotu(int pozzwr_id, int pozkor_id, decimal ilosc, bool mag_sp)
        {
            _polaczenie.WykonajPolecenie("update zwrot_pozycja set pozkor_id = @p1, ilosc_kor = @p2, mag_sp = case when @p3 then 'T' else 'N' end " +
                "where pozzwr_id = @p0", pozzwr_id, pozkor_id, ilosc, mag_sp);
        }

        /// <summary>
        /// Przełącza status pozycji: 'N' otwarta ↔ 'T' rozliczona.
        /// </summary>
        public void ZmienStatusPozycjiZwrotu(int pozzwr_id)
        {
            _polaczenie.WykonajPolecenie("update zwrot_pozycja set status = case status when 'T' then 'N' else 'T' end where pozzwr_id = @p0", pozzwr_id);
        }

        #endregion
    }
}
