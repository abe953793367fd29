/*
 * Gives articles whose rotation and interval are both 0 the article's rot_id, plus the lowest-ID
 * price interval whose [cena_od, cena_do) holds the sale price, whatever that interval's rotation.
 * A price of 150, with intervals [100, 200) as id 3 and [0, open) as id 5, gets 3. Returns true
 * whenever the command reports zero or more rows.
 */
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.KsztaltowanieCeny.Services.Synchronization.SynchronizeArticleGroup
{
    public class SynchronizeArticleGroupExternal
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>Artykuły bez rotacji i przedziału w drzewie cen dostają rotację artykułu i przedział ceny zbytu.</summary>
        public bool SynchronizeArticleGroupProcess(int[] art_ids) => _polaczenie.WykonajPolecenie("update artykul a set id_rotacji = coalesce(rot_id, 0), id_przedzialu = " +
            "coalesce((select id from przedzial_cenowy where cena_zbytu >= coalesce(cena_od, 0) and cena_zbytu < coalesce(cena_do, 1e12) order by id limit 1), 0) " +
            "where art_id = any(@p0) and id_rotacji = 0 and id_przedzialu = 0", art_ids) >= 0;
    }
}
