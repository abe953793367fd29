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
    }
}
