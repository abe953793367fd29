using System;
using SelroTro.MotoDB;

namespace SelroTro.UslugiZewnetrzne.BussinessInteligence.Service
{
    /// <summary>Dzienna aktualizacja danych BI w tej bazie: obroty dnia (obroty_dzien, obroty_reg_usl) i przyrost wartości magazynów (magazyn_wartosc).</summary>
    public class BussinessInteligence
    {
        public void DailyUpdate(DateTime data)
        {
            var obroty = new SVObroty();
            obroty.PodsumujWartoscObotow(data, data);
            obroty.ZapiszObrotyRegeneracjeUslugi(data);
            obroty.ZapiszWartoscMagazynuZDok(data, 0, 0);
        }
    }
}
