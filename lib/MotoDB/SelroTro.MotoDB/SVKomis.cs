using System;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.UslugiZewnetrzne;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Komis: komisowe PZD/PZ (komisowa 'T') filii źródłowej, sprzedaż z nich (dokument_pozycja.pozmag_id_dost) i rozliczenie z MP.
    /// </summary>
    public class SVKomis
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>Pozycje komisowych PZ (z, r, a) z ilością już sprzedaną s.sp.</summary>
        private const string Komisowe = "from dokmag_pozycja z join dokument_magazynowy r using (dokmag_id) join artykul a on a.art_id = z.art_id cross join lateral " +
            "(select coalesce(sum(ilosc), 0) sp from dokument_pozycja where pozmag_id_dost = z.pozmag_id) s where r.rodzaj = 'PZ' and r.komisowa = 'T' and r.status <> 'A'";

        private const string Zrodlo = "(select komis_zrodlo_id from filia where filia_id = @p0)";

        /// <summary>Raport komisu filii po artykułach: przyjeto, sprzedano, pozostalo, wartosc (pozostałego); filtr 1: tylko z pozostałą ilością.</summary>
        public DataTable ZaladujRaportKomisowy(int filtr, int filia_id)
        {
            return _polaczenie.ZwrocTabele("select z.art_id, a.prefiks, a.indeks, a.nazwa, sum(z.ilosc) przyjeto, sum(s.sp) sprzedano, sum(z.ilosc - s.sp) pozostalo, " +
                "sum((z.ilosc - s.sp) * z.cena) wartosc " + Komisowe + " and r.filia_id = @p1 group by 1, 2, 3, 4 having @p0 <> 1 or sum(z.ilosc - s.sp) > 0 order by 2, 3",
                filtr, filia_id);
        }

        /// <summary>Wartość komisu klienta u partnera pod adresem; przy błędzie jego komunikat.</summary>
        public string ZwrocWartoscKomisu(string fiks, string motonet, string pin, string adres)
        {
            try { return new CLDostawcaKomisMP(adres, null, fiks, motonet, pin).ZwrocWartoscKomisu(); }
            catch (Exception ex) { return ex.Message; }
        }

        /// <summary>Sprzedaż z komisowych PZ filii w dniach [naDate - ileDniWstecz, naDate] (bez szkiców): "poz_id|prefiks.indeks|ilosc|cena_zakupu".</summary>
        public string[] PrzygotujSprzedane(int filiaId, int ileDniWstecz, DateTime naDate)
        {
            return _polaczenie.ZwrocWiersze("select x.poz_id || '|' || a.prefiks || '.' || a.indeks || '|' || x.ilosc || '|' || z.cena from dokument_pozycja x " +
                "join dokument d using (dok_id) join dokmag_pozycja z on z.pozmag_id = x.pozmag_id_dost join dokument_magazynowy r on r.dokmag_id = z.dokmag_id " +
                "join artykul a on a.art_id = x.art_id where r.rodzaj = 'PZ' and r.komisowa = 'T' and r.filia_id = @p0 and d.w_przygotowaniu = 'N' " +
                "and d.data between @p2::date - @p1 and @p2::date order by x.poz_id", filiaId, ileDniWstecz, naDate);
        }

        /// <summary>Przyjmuje całe PZD na komisową PZ do głównego magazynu jego filii; false, gdy nie było czego przyjąć.</summary>
        public bool UtworzPZ(string pzdId, ref int pzId)
        {
            int d = int.Parse(pzdId);
            new SVDostawa().UtworzCzesciowePZ(_polaczenie.ZwrocWiersze("select pozmag_id from dokmag_pozycja where dokmag_id = @p0", d).Select(int.Parse).ToArray(), d,
                0, 0, true, 'N', null, 'N', Convert.ToInt32(_polaczenie.ZwrocWartosc("select min(m.nr_mag) from magazyn m join dokument_magazynowy d using (filia_id) " +
                "where d.dokmag_id = @p0 and m.glowny = 'T'", d)), true, ' ', true, false, out pzId);
            return pzId != 0;
        }

        /// <summary>Sprzedanym pozycjom filii źródłowej komisu bez źródła daje źródło: najstarszą komisową pozycję PZ artykułu z niesprzedaną ilością.</summary>
        public bool PrzepiszZrodla(int filiaKomisId)
        {
            _polaczenie.WykonajPolecenie("update dokument_pozycja x set pozmag_id_dost = (select z.pozmag_id " + Komisowe + " and r.filia_id = d.filia_id " +
                "and z.art_id = x.art_id and z.ilosc > s.sp order by r.data, z.pozmag_id limit 1) from dokument d where d.dok_id = x.dok_id " +
                "and d.filia_id = " + Zrodlo + " and x.pozmag_id_dost is null", filiaKomisId);
            return true;
        }

        /// <summary>Po starych błędach: pozycje sprzedaży wskazujące pozycję komisowego PZD przepina na pozycję PZ, która ją przyjęła.</summary>
        public void AwaryjnePrzepinanieKomisuNaZielonePZ(int filiaKomisId)
        {
            _polaczenie.WykonajPolecenie("update dokument_pozycja x set pozmag_id_dost = z.pozmag_id from dokmag_pozycja p join dokument_magazynowy q using (dokmag_id), " +
                "dokmag_pozycja z join dokument_magazynowy r using (dokmag_id) where p.pozmag_id = x.pozmag_id_dost and q.rodzaj = 'PZD' and q.komisowa = 'T' " +
                "and q.filia_id = " + Zrodlo + " and z.pozmag_id_zrodlo = p.pozmag_id and r.rodzaj = 'PZ' and r.status <> 'A'", filiaKomisId);
        }

        /// <summary>
        /// Usuwa z nieprzyjętych komisowych PZD filii pozycje skasowane w MP (pytanie pod adresem); zwraca komunikaty, przy błędzie sukces false.
        /// </summary>
        public string[] SprawdzSkasowanePozycje(string adres, int filiaId, string fiks, string motonet, string pin, ref bool sukces)
        {
            try
            {
                return _polaczenie.ZwrocWiersze("delete from dokmag_pozycja p using dokument_magazynowy d, artykul a, unnest(@p1::text[]) w where d.dokmag_id = p.dokmag_id " +
                    "and a.art_id = p.art_id and d.rodzaj = 'PZD' and d.komisowa = 'T' and d.filia_id = @p0 and d.nr_fak_dostawcy = split_part(w, '|', 1) " +
                    "and a.prefiks || '.' || a.indeks = split_part(w, '|', 2) and not exists (select 1 from dokmag_pozycja y where y.pozmag_id_zrodlo = p.pozmag_id) " +
                    "returning 'Usunięto ' || split_part(w, '|', 2) || ' z ' || d.numer", filiaId, new CLDostawcaKomisMP(adres, null, fiks, motonet, pin).ZwrocSkasowanePozycje());
            }
            catch (Exception ex)
            {
                sukces = false;
                return new[] { ex.Message };
            }
        }

        /// <summary>Kładzie niesprzedane ilości komisowych PZ filii na lokalizację komisową "KOMIS" ich magazynu (zakłada ją); false, gdy nie ma czego.</summary>
        public bool PrzygotoawnieKomisu(int filiaId)
        {
            return _polaczenie.WykonajPolecenie("with k as (select z.art_id, r.nr_mag, sum(z.ilosc - s.sp) ile " + Komisowe + " and r.filia_id = @p0 group by 1, 2 " +
                "having sum(z.ilosc - s.sp) > 0), l as (insert into lokalizacja (nr_mag, nazwa, komis) select distinct nr_mag, 'KOMIS', 'T' from k on conflict (nr_mag, nazwa) " +
                "do update set komis = 'T' returning lok_id, nr_mag) insert into artykul_lokalizacja (art_id, lok_id, stan, komis_domyslna) select k.art_id, l.lok_id, k.ile, 'T' " +
                "from k join l using (nr_mag) on conflict (art_id, lok_id) do update set stan = excluded.stan, komis_domyslna = 'T'", filiaId) > 0;
        }

        /// <summary>Przyjmuje na PZ wszystkie otwarte komisowe PZD z czymś do przyjęcia; false, gdy któregoś się nie udało.</summary>
        public bool PrzyjmijDostawyKomisoweAdmin()
        {
            int pz = 0;
            return _polaczenie.ZwrocWiersze("select distinct p.dokmag_id from dokmag_pozycja p join dokument_magazynowy d using (dokmag_id) where d.rodzaj = 'PZD' " +
                "and d.komisowa = 'T' and d.status = 'N' and p.ilosc > " + SVDostawa.Przyjeto).Aggregate(true, (ok, d) => UtworzPZ(d, ref pz) && ok);
        }
    }
}
