using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Slowniki.Models;
using SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit;

namespace SelroTro.MotoDB.Slowniki.GrupyRabatowe
{
    /// <summary>
    /// Źródło słownika kształtowania cen (slowniki_grupy_rabatowe): wartości, których słownikowi brakuje względem
    /// grup rabatowych i profili, oraz wspólne dla handlerów warunki i odczyt pozycji.
    /// </summary>
    public class DictionaryDiscoutGroupSource
    {
        /// <summary>
        /// Warunek pozycji na kolumnach słownika z parametrów @p0..@p3 (zob. Parametry).
        /// </summary>
        internal const string Pozycja = "nr_grupy = @p0 and id_podgrupy = @p1 and id_rotacji = @p2 and id_przedzialu = @p3";

        private readonly IConnectionHandler _polaczenie;

        public DictionaryDiscoutGroupSource(IConnectionHandler polaczenie)
        {
            _polaczenie = polaczenie;
        }

        /// <summary>
        /// Brakujące wartości: pozycja każdej grupy rabatowej i każda pozycja słownika w każdym profilu; wartość
        /// z slow_rab grupy (albo 0), minimalna marża z grupy albo z pozycji.
        /// </summary>
        public DataTable GetMissing()
        {
            return _polaczenie.ZwrocTabele(
                "select q.nr_grupy, q.id_podgrupy, q.id_rotacji, q.id_przedzialu, p.nr_prof as nr_profilu, coalesce(r.wartosc, 0) as wartosc, q.min_marza " +
                "from (select baza as nr_grupy, 0 as id_podgrupy, 0 as id_rotacji, 0 as id_przedzialu, min_marza from baza_rabatowa " +
                "union select nr_grupy, id_podgrupy, id_rotacji, id_przedzialu, max(min_marza) from slowniki_grupy_rabatowe " +
                "where id_podgrupy <> 0 or id_rotacji <> 0 or id_przedzialu <> 0 group by 1, 2, 3, 4) q cross join profil_rabatowy p " +
                "left join slow_rab r on r.nr_grupy_rabatowej = q.nr_grupy and r.nr_profilu = p.nr_prof " +
                "where not exists (select 1 from slowniki_grupy_rabatowe s where (s.nr_grupy, s.id_podgrupy, s.id_rotacji, s.id_przedzialu, s.nr_profilu) = " +
                "(q.nr_grupy, q.id_podgrupy, q.id_rotacji, q.id_przedzialu, p.nr_prof))");
        }

        /// <summary>
        /// Nazwa pozycji wiersza o aliasie alias: nazwa jej najniższego wybranego poziomu.
        /// </summary>
        internal static string Nazwa(string alias)
        {
            return $"coalesce((select nazwa from przedzial_cenowy where id = {alias}.id_przedzialu), (select nazwa from rotacja where rot_id = {alias}.id_rotacji), " +
                $"(select nazwa from podgrupa_rabatowa where id = {alias}.id_podgrupy), (select nazwa from baza_rabatowa where baza = {alias}.nr_grupy)) as nazwa";
        }

        internal static object[] Parametry(DiscoutGroupPosition pozycja, params object[] dalsze)
        {
            return new object[] { pozycja.DiscoutGroup, pozycja.SubGroup, pozycja.Rotation, pozycja.PriceInterval }.Concat(dalsze).ToArray();
        }

        internal static DiscoutGroupPosition PozycjaWiersza(DataRow w)
        {
            return new DiscoutGroupPosition { DiscoutGroup = (int)w["nr_grupy"], SubGroup = (int)w["id_podgrupy"], Rotation = (int)w["id_rotacji"], PriceInterval = (int)w["id_przedzialu"] };
        }

        internal static DiscoutGroupUnitName Jednostka(DataRow w)
        {
            return new DiscoutGroupUnitName
            {
                Position = PozycjaWiersza(w), ProfileNo = (int)w["nr_profilu"], Value = (decimal)w["wartosc"],
                MinMargin = w["min_marza"] as decimal? ?? 0, Name = w.Table.Columns.Contains("nazwa") ? w["nazwa"] as string : null
            };
        }
    }
}
