/*
 * Stores and reads extra VAT procedure flags for contractors, articles and purchase documents, one
 * row per id in three tables. Each Zapisz method upserts that row and replaces all of its flags.
 * Each Pobierz method fetches the row through Wiersz and turns its columns into booleans through
 * Flaga. Two more methods check the EE flag across a whole list of articles.
 */
using System.Data;
using System.Linq;
using SelroTro.MotoCls.DodatkoweProceduryVAT;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.ProceduryVATGTU
{
    /// <summary>
    /// Dodatkowe procedury (oznaczenia JPK_V7) kontrahentów, artykułów i dokumentów zakupu.
    /// Dla id bez zapisanych procedur Pobierz… zwraca obiekt ze wszystkimi oznaczeniami false.
    /// </summary>
    public class DodatkoweProceduryVATRepo
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        public void ZapiszDodatkoweProceduryKontrahenta(int kontrId, DodatkoweProceduryVATKontrahent p)
        {
            // The insert has no column list, so the values follow the table's column order:
            // kontr_id, tp, sw, ee, mpp. A conflict overwrites all four flags, so callers pass the
            // full set and not only the flags that changed.
            _polaczenie.WykonajPolecenie(
                "insert into procedury_vat_kontrahent values (@p0, @p1, @p2, @p3, @p4) " +
                "on conflict (kontr_id) do update set tp = excluded.tp, sw = excluded.sw, ee = excluded.ee, mpp = excluded.mpp",
                kontrId, p.TP, p.SW, p.EE, p.MPP);
        }

        public void ZapiszDodatkoweProceduryArtykul(int artId, DodatkoweProceduryVATArtykul p)
        {
            // Same upsert for articles, with positional order art_id, ee, mr_t, mr_uz.
            _polaczenie.WykonajPolecenie(
                "insert into procedury_vat_artykul values (@p0, @p1, @p2, @p3) " +
                "on conflict (art_id) do update set ee = excluded.ee, mr_t = excluded.mr_t, mr_uz = excluded.mr_uz",
                artId, p.EE, p.MR_T, p.MR_UZ);
        }

        /// <summary>
        /// Zapisuje procedury dokumentu zakupu z użytkownikiem i czasem zapisu.
        /// </summary>
        public void ZapiszDodatkoweProceduryDokumentZakupu(int dokmagId, DodatkoweProceduryVATDokumentZak p, int userId)
        {
            // When a row already exists, the user and now() replace the earlier saver and time
            // along with both flags.
            _polaczenie.WykonajPolecenie(
                "insert into procedury_vat_dokument_zak values (@p0, @p1, @p2, @p3) " +
                "on conflict (dokmag_id) do update set imp = excluded.imp, mpp = excluded.mpp, uzyt_id = excluded.uzyt_id, czas = now()",
                dokmagId, p.IMP, p.MPP, userId);
        }

        public DodatkoweProceduryVATKontrahent PobierzDodatkoweProceduryKontrahenta(int kontrId)
        {
            // When no row exists the result is null, which Flaga turns into false for every flag.
            DataRow r = Wiersz("select * from procedury_vat_kontrahent where kontr_id = @p0", kontrId);
            return new DodatkoweProceduryVATKontrahent { TP = Flaga(r, "tp"), SW = Flaga(r, "sw"), EE = Flaga(r, "ee"), MPP = Flaga(r, "mpp") };
        }

        public DodatkoweProceduryVATArtykul PobierzDodatkoweProceduryArtykul(int artId)
        {
            DataRow r = Wiersz("select * from procedury_vat_artykul where art_id = @p0", artId);
            return new DodatkoweProceduryVATArtykul { EE = Flaga(r, "ee"), MR_T = Flaga(r, "mr_t"), MR_UZ = Flaga(r, "mr_uz") };
        }

        public DodatkoweProceduryVATDokumentZak PobierzDodatkoweProceduryDokumentZak(int dokmagId)
        {
            DataRow r = Wiersz("select * from procedury_vat_dokument_zak where dokmag_id = @p0", dokmagId);
            return new DodatkoweProceduryVATDokumentZak { IMP = Flaga(r, "imp"), MPP = Flaga(r, "mpp") };
        }

        /// <summary>
        /// True, gdy lista nie jest pusta i każdy z podanych artykułów ma procedurę EE.
        /// </summary>
        public bool CheckAtriclesAreEE(int[] artId)
        {
            // The left join plus "is true" makes an article with no row count as false, so [5, 7]
            // with no row for 7 gives false. An empty array gives count 0 and therefore false.
            return (bool)_polaczenie.ZwrocWartosc(
                "select count(*) > 0 and bool_and(p.ee is true) from unnest(@p0::int[]) a left join procedury_vat_artykul p on p.art_id = a", artId);
        }

        /// <summary>
        /// Te z podanych artykułów, które mają procedurę EE.
        /// </summary>
        public int[] GetArticlesIdWithEE(int[] artId)
        {
            // Drops ids without EE or without a row, returns them sorted, and lists repeated input
            // ids once.
            return _polaczenie.ZwrocTabele("select art_id from procedury_vat_artykul where ee and art_id = any(@p0) order by art_id", artId)
                .Rows.Cast<DataRow>().Select(r => (int)r[0]).ToArray();
        }

        private DataRow Wiersz(string sql, int id)
        {
            // Returns the first row, or null when the id has none.
            return _polaczenie.ZwrocTabele(sql, id).Rows.Cast<DataRow>().FirstOrDefault();
        }

        private static bool Flaga(DataRow r, string kolumna)
        {
            // A null row means no saved procedures, so the flag reads false.
            return r != null && (bool)r[kolumna];
        }
    }
}
