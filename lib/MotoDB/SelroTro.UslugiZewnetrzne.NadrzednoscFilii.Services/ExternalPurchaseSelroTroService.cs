using System.Collections.Generic;
using System.Data;
using System.Linq;
using AutoMapper;
using SelroTro.MotoDB;

namespace SelroTro.UslugiZewnetrzne.NadrzednoscFilii.Services
{
    /// <summary>Zamówienie w filii nadrzędnej: jej usługa WSMotoKlient (ZamowTowaryPB) z dostawca_online filii rodzaj 'N'.</summary>
    public class ExternalPurchaseSelroTroService
    {
        private readonly IMapper _mapper;

        public ExternalPurchaseSelroTroService(IMapper mapper) { _mapper = mapper; }

        /// <summary>Zamawia wiersze "nr_motonet|ilosc"; wiersze odpowiedzi bez GUID ("nr_motonet|ilosc|zarezerwowano|…"), pusto bez filii nadrzędnej.</summary>
        public string[] Zamow(int filia_id, List<string> lista)
        {
            DataRow n = new SVZamowienie().DostawcaOnline(filia_id, "N").Rows.Cast<DataRow>().FirstOrDefault();
            var d = n == null ? null : new CLDostZamStanCenaMP(n["adres_ws1"].ToString(), n["adres_ws2"].ToString(), "", "", "");
            if (d == null || d.ZwrocAktywnyAdresWS() == "")
                return new string[0];
            return new KlientWSMotoKlient(d.ZwrocAktywnyAdresWS()).ZamowTowaryPB(n["fiks"].ToString(), n["motonet"].ToString(), lista.ToArray()).Skip(1).ToArray();
        }
    }
}
