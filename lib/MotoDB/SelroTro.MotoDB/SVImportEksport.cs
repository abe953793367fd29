using System;
using System.Data;
using SelroTro.MotoCls.WierzytelnosciAgregacja;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>Importy i eksporty danych (słowniki, kartoteki, systemy księgowe).</summary>
    public class SVImportEksport
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        #region RAKS, CDN Optima, JPK/GTU, PBR2
        /// <summary>Nagłówek dokumentu sprzedaży z wartościami pozycji (do SVRaport.Pozycje).</summary>
        private const string NaglowekCDN = "select d.dok_id, d.nr_dokumentu, d.typ, d.data, d.kontr_id, k.skrot, k.nip, d.sposob_plat_id, d.termin_platnosci, d.nr_waluty, d.kurs, " +
            SVRaport.Netto + " as netto, round(sum(p.ilosc * p.cena * v.procent / 100), 2) as vat";
        private const string NaDokument = " group by d.dok_id, k.kontr_id order by d.data, d.dok_id";
        private const string ProceduryKontr = "unnest(array['TP', 'SW', 'EE', 'MPP'], array[p.tp, p.sw, p.ee, p.mpp]) u(kod, jest)";

        /// <summary>Rejestr VAT dla RAKS: wiersz na dokument i stawkę; rodzaj 'P' paragony, inny faktury i korekty.</summary>
        public DataTable ZaladujDokumentyRaks(DateTime data_od, DateTime data_do, char rodzaj)
        {
            return _polaczenie.ZwrocTabele("select d.dok_id, d.nr_dokumentu, d.typ, d.data, d.kontr_id, v.procent as stawka, " + SVRaport.Netto + " as netto, round(sum(p.ilosc * p.cena * v.procent / 100), 2) as vat" +
                SVRaport.Pozycje + " and (@p2 = 'P') = (d.typ = 'PG') group by d.dok_id, v.procent order by d.data, d.dok_id, v.procent", data_od, data_do, rodzaj.ToString());
        }

        public DataTable ZaladujArtykulyRaks(int[] lista_art)
        {
            return _polaczenie.ZwrocTabele("select a.art_id, a.prefiks, a.indeks, a.nazwa, j.jm, v.procent as stawka, a.cena_zbytu, a.gtu from artykul a left join jednostka_miary j using (nr_jm) " +
                "join stawka_vat v using (nr_stawki) where a.art_id = any(@p0) order by 1", lista_art);
        }

        public DataTable ZaladujKontrahentowRaks(int[] lista_kontr)
        {
            return _polaczenie.ZwrocTabele("select kontr_id, skrot, nazwa, ulica, ulica_nr, kod, miejscowosc, panstwo, nip, regon, podatnik from kontrahent where kontr_id = any(@p0) order by 1", lista_kontr);
        }

        /// <summary>Liczba wystawionych dokumentów obrotowych (FA, PG, FK) z okresu.</summary>
        public int ObliczIloscDokumentow(DateTime data_od, DateTime data_do)
        {
            return Convert.ToInt32(_polaczenie.ZwrocWartosc("select count(distinct d.dok_id)" + SVRaport.Pozycje, data_od, data_do));
        }

        /// <summary>Nagłówki dokumentów dla CDN; rodzaj 'P' paragony, inny faktury i korekty.</summary>
        public DataTable ZaladujDokumentyCDN(DateTime data_od, DateTime data_do, char rodzaj)
        {
            return _polaczenie.ZwrocTabele(NaglowekCDN + SVRaport.Pozycje + " and (@p2 = 'P') = (d.typ = 'PG')" + NaDokument, data_od, data_do, rodzaj.ToString());
        }

        /// <summary>Nagłówki dokumentów sprzedaży typów "FA,PG,…".</summary>
        public DataTable EksportCDNOPtimaSprzedaz(DateTime dataOd, DateTime dataDo, string typyDokumentow)
        {
            return _polaczenie.ZwrocTabele(NaglowekCDN + SVRaport.Pozycje + " and d.typ = any(string_to_array(@p2, ','))" + NaDokument, dataOd, dataDo, typyDokumentow);
        }

        public DataTable EksportCDNOPtimaPozycje(int doksp_id)
        {
            return _polaczenie.ZwrocTabele("select p.poz_id, p.art_id, a.prefiks, a.indeks, coalesce(p.nazwa, a.nazwa) as nazwa, p.ilosc, p.cena, v.procent as stawka, round(p.ilosc * p.cena, 2) as netto, a.gtu " +
                "from dokument_pozycja p join artykul a using (art_id) join stawka_vat v on v.nr_stawki = p.nr_stawki where p.dok_id = @p0 order by p.poz_id", doksp_id);
        }

        /// <summary>Kontrahenci dokumentów z okresu; paragony: także z paragonów.</summary>
        public DataTable EksportCDNOptimaKontrahent(DateTime dataOd, DateTime dataDo, bool paragony)
        {
            return _polaczenie.ZwrocTabele("select distinct k.kontr_id, k.skrot, k.nazwa, k.ulica, k.ulica_nr, k.kod, k.miejscowosc, k.panstwo, k.nip, k.regon, k.podatnik" +
                SVRaport.Pozycje + " and (@p2 or d.typ <> 'PG') and k.kontr_id > 0 order by k.skrot", dataOd, dataDo, paragony);
        }

        /// <summary>Nieanulowane PZ z okresu z wartościami wg stawek pozycji.</summary>
        public DataTable EksportCDNOPtimaZakup(DateTime dataOd, DateTime dataDo)
        {
            return _polaczenie.ZwrocTabele("select m.dokmag_id, m.numer, m.nr_fak_dostawcy, m.data, m.data_transakcji, m.kontr_id, k.skrot, k.nip, m.termin_platnosci, m.nr_waluty, " +
                "round(sum(p.ilosc * p.cena), 2) as netto, round(sum(p.ilosc * p.cena * v.procent / 100), 2) as vat from dokument_magazynowy m join dokmag_pozycja p using (dokmag_id) " +
                "join stawka_vat v on v.nr_stawki = p.nr_stawki left join kontrahent k on k.kontr_id = m.kontr_id where m.rodzaj = 'PZ' and m.status <> 'A' and m.data between @p0::date and @p1::date " +
                "group by m.dokmag_id, k.kontr_id order by m.data, m.dokmag_id", dataOd, dataDo);
        }

        /// <summary>Wierzytelności dokumentów "id,id,…" typu rodzaj ("" każdego) ze spłatami; splacona: spłacone/niespłacone/wszystkie.</summary>
        public DataTable EkportCDNOptimaPlatnosci(string rodzaj, string idDokumentow, OpcjeSplacenia splacona)
        {
            return _polaczenie.ZwrocTabele("select d.dok_id, w.wierz_id, w.nr_dokumentu, w.kwota, w.zaplacono, w.termin_platnosci, w.sposob_plat_id, s.splata_id, s.data, s.kwota as kwota_splaty " +
                "from dokument d join wierzytelnosc w on w.kontr_id = d.kontr_id and w.nr_dokumentu = d.nr_dokumentu left join splata s using (wierz_id) " +
                "where d.dok_id = any(string_to_array(@p1, ',')::int[]) and coalesce(@p0, '') in ('', d.typ) and (@p2 = 0 or (@p2 = 1) = (w.zaplacono >= w.kwota)) order by 1, s.data",
                rodzaj, idDokumentow, (int)splacona);
        }

        /// <summary>Wierzytelność faktury o numerze i typie ("" każdy) z kwotą do zapłaty.</summary>
        public DataTable ZwrocDaneDoZaplatyNew(string numerFaktury, string typ)
        {
            return _polaczenie.ZwrocTabele("select w.wierz_id, d.dok_id, d.typ, w.nr_dokumentu, w.kontr_id, k.skrot, k.nazwa, w.kwota, w.zaplacono, w.kwota - w.zaplacono as do_zaplaty, w.termin_platnosci, w.sposob_plat_id " +
                "from dokument d join wierzytelnosc w on w.kontr_id = d.kontr_id and w.nr_dokumentu = d.nr_dokumentu join kontrahent k on k.kontr_id = w.kontr_id " +
                "where d.nr_dokumentu = @p0 and coalesce(@p1, '') in ('', d.typ)", numerFaktury, typ);
        }

        public DataTable ZwrocSplatyZaOkres(DateTime dataOd, DateTime dataDo)
        {
            return _polaczenie.ZwrocTabele("select s.splata_id, s.data, s.kwota, s.kwota_pln, s.sposob_plat_id, w.wierz_id, w.nr_dokumentu, w.kontr_id, k.skrot from splata s join wierzytelnosc w using (wierz_id) " +
                "join kontrahent k on k.kontr_id = w.kontr_id where s.data between @p0::date and @p1::date order by s.data, s.splata_id", dataOd, dataDo);
        }

        /// <summary>Procedury JPK kontrahenta: TP, SW, EE, MPP.</summary>
        public string[] ZwrocKodyJpkKontrahenta(int kontrId)
        {
            return _polaczenie.ZwrocWiersze("select kod from procedury_vat_kontrahent p, " + ProceduryKontr + " where kontr_id = @p0 and jest", kontrId);
        }

        /// <summary>Kody JPK dokumentu sprzedaży: jego kody GTU i procedury jego kontrahenta.</summary>
        public string[] ZwrocKodyJpkSprzedaz(string id)
        {
            return _polaczenie.ZwrocWiersze("select kod from gtu_dokument where dok_id::text = @p0 and doc_type <> 'FZ' union select kod from dokument d join procedury_vat_kontrahent p using (kontr_id), " +
                ProceduryKontr + " where d.dok_id::text = @p0 and jest order by 1", id);
        }

        /// <summary>Kody JPK dokumentu zakupu: jego kody GTU (doc_type 'FZ') i procedury IMP, MPP.</summary>
        public string[] ZwrocKodyJpkZakup(string id)
        {
            return _polaczenie.ZwrocWiersze("select kod from gtu_dokument where dok_id::text = @p0 and doc_type = 'FZ' union select kod from procedury_vat_dokument_zak, " +
                "unnest(array['IMP', 'MPP'], array[imp, mpp]) u(kod, jest) where dokmag_id::text = @p0 and jest order by 1", id);
        }

        /// <summary>Kody GTU artykułów z pozycji dokumentu sprzedaży.</summary>
        public string[] GetGtuCodesOfDocument(int dokId)
        {
            return _polaczenie.ZwrocWiersze("select distinct a.gtu from dokument_pozycja p join artykul a using (art_id) where p.dok_id = @p0 and a.gtu is not null order by 1", dokId);
        }

        /// <summary>Zeruje kody GTU artykułów, których nie ma (już) w słowniku kodów artykułów.</summary>
        public void UpdateArticleGtuToNull()
        {
            _polaczenie.WykonajPolecenie("update artykul a set gtu = null where gtu is not null and not exists (select from gtu_definicja where rodzaj = 'A' and kod = a.gtu and data_usuniecia is null)");
        }

        /// <summary>Artykuły prefiksu ("" każdego); cargoOnly: bez usług.</summary>
        public DataTable ReturnArticlesToExportPBR2(string prefix, bool onlyActive, bool onlyOffered, bool cargoOnly)
        {
            return _polaczenie.ZwrocTabele("select a.art_id, a.prefiks, a.indeks, a.nazwa, j.jm, v.procent as stawka, a.cena_zbytu, a.nr_waluty_zbytu, a.nr_grupy, a.aktywny, a.gtu, " +
                "(select coalesce(sum(stan), 0) from stan_magazynowy s where s.art_id = a.art_id) as stan from artykul a left join prefiks f using (prefiks) left join jednostka_miary j using (nr_jm) " +
                "join stawka_vat v using (nr_stawki) where coalesce(@p0, '') in ('', a.prefiks) and (not @p1 or a.aktywny = 'T') and (not @p2 or f.oferowany = 'T') and (not @p3 or a.usluga = 'N') order by 2, 3",
                prefix, onlyActive, onlyOffered, cargoOnly);
        }

        /// <summary>Aktywni kontrahenci.</summary>
        public DataTable ReturnContrahentsToExportPBR2()
        {
            return _polaczenie.ZwrocTabele("select kontr_id, skrot, nazwa, ulica, ulica_nr, kod, miejscowosc, panstwo, nip, rodzaj, nr_profilu from kontrahent where aktywny = 'T' order by skrot");
        }

        public string[] ReturnContractorsCountries()
        {
            return _polaczenie.ZwrocWiersze("select distinct panstwo from kontrahent order by 1");
        }

        /// <summary>Kategorie: grupy rabatowe.</summary>
        public DataTable ReturnCategoriesToExportPBR2()
        {
            return _polaczenie.ZwrocTabele("select baza as id, nazwa from baza_rabatowa order by 1");
        }

        /// <summary>Atrybuty (producent): prefiksy.</summary>
        public DataTable ReturnAttributesToExportPBR2()
        {
            return _polaczenie.ZwrocTabele("select pref_id as id, prefiks, nazwa from prefiks order by 2");
        }
        #endregion
    }
}
