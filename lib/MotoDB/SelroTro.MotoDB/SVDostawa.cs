using System;
using System.Data;
using System.Linq;
using SelroTro.MotoCls.Terminal;
using SelroTro.MotoDB.Dtos;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Dostawy od dostawców: dokumenty PZD i ich pozycje, przyjęcia na PZ, skanowanie, braki i plusy, zwroty do dostawców.
    /// </summary>
    public class SVDostawa
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Mapowanie symboli, dostawcy, przegląd dostaw

        /// <summary>
        /// Zapisuje symbole dostawcy kontrId artykułów (artykul_dostawca); pary już zapisane pomija.
        /// </summary>
        public void ZapiszMapowania(int kontrId, DostawcaArtMapDto[] mapowanie)
        {
            _polaczenie.WykonajPolecenie("insert into artykul_dostawca (art_id, kontr_id, symbol) select a, @p0, s from unnest(@p1, @p2) u (a, s) on conflict do nothing",
                kontrId, mapowanie.Select(m => m.ArtId).ToArray(), mapowanie.Select(m => m.Symbol).ToArray());
        }

        /// <summary>
        /// Dodaje artykułowi artId symbol dostawcy kontrId (gdy już jest: nic).
        /// </summary>
        public void ZapiszMapowaniePojedyncze(int kontrId, int artId, string symbol)
        {
            _polaczenie.WykonajPolecenie("insert into artykul_dostawca (art_id, kontr_id, symbol) values (@p1, @p0, @p2) on conflict do nothing", kontrId, artId, symbol);
        }

        /// <summary>
        /// Zastępuje symbole dostawcy kontrId artykułu artId jednym: symbol.
        /// </summary>
        public void AktualizujMapowaniePojedyncze(int kontrId, int artId, string symbol)
        {
            _polaczenie.WykonajWTransakcji(p => p.WykonajPolecenie("delete from artykul_dostawca where kontr_id = @p0 and art_id = @p1", kontrId, artId)
                + p.WykonajPolecenie("insert into artykul_dostawca (art_id, kontr_id, symbol) values (@p1, @p0, @p2)", kontrId, artId, symbol));
        }

        /// <summary>
        /// art_id artykułu o symbolu dostawcy kontrId (bez względu na wielkość liter) albo null.
        /// </summary>
        public string ZwrocArtykulNaPodstawieSymbolu(int kontrId, string symbol)
        {
            return _polaczenie.ZwrocWartosc("select min(art_id)::text from artykul_dostawca where kontr_id = @p0 and upper(symbol) = upper(@p1)", kontrId, symbol) as string;
        }

        /// <summary>
        /// Dostawcy internetowi filii (dostawca_online rodzaj 'I') z adresami usług i danymi logowania.
        /// </summary>
        public DataTable PobierzDostawcowInternetowych(int filia_id) => DostawcyOnline(filia_id, "I");

        /// <summary>
        /// Dostawcy filii pytani o stany i ceny (rodzaj 'S').
        /// </summary>
        public DataTable ZwrocDostawcowOnLineStanCeny(int filia_id) => DostawcyOnline(filia_id, "S");

        /// <summary>
        /// Dostawca MPF filii (rodzaj 'M').
        /// </summary>
        public DataTable ZwrocDostawceMpf(int filiaId) => DostawcyOnline(filiaId, "M");

        private DataTable DostawcyOnline(int filia_id, string rodzaj)
        {
            return _polaczenie.ZwrocTabele("select o.*, k.skrot, k.nazwa from dostawca_online o join kontrahent k using (kontr_id) " +
                "where o.filia_id = @p0 and o.rodzaj = @p1 order by k.skrot", filia_id, rodzaj);
        }

        /// <summary>
        /// Nieanulowane PZ kontrahenta w filii przyjęte bez dokumentu dostawy (żadna pozycja nie wskazuje pozycji PZD), z wartością.
        /// </summary>
        public DataTable ZwrocDokumentyPZKontrahneta(int kontr_id, int filia_id)
        {
            return _polaczenie.ZwrocTabele("select d.dokmag_id, d.numer, d.data, d.nr_mag, d.nr_fak_dostawcy, coalesce(sum(p.ilosc * p.cena), 0) as wartosc " +
                "from dokument_magazynowy d left join dokmag_pozycja p using (dokmag_id) where d.rodzaj = 'PZ' and d.kontr_id = @p0 and d.filia_id = @p1 " +
                "and d.status <> 'A' group by d.dokmag_id having count(p.pozmag_id_zrodlo) = 0 order by d.data, d.dokmag_id", kontr_id, filia_id);
        }

        /// <summary>
        /// Pozycje nieanulowanych PZ artykułu w magazynie, najnowsze najpierw.
        /// </summary>
        public DataTable ZwrocDostawyDlaArtykulu(int art_id, int nr_magazynu)
        {
            return _polaczenie.ZwrocTabele("select p.pozmag_id, d.dokmag_id, d.numer, d.data, k.skrot as dostawca, d.nr_fak_dostawcy, p.ilosc, p.cena " +
                "from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) left join kontrahent k on k.kontr_id = d.kontr_id " +
                "where p.art_id = @p0 and d.nr_mag = @p1 and d.rodzaj = 'PZ' and d.status <> 'A' order by d.data desc, p.pozmag_id desc", art_id, nr_magazynu);
        }

        /// <summary>
        /// Co wiąże pozycję PZ: pozycje sprzedaży z niej (typ dokumentu) i pozycje nieanulowanych dokumentów magazynowych
        /// (zwroty WZD, ZD, korekty) na nią wskazujące.
        /// </summary>
        public DataTable ZwrocBlokadyDostawy(int poz_id_pz)
        {
            return _polaczenie.ZwrocTabele("select d.typ::text as rodzaj, d.dok_id as id, d.nr_dokumentu::text as numer, d.data, p.ilosc from dokument_pozycja p " +
                "join dokument d using (dok_id) where p.pozmag_id_dost = @p0 union all select m.rodzaj, m.dokmag_id, m.numer, m.data, z.ilosc from dokmag_pozycja z " +
                "join dokument_magazynowy m using (dokmag_id) where z.pozmag_id_zrodlo = @p0 and m.status <> 'A' order by 4, 2", poz_id_pz);
        }

        /// <summary>
        /// Pozycje nieanulowanych PZ przyjętych z dostawy (PZD) dokspId: wiersze "pozmag_id|art_id|prefiks|indeks|ilosc|cena".
        /// </summary>
        public string[] ZwrocPozycjeNaRw(int dokspId)
        {
            return _polaczenie.ZwrocTabele("select z.pozmag_id, z.art_id, a.prefiks, a.indeks, z.ilosc, z.cena from dokmag_pozycja p join dokmag_pozycja z " +
                "on z.pozmag_id_zrodlo = p.pozmag_id join dokument_magazynowy r on r.dokmag_id = z.dokmag_id join artykul a on a.art_id = z.art_id " +
                "where p.dokmag_id = @p0 and r.rodzaj = 'PZ' and r.status <> 'A' order by z.pozmag_id", dokspId)
                .Rows.Cast<DataRow>().Select(w => string.Join("|", w.ItemArray)).ToArray();
        }

        /// <summary>
        /// Otwarte (status 'N') dostawy PZD dostawcy w filii: tylko komisowe, tylko zwykłe albo (obie flagi false) wszystkie.
        /// </summary>
        public ClDokumentyPzdNaglowek[] GetUncheckedPzDDocumentsPerUser(int contractorId, int branchId, bool showOnlyComissionDelivery, bool showOnlyNormalDelivery)
        {
            return _polaczenie.ZwrocTabele("select d.dokmag_id, d.numer, d.data, d.kontr_id, k.skrot, d.nr_fak_dostawcy, d.komisowa from dokument_magazynowy d " +
                "join kontrahent k using (kontr_id) where d.rodzaj = 'PZD' and d.status = 'N' and d.kontr_id = @p0 and d.filia_id = @p1 " +
                "and (not @p2 or d.komisowa = 'T') and (not @p3 or d.komisowa = 'N') order by d.data, d.dokmag_id",
                contractorId, branchId, showOnlyComissionDelivery, showOnlyNormalDelivery).Rows.Cast<DataRow>().Select(w => new ClDokumentyPzdNaglowek
            {
                DokspId = (int)w[0], Numer = w[1] as string, Data = (DateTime)w[2], KontrId = (int)w[3], Dostawca = w[4] as string,
                NumerFakturyDostawcy = w[5] as string, Komis = (string)w[6] == "T"
            }).ToArray();
        }

        #endregion
    }
}
