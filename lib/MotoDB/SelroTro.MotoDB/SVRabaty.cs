using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB.Utilities.ConnectionHandler;

namespace SelroTro.MotoDB
{
    /// <summary>
    /// Indywidualne rabaty kontrahenta w bazach rabatowych. Rabaty przychodzą jako baza → "rabat|priorytet".
    /// </summary>
    public class SVRabaty
    {
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        /// <summary>
        /// Rabaty kontrahenta; baza wybiera zwracane pole: 0 - wszystkie (od numeru bazy), 1 - nazwa,
        /// 2 - s_indeks, 3 - rabat, 4 - zeruj, 5 - czas, 6 - offer_date, 7 - id, 8 - od, 9 - do,
        /// 10 - kurs, 11 - indeks_oryg, 12 - priorytet; inna wartość - null.
        /// </summary>
        public List<string> ZwrocRabatyKontrahenta(int kontr_id, int baza, bool zerowac_ujemne)
        {
            if (baza < 0 || baza > 12)
                return null;
            return _polaczenie.ZwrocTabele(
                "select r.baza, b.nazwa, r.s_indeks, case when @p1 and r.rabat < 0 then 0.00 else r.rabat end as rabat, r.zeruj, r.czas, " +
                "r.offer_date, r.id, r.data_od, r.data_do, r.kurs, r.indeks_oryg, r.priorytet " +
                "from kontrahent_rabat r left join baza_rabatowa b on b.baza = r.baza where r.kontr_id = @p0 order by r.baza",
                kontr_id, zerowac_ujemne).Rows.Cast<DataRow>()
                .Select(r => baza == 0 ? string.Join("|", r.ItemArray) : r[baza].ToString()).ToList();
        }

        /// <summary>
        /// Zastępuje rabaty kontrahenta podanymi, z bazami bez bezpiecznika i minimalnymi marżami ("baza|min_marza").
        /// </summary>
        public bool ZapiszRabatyKontrahenta(int kontr_id, Dictionary<int, string> rabaty, int[] brak_bezpiecznika, string[] min_marza)
        {
            Dictionary<int, string> marze = (min_marza ?? new string[0]).Select(m => m.Split('|')).ToDictionary(m => int.Parse(m[0]), m => m[1]);
            _polaczenie.WykonajPolecenie("delete from kontrahent_rabat where kontr_id = @p0", kontr_id);
            foreach (int baza in rabaty.Keys.Union(brak_bezpiecznika ?? new int[0]).Union(marze.Keys))
            {
                string marza;
                marze.TryGetValue(baza, out marza);
                Zapisz(kontr_id, baza, rabaty.ContainsKey(baza) ? rabaty[baza] : null, brak_bezpiecznika?.Contains(baza) == true ? "N" : "T", marza);
            }
            return true;
        }

        /// <summary>
        /// Dopisuje lub zmienia rabaty podanych baz, pozostałe zostają.
        /// </summary>
        public bool ImportujRabatyKontrahenta(int kontr_id, Dictionary<int, string> rabaty)
        {
            foreach (KeyValuePair<int, string> rabat in rabaty)
                Zapisz(kontr_id, rabat.Key, rabat.Value, "T", null);
            return true;
        }

        public void UsunRabatyIndywidualne(int kontr_id)
        {
            _polaczenie.WykonajPolecenie("delete from kontrahent_rabat where kontr_id = @p0", kontr_id);
        }

        private void Zapisz(int kontr_id, int baza, string rabatPriorytet, string bezpiecznik, string min_marza)
        {
            string[] rabat = (rabatPriorytet ?? "|").Split('|');
            _polaczenie.WykonajPolecenie(
                "insert into kontrahent_rabat (kontr_id, baza, rabat, priorytet, bezpiecznik, min_marza) " +
                "values (@p0, @p1, replace(nullif(@p2, ''), ',', '.')::numeric, coalesce(nullif(@p3, '')::int, 0), @p4, replace(nullif(@p5, ''), ',', '.')::numeric) " +
                "on conflict (kontr_id, baza) do update set rabat = excluded.rabat, priorytet = excluded.priorytet, czas = now()",
                kontr_id, baza, rabat[0], rabat[1], bezpiecznik, min_marza);
        }
    }
}
