using System.Data;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Pozycje dokumentów sprzedaży i magazynowych oraz pozycje oczekujące.
    /// </summary>
    public class SVPozycje
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Pozycje oczekujące, zwrotów i MM

        /// <summary>
        /// Ilość pozycji dostawy p przyjęta już na nieanulowane PZ (pozycje PZ wskazujące na nią przez pozmag_id_zrodlo).
        /// </summary>
        private const string Przyjeto = "coalesce((select sum(z.ilosc) from dokmag_pozycja z join dokument_magazynowy r using (dokmag_id) " +
            "where z.pozmag_id_zrodlo = p.pozmag_id and r.rodzaj = 'PZ' and r.status <> 'A'), 0)";

        /// <summary>
        /// Pozycje dokumentów zwrotu do dostawcy (WZD) p z artykułem a, pozycją PZ źródła zp i jej dokumentem z.
        /// </summary>
        private const string Zwroty = "from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) join artykul a using (art_id) " +
            "left join dokmag_pozycja zp on zp.pozmag_id = p.pozmag_id_zrodlo left join dokument_magazynowy z on z.dokmag_id = zp.dokmag_id where d.rodzaj = 'WZD' and ";

        /// <summary>
        /// Ładuje pozycje dostawcy które nie zostały jeszcze przypisane do żadnego PZ-tu (pozycje oczekujące filii bez pozmag_id).
        /// </summary>
        public DataTable ZaladujPozycjeOczekujace(int kontr_id, int filia_id)
        {
            return _polaczenie.ZwrocTabele("select o.*, a.prefiks, a.nazwa from pozycja_oczekujaca o left join artykul a using (art_id) " +
                "where o.kontr_id = @p0 and o.filia_id = @p1 and o.pozmag_id is null order by o.poz_id", kontr_id, filia_id);
        }

        /// <summary>
        /// Pozycje dokumentu dostawy dok_id: PZD (bez tylkoPzd także PZ) dostawy komisowej (komis) albo zwykłej, z ilością przyjętą
        /// już na PZ (przyjeto) i pozostałą; poz_id_dost: tylko ta pozycja (0: wszystkie).
        /// </summary>
        public DataTable ZwrocPozycjeDokumentuDostawy(int dok_id, int poz_id_dost, bool komis, bool tylkoPzd)
        {
            return _polaczenie.ZwrocTabele("select p.*, a.prefiks, a.indeks, a.nazwa, d.rodzaj, d.numer, x.przyjeto, p.ilosc - x.przyjeto as pozostalo " +
                "from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) join artykul a using (art_id), lateral (select " + Przyjeto + " as przyjeto) x " +
                "where d.dokmag_id = @p0 and @p1 in (0, p.pozmag_id) and d.komisowa = case when @p2 then 'T' else 'N' end " +
                "and (d.rodzaj = 'PZD' or d.rodzaj = 'PZ' and not @p3) order by p.pozmag_id", dok_id, poz_id_dost, komis, tylkoPzd);
        }

        /// <summary>
        /// Zwraca ilość artykułu pozycji oczekującej pozId w dostawach: pozostałą do przyjęcia na PZ z nieanulowanych PZD jej dostawcy w jej filii.
        /// </summary>
        public int SprawdzIloscWDostawie(int pozId)
        {
            return (int)_polaczenie.ZwrocWartosc("select coalesce(sum(p.ilosc - " + Przyjeto + "), 0)::int from pozycja_oczekujaca o " +
                "join dokument_magazynowy d on d.kontr_id = o.kontr_id and d.filia_id = o.filia_id and d.rodzaj = 'PZD' and d.status <> 'A' " +
                "join dokmag_pozycja p on p.dokmag_id = d.dokmag_id and p.art_id = o.art_id where o.poz_id = @p0", pozId);
        }

        /// <summary>
        /// Ustawia docelowo (rodzaj) i zmieniającego pozycjom lista_poz (pozmag_id) dokumentu magazynowego dok_id; false, gdy żadnej na nim nie ma.
        /// </summary>
        public bool ZmienDocelowoPozycji(string[] lista_poz, int dok_id, string rodzaj, int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie("update dokmag_pozycja set docelowo = @p2, zmienil = @p3 where dokmag_id = @p1 and pozmag_id = any(@p0::int[])",
                lista_poz ?? new string[0], dok_id, rodzaj, uzyt_id) > 0;
        }

        /// <summary>
        /// Usuwa pozycję oczekującą jeszcze nieprzyjętą na PZ; false, gdy jej nie ma albo już ją przyjęto.
        /// </summary>
        public bool UsunPozycjeOczekujaca(int poz_id, int uzyt_id, int sposob_podsumowania, int filia_id)
        {
            return _polaczenie.WykonajPolecenie("delete from pozycja_oczekujaca where poz_id = @p0 and pozmag_id is null", poz_id) > 0;
        }

        /// <summary>
        /// Pozycje PZ dokmag_id, na których zostaje towar ponad przypisane do nich pozycje oczekujące (przypisano), z ilością pozostałą.
        /// </summary>
        public DataTable ZwrocPozycjePozostaleNaPZ(int dokmag_id)
        {
            return _polaczenie.ZwrocTabele("select *, ilosc - przypisano as pozostalo from (select p.*, a.prefiks, a.indeks, a.nazwa, coalesce((select sum(o.ilosc) " +
                "from pozycja_oczekujaca o where o.pozmag_id = p.pozmag_id), 0) as przypisano from dokmag_pozycja p join artykul a using (art_id) " +
                "where p.dokmag_id = @p0) x where ilosc > przypisano order by pozmag_id", dokmag_id);
        }

        /// <summary>
        /// Zwraca pozycje dokumentu zwrotu do dostawcy (WZD) z pozycją PZ, z której towar wraca (numer_pz, data_pz, cena_pz).
        /// </summary>
        public DataTable ZwrocPozycjeDokumentuZwrotu(int dok_id)
        {
            return _polaczenie.ZwrocTabele("select p.*, a.prefiks, a.indeks, a.nazwa, z.numer as numer_pz, z.data as data_pz, zp.cena as cena_pz " + Zwroty +
                "d.dokmag_id = @p0 order by p.pozmag_id", dok_id);
        }

        /// <summary>
        /// Pozycje nieanulowanych dokumentów zwrotu (WZD) dok_id do utworzenia ZD: ilość zsumowana na dostawcę, artykuł i pozycję PZ źródła,
        /// z ceną PZ (bez źródła: ceną zwrotu) i pozycjami WZD ("pozmag_id,…").
        /// </summary>
        public DataTable ZwrocPozycjeDokumentuZwrotuTowrzenieZD(int[] dok_id)
        {
            return _polaczenie.ZwrocTabele("select d.kontr_id, p.art_id, a.prefiks, a.indeks, a.nazwa, p.pozmag_id_zrodlo, z.numer as numer_pz, coalesce(zp.cena, p.cena) as cena, " +
                "sum(p.ilosc) as ilosc, string_agg(p.pozmag_id::text, ',' order by p.pozmag_id) as pozycje " + Zwroty + "d.dokmag_id = any(@p0) and d.status <> 'A' " +
                "group by 1, 2, 3, 4, 5, 6, 7, 8 order by 1, 2, 6", dok_id ?? new int[0]);
        }

        /// <summary>
        /// Dopisuje pozycję do MM w przygotowaniu doksp_id; zwraca jej poz_id, "" gdy nie ma takiego MM albo stan artykułu
        /// w magazynie nr_magazynu nie pokrywa jego ilości na MM.
        /// </summary>
        public string StworzPozycjeMM(int doksp_id, int art_id, int nr_magazynu, decimal ilosc, decimal cena, int nr_stawki_vat, int uzyt_id, int sposob_podsumowania)
        {
            int poz_id = 0;
            return EdytujPozycjeMM(doksp_id, ref poz_id, art_id, nr_magazynu, 0, ilosc, cena, nr_stawki_vat, uzyt_id) ? poz_id.ToString() : "";
        }

        /// <summary>
        /// Zmienia pozycję poz_id MM w przygotowaniu doksp_id z ilości ilosc_przed na ilosc_po (poz_id 0: dopisuje ją i podaje jej poz_id).
        /// False, gdy nie ma takiego MM, pozycja ma już inną ilość niż ilosc_przed albo stan artykułu w magazynie nr_magazynu nie pokrywa jego ilości na MM.
        /// </summary>
        public bool EdytujPozycjeMM(int doksp_id, ref int poz_id, int art_id, int nr_magazynu, decimal ilosc_przed, decimal ilosc_po, decimal cena, int nr_stawki_vat, int uzyt_id)
        {
            int? id = (int?)_polaczenie.ZwrocWartosc("with d as (select dok_id from dokument where dok_id = @p0 and typ = 'MM' and w_przygotowaniu = 'T' " +
                "and (select coalesce(sum(stan), 0) from stan_magazynowy where art_id = @p2 and nr_mag = @p3) >= @p5 + (select coalesce(sum(ilosc), 0) " +
                "from dokument_pozycja where dok_id = @p0 and art_id = @p2 and poz_id <> @p1)), u as (update dokument_pozycja p set art_id = @p2, ilosc = @p5, " +
                "cena = @p6, nr_stawki = @p7 from d where p.dok_id = d.dok_id and p.poz_id = @p1 and p.ilosc = @p4 returning p.poz_id), " +
                "i as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki) select dok_id, @p2, @p5, @p6, @p7 from d where @p1 = 0 returning poz_id) " +
                "select poz_id from u union all select poz_id from i", doksp_id, poz_id, art_id, nr_magazynu, ilosc_przed, ilosc_po, cena, nr_stawki_vat);
            poz_id = id ?? poz_id;
            return id != null;
        }

        /// <summary>
        /// Usuwa pozycje listaPozycji (poz_id) dokumentów MM w przygotowaniu; false, gdy żadnej takiej nie było.
        /// </summary>
        public bool UsunPozycjeMM(string[] listaPozycji, int nr_magazynu)
        {
            return _polaczenie.WykonajPolecenie("delete from dokument_pozycja p using dokument d where d.dok_id = p.dok_id and d.typ = 'MM' " +
                "and d.w_przygotowaniu = 'T' and p.poz_id = any(@p0::int[])", (object)listaPozycji ?? new string[0]) > 0;
        }

        #endregion
    }
}
