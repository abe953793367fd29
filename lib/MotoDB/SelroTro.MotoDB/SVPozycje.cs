using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoCls.Pozycje;
using SelroTro.MotoCls.Terminal;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Dto;
using SelroTro.Ogolne.Dto.Pozycja;
using SelroTro.Ogolne.Dto.ZwrotyPH;
using SelroTro.Ogolne.Models.DeliveryCheck;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Pozycje dokumentów sprzedaży, magazynowych i rezerwacji.
    /// </summary>
    public class SVPozycje
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Źródła sprzedaży, programy artykułów i zwroty PH

        private const string ZrodlaPozycji = "select p.poz_id, z.pozmag_id, z.dokmag_id, m.numer, m.data, k.skrot as dostawca, z.ilosc, z.cena " +
            "from dokument_pozycja p join dokument d using (dok_id) join dokmag_pozycja z on z.pozmag_id = p.pozmag_id_dost " +
            "join dokument_magazynowy m on m.dokmag_id = z.dokmag_id left join kontrahent k on k.kontr_id = m.kontr_id where ";

        /// <summary>
        /// Pozycje dokumentów sprzedaży kontrahenta danego typu w filii, z pozycją dostawy (pozmag_id_dost) i marżą.
        /// </summary>
        public DataTable ZaladujWszystkiePozycjeKontrahenta(int kontr_id, string rodzaj, int filia_id)
        {
            return _polaczenie.ZwrocTabele(
                "select p.poz_id, p.dok_id, d.nr_dokumentu, d.data, p.art_id, a.prefiks, a.indeks, a.nazwa, p.ilosc, p.cena, p.pozmag_id_dost, p.marza " +
                "from dokument_pozycja p join dokument d using (dok_id) join artykul a using (art_id) " +
                "where d.kontr_id = @p0 and d.typ = @p1 and d.filia_id = @p2 order by d.data, p.poz_id", kontr_id, rodzaj, filia_id);
        }

        /// <summary>
        /// Pozycje PZ, z których sprzedano pozycje dokumentów kontrahenta danego typu w filii.
        /// </summary>
        public DataTable ZaladujZrodlaWszystkichPozycjiKontrahenta(int kontr_id, string rodzaj, int filia_id)
        {
            return _polaczenie.ZwrocTabele(ZrodlaPozycji + "d.kontr_id = @p0 and d.typ = @p1 and d.filia_id = @p2 order by p.poz_id", kontr_id, rodzaj, filia_id);
        }

        /// <summary>
        /// Pozycje PZ, z których sprzedano pozycje dokumentu sprzedaży danego WZ.
        /// </summary>
        public DataTable ZaladujZrodlaPozycjiDokumentu(int dokmag_id)
        {
            return _polaczenie.ZwrocTabele(ZrodlaPozycji + "d.dok_id = (select doksp_id from dokument_magazynowy where dokmag_id = @p0) order by p.poz_id", dokmag_id);
        }

        /// <summary>
        /// PZ dostawcy w filii z wartością towaru, którego nie przypisano jeszcze do pozycji sprzedaży.
        /// </summary>
        public DataTable WartoscNieprzypisanychPozycji(int kontr_id, int filia_id)
        {
            return _polaczenie.ZwrocTabele(
                "select m.dokmag_id, m.numer, m.data, round(sum((z.ilosc - coalesce(s.ilosc, 0)) * z.cena), 2) as wartosc from dokument_magazynowy m join dokmag_pozycja z using (dokmag_id) " +
                "left join lateral (select sum(ilosc) as ilosc from dokument_pozycja where pozmag_id_dost = z.pozmag_id) s on true " +
                "where m.rodzaj = 'PZ' and m.status <> 'A' and m.kontr_id = @p0 and m.filia_id = @p1 and z.ilosc > coalesce(s.ilosc, 0) " +
                "group by m.dokmag_id order by m.data, m.dokmag_id", kontr_id, filia_id);
        }

        /// <summary>
        /// Odpina pozycje sprzedaży od ich pozycji dostawy (marża kasowana); false, gdy żadna nie była przypięta.
        /// </summary>
        public bool OdepnijPozycjeOdDokSp(int[] lista_poz, int sposob_podsumowania, int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie("update dokument_pozycja set pozmag_id_dost = null, marza = null, zmienil = @p1 " +
                "where poz_id = any(@p0) and pozmag_id_dost is not null", lista_poz, uzyt_id) > 0;
        }

        /// <summary>
        /// Możliwe źródła sprzedaży pozycji: pozycje PZ (nieanulowanych) tego artykułu z dnia sprzedaży lub wcześniejsze, najnowsze najpierw.
        /// </summary>
        public DtoZrodloSprzedazy[] ZnajdzZrodloSprzedazy(int poz_id)
        {
            return _polaczenie.ZwrocTabele(
                "select z.pozmag_id, z.dokmag_id, m.numer, m.data, k.skrot, z.ilosc, z.cena from dokument_pozycja p join dokument d using (dok_id) " +
                "join dokmag_pozycja z on z.art_id = p.art_id join dokument_magazynowy m on m.dokmag_id = z.dokmag_id left join kontrahent k on k.kontr_id = m.kontr_id " +
                "where p.poz_id = @p0 and m.rodzaj = 'PZ' and m.status <> 'A' and m.data <= d.data order by m.data desc, z.pozmag_id desc", poz_id)
                .Rows.Cast<DataRow>().Select(w => new DtoZrodloSprzedazy
                {
                    PozmagId = (int)w[0], DokmagId = (int)w[1], Numer = w[2] as string, Data = (DateTime)w[3], Dostawca = w[4] as string,
                    Ilosc = (decimal)w[5], Cena = (decimal)w[6]
                }).ToArray();
        }

        /// <summary>
        /// Pozycje dokumentu sprzedaży z przypisanymi pozycjami dostawy.
        /// </summary>
        public List<PositionSourceDto> SprawdzPrzypisanieZrodla(int dokspId)
        {
            return PozycjeZrodel("select poz_id, dok_id, art_id, pozmag_id_dost from dokument_pozycja where dok_id = @p0 order by poz_id", dokspId);
        }

        /// <summary>
        /// Proponuje pozycjom (PositionId) źródło: najnowsze z ZnajdzZrodloSprzedazy; nic nie zapisuje.
        /// </summary>
        public List<PositionSourceDto> ZnajdzPrzypisanieZrodla(List<PositionSourceDto> pozycje)
        {
            foreach (PositionSourceDto pozycja in pozycje)
                pozycja.DeliveryPositionId = ZnajdzZrodloSprzedazy(pozycja.PositionId).FirstOrDefault()?.PozmagId;
            return pozycje;
        }

        /// <summary>
        /// Pozycje wystawionych dokumentów sprzedaży (bez korekt) bez przypisanej pozycji dostawy.
        /// </summary>
        public List<PositionSourceDto> ZnajdzPozycjeNieprzypisaneDoZrodla()
        {
            return PozycjeZrodel("select p.poz_id, p.dok_id, p.art_id, p.pozmag_id_dost from dokument_pozycja p join dokument d using (dok_id) " +
                "where p.pozmag_id_dost is null and d.w_przygotowaniu = 'N' and d.dok_id_korygowany is null order by p.poz_id");
        }

        private List<PositionSourceDto> PozycjeZrodel(string sql, params object[] parametry)
        {
            return _polaczenie.ZwrocTabele(sql, parametry).Rows.Cast<DataRow>()
                .Select(w => new PositionSourceDto { PositionId = (int)w[0], DocumentId = (int)w[1], ArticleId = (int)w[2], DeliveryPositionId = w[3] as int? }).ToList();
        }

        /// <summary>
        /// Pozycja dostawy, z której sprzedano pozycję; 0 gdy brak.
        /// </summary>
        public int OdczytajPowiazanieZDostawa(int poz_id)
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("select pozmag_id_dost from dokument_pozycja where poz_id = @p0", poz_id));
        }

        public void AktualizujPowiazaniePozycjiZDostawa(int pozycjaId, int? pozycjaDostawyId, int userId)
        {
            _polaczenie.WykonajPolecenie("update dokument_pozycja set pozmag_id_dost = @p1, zmienil = @p2 where poz_id = @p0", pozycjaId, pozycjaDostawyId, userId);
        }

        /// <summary>
        /// Marża pozycji: cena sprzedaży minus cena pozycji dostawy, a bez niej cena zakupu artykułu.
        /// </summary>
        public void AktualizujMarze(int pozycjaId, int? pozycjaDostawyId)
        {
            _polaczenie.WykonajPolecenie("update dokument_pozycja p set marza = p.cena - coalesce((select cena from dokmag_pozycja where pozmag_id = @p1), a.cena_zakupu) " +
                "from artykul a where a.art_id = p.art_id and p.poz_id = @p0", pozycjaId, pozycjaDostawyId);
        }

        /// <summary>
        /// Przypina pozycję do pozycji dostawy (null: odpina) i liczy marżę; błąd, gdy pozycji nie ma albo dostawa jest innego artykułu.
        /// </summary>
        public Result AktualizujPowiazaniePozycjiZDostawaIAktualizujMarze(int pozycjaId, int? pozycjaDostawyId, int userId)
        {
            bool zapisano = _polaczenie.WykonajPolecenie(
                "update dokument_pozycja p set pozmag_id_dost = z.pozmag_id, marza = p.cena - coalesce(z.cena, a.cena_zakupu), zmienil = @p2 " +
                "from artykul a left join dokmag_pozycja z on z.pozmag_id = @p1 where a.art_id = p.art_id and p.poz_id = @p0 and (@p1 is null or z.art_id = p.art_id)",
                pozycjaId, pozycjaDostawyId, userId) > 0;
            return zapisano ? new Result() : new Result { HasError = true, Error = "Nie ma pozycji albo pozycji dostawy tego artykułu." };
        }

        public string ZwrocNumerDokumentuZrodlaSprzedazyPozycji(int idPozycji)
        {
            return _polaczenie.ZwrocWartosc("select m.numer from dokument_pozycja p join dokmag_pozycja z on z.pozmag_id = p.pozmag_id_dost " +
                "join dokument_magazynowy m using (dokmag_id) where p.poz_id = @p0", idPozycji) as string;
        }

        /// <summary>
        /// Cena zakupu pozycji sprzedaży: z pozycji dostawy, a bez niej z artykułu.
        /// </summary>
        public decimal QueryEntryPurchasePrice(int entryId)
        {
            return Convert.ToDecimal(_polaczenie.ZwrocWartosc("select coalesce(z.cena, a.cena_zakupu) from dokument_pozycja p join artykul a using (art_id) " +
                "left join dokmag_pozycja z on z.pozmag_id = p.pozmag_id_dost where p.poz_id = @p0", entryId));
        }

        public decimal QueryGoodsReceiptEntryPurchasePrice(int goodsReceiptEntryId)
        {
            return Convert.ToDecimal(_polaczenie.ZwrocWartosc("select cena from dokmag_pozycja where pozmag_id = @p0", goodsReceiptEntryId));
        }

        public bool SprawdzCzyPozycjaJestArtykulemMotoProfitu(int idPozycji) => ArtykulProgramu("motoprofit", idPozycji);

        public bool SprawdzCzyPozycjaJestArtykulemWyprzedazy(int idPozycji) => ArtykulProgramu("wyprzedaz", idPozycji);

        public bool SprawdzCzyPozycjaJestArtykulemNZW(int idPozycji) => ArtykulProgramu("nzw", idPozycji);

        public bool SprawdzCzyPozycjaJestArtykulemEkoProfitu(int idPozycji) => ArtykulProgramu("ekoprofit", idPozycji);

        private bool ArtykulProgramu(string flaga, int idPozycji)
        {
            return _polaczenie.ZwrocWartosc("select a." + flaga + " from dokument_pozycja p join artykul a using (art_id) where p.poz_id = @p0", idPozycji) as string == "T";
        }

        /// <summary>
        /// Zapisuje segment i mnożnik MotoProfit kontrahenta na pozycjach dokumentu z artykułami MotoProfit.
        /// </summary>
        public void UpdatePositionMotoProfit(int DokId, string kontrahentSegment, decimal? kontrahentMnoznik)
        {
            _polaczenie.WykonajPolecenie("update dokument_pozycja p set motoprofit_segment = @p1, motoprofit_mnoznik = @p2 from artykul a " +
                "where a.art_id = p.art_id and a.motoprofit = 'T' and p.dok_id = @p0", DokId, kontrahentSegment, kontrahentMnoznik);
        }

        /// <summary>
        /// Status najnowszego zwrotu PH pozycji WZD; null gdy go nie ma.
        /// </summary>
        public string PobierzStatusDlaPozycjiPHZwroty(int pozId)
        {
            return _polaczenie.ZwrocWartosc("select status::text from zwrot_ph where pozmag_id = @p0 order by zwrot_ph_id desc limit 1", pozId) as string;
        }

        public void InsertPositionReturnsPH(PositionReturnPHDto[] positions)
        {
            _polaczenie.WykonajWTransakcji(t => positions.Sum(p => t.WykonajPolecenie("insert into zwrot_ph (wzd_id, pozmag_id, kontr_id, art_id, ilosc, status, protokol_id) " +
                "values (@p0, @p1, @p2, @p3, @p4, @p5, @p6)", p.WzdId, p.PositionId, p.ContractorId, p.ArticleId, p.Quantity, p.Status, p.ProtocolId)));
        }

        public void UpdatePositionReturnsPHStatus(PositionReturnPHDto[] positions)
        {
            _polaczenie.WykonajWTransakcji(t => positions.Sum(p => t.WykonajPolecenie("update zwrot_ph set status = @p1 where zwrot_ph_id = @p0", p.Id, p.Status)));
        }

        public void DeletePositionReturnsPH(int[] positionIds)
        {
            _polaczenie.WykonajPolecenie("delete from zwrot_ph where zwrot_ph_id = any(@p0)", positionIds);
        }

        public PositionReturnPHDto[] GetPositionReturnsPHByWzdId(int wzdId)
        {
            return ZwrotyPH(w => new PositionReturnPHDto(), "z.wzd_id = @p0", wzdId);
        }

        /// <summary>
        /// Zwroty PH kontrahenta o statusach spoza badStatuses, z danymi artykułu.
        /// </summary>
        public PositionReturnPHDtoWithArticlePropertiesDto[] GetAllPositionReturnsPHWithCorrectStatuses(int[] badStatuses, int contractorId)
        {
            return ZwrotyPH(w => new PositionReturnPHDtoWithArticlePropertiesDto
            {
                ArticleIndex = (string)w[8], ArticleName = w[9] as string, IsRegeneration = (string)w[10] == "T"
            }, "z.kontr_id = @p0 and z.status <> all(@p1)", contractorId, badStatuses ?? new int[0]);
        }

        private T[] ZwrotyPH<T>(Func<DataRow, T> nowy, string warunek, params object[] parametry) where T : PositionReturnPHDto
        {
            return _polaczenie.ZwrocTabele("select z.zwrot_ph_id, z.wzd_id, z.pozmag_id, z.kontr_id, z.art_id, z.ilosc, z.status, z.protokol_id, " +
                "a.prefiks || '.' || a.indeks, a.nazwa, a.regeneracja from zwrot_ph z join artykul a using (art_id) where " + warunek + " order by z.zwrot_ph_id", parametry)
                .Rows.Cast<DataRow>().Select(w =>
                {
                    T zwrot = nowy(w);
                    zwrot.Id = (int)w[0];
                    zwrot.WzdId = (int)w[1];
                    zwrot.PositionId = (int)w[2];
                    zwrot.ContractorId = (int)w[3];
                    zwrot.ArticleId = (int)w[4];
                    zwrot.Quantity = (decimal)w[5];
                    zwrot.Status = (int)w[6];
                    zwrot.ProtocolId = w[7] as int?;
                    return zwrot;
                }).ToArray();
        }

        public void InsertReturnProtocol(ProtocolReturnPHDto protocolReturnPhDto)
        {
            _polaczenie.WykonajPolecenie("insert into protokol_zwrotu_ph (kontr_id, uzyt_id, rozliczony) values (@p0, @p1, @p2)",
                protocolReturnPhDto.ContractorId, protocolReturnPhDto.UserId, protocolReturnPhDto.IsSettled ? "T" : "N");
        }

        public void UpdatePositionReturnsPHProtocol(int[] regeneratedPositions, int protocolId)
        {
            _polaczenie.WykonajPolecenie("update zwrot_ph set protokol_id = @p1 where zwrot_ph_id = any(@p0)", regeneratedPositions, protocolId);
        }

        public ProtocolReturnPHDto[] GetAllReturnProtocols(int contractorId, bool isSettled)
        {
            return _polaczenie.ZwrocTabele("select protokol_id, uzyt_id, data from protokol_zwrotu_ph where kontr_id = @p0 and rozliczony = @p1 order by protokol_id",
                contractorId, isSettled ? "T" : "N").Rows.Cast<DataRow>()
                .Select(w => new ProtocolReturnPHDto { Id = (int)w[0], ContractorId = contractorId, UserId = w[1] as int? ?? 0, CreateDate = (DateTime)w[2], IsSettled = isSettled })
                .ToArray();
        }

        public void UpdateSettledProtocols(int[] settledProtocolsIds)
        {
            _polaczenie.WykonajPolecenie("update protokol_zwrotu_ph set rozliczony = 'T' where protokol_id = any(@p0)", settledProtocolsIds);
        }

        #endregion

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

        #region Edycja pozycji, korekty i historia

        /// <summary>
        /// Numer stawki VAT o procencie z parametru @p{nr}; bez takiej stawki zostaje dotychczasowa.
        /// </summary>
        private static string Stawka(int nr) => $"coalesce((select min(nr_stawki) from stawka_vat where procent = @p{nr}), nr_stawki)";

        /// <summary>
        /// Pozycja p otwartej (nieanulowanej, niezafakturowanej) WZ.
        /// </summary>
        private const string OtwartaWz = "from dokument_magazynowy d where d.dokmag_id = p.dokmag_id and d.rodzaj = 'WZ' and d.status <> 'A' and d.doksp_id is null and ";

        /// <summary>
        /// Pozycja p otwartej (status N) rezerwacji RZ.
        /// </summary>
        private const string OtwartaRz = "from dokument_magazynowy d where d.dokmag_id = p.dokmag_id and d.rodzaj = 'RZ' and d.status = 'N' and ";

        /// <summary>
        /// Pozycja dokumentu magazynowego z artykułem i nagłówkiem dokumentu.
        /// </summary>
        public DataTable ZaladujPozycje(int poz_id)
        {
            return _polaczenie.ZwrocTabele("select p.*, a.prefiks, a.indeks, a.nazwa as nazwa_artykulu, d.rodzaj, d.numer, d.status, d.kontr_id, d.nr_mag, d.doksp_id " +
                "from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) join artykul a using (art_id) where p.pozmag_id = @p0", poz_id);
        }

        /// <summary>
        /// Zmienia pozycję otwartej WZ (vat: procent stawki); ilość 0 usuwa pozycję. Towar zdjęty z WZ trafia na lokalizację zwrotów
        /// magazynu WZ (listaLokalizacjaZwrot; LokalizacjaId 0, gdy magazyn jej nie ma). 1 zapisano, 0 nie ma takiej pozycji.
        /// </summary>
        public int UpdatePozycjiNaWz(int poz_id, decimal cena, decimal vat, decimal rabat, decimal ilosc, string nazwa, char sztywna_cena, char docelowo, int uzyt_id,
            int sposob_podsumowania, int filia_id, bool automat, ref MotoCls.LokalizacjaZwroty[] listaLokalizacjaZwrot)
        {
            MotoCls.LokalizacjaZwroty[] zwroty = null;
            int wynik = _polaczenie.WykonajWTransakcji(t =>
            {
                DataRow p = t.ZwrocTabele("update dokmag_pozycja p set zmienil = @p1 " + OtwartaWz + "p.pozmag_id = @p0 returning p.art_id, p.ilosc, d.nr_mag",
                    poz_id, uzyt_id).Rows.Cast<DataRow>().FirstOrDefault();
                if (p == null)
                    return 0;
                decimal zdjete = (decimal)p["ilosc"] - Math.Max(ilosc, 0);
                DataRow l = t.ZwrocTabele("with u as (update dokmag_pozycja set cena = @p1, nr_stawki = " + Stawka(2) + ", rabat = @p3, ilosc = @p4, nazwa = @p5, " +
                    "sztywna_cena = @p6, docelowo = @p7 where pozmag_id = @p0 and @p4 > 0), x as (delete from dokmag_pozycja where pozmag_id = @p0 and @p4 <= 0), " +
                    "l as (select lok_id, nazwa from lokalizacja where nr_mag = @p8 and zwroty = 'T' order by lok_id limit 1), " +
                    "s as (insert into artykul_lokalizacja (art_id, lok_id, stan) select @p9, lok_id, @p10 from l where @p10 > 0 " +
                    "on conflict (art_id, lok_id) do update set stan = artykul_lokalizacja.stan + excluded.stan), " +
                    "h as (insert into lokalizacja_hist (art_id, lok_id, stan, uzyt_id, operacja) select @p9, lok_id, @p10, @p11, 'D' from l where @p10 > 0) " +
                    "select coalesce((select lok_id from l), 0), (select nazwa from l)", poz_id, cena, vat, rabat, ilosc, nazwa, sztywna_cena.ToString(), docelowo.ToString(),
                    p["nr_mag"], p["art_id"], zdjete, uzyt_id).Rows[0];
                zwroty = zdjete > 0 ? new[] { new MotoCls.LokalizacjaZwroty { ArtId = (int)p["art_id"], Ilosc = zdjete, LokalizacjaId = (int)l[0], Nazwa = l[1] as string } }
                    : new MotoCls.LokalizacjaZwroty[0];
                return 1;
            });
            listaLokalizacjaZwrot = zwroty;
            return wynik;
        }

        /// <summary>
        /// Zmienia pozycję proformy (PF); vat: procent stawki.
        /// </summary>
        public bool UpdatePozycjiNaProformiePlus(int poz_id, decimal cena, decimal vat, decimal rabat, decimal ilosc, string nazwa, int uzyt_id, int sposob_podsumowania,
            int filia_id, char sztywna_cena)
        {
            return _polaczenie.WykonajPolecenie("update dokument_pozycja p set cena = @p1, nr_stawki = " + Stawka(2) + ", rabat = @p3, ilosc = @p4, nazwa = @p5, " +
                "sztywna_cena = @p6 from dokument d where d.dok_id = p.dok_id and d.typ = 'PF' and p.poz_id = @p0 and @p4 > 0",
                poz_id, cena, vat, rabat, ilosc, nazwa, sztywna_cena.ToString()) > 0;
        }

        /// <summary>
        /// Wydziela z pozycji nieanulowanego, niezafakturowanego dokumentu magazynowego o ilości stara_ilosc nową pozycję o ilości
        /// nowa_ilosc (mniejszej) z podaną ceną, stawką (procent), rabatem, nazwą i znacznikami; pozycji zostaje reszta.
        /// </summary>
        public bool RozdzielPozycje(int poz_id, decimal stara_ilosc, decimal nowa_ilosc, decimal cena, decimal stawka_vat, decimal rabat, string nazwa,
            char sztywna_cena, char docelowo, int sposob_podsumowania, int uzyt_id, int filia_id)
        {
            return _polaczenie.WykonajPolecenie("with p as (update dokmag_pozycja p set ilosc = p.ilosc - @p2, zmienil = @p9 from dokument_magazynowy d " +
                "where d.dokmag_id = p.dokmag_id and d.status <> 'A' and d.doksp_id is null and p.pozmag_id = @p0 and p.ilosc = @p1 and @p2 > 0 and @p2 < @p1 returning p.*) " +
                "insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, nr_stawki, rabat, nazwa, sztywna_cena, docelowo, zmienil) " +
                "select dokmag_id, art_id, @p2, @p3, " + Stawka(4) + ", @p5, @p6, @p7, @p8, @p9 from p",
                poz_id, stara_ilosc, nowa_ilosc, cena, stawka_vat, rabat, nazwa, sztywna_cena.ToString(), docelowo.ToString(), uzyt_id) > 0;
        }

        /// <summary>
        /// Zmienia pozycję otwartej rezerwacji; lada: odbiór przy ladzie.
        /// </summary>
        public bool EdytujPozycjeRezerwacji(int poz_id, decimal cena, decimal rabat, char docelowo, string nazwa, char sztywna_cena, int uzyt_id, int sposob_podsumowania, bool lada)
        {
            return _polaczenie.WykonajPolecenie("update dokmag_pozycja p set cena = @p1, rabat = @p2, docelowo = @p3, nazwa = @p4, sztywna_cena = @p5, zmienil = @p6, " +
                "lada = case when @p7 then 'T' else 'N' end " + OtwartaRz + "p.pozmag_id = @p0", poz_id, cena, rabat, docelowo.ToString(), nazwa, sztywna_cena.ToString(), uzyt_id, lada) > 0;
        }

        /// <summary>
        /// Ustawia docelowo i sztywną cenę pozycjom otwartych rezerwacji z listy; false, gdy żadnej nie zmieniono.
        /// </summary>
        public bool EdytujPozycjeRezerwacjiMulti(string[] lista_poz_id, char docelowo, char sztywna_cena, int uzyt_id, int sposob_podsumowania)
        {
            return _polaczenie.WykonajPolecenie("update dokmag_pozycja p set docelowo = @p1, sztywna_cena = @p2, zmienil = @p3 " + OtwartaRz + "p.pozmag_id = any(@p0)",
                lista_poz_id.Select(int.Parse).ToArray(), docelowo.ToString(), sztywna_cena.ToString(), uzyt_id) > 0;
        }

        /// <summary>
        /// Zmienia pozycję otwartej rezerwacji z ilością (dodatnią), uwagami i znacznikami; 1 zapisano, 0 nie.
        /// </summary>
        public int EdytujRZOczek(int poz_id, string uwagi, decimal ilosc, decimal cena, decimal rabat, char docel, string nazwa, bool specjalna, int uzyt_id,
            string sztywna_cena, char niezwracalny)
        {
            return _polaczenie.WykonajPolecenie("update dokmag_pozycja p set uwagi = @p1, ilosc = @p2, cena = @p3, rabat = @p4, docelowo = @p5, nazwa = @p6, " +
                "specjalna = case when @p7 then 'T' else 'N' end, zmienil = @p8, sztywna_cena = coalesce(left(@p9, 1), 'N'), niezwracalny = @p10 " + OtwartaRz +
                "p.pozmag_id = @p0 and @p2 > 0", poz_id, uwagi, ilosc, cena, rabat, docel.ToString(), nazwa, specjalna, uzyt_id, sztywna_cena, niezwracalny.ToString());
        }

        public void ZapiszUwagiPozycji(int poz_id, string uwagi)
        {
            _polaczenie.WykonajPolecenie("update dokmag_pozycja set uwagi = @p1 where pozmag_id = @p0", poz_id, uwagi);
        }

        /// <summary>
        /// Pozycje kaucji (kaucja 'T') dokumentu magazynowego z artykułem.
        /// </summary>
        public DataTable ZaladujPozycjeKaucji(int dokmag_id)
        {
            return _polaczenie.ZwrocTabele("select p.*, a.prefiks, a.indeks, a.nazwa as nazwa_artykulu from dokmag_pozycja p join artykul a using (art_id) " +
                "where p.dokmag_id = @p0 and p.kaucja = 'T' order by p.pozmag_id", dokmag_id);
        }

        /// <summary>
        /// Kolumna pozycji sprzedaży p po korektach rodzaju ('I' ilość, 'C' cena) z dokumentów d spełniających warunek.
        /// </summary>
        private static string PoKorektach(string kolumna, char rodzaj, string warunek) =>
            $"p.{kolumna} + coalesce((select sum(k.{kolumna}) from dokument_pozycja k join dokument d on d.dok_id = k.dok_id " +
            $"where k.poz_id_korygowana = p.poz_id and k.korekta = '{rodzaj}' and {warunek}), 0)";

        public bool CzyJestKorekta(int poz_id)
        {
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from dokument_pozycja where poz_id_korygowana = @p0)", poz_id);
        }

        /// <summary>
        /// Cena i ilość pozycji po wystawionych korektach, przy ostatnia także po przygotowanych; false, gdy pozycji nie ma.
        /// </summary>
        public bool ZwrocCeneIloscPoKorektach(int poz_id, int reg_id, ref decimal cena, ref decimal ilosc, bool ostatnia)
        {
            const string Warunek = "(@p1 or d.w_przygotowaniu = 'N')";
            DataRow w = _polaczenie.ZwrocTabele($"select {PoKorektach("cena", 'C', Warunek)}, {PoKorektach("ilosc", 'I', Warunek)} from dokument_pozycja p where p.poz_id = @p0",
                poz_id, ostatnia).Rows.Cast<DataRow>().FirstOrDefault();
            if (w == null)
                return false;
            cena = (decimal)w[0];
            ilosc = (decimal)w[1];
            return true;
        }

        /// <summary>
        /// Usuwa z przygotowanej korekty doksp_id korekty pozycji poz_id i reg_id (pozycji rdzenia, GetPositonForReg).
        /// </summary>
        public bool UsunPozycjeKorekty(int doksp_id, int poz_id, int reg_id, int uzyt_id, int sposob_podsumowania, int filia_id)
        {
            return _polaczenie.WykonajPolecenie("delete from dokument_pozycja k using dokument d where d.dok_id = k.dok_id and d.dok_id = @p0 and d.w_przygotowaniu = 'T' " +
                "and d.dok_id_korygowany is not null and k.poz_id_korygowana in (@p1, @p2)", doksp_id, poz_id, reg_id) > 0;
        }

        /// <summary>
        /// Korekta ilości pozycji do quantity w przygotowanej korekcie dokumentu (zastępuje wcześniejszą w tej korekcie); null, gdy to nie
        /// przygotowana korekta tego dokumentu, pozycji w nim nie ma albo ilość jest ujemna.
        /// </summary>
        public Ogolne.Dto.Pozycja.EntryCorrectionDto CorrectEntryQuantity(int correctionDocumentId, int correctedDocumentId, int correctedEntryId, decimal quantity,
            bool recalculateExchangeRate, Ogolne.Abstractions.Uzytkownik.SimpleCurrentUserProvider user)
        {
            return Koryguj('I', correctionDocumentId, correctedDocumentId, correctedEntryId, quantity, user.UserId);
        }

        /// <summary>
        /// Korekta ceny pozycji do price, jak CorrectEntryQuantity.
        /// </summary>
        public Ogolne.Dto.Pozycja.EntryCorrectionDto CorrectEntryPrice(int correctionDocumentId, int correctedDocumentId, int correctedEntryId, decimal price,
            bool recalculateExchangeRate, Ogolne.Abstractions.Uzytkownik.SimpleCurrentUserProvider user)
        {
            return Koryguj('C', correctionDocumentId, correctedDocumentId, correctedEntryId, price, user.UserId);
        }

        /// <summary>
        /// Pozycja korekty rodzaju 'I' (zmiana ilości po cenie sprzed tej korekty; pozycja 'C' tej korekty dostaje nową ilość)
        /// albo 'C' (zmiana ceny na ilości po korektach).
        /// </summary>
        private Ogolne.Dto.Pozycja.EntryCorrectionDto Koryguj(char rodzaj, int kor, int dok, int poz, decimal wartosc, int uzyt_id)
        {
            const string Przed = "d.dok_id <> @p0";
            bool ilosc = rodzaj == 'I';
            return _polaczenie.ZwrocTabele("with k as (update dokument set zmienil = @p5 where dok_id = @p0 and dok_id_korygowany = @p1 and w_przygotowaniu = 'T' returning dok_id), " +
                $"p as (select p.*, {PoKorektach("ilosc", 'I', ilosc ? Przed : "true")} as il, {PoKorektach("cena", 'C', Przed)} as ce from dokument_pozycja p " +
                "where p.poz_id = @p2 and p.dok_id = @p1 and @p3 >= 0 and exists (select 1 from k)), " +
                $"x as (delete from dokument_pozycja where dok_id in (select dok_id from k) and poz_id_korygowana = @p2 and korekta = '{rodzaj}'), " +
                "c as (update dokument_pozycja set ilosc = @p3 where @p4 and dok_id in (select dok_id from k) and poz_id_korygowana = @p2 and korekta = 'C') " +
                "insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki, poz_id_korygowana, korekta) " +
                $"select @p0, art_id, {(ilosc ? "@p3 - il, ce" : "il, @p3 - ce")}, nr_stawki, poz_id, '{rodzaj}' from p returning poz_id, ilosc, cena",
                kor, dok, poz, wartosc, ilosc, uzyt_id).Rows.Cast<DataRow>().Select(w => new Ogolne.Dto.Pozycja.EntryCorrectionDto
                {
                    EntryId = (int)w[0], Quantity = (decimal)w[1], Price = (decimal)w[2], Value = (decimal)w[1] * (decimal)w[2]
                }).FirstOrDefault();
        }

        /// <summary>
        /// Pozycja artykułu źródłowego (rdzenia) na dokumencie pozycji artykułu regenerowanego; 0, gdy jej nie ma.
        /// </summary>
        public int GetPositonForReg(int pozId)
        {
            return (int)_polaczenie.ZwrocWartosc("select coalesce((select z.poz_id from dokument_pozycja p join regeneracja r on r.reg_id = p.art_id " +
                "join dokument_pozycja z on z.dok_id = p.dok_id and z.art_id = r.artzr_id where p.poz_id = @p0 order by z.poz_id limit 1), 0)", pozId);
        }

        /// <summary>
        /// Zmiany pozycji dokumentu magazynowego "data|login|kolumna|wartosc_stara|wartosc_nowa"; dsInne: jej skanowania
        /// (tabela skanowanie_wz) i usunięcie z WZ (dokmag_pozycja_usunieta).
        /// </summary>
        public string[] HistoriaPozycji(int poz_id, ref DataSet dsInne)
        {
            dsInne = new DataSet();
            foreach (string tabela in new[] { "skanowanie_wz", "dokmag_pozycja_usunieta" })
            {
                DataTable t = _polaczenie.ZwrocTabele($"select h.*, u.login from {tabela} h left join uzytkownik u using (uzyt_id) where h.pozmag_id = @p0 order by h.czas", poz_id);
                t.TableName = tabela;
                dsInne.Tables.Add(t);
            }
            return _polaczenie.ZwrocTabele("select array_to_string(array[to_char(h.data, 'YYYY-MM-DD HH24:MI:SS'), u.login, h.kolumna, h.wartosc_stara, h.wartosc_nowa], '|', '') " +
                "from dokmag_pozycja_hist h left join uzytkownik u using (uzyt_id) where h.pozmag_id = @p0 order by h.data, h.kolumna", poz_id)
                .Rows.Cast<DataRow>().Select(w => (string)w[0]).ToArray();
        }

        public bool SprawdzCzyPozycjaZeskanowana(int poz_id)
        {
            return (bool)_polaczenie.ZwrocWartosc("select exists (select 1 from skanowanie_wz where pozmag_id = @p0)", poz_id);
        }

        /// <summary>
        /// Skanowania pozycji WZ od najstarszego.
        /// </summary>
        public MotoCls.HistoriaPozycji.DtoHistoriaSkanowaniaWydania[] ZwrocHistorieSkanowania(int pozId)
        {
            return _polaczenie.ZwrocTabele("select s.ilosc, s.czas, s.uzyt_id, u.login from skanowanie_wz s left join uzytkownik u using (uzyt_id) " +
                "where s.pozmag_id = @p0 order by s.czas", pozId).Rows.Cast<DataRow>().Select(w => new MotoCls.HistoriaPozycji.DtoHistoriaSkanowaniaWydania
                {
                    Ilosc = (decimal)w[0], Czas = (DateTime)w[1], UzytId = w[2] as int? ?? 0, Uzytkownik = w[3] as string
                }).ToArray();
        }

        /// <summary>
        /// Ilość pozycji WZ, ile z niej zeskanowano i kiedy ostatnio, kto zakończył skanowanie WZ; null, gdy pozycji nie ma.
        /// </summary>
        public Ogolne.Dto.Pozycja.HistoriaSkanowaniaWzDto ZwrocHistorieSkanowaniaWz(int poz_id)
        {
            return _polaczenie.ZwrocTabele("select p.ilosc, coalesce(sum(s.ilosc), 0), u.login, max(s.czas) from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) " +
                "left join uzytkownik u on u.uzyt_id = d.skanowal left join skanowanie_wz s on s.pozmag_id = p.pozmag_id where p.pozmag_id = @p0 group by p.pozmag_id, u.login",
                poz_id).Rows.Cast<DataRow>().Select(w => new Ogolne.Dto.Pozycja.HistoriaSkanowaniaWzDto
                {
                    Ilosc = (decimal)w[0], IloscZeskanowana = (decimal)w[1], Skanowal = w[2] as string, OstatnieSkanowanie = w[3] as DateTime?
                }).FirstOrDefault();
        }

        /// <summary>
        /// Numer (doklp_id) ostatniej listy przewozowej z wydaniem WZ pozycji; "" gdy jej nie ma.
        /// </summary>
        public string ZwrocNumerLp(int pozId)
        {
            return (string)_polaczenie.ZwrocWartosc("select coalesce((select l.doklp_id::text from dokmag_pozycja p join wydanie w on w.dokmag_id = p.dokmag_id " +
                "join lista_przewozowa_pozycja lp on lp.wydanie_id = w.wydanie_id join lista_przewozowa l on l.doklp_id = lp.doklp_id and l.rodzaj = 'L' " +
                "where p.pozmag_id = @p0 order by l.doklp_id desc limit 1), '')", pozId);
        }

        public DataTable ZaladujSkasowanePozycjeWZ(DateTime dataod, DateTime datado)
        {
            return Skasowane(dataod, datado, false);
        }

        public DataTable ZaladujSkasowanePozycjeWzSkanowane(DateTime dataod, DateTime datado)
        {
            return Skasowane(dataod, datado, true);
        }

        /// <summary>
        /// Pozycje usunięte z WZ w dniach od-do (przy skanowane tylko te, które skanowano) z WZ, kontrahentem, artykułem i usuwającym.
        /// </summary>
        private DataTable Skasowane(DateTime dataod, DateTime datado, bool skanowane)
        {
            return _polaczenie.ZwrocTabele("select s.*, d.numer, d.kontr_id, k.skrot, a.prefiks, a.indeks, a.nazwa, u.login from dokmag_pozycja_usunieta s " +
                "left join dokument_magazynowy d using (dokmag_id) left join kontrahent k on k.kontr_id = d.kontr_id join artykul a on a.art_id = s.art_id " +
                "left join uzytkownik u on u.uzyt_id = s.uzyt_id where s.czas::date between @p0::date and @p1::date and (not @p2 or s.zeskanowano > 0) order by s.czas",
                dataod, datado, skanowane);
        }

        #endregion

        #region Pozycje dostaw i dokumentów ZD

        /// <summary>
        /// Pozycje dostawy (PZD) documentId z magazynu nrMagazynu, z ilością przyjętą już na PZ.
        /// </summary>
        public ClDokumentPzDPozycja[] GetAllPositionsOfPzDDocuments(int documentId, int nrMagazynu)
        {
            return _polaczenie.ZwrocTabele("select p.pozmag_id, p.art_id, a.prefiks, a.indeks, a.nazwa, p.ilosc, " + Przyjeto + ", p.cena " +
                "from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) join artykul a on a.art_id = p.art_id " +
                "where d.dokmag_id = @p0 and d.nr_mag = @p1 and d.rodzaj = 'PZD' order by p.pozmag_id", documentId, nrMagazynu).Rows.Cast<DataRow>()
                .Select(w => new ClDokumentPzDPozycja
                {
                    PozId = (int)w[0], ArtId = (int)w[1], Prefiks = w[2] as string, Indeks = w[3] as string, Nazwa = w[4] as string,
                    Ilosc = (decimal)w[5], IloscPrzyjeta = (decimal)w[6], Cena = (decimal)w[7]
                }).ToArray();
        }

        /// <summary>
        /// Pozycje dokumentu ZD id z powiązaną pozycją regeneracji (poz_id_reg); pozycje będące regeneracją innej pomija.
        /// </summary>
        public DocumentZDLinkedRegeneration[] ZwrocDaneDokumentuZDOrazPowiazanejRegeneracji(int id)
        {
            return _polaczenie.ZwrocTabele("select d.numer, p.pozmag_id, p.art_id, a.prefiks, a.indeks, p.ilosc, p.cena, r.pozmag_id, r.art_id, r.cena " +
                "from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) join artykul a on a.art_id = p.art_id left join dokmag_pozycja r on r.pozmag_id = p.poz_id_reg " +
                "where d.dokmag_id = @p0 and not exists (select 1 from dokmag_pozycja x where x.poz_id_reg = p.pozmag_id) order by p.pozmag_id", id).Rows.Cast<DataRow>()
                .Select(w => new DocumentZDLinkedRegeneration
                {
                    DocumentNumber = w[0] as string, PositionId = (int)w[1], ArticleId = (int)w[2], Prefix = w[3] as string, Index = w[4] as string,
                    Quantity = (decimal)w[5], Price = (decimal)w[6], RegenerationPositionId = w[7] as int?, RegenerationArticleId = w[8] as int?,
                    RegenerationPrice = w[9] as decimal?
                }).ToArray();
        }

        #endregion
    }
}
