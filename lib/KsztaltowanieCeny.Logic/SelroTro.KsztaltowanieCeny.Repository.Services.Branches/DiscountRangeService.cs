using System.Linq;
using SelroTro.KsztaltowanieCeny.Repository.Models;
using SelroTro.MotoDB.Exports.Accounting.Jpk;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.MotoDB.Slowniki.GrupyRabatowe;
using SelroTro.Ogolne.Slowniki.Models.DiscoutGroupsUnit;

namespace SelroTro.KsztaltowanieCeny.Repository.Services.Branches
{
    /// <summary>
    /// Zakresy rabatu pozycji drzewa kształtowania cen (zakres_rabatu, jeden na pozycję).
    /// </summary>
    public class DiscountRangeService
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();
        private const string Lista = "select id, nr_grupy as discoutgroup, id_podgrupy as subgroup, id_rotacji as rotation, id_przedzialu as priceinterval, rabat_od as mindiscount, rabat_do as maxdiscount from zakres_rabatu ";
        /// <summary>
        /// Nic nie robi, gdy pozycja ma już zakres.
        /// </summary>
        public void CreateNew(DiscountRange p) => _polaczenie.WykonajPolecenie("insert into zakres_rabatu (nr_grupy, id_podgrupy, id_rotacji, id_przedzialu, rabat_od, rabat_do) values (@p0, @p1, @p2, @p3, @p4, @p5) on conflict do nothing", Wartosci(p));
        public void EditPosition(DiscountRange p) => _polaczenie.WykonajPolecenie("update zakres_rabatu set nr_grupy = @p0, id_podgrupy = @p1, id_rotacji = @p2, id_przedzialu = @p3, rabat_od = @p4, rabat_do = @p5 where id = @p6", Wartosci(p));
        /// <summary>
        /// Zakres pozycji albo null.
        /// </summary>
        public DiscountRange GetPosition(DiscoutGroupPosition position) => MapowanieWierszy.Lista<DiscountRange>(_polaczenie.ZwrocTabele(Lista + "where " + DictionaryDiscoutGroupSource.Pozycja, DictionaryDiscoutGroupSource.Parametry(position))).FirstOrDefault();
        public DiscountRange[] GetAllPositions() => MapowanieWierszy.Lista<DiscountRange>(_polaczenie.ZwrocTabele(Lista + "order by 2, 3, 4, 5")).ToArray();
        public void RemovePosition(int id) => _polaczenie.WykonajPolecenie("delete from zakres_rabatu where id = @p0", id);
        private static object[] Wartosci(DiscountRange p) => new object[] { p.DiscoutGroup, p.SubGroup, p.Rotation, p.PriceInterval, p.MinDiscount, p.MaxDiscount, p.ID };
    }
}
