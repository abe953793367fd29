using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.MaterialMovment
{
    /// <summary>
    /// Przesunięcia międzymagazynowe MM: dokument (rodzaj "MM") z pozycjami przenosi towar z magazynu nr_mag (filia_id)
    /// do nr_mag_docel (filia_docel_id). Do wystawienia jest w przygotowaniu (w_przygotowaniu 'T'); wystawiony dostaje numer
    /// z rejestru "MM", przenosi stany i ma dokumenty magazynowe (doksp_id): PZ w magazynie docelowym, WZ w źródłowym.
    /// </summary>
    public class MaterialMovmentBase
    {
        protected readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Zapisuje nagłówek przygotowanego MM dokMM_id_old i, bez w_przygotowaniu, wystawia go: WZ (z wydaniem przy
        /// wydanie_magazynowe 'T', z wydrukiem przy wydrukWz), PZ i przeniesienie stanów. Rzuca, gdy magazyny są te same
        /// albo nie ma takiego MM w przygotowaniu.
        /// </summary>
        public MaterialMovementCreationInfo ZapiszNowyDokumentMM(int dokMM_id_old, int kontr_id, int nr_waluty, decimal kurs, decimal netto, decimal vat, string uwagi,
            char drukowanie_uwag, int uzyt_id, int nr_magazynu_zrodlo, int nr_magazynu_docel, decimal wartosc, bool w_przygotowaniu, bool wydrukWz,
            char wydanie_magazynowe, string stacja, int filia_zr_id, int filia_docel_id, int sposob_podsumowania, bool reczny)
        {
            if (nr_magazynu_zrodlo == nr_magazynu_docel)
                throw new ArgumentException("Magazyn docelowy MM musi być inny niż źródłowy");
            return _polaczenie.WykonajWTransakcji(p =>
            {
                MaterialMovementCreationInfo info = new MaterialMovementCreationInfo
                {
                    DokspId = dokMM_id_old,
                    Numer = p.ZwrocWartosc("update dokument set kontr_id = @p1, nr_waluty = @p2, uwagi = @p3, drukowanie_uwag = @p4, uzyt_id = @p5, nr_mag = @p6, " +
                        "nr_mag_docel = @p7, filia_id = @p8, filia_docel_id = @p9, w_przygotowaniu = case when @p10 then 'T' else 'N' end, " +
                        "nr_dokumentu = case when @p10 then nr_dokumentu else nastepny_numer('MM', @p8) end where dok_id = @p0 and typ = 'MM' and w_przygotowaniu = 'T' " +
                        "returning coalesce(nr_dokumentu, '')", dokMM_id_old, kontr_id, nr_waluty, uwagi, drukowanie_uwag.ToString(), uzyt_id, nr_magazynu_zrodlo,
                        nr_magazynu_docel, filia_zr_id, filia_docel_id, w_przygotowaniu) as string ?? throw new ArgumentException("Nie ma takiego MM w przygotowaniu")
                };
                if (!w_przygotowaniu)
                {
                    info.WzId = DokumentMagazynowy(p, dokMM_id_old, "WZ");
                    info.PzId = Wystaw(p, dokMM_id_old);
                    p.WykonajPolecenie("with w as (insert into wydanie (dokmag_id, uzyt_id) select @p0, @p1 where @p2) " +
                        "insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, uzyt_id) select @p0, 'WZ', @p4, @p5, @p1 where @p3",
                        info.WzId, uzyt_id, wydanie_magazynowe == 'T', wydrukWz, stacja, filia_zr_id);
                }
                return info;
            });
        }

        /// <summary>
        /// Usuwa MM w przygotowaniu z pozycjami (wystawionego nie).
        /// </summary>
        public void UsunDokumentMM(int DokMM_id, int uzyt_id)
        {
            _polaczenie.WykonajPolecenie("delete from dokument where dok_id = @p0 and typ = 'MM' and w_przygotowaniu = 'T'", DokMM_id);
        }

        public void ZapiszFilieMagazynDocelowy(int dokspId, int filiaId, int nrMagazynu)
        {
            _polaczenie.WykonajPolecenie("update dokument set filia_docel_id = @p1, nr_mag_docel = @p2 where dok_id = @p0", dokspId, filiaId, nrMagazynu);
        }

        /// <summary>
        /// Filia i magazyn docelowy dokumentu (FiliaId, Filia - skrót, NrMagazynu, Magazyn - nazwa); null, gdy dokumentu nie ma.
        /// </summary>
        public Dictionary<string, object> ZwrocMMFilieMagazynDocelowy(int dokspId)
        {
            DataTable t = _polaczenie.ZwrocTabele("select d.filia_docel_id as \"FiliaId\", f.skrot as \"Filia\", d.nr_mag_docel as \"NrMagazynu\", m.nazwa as \"Magazyn\" " +
                "from dokument d left join filia f on f.filia_id = d.filia_docel_id left join magazyn m on m.nr_mag = d.nr_mag_docel where d.dok_id = @p0", dokspId);
            return t.Rows.Cast<DataRow>().Select(w => t.Columns.Cast<DataColumn>().ToDictionary(k => k.ColumnName, k => w.IsNull(k) ? null : w[k])).FirstOrDefault();
        }

        /// <summary>
        /// Wystawia MM mm: przenosi stany jego pozycji z magazynu źródłowego do docelowego i tworzy PZ w docelowym; zwraca id PZ.
        /// </summary>
        protected static int Wystaw(IConnectionHandler p, int mm)
        {
            p.WykonajPolecenie("insert into stan_magazynowy (art_id, nr_mag, stan) select p.art_id, m.nr_mag, sum(p.ilosc * m.znak) from dokument d " +
                "join dokument_pozycja p on p.dok_id = d.dok_id, lateral (values (d.nr_mag, -1), (d.nr_mag_docel, 1)) m (nr_mag, znak) where d.dok_id = @p0 " +
                "group by p.art_id, m.nr_mag on conflict (art_id, nr_mag) do update set stan = stan_magazynowy.stan + excluded.stan", mm);
            return DokumentMagazynowy(p, mm, "PZ");
        }

        /// <summary>
        /// Zatwierdzony dokument magazynowy MM mm (numer "rodzaj/id") z jego pozycjami: PZ w magazynie docelowym, WZ w źródłowym.
        /// </summary>
        private static int DokumentMagazynowy(IConnectionHandler p, int mm, string rodzaj)
        {
            return (int)p.ZwrocWartosc("with n as (select nextval(pg_get_serial_sequence('dokument_magazynowy', 'dokmag_id'))::int as id), " +
                "d as (insert into dokument_magazynowy (dokmag_id, rodzaj, numer, filia_id, nr_mag, kontr_id, doksp_id, status, uzyt_id, nr_waluty) " +
                "select n.id, @p1, nastepny_numer(@p1, case when @p1 = 'PZ' then filia_docel_id else filia_id end), case when @p1 = 'PZ' then filia_docel_id else filia_id end, case when @p1 = 'PZ' then nr_mag_docel else nr_mag end, " +
                "kontr_id, dok_id, 'Z', uzyt_id, nr_waluty from n, dokument where dok_id = @p0 returning dokmag_id), " +
                "x as (insert into dokmag_pozycja (dokmag_id, art_id, ilosc, cena) select d.dokmag_id, art_id, ilosc, cena from d, dokument_pozycja where dok_id = @p0) " +
                "select dokmag_id from d", mm, rodzaj);
        }
    }
}
