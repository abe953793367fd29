namespace SelroTro.MotoDB.MaterialMovment
{
    /// <summary>
    /// MM przyjmowane w magazynie docelowym jak dostawa (sprawdzane na PZ).
    /// </summary>
    public class MaterialMovemenWithDeliveryCheckingMode : MaterialMovmentBase
    {
        /// <summary>
        /// Magazyn docelowy PZ pwmId dokumentu MM; 0, gdy to nie PZ z MM.
        /// </summary>
        public int ZwrocMagazynDocelowy(int pwmId)
        {
            return (int?)_polaczenie.ZwrocWartosc("select m.nr_mag from dokument_magazynowy m join dokument d on d.dok_id = m.doksp_id " +
                "where m.dokmag_id = @p0 and m.rodzaj = 'PZ' and d.typ = 'MM'", pwmId) ?? 0;
        }

        /// <summary>
        /// PZ z MM sprawdzanego jak dostawa: przyjmuje całe otwarte PZD dokDost_id (doksp_id: MM) do magazynu nrMagazynu filii filiaId
        /// (jak SVDostawa.UtworzCzesciowePZ, zamykając PZD), bez tworzZrodlo nie wiąże pozycji PZ z pozycjami PZD; wydruk PZ w kolejce stacji nazwaPC.
        /// </summary>
        public void UtworzPz(int dokDost_id, int uzyt_id, string nazwaPC, int sposobPodsumowania, int nrMagazynu, int filiaId, bool tworzZrodlo)
        {
            new SVDostawa().UtworzCzesciowePZ(_polaczenie.ZwrocWartosc("select array_agg(pozmag_id) from dokmag_pozycja where dokmag_id = @p0", dokDost_id) as int[],
                dokDost_id, uzyt_id, sposobPodsumowania, true, 'N', null, 'N', nrMagazynu, true, ' ', false, false, out int pz);
            _polaczenie.WykonajPolecenie("with d as (update dokument_magazynowy set filia_id = @p1 where dokmag_id = @p0), z as (update dokmag_pozycja set pozmag_id_zrodlo = null " +
                "where dokmag_id = @p0 and not @p2) insert into kolejka_wydruku (dok_id, rodzaj, stacja, filia_id, uzyt_id) select @p0, 'PZ', @p3, @p1, @p4 where @p0 > 0",
                pz, filiaId, tworzZrodlo, nazwaPC, uzyt_id);
        }
    }
}
