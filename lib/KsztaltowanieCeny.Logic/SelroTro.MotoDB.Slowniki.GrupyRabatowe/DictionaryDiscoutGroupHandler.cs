using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Slowniki.Abstract;
using SelroTro.Ogolne.Slowniki.Models;
using SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit;
using static SelroTro.MotoDB.Slowniki.GrupyRabatowe.DictionaryDiscoutGroupSource;

namespace SelroTro.MotoDB.Slowniki.GrupyRabatowe
{
    /// <summary>
    /// Słownik kształtowania cen: wartości rabatów pozycji drzewa (grupa → podgrupa → rotacja → przedział) w profilach.
    /// </summary>
    public class DictionaryDiscoutGroupHandler : IDictionaryDiscoutGroupHandler, IDictionaryDiscoutGroupExtensions
    {
        private const string Wstaw = "insert into slowniki_grupy_rabatowe (nr_grupy, id_podgrupy, id_rotacji, id_przedzialu, nr_profilu, wartosc, min_marza) ";

        private readonly IConnectionHandler _polaczenie;

        public DictionaryDiscoutGroupHandler(IConnectionHandler polaczenie)
        {
            _polaczenie = polaczenie;
        }

        public List<DiscoutGroupUnitName> GetAll()
        {
            return GetValuesFrom_slowniki_grupy_rabatowe(-1);
        }

        /// <summary>
        /// Wartości profilu (-1 - wszystkich profili) z nazwami pozycji.
        /// </summary>
        public List<DiscoutGroupUnitName> GetValuesFrom_slowniki_grupy_rabatowe(int profileId)
        {
            return _polaczenie.ZwrocTabele(
                "select s.*, " + Nazwa("s") + " from slowniki_grupy_rabatowe s where @p0 = -1 or s.nr_profilu = @p0 " +
                "order by nr_grupy, id_podgrupy, id_rotacji, id_przedzialu, nr_profilu", profileId).Rows.Cast<DataRow>().Select(Jednostka).ToList();
        }

        /// <summary>
        /// Najwyższa minimalna marża pozycji (JSON DiscoutGroupPosition) w profilach; 0 gdy jej nie ma.
        /// </summary>
        public decimal GetMinMarginByPosition(string position)
        {
            return _polaczenie.ZwrocWartosc("select max(min_marza) from slowniki_grupy_rabatowe where " + Pozycja,
                Parametry(JsonConvert.DeserializeObject<DiscoutGroupPosition>(position))) as decimal? ?? 0;
        }

        /// <summary>
        /// Zapisuje wartość i minimalną marżę pozycji w profilu.
        /// </summary>
        public void Edit(DiscoutGroupUnitName unit)
        {
            _polaczenie.WykonajPolecenie(Wstaw + "values (@p0, @p1, @p2, @p3, @p4, @p5, @p6) " +
                "on conflict (nr_grupy, id_podgrupy, id_rotacji, id_przedzialu, nr_profilu) do update set wartosc = excluded.wartosc, min_marza = excluded.min_marza",
                Parametry(unit.Position, unit.ProfileNo, unit.Value, unit.MinMargin));
        }

        /// <summary>
        /// Wartości pozycji o podanej nazwie; type - poziom (DictionaryPositionType) pierwszej z nich, -1 gdy nazwy nie ma.
        /// </summary>
        public List<DiscoutGroupsUnit> GetPositionByDiscoutName(string discoutName, out int type)
        {
            List<DiscoutGroupsUnit> wynik = _polaczenie.ZwrocTabele(
                "select * from (select s.*, " + Nazwa("s") + " from slowniki_grupy_rabatowe s) s where nazwa = @p0 " +
                "order by nr_grupy, id_podgrupy, id_rotacji, id_przedzialu, nr_profilu", discoutName).Rows.Cast<DataRow>().Select(Jednostka).ToList<DiscoutGroupsUnit>();
            DiscoutGroupPosition p = wynik.FirstOrDefault()?.Position;
            type = p == null ? -1 : p.PriceInterval != 0 ? 3 : p.Rotation != 0 ? 2 : p.SubGroup != 0 ? 1 : 0;
            return wynik;
        }

        /// <summary>
        /// Usuwa pozycję wraz z pozycjami pod nią (poziomy niższe niż positionType nie są porównywane).
        /// </summary>
        public void RemoveDiscoutGroupFromDictionary(DiscoutGroupPosition position, DictionaryPositionType positionType)
        {
            _polaczenie.WykonajPolecenie("delete from slowniki_grupy_rabatowe where nr_grupy = @p0 and (@p4 < 1 or id_podgrupy = @p1) " +
                "and (@p4 < 2 or id_rotacji = @p2) and (@p4 < 3 or id_przedzialu = @p3)", Parametry(position, (int)positionType));
        }

        /// <summary>
        /// Nowa pozycja grupy z wartościami profili podanymi jako numer profilu → wartość; minimalna marża z grupy.
        /// </summary>
        public bool SaveNewBasedOnParentValue(Dictionary<string, decimal> values, DictionaryPositionType positionType, DiscoutGroupPosition position)
        {
            return _polaczenie.WykonajWTransakcji(polaczenie => values.Count(v => polaczenie.WykonajPolecenie(Wstaw +
                "select @p0, @p1, @p2, @p3, @p4, @p5, min_marza from baza_rabatowa where baza = @p0 on conflict do nothing",
                Parametry(position, int.Parse(v.Key), v.Value)) == 1)) > 0;
        }

        /// <summary>
        /// Nowa pozycja poziomu positionType z wartościami pozycji nadrzędnej; additionalData - jej minimalna marża
        /// (pusta - marża pozycji nadrzędnej).
        /// </summary>
        public bool SaveNewBasedOnParentValue(string additionalData, DictionaryPositionType positionType, DiscoutGroupPosition position)
        {
            return _polaczenie.WykonajPolecenie(Wstaw +
                "select @p0, @p1, @p2, @p3, nr_profilu, wartosc, coalesce(replace(nullif(@p4, ''), ',', '.')::numeric, min_marza) from slowniki_grupy_rabatowe " +
                "where nr_grupy = @p0 and id_podgrupy = case when @p5 >= 2 then @p1 else 0 end and id_rotacji = case when @p5 >= 3 then @p2 else 0 end " +
                "and id_przedzialu = 0 on conflict do nothing", Parametry(position, additionalData ?? "", (int)positionType)) > 0;
        }
    }
}
