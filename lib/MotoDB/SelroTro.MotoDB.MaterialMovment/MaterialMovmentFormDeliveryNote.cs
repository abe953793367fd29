namespace SelroTro.MotoDB.MaterialMovment
{
    /// <summary>
    /// MM wystawiane z WZ: towar WZ przechodzi do magazynu docelowego.
    /// </summary>
    public class MaterialMovmentFormDeliveryNote : MaterialMovmentBase
    {
        /// <summary>
        /// Wystawia MM z pozycjami WZ dokmag_id (nieanulowanej, nieprzypisanej do dokumentu sprzedaży, z innego magazynu),
        /// przypisuje do niego WZ, przenosi stany i tworzy PZ w magazynie nr_mag_docel. False, gdy WZ się nie nadaje.
        /// </summary>
        public bool WystawMM_Z_WZ(int dokmag_id, int uzyt_id, int sposob_podsumowania, int nr_mag_docel, int filia_id, int filia_id_docel)
        {
            return _polaczenie.WykonajWTransakcji(p =>
            {
                int? mm = (int?)p.ZwrocWartosc("with n as (select nextval(pg_get_serial_sequence('dokument', 'dok_id'))::int as id), " +
                    "w as (update dokument_magazynowy z set doksp_id = n.id from n where dokmag_id = @p0 and rodzaj = 'WZ' and status <> 'A' and doksp_id is null " +
                    "and nr_mag <> @p2 returning z.*), d as (insert into dokument (dok_id, typ, nr_dokumentu, kontr_id, nr_waluty, filia_id, nr_mag, filia_docel_id, " +
                    "nr_mag_docel, uzyt_id) select n.id, 'MM', nastepny_numer('MM', filia_id), kontr_id, nr_waluty, filia_id, nr_mag, @p3, @p2, @p1 from n, w returning dok_id), " +
                    "x as (insert into dokument_pozycja (dok_id, art_id, ilosc, cena, nr_stawki) select d.dok_id, p.art_id, p.ilosc, p.cena, a.nr_stawki " +
                    "from d, dokmag_pozycja p join artykul a on a.art_id = p.art_id where p.dokmag_id = @p0) select dok_id from d",
                    dokmag_id, uzyt_id, nr_mag_docel, filia_id_docel);
                if (mm != null)
                    Wystaw(p, mm.Value);
                return mm != null;
            });
        }
    }
}
