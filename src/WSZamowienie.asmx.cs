/*
 * Exposes supplier-order operations as ASMX web methods. These cover listing and counting orders,
 * saving and editing orders and their positions, online supplier settings and numbers, min/max
 * reorder lists, and edit locks. Each method calls SprawdzAutoryzacje first and, if it fails,
 * returns a fixed value without reaching SVZamowienie: null for tables and arrays, false for bool,
 * -1 or 0 for int. Void methods simply return. Otherwise a fresh SVZamowienie is created and the
 * arguments are passed on unchanged, so this layer keeps no state between calls and adds no logic
 * of its own.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using SelroTro.MotoDB;
using System.Data;
using SelroTro.MotoDB.Dtos;
using SelroTro.Ogolne.Models;

namespace SelroTro.ProfiBiznesWS
{
    /// <summary>
    /// Summary description for WSZamowienie
    /// </summary>
    [WebService(Namespace = "http://services.example/")]
    public class WSZamowienie : WSBazowy
    {
        /// <summary>
        /// All nine paging and sorting arguments are passed on in order; idOdKtoregoZaczac is
        /// declared as object and is forwarded without any conversion here.
        /// </summary>
        [WebMethod]
        public string[] ZwrocListeZamowien(char status, int filia_id, bool iSpecjalne, object idOdKtoregoZaczac, bool kierunekSortGora, string kolumnaSort, int wskaznikOd, int wskaznikDo, int zamId)
        { if (!SprawdzAutoryzacje()) return null; SVZamowienie svz = new SVZamowienie(); return svz.ZwrocListeZamowien(status, filia_id, iSpecjalne, idOdKtoregoZaczac, kierunekSortGora, kolumnaSort, wskaznikOd, wskaznikDo, zamId); }
        
        [WebMethod]
        public int ZwrocIloscZamowien(char status, int filiaId, bool iSpecjalne)
        {
            // A refused call returns -1, which is distinct from a real count of zero.
            if (!SprawdzAutoryzacje()) return -1;
            SVZamowienie svz = new SVZamowienie();
            return svz.ZwrocIloscZamowien(status, filiaId, iSpecjalne);
        }

        [WebMethod]
        public DataTable ZwrocPozycjeZamowienia(int zam_id)
        { if (!SprawdzAutoryzacje()) return null; SVZamowienie svz = new SVZamowienie(); return svz.ZwrocPozycjeZamowienia(zam_id); }

        /// <summary>
        /// The out numer must be assigned on every path, so it starts empty, and a refused call
        /// returns -1 with numer still empty. On success it is passed by ref to ZapiszZamowienia,
        /// which can overwrite it.
        /// </summary>
        [WebMethod]
        public int ZapiszZamowienie(int dostawca, DateTime dataUtworzenia, int uzyt_id, string guid, int status, int filia_id, bool specjalne, int kontridzam, out string numer)
        {
            numer = "";
            if (!SprawdzAutoryzacje()) return -1;
            SVZamowienie svz = new SVZamowienie();
            return svz.ZapiszZamowienia(dostawca, dataUtworzenia, uzyt_id, guid, status, filia_id, specjalne, kontridzam, ref numer);
        }

        /// <summary>
        /// uzyt_id and uzyt_id_rzo are both int and sit apart in the list, so swapping them in the
        /// call would still compile; their positions must match the service signature.
        /// </summary>
        [WebMethod]
        public bool ZapiszPozycjeZamowienia(int art_id, int nr_magazynu, int zam_id, decimal ilosc, decimal cena, int status, string zrodlo, int uzyt_id, string uwagi, int uzyt_id_rzo)
        { if (!SprawdzAutoryzacje()) return false; SVZamowienie svz = new SVZamowienie(); return svz.ZapiszPozycjeZamowienia(art_id, nr_magazynu, zam_id, ilosc, cena, status, zrodlo, uzyt_id, uwagi, uzyt_id_rzo); }

        [WebMethod]
        public bool UsunZamowienie(int Zam_id, int nr_magazynu, int filia_id)
        { if (!SprawdzAutoryzacje()) return false; SVZamowienie svz = new SVZamowienie(); return svz.UsunZamowienie(Zam_id, nr_magazynu, filia_id); }

        /// <summary>
        /// Sends the ordered and confirmed quantities as separate decimals, together with
        /// status_old exactly as the caller supplies it.
        /// </summary>
        [WebMethod]
        public bool EdytujPozycjeZamowienia(int Art_id, int Nr_magazynu, int Poz_id, int Zam_id, decimal ilosc_zam, decimal ilosc_potw, int status_old, string uwagi)
        { if (!SprawdzAutoryzacje()) return false; SVZamowienie svz = new SVZamowienie(); return svz.EdytujPozycjeZamowienia(Art_id, Nr_magazynu, Poz_id, Zam_id, ilosc_zam, ilosc_potw, status_old, uwagi); }

        [WebMethod]
        public bool UsunPozycjeZamowienia(int Art_id, int Nr_magazynu, int Poz_id, int Zam_id, decimal ilosc, decimal cena)
        { if (!SprawdzAutoryzacje()) return false; SVZamowienie svz = new SVZamowienie(); return svz.UsunPozycjeZamowienia(Art_id, Nr_magazynu, Poz_id, Zam_id, ilosc, cena); }

        /// <summary>
        /// Void methods like this return on a refused call without any error, so the client gets no
        /// signal that nothing was changed.
        /// </summary>
        [WebMethod]
        public void AktualizujStatusZamowienia(int Zam_id, int status, DateTime data)
        { if (!SprawdzAutoryzacje()) return; SVZamowienie svz = new SVZamowienie(); svz.AktualizujStatusZamowienia(Zam_id, status, data); }

        [WebMethod]
        public DataTable ZwrocDaneDostawcyOnline(int dost_id, int filia_id)
        { if (!SprawdzAutoryzacje()) return null; SVZamowienie svz = new SVZamowienie(); return svz.ZwrocDaneDostawcyOnline(dost_id, filia_id); }

        [WebMethod]
        public void AktualizujStatusPozycji(int poz_id, int art_id, int na_magazynu, int status)
        { if (!SprawdzAutoryzacje()) return; SVZamowienie svz = new SVZamowienie(); svz.AktualizujStatusPozycji(poz_id, art_id, na_magazynu, status); }

        [WebMethod]
        public void EdytujZamowionePozycje(int Poz_id, int Art_id, int nr_magazynu, int zam_id, decimal CenaZakupu, decimal IloscZamowiona, decimal IloscZamawiana, int Status, int IloscZamowionaMP, string uwagi)
        { if (!SprawdzAutoryzacje()) return; SVZamowienie svz = new SVZamowienie(); svz.EdytujZamowionePozycje(Poz_id, Art_id, nr_magazynu, zam_id, CenaZakupu, IloscZamowiona, IloscZamawiana, Status, IloscZamowionaMP, uwagi); }

        [WebMethod]
        public bool ZapiszDostawceOnline(int dost_id, string ws1, string ws2, char aktywny, char pobierzDok, int filia_id, string ediMpRef, string ediStd, char sprawdzStanCene, string k_fiks, string k_motonet, string k_pin)
        { if (!SprawdzAutoryzacje()) return false; SVZamowienie svz = new SVZamowienie(); return svz.ZapiszDostawceOnline(dost_id, ws1, ws2, aktywny, pobierzDok, filia_id, ediMpRef, ediStd, sprawdzStanCene, k_fiks, k_motonet, k_pin); }

        [WebMethod]
        public string[] ZwrocZamowienie(int Zam_id, string numer)
        { if (!SprawdzAutoryzacje()) return null; SVZamowienie svz = new SVZamowienie(); return svz.ZwrocZamowienie(Zam_id, numer); }

        [WebMethod]
        public DataTable ZwrocListeOczekujacychDoZamowienia(int filia_id)
        { if (!SprawdzAutoryzacje()) return null; SVZamowienie svz = new SVZamowienie(); return svz.ZwrocListeOczekujacychDoZamowienia(filia_id); }

        [WebMethod]
        public void AktualizujDostawceZamowienia(int zam_id, int kontr_id)
        { if (!SprawdzAutoryzacje()) return; SVZamowienie svz = new SVZamowienie(); svz.AktualizujDostawceZamowienia(zam_id, kontr_id); }

        /// <summary>
        /// Twelve arguments drive the min/max reorder list, including several adjacent bool flags
        /// and the dataOd to dataDo range, all passed positionally. A swapped flag would compile
        /// and silently change the list.
        /// </summary>
        [WebMethod]
        public DataTable ZwrocListeZamowieniaMinMax(int dost_id, int nr_mag, string prefiks, bool uwzglednij_zam, bool uwzglednij_opakowanie, bool zam_do_max, bool uwzglednij_wz, bool zamDoMaxBezMin, DateTime dataOd, DateTime dataDo, int filiId, string rotacja)
        { if (!SprawdzAutoryzacje()) return null; SVZamowienie svz = new SVZamowienie(); return svz.ZwrocListeZamowieniaMinMax(dost_id, nr_mag, prefiks, uwzglednij_zam, uwzglednij_opakowanie, zam_do_max, uwzglednij_wz, zamDoMaxBezMin, dataOd, dataDo, filiId, rotacja); }

        [WebMethod]
        public DataTable ZwrocDostawceMPF(int filia_id)
        { if (!SprawdzAutoryzacje()) return null; SVZamowienie svz = new SVZamowienie(); return svz.ZwrocDostawceMPF(filia_id); }

        /// <summary>
        /// Metoda zwraca listę dostawców MPF w filii GŁÓWNEJ w danej bazie. Przydatna przy ustalaniu sposobu zamawiania dla oferty pobranej z Komisu Wspólnego na bazie filii.
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public DataTable ZwrocDostawceMPFGlownaFilia()
        { if (!SprawdzAutoryzacje()) return null; SVZamowienie svz = new SVZamowienie(); return svz.ZwrocDostawceMPFGlownaFilia(); }

        [WebMethod]
        public DataTable ZwrocHistorieZamownienArtykulu(int art_id)
        { if (!SprawdzAutoryzacje()) return null; SVZamowienie svz = new SVZamowienie(); return svz.ZwrocHistorieZamownienArtykulu(art_id); }

        /// <summary>
        /// Returns false both when authorization is refused and when the service reports failure,
        /// so the two cases look the same to the caller.
        /// </summary>
        [WebMethod]
        public bool UsunNiezrealizowanaCzescZamownienia(int zam_id, bool nowe_zam, int nr_magazynu, int uzyt_id)
        { if (!SprawdzAutoryzacje()) return false; SVZamowienie svz = new SVZamowienie(); return svz.UsunNiezrealizowanaCzescZamownienia(zam_id, nowe_zam, nr_magazynu, uzyt_id); }

        [WebMethod]
        public void AktualizujKontrZam(int zam_id, int kontr_id_zam)
        { if (!SprawdzAutoryzacje()) return; SVZamowienie svz = new SVZamowienie(); svz.AktualizujKontrZam(zam_id, kontr_id_zam); }

        [WebMethod]
        public void ZapiszZastepnikArtykulNaPozycji(int art_id, int poz_id)
        { if (!SprawdzAutoryzacje()) return; SVZamowienie svz = new SVZamowienie(); svz.ZapiszZastepnikArtykulNaPozycji(art_id, poz_id); }

        /// <summary>
        /// Pairs with OdblokujZamowienieDoEdycji below, which takes the same zam_id and uzyt_id. A
        /// refused call returns null instead of the service's string.
        /// </summary>
        [WebMethod]
        public string ZablokujZamowienieDoEdycji(int zam_id, int uzyt_id)
        { if (!SprawdzAutoryzacje()) return null; SVZamowienie svz = new SVZamowienie(); return svz.ZablokujZamowienieDoEdycji(zam_id, uzyt_id); }

        /// <summary>
        /// The zaloguj flag is passed on unchanged; on a refused call the lock is left as it was.
        /// </summary>
        [WebMethod]
        public void OdblokujZamowienieDoEdycji(int zam_id, int uzyt_id, bool zaloguj)
        { if (!SprawdzAutoryzacje()) return; SVZamowienie svz = new SVZamowienie(); svz.OdblokujZamowienieDoEdycji(zam_id, uzyt_id, zaloguj); }

        [WebMethod]
        public void AktualizujStatusZamowienieSpecjalne(int zam_id, bool spec)
        { if (!SprawdzAutoryzacje()) return; SVZamowienie svz = new SVZamowienie(); svz.AktualizujStatusZamowienieSpecjalne(zam_id, spec); }

        [WebMethod]
        public DataTable ZwrocNumeryDostawcyOnline(int dos_id)
        { if (!SprawdzAutoryzacje()) return null; SVZamowienie svz = new SVZamowienie(); return svz.ZwrocNumeryDostawcyOnline(dos_id); }

        /// <summary>
        /// A refused call returns 0 here, while UsunDostawceOnline below returns -1.
        /// </summary>
        [WebMethod]
        public int ZwrocKontrIdDlaInterfejsu(int nr_interfejsu)
        { if (!SprawdzAutoryzacje()) return 0; SVZamowienie svz = new SVZamowienie(); return svz.ZwrocKontrIdDlaInterfejsu(nr_interfejsu); }

        /// <summary>
        /// dtNumery arrives as a serialized DataTable and is handed to the service whole, with no
        /// checks at this layer.
        /// </summary>
        [WebMethod]
        public bool ZapiszNumeryDostawcyOnLine(int dos_id, DataTable dtNumery)
        { if (!SprawdzAutoryzacje()) return false; SVZamowienie svz = new SVZamowienie(); return svz.ZapiszNumeryDostawcyOnLine(dos_id, dtNumery); }

        [WebMethod]
        public bool SprawdzUzycieNumerowDostawcyOnLine(int dostnumery_id)
        { if (!SprawdzAutoryzacje()) return false; SVZamowienie svz = new SVZamowienie(); return svz.SprawdzUzycieNumerowDostawcyOnLine(dostnumery_id); }

        [WebMethod]
        public bool UstawGlowneNumery(int dos_id, int dostnumery_id)
        { if (!SprawdzAutoryzacje()) return false; SVZamowienie svz = new SVZamowienie(); return svz.UstawGlowneNumery(dos_id, dostnumery_id); }

        [WebMethod]
        public void AktualizujDostNumery(int zam_id, int dostnumery_id)
        { if (!SprawdzAutoryzacje()) return; SVZamowienie svz = new SVZamowienie(); svz.AktualizujDostNumery(zam_id, dostnumery_id); }

        /// <summary>
        /// A refused call returns -1, a value the caller has to distinguish from the service's own
        /// results.
        /// </summary>
        [WebMethod]
        public int UsunDostawceOnline(int dos_id)
        { if (!SprawdzAutoryzacje()) return -1; SVZamowienie svz = new SVZamowienie(); return svz.UsunDostawceOnline(dos_id); }

        /// <summary>
        /// Metoda zapisuje uwagi zamówienia do bazy danych
        /// </summary>
        /// <param name="zamId"> Id zamówienia </param>
        /// <param name="uwagi"> Log z zamówienia</param>
        [WebMethod]
        public bool ZapiszUwagiZamowienia(int zamId, string uwagi)
        { if (!SprawdzAutoryzacje()) return false; SVZamowienie svz = new SVZamowienie(); return svz.ZapiszUwagiZamowienia(zamId, uwagi); }

        /// <summary>
        /// Metoda zapisuje szczegóły odpowiedzi pozycji zamówienia do bazy danych
        /// </summary>
        /// <param name="odpowiedzi"> Lista obiektów ze szczegółami odpowiedzi pozycji</param>
        [WebMethod]
        public bool ZapiszSzczegolyOdpowiedziPozycji(List<ZamowienieSzczegolyOdpowiedziDto> odpowiedzi)
        {
            // A refused call returns false before SVZamowienie sees the list, so none of the
            // replies are saved.
            if (!SprawdzAutoryzacje()) return false;
            SVZamowienie svz = new SVZamowienie();
            return svz.ZapiszSzczegolyOdpowiedziPozycji(odpowiedzi);
        }
    }
}
