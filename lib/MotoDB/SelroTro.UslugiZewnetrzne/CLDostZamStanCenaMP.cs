using System.Globalization;
using System.Linq;

namespace SelroTro.UslugiZewnetrzne
{
    /// <summary>Stany w magazynie partnera: jego usługa WSMotoKlient (ZwrocStanCenyPH) pod adresem 1 albo 2, z jego fiks i numerem Motonet.</summary>
    public class CLDostZamStanCenaMP
    {
        private readonly string[] _adresy;
        private readonly string _fiks, _motonet;
        private string _adres;

        public CLDostZamStanCenaMP(string adresWS1, string adresWS2, string fiks, string motonet, string pin)
        {
            _adresy = new[] { adresWS1, adresWS2 };
            _fiks = fiks;
            _motonet = motonet;
        }

        /// <summary>Pierwszy adres, którego usługa odpowiada (CzyDziala); "" gdy żaden.</summary>
        public string ZwrocAktywnyAdresWS()
        {
            return _adres = _adresy.FirstOrDefault(a =>
            {
                try { return a != "" && new KlientWSMotoKlient(a).CzyDziala(); }
                catch { return false; }
            }) ?? "";
        }

        /// <summary>Stany numerów Motonet u partnera ("-2": pozycja pominięta); bez uwierzytelnienia Autoryzacja false.</summary>
        public StanCenaZamOdpowiedz ZwrocStanCeny(string[] lista)
        {
            string[][] w = (new KlientWSMotoKlient(_adres).ZwrocStanCenyPH(_fiks, _motonet, lista) ?? new string[0]).Select(r => r.Split('|')).ToArray();
            bool ok = w.Length == lista.Length && w.All(r => r.Length > 13);
            return new StanCenaZamOdpowiedz { Autoryzacja = ok, Blokada = ok && w.Length > 0 ? w[0][13] : "",
                ListaStanCenaZam = ok ? w.Select(r => new StanCenaZam { Stan = System.Math.Max(0, decimal.Parse(r[7], CultureInfo.InvariantCulture)),
                    NrMotonetZast = r[9], PrefiksZast = r[10], IndeksZast = r[11], NazwaZast = r[12] }).ToArray() : null };
        }
    }
}
