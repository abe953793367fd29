using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB.KsztaltowanieCeny.Services.Synchronization.SynchronizeArticleGroup
{
    /// <summary>
    /// Przypisanie nowych artykułów do grup notowań (pozycji drzewa cen w artykule).
    /// </summary>
    public class SynchronizeArticleGroupExternal
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>Artykuły bez rotacji i przedziału w drzewie dostają rotację artykułu (rot_id) i przedział cenowy ceny zbytu; pozostałe zostają.</summary>
        public bool SynchronizeArticleGroupProcess(int[] art_ids) => _polaczenie.WykonajPolecenie("update artykul a set id_rotacji = coalesce(rot_id, 0), id_przedzialu = " +
            "coalesce((select id from przedzial_cenowy where cena_zbytu >= coalesce(cena_od, 0) and cena_zbytu < coalesce(cena_do, 1e12) order by id limit 1), 0) " +
            "where art_id = any(@p0) and id_rotacji = 0 and id_przedzialu = 0", art_ids) >= 0;
    }
}
