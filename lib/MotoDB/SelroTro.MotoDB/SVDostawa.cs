using System;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Dostawy: dokumenty dostawy PZD z pozycjami, ich przyjęcie na PZ, zwroty do dostawcy i sprawdzanie dostaw.
    /// </summary>
    public class SVDostawa
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region Dokument dostawy, pozycje, przyjęcie na PZ

        /// <summary>
        /// Ilość pozycji PZD p przyjęta już na nieanulowane PZ.
        /// </summary>
        private const string Przyjeto = "coalesce((select sum(z.ilosc) from dokmag_pozycja z join dokument_magazynowy r using (dokmag_id) " +
            "where z.pozmag_id_zrodlo = p.pozmag_id and r.rodzaj = 'PZ' and r.status <> 'A'), 0)";

        /// <summary>
        /// Zakłada dokument dostawy PZD (numer z rejestru "PZD" filii) z pozycjami "art_id|ilosc|cena|nr_stawki" (nr_stawki pusty:
        /// stawka artykułu); zwraca jego id.
        /// </summary>
        public int UtworzNowePzD(string[] pozycje, int kontr_id, DateTime dataTrans, int nr_waluty, decimal kurs, int nr_sposobu_platnosci, DateTime termin_platnosci,
            string uwagi, char drukowanie_uwag, int uzyt_id, string numer_fakDost, int id_tabeli_kursu, decimal wartosc, int sposob_podsumowania, char elektroniczny,
            int filia_id, char rodzaj_pz, bool zerowy_vat, bool fa_komis, bool wz_komis, bool kontrola_detalu, bool marza_narzut, string numerKsef, out string numerPzD)
        {
            DataRow d = _polaczenie.ZwrocTabele("with d as (insert into dokument_magazynowy (rodzaj, numer, filia_id, kontr_id, data_transakcji, nr_waluty, kurs, " +
                "sposob_plat_id, termin_platnosci, uwagi, drukowanie_uwag, uzyt_id, nr_fak_dostawcy, id_tabeli_kursu, wartosc, elektroniczny, rodzaj_pz, zerowy_vat, " +
                "komisowa, wz_komis, kontrola_detalu, marza_narzut, numer_ksef) values ('PZD', nastepny_numer('PZD', @p0), @p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, " +
                "@p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16, @p17, @p18, @p19, @p20) returning dokmag_id, numer), " +
                "p as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, nr_stawki, zmienil) select d.dokmag_id, a.art_id, split_part(w, '|', 2)::numeric, " +
                "split_part(w, '|', 3)::numeric, coalesce(nullif(split_part(w, '|', 4), '')::int, a.nr_stawki), @p9 from d, unnest(@p21::text[]) with ordinality w (w, n) " +
                "join artykul a on a.art_id = split_part(w, '|', 1)::int order by n) select * from d", filia_id, kontr_id, dataTrans, nr_waluty, kurs, nr_sposobu_platnosci,
                termin_platnosci, uwagi, drukowanie_uwag.ToString(), uzyt_id, numer_fakDost, id_tabeli_kursu, wartosc, elektroniczny.ToString(), rodzaj_pz.ToString(),
                zerowy_vat ? "T" : "N", fa_komis ? "T" : "N", wz_komis ? "T" : "N", kontrola_detalu ? "T" : "N", marza_narzut ? "T" : "N", numerKsef,
                pozycje ?? new string[0]).Rows[0];
            numerPzD = (string)d["numer"];
            return (int)d["dokmag_id"];
        }

        /// <summary>
        /// Zapisuje nagłówek otwartego PZD doksp_id (numerPzD pusty i rodzaj_pz null: bez zmiany); false, gdy takiego nie ma.
        /// </summary>
        public bool AktualizujPzD(int doksp_id, int kontr_id, DateTime dataTrans, int nr_waluty, decimal kurs, decimal netto, decimal vat, int nr_sposobu_platnosci,
            DateTime termin_platnosci, string uwagi, char drukowanie_uwag, string numer_fakDost, int id_tabeli_kursu, decimal wartosc, int uzyt_id,
            int sposob_podsumowania, int filia_id, bool zerowy_vat, string kontr_skrot, string numerPzD, char? rodzaj_pz)
        {
            return _polaczenie.WykonajPolecenie("update dokument_magazynowy set kontr_id = @p1, data_transakcji = @p2, nr_waluty = @p3, kurs = @p4, netto = @p5, vat = @p6, " +
                "sposob_plat_id = @p7, termin_platnosci = @p8, uwagi = @p9, drukowanie_uwag = @p10, nr_fak_dostawcy = @p11, id_tabeli_kursu = @p12, wartosc = @p13, " +
                "zmienil = @p14, filia_id = @p15, zerowy_vat = @p16, kontr_skrot = @p17, numer = coalesce(nullif(@p18, ''), numer), rodzaj_pz = coalesce(@p19, rodzaj_pz) " +
                "where dokmag_id = @p0 and rodzaj = 'PZD' and status = 'N'", doksp_id, kontr_id, dataTrans, nr_waluty, kurs, netto, vat, nr_sposobu_platnosci, termin_platnosci,
                uwagi, drukowanie_uwag.ToString(), numer_fakDost, id_tabeli_kursu, wartosc, uzyt_id, filia_id, zerowy_vat ? "T" : "N", kontr_skrot, numerPzD,
                rodzaj_pz?.ToString()) > 0;
        }

        /// <summary>
        /// Kasuje PZD, z którego nic nie przyjęto na PZ: permanentnie usuwa, inaczej anuluje (z_pozycjami: bez pozycji); zapisuje
        /// go w dokmag_skasowany (rodzaj 'PZD', wartość pozycji). False, gdy takiego PZD nie ma albo coś z niego przyjęto.
        /// </summary>
        public bool SkasujDokumentDostawy(int doksp_id, bool permanentnie, bool z_pozycjami, int uzyt_id)
        {
            return (long)_polaczenie.ZwrocWartosc("with d as (select * from dokument_magazynowy d where dokmag_id = @p0 and rodzaj = 'PZD' and status <> 'A' " +
                "and not exists (select 1 from dokmag_pozycja p where p.dokmag_id = d.dokmag_id and " + Przyjeto + " > 0)), " +
                "s as (insert into dokmag_skasowany (dokmag_id, rodzaj, numer, data, kontr_id, filia_id, wartosc, uzyt_id) select dokmag_id, 'PZD', numer, data, kontr_id, " +
                "filia_id, coalesce((select sum(ilosc * cena) from dokmag_pozycja p where p.dokmag_id = d.dokmag_id), 0), @p3 from d returning dokmag_id), " +
                "p as (delete from dokmag_pozycja where dokmag_id in (select dokmag_id from d) and @p2 and not @p1), " +
                "u as (update dokument_magazynowy set status = 'A', zmienil = @p3 where dokmag_id in (select dokmag_id from d) and not @p1), " +
                "x as (delete from dokument_magazynowy where dokmag_id in (select dokmag_id from d) and @p1) select count(*) from s",
                doksp_id, permanentnie, z_pozycjami, uzyt_id) > 0;
        }

        /// <summary>
        /// Stawki VAT pozycji PZD: stawkaVatExp - zerowa eksportowa (0%, zwrotna), inaczej stawki artykułów; false, gdy PZD nie ma pozycji.
        /// </summary>
        public bool AktualizujStawkiVatPozycji(int doksp_id, bool stawkaVatExp)
        {
            return _polaczenie.WykonajPolecenie("update dokmag_pozycja p set nr_stawki = case when @p1 then (select min(nr_stawki) from stawka_vat where procent = 0 " +
                "and zwrotna = 'T') else a.nr_stawki end from artykul a where a.art_id = p.art_id and p.dokmag_id = @p0", doksp_id, stawkaVatExp) > 0;
        }

        /// <summary>
        /// Nieanulowane PZD i PZ (poza doksp_id) z tym numerem faktury dostawcy, z dostawcą (kontr_id, skrot).
        /// </summary>
        public DataTable SprawdzNumerFakturyDostawcy(string numer, int doksp_id)
        {
            return _polaczenie.ZwrocTabele("select d.dokmag_id, d.rodzaj, d.numer, d.data, d.kontr_id, k.skrot from dokument_magazynowy d left join kontrahent k using (kontr_id) " +
                "where d.nr_fak_dostawcy = @p0 and d.dokmag_id <> @p1 and d.rodzaj in ('PZD', 'PZ') and d.status <> 'A' order by d.dokmag_id", numer, doksp_id);
        }

        /// <summary>
        /// Dodaje pozycję do otwartego PZD doksp_id (ilosc_w_dostawie: ilość z dokumentu dostawcy, ceny zbytu i bazowa); brak magazynu
        /// PZD uzupełnia nr_magazynu. Zwraca id pozycji, 0 gdy PZD nie ma.
        /// </summary>
        public int UtworzPozycjeDostawy(int art_id, decimal ilosc, decimal ilosc_w_dostawie, decimal cena, int nr_stawki_vat, int uzyt_id, int doksp_id, int nr_magazynu,
            decimal cenaZbytu, decimal cenaBazowa)
        {
            return (int?)_polaczenie.ZwrocWartosc("with d as (update dokument_magazynowy set nr_mag = coalesce(nr_mag, @p7) where dokmag_id = @p6 and rodzaj = 'PZD' " +
                "and status = 'N' returning dokmag_id) insert into dokmag_pozycja (dokmag_id, art_id, ilosc, ilosc_w_dostawie, cena, nr_stawki, zmienil, cena_zbytu, cena_bazowa) " +
                "select dokmag_id, @p0, @p1, @p2, @p3, @p4, @p5, @p8, @p9 from d returning pozmag_id", art_id, ilosc, ilosc_w_dostawie, cena, nr_stawki_vat, uzyt_id,
                doksp_id, nr_magazynu, cenaZbytu, cenaBazowa) ?? 0;
        }

        /// <summary>
        /// Dodaje do PZD pozycję artykułu i pozycję jego regeneracji reg_id (cenaReg), powiązane przez poz_id_reg; zwraca {id pozycji, id regeneracji}.
        /// </summary>
        public int[] UtworzPozycjeDostawyZRegeneracja(int art_id, int reg_id, decimal ilosc, decimal ilosc_w_dostawie, decimal cena, decimal cenaReg, int nr_stawki_vat,
            int uzyt_id, int doksp_id, int nr_magazynu, decimal cenaZbytu)
        {
            return (int[])_polaczenie.ZwrocWartosc("with d as (update dokument_magazynowy set nr_mag = coalesce(nr_mag, @p9) where dokmag_id = @p8 and rodzaj = 'PZD' " +
                "and status = 'N' returning dokmag_id), r as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, ilosc_w_dostawie, cena, nr_stawki, zmienil) " +
                "select dokmag_id, @p1, @p2, @p3, @p5, @p6, @p7 from d returning dokmag_id, pozmag_id), a as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, " +
                "ilosc_w_dostawie, cena, nr_stawki, zmienil, cena_zbytu, poz_id_reg) select dokmag_id, @p0, @p2, @p3, @p4, @p6, @p7, @p10, pozmag_id from r returning pozmag_id) " +
                "select array[a.pozmag_id, r.pozmag_id] from a, r", art_id, reg_id, ilosc, ilosc_w_dostawie, cena, cenaReg, nr_stawki_vat, uzyt_id, doksp_id, nr_magazynu,
                cenaZbytu) ?? new int[0];
        }

        /// <summary>
        /// Zmienia pozycję poz_id otwartego PZD doksp_id (i jej regenerację pozreg_id: ta sama ilość, cenaReg); ilość nie mniejsza
        /// niż przyjęta już na PZ. Zwraca id pozycji, 0 gdy nie zmieniono.
        /// </summary>
        public int EdytujPozycjeDostawy(int poz_id, int pozreg_id, decimal ilosc, decimal ilosc_w_dostawie, decimal cena, decimal cenaReg, int nr_stawki_vat, int uzyt_id,
            int doksp_id, decimal cenaZbytu, int sposob_podsumowania, string uwagi, bool komis, decimal cenaBazowa)
        {
            return (int?)_polaczenie.ZwrocWartosc("with a as (update dokmag_pozycja p set ilosc = @p2, ilosc_w_dostawie = @p3, cena = @p4, nr_stawki = @p6, zmienil = @p7, " +
                "cena_zbytu = @p9, uwagi = @p10, cena_bazowa = @p11 from dokument_magazynowy d where p.pozmag_id = @p0 and d.dokmag_id = p.dokmag_id and d.dokmag_id = @p8 " +
                "and d.rodzaj = 'PZD' and d.status = 'N' and @p2 >= " + Przyjeto + " returning p.pozmag_id), r as (update dokmag_pozycja set ilosc = @p2, " +
                "ilosc_w_dostawie = @p3, cena = @p5, nr_stawki = @p6, zmienil = @p7 where pozmag_id = @p1 and dokmag_id = @p8 and exists (select 1 from a)) select pozmag_id from a",
                poz_id, pozreg_id, ilosc, ilosc_w_dostawie, cena, cenaReg, nr_stawki_vat, uzyt_id, doksp_id, cenaZbytu, uwagi, cenaBazowa) ?? 0;
        }

        /// <summary>
        /// Usuwa pozycję otwartego PZD i jej regenerację; false, gdy ich nie ma albo coś z nich przyjęto na PZ.
        /// </summary>
        public bool UsunPozycjeDostawy(int Poz_id, int PozReg_id, bool kaucja, int uzyt_id)
        {
            return _polaczenie.WykonajPolecenie("delete from dokmag_pozycja p using dokument_magazynowy d where p.pozmag_id in (@p0, @p1) and d.dokmag_id = p.dokmag_id " +
                "and d.rodzaj = 'PZD' and d.status = 'N' and not exists (select 1 from dokmag_pozycja z where z.pozmag_id_zrodlo in (@p0, @p1))", Poz_id, PozReg_id) > 0;
        }

        /// <summary>
        /// PZ (numer z rejestru "PZ" filii PZD) do magazynu nr_magazynu z pozostałych do przyjęcia ilości wybranych pozycji otwartego PZD
        /// (pozmag_id_zrodlo): podnosi stany, przy aktualizacja_cenZak ceny zakupu (ostatnią, średnią ważoną, FIFO gdy brak), przy
        /// aktualizacja_zam 'T' przypisuje pozycje oczekujące dostawcy. zakoncz_pz zamyka PZD (status 'Z'), dostawaWTrakciePrzyjecia
        /// oznacza je jako przyjmowane w trakcie dostawy. Zwraca numer PZ; "" i dokpz_id 0, gdy nie ma nic do przyjęcia.
        /// </summary>
        public string UtworzCzesciowePZ(int[] lista_pozidpzd, int pzd_id, int uzyt_id, int sposob_podsumowania, bool aktualizacja_cenZak, char aktualizacja_zam, string uwagi,
            char drukowanie_uwag, int nr_magazynu, bool zakoncz_pz, char rodzaj_pz, bool komis_przyjecie, bool aktualizacja_cenBazowych, out int dokpz_id,
            bool dostawaWTrakciePrzyjecia = false)
        {
            const string Wybrane = "from dokmag_pozycja p where p.dokmag_id = @p0 and p.pozmag_id = any(@p1) and p.ilosc > " + Przyjeto;
            DataRow pz = _polaczenie.WykonajWTransakcji(p =>
            {
                DataRow d = p.ZwrocTabele("insert into dokument_magazynowy (rodzaj, numer, filia_id, nr_mag, kontr_id, status, uzyt_id, nr_waluty, kurs, nr_fak_dostawcy, " +
                    "uwagi, drukowanie_uwag, komisowa, dokmag_id_zrodlowy, rodzaj_pz, doksp_id) select 'PZ', nastepny_numer('PZ', filia_id), filia_id, @p2, kontr_id, 'Z', " +
                    "coalesce(nullif(@p3, 0), uzyt_id), nr_waluty, kurs, nr_fak_dostawcy, @p4, @p5, @p6, dokmag_id, coalesce(nullif(@p7, ' '), rodzaj_pz), doksp_id " +
                    "from dokument_magazynowy d where dokmag_id = @p0 and rodzaj = 'PZD' and status = 'N' and exists (select 1 " + Wybrane + ") returning dokmag_id, numer, " +
                    "kontr_id, filia_id, uzyt_id", pzd_id, lista_pozidpzd ?? new int[0], nr_magazynu, uzyt_id, uwagi, drukowanie_uwag.ToString(), komis_przyjecie ? "T" : "N",
                    rodzaj_pz.ToString()).Rows.Cast<DataRow>().FirstOrDefault();
                if (d != null)
                    p.WykonajPolecenie("with x as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena, nr_stawki, pozmag_id_zrodlo, zmienil) select @p2, art_id, " +
                        "p.ilosc - " + Przyjeto + ", cena, nr_stawki, pozmag_id, @p4 " + Wybrane + " returning art_id, ilosc, cena, pozmag_id), " +
                        "s as (insert into stan_magazynowy as s (art_id, nr_mag, stan, cena_zak_ostatnia, cena_zak_srednia, cena_zak_fifo) select art_id, @p3, sum(ilosc), " +
                        "max(cena), round(sum(ilosc * cena) / sum(ilosc), 2), max(cena) from x group by art_id on conflict (art_id, nr_mag) do update set stan = s.stan + excluded.stan, " +
                        "cena_zak_ostatnia = case when @p5 then excluded.cena_zak_ostatnia else s.cena_zak_ostatnia end, cena_zak_srednia = case when @p5 then " +
                        "round((greatest(s.stan, 0) * coalesce(s.cena_zak_srednia, 0) + excluded.stan * excluded.cena_zak_srednia) / (greatest(s.stan, 0) + excluded.stan), 2) " +
                        "else s.cena_zak_srednia end, cena_zak_fifo = case when @p5 then coalesce(s.cena_zak_fifo, excluded.cena_zak_fifo) else s.cena_zak_fifo end), " +
                        "o as (update pozycja_oczekujaca o set pozmag_id = x.pozmag_id from x where @p6 = 'T' and o.pozmag_id is null and o.art_id = x.art_id " +
                        "and o.kontr_id = @p7 and o.filia_id = @p8) update dokument_magazynowy set status = case when @p9 then 'Z' else status end, " +
                        "w_trakcie_przyjecia = case when @p10 then 'T' else w_trakcie_przyjecia end where dokmag_id = @p0", pzd_id, lista_pozidpzd, d["dokmag_id"], nr_magazynu,
                        d["uzyt_id"], aktualizacja_cenZak, aktualizacja_zam.ToString(), d["kontr_id"], d["filia_id"], zakoncz_pz, dostawaWTrakciePrzyjecia);
                return d;
            });
            dokpz_id = pz == null ? 0 : (int)pz["dokmag_id"];
            return pz == null ? "" : (string)pz["numer"];
        }

        /// <summary>
        /// Kończy przyjmowanie dostawy w trakcie jej trwania: zdejmuje znacznik i zamyka PZD (status 'Z').
        /// </summary>
        public void ZakonczPrzyjmowanieWTrakcieDostawy(int dokDostId)
        {
            _polaczenie.WykonajPolecenie("update dokument_magazynowy set w_trakcie_przyjecia = 'N', status = 'Z' where dokmag_id = @p0 and rodzaj = 'PZD' and status = 'N'", dokDostId);
        }

        /// <summary>
        /// PZD z Moto Factory: jak UtworzNowePzD, bez VAT zerowego, komisu, kontroli detalu i KSeF.
        /// </summary>
        public int PrzyjmijPzDMotoFactory(string[] pozycje, int kontr_id, DateTime dataTrans, int nr_waluty, decimal kurs, int nr_sposobu_platnosci, DateTime termin_platnosci,
            string uwagi, char drukowanie_uwag, int uzyt_id, string numer_fakDost, int id_tabeli_kursu, decimal wartosc, int sposob_podsumowania, char elektroniczny,
            int filia_id, char rodzaj_pz, bool marza_narzut, out string numerPzD)
        {
            return UtworzNowePzD(pozycje, kontr_id, dataTrans, nr_waluty, kurs, nr_sposobu_platnosci, termin_platnosci, uwagi, drukowanie_uwag, uzyt_id, numer_fakDost,
                id_tabeli_kursu, wartosc, sposob_podsumowania, elektroniczny, filia_id, rodzaj_pz, false, false, false, false, marza_narzut, null, out numerPzD);
        }

        /// <summary>
        /// PZ z Moto Factory: jak UtworzCzesciowePZ przez wystawiającego PZD, z aktualizacją cen zakupu i zamówień, bez zamykania PZD.
        /// </summary>
        public string UtworzCzesciowePZMotoFactory(int[] listaPozidpzd, int pzdId, int nrMagazynu, out int dokpzId)
        {
            return UtworzCzesciowePZ(listaPozidpzd, pzdId, 0, 0, true, 'T', null, 'N', nrMagazynu, false, ' ', false, false, out dokpzId);
        }

        #endregion
    }
}
