/*
 * Every web method first checks SprawdzAutoryzacje and, when it returns false, returns null for
 * arrays and lists, false for bool, or nothing for void. When the check passes, it creates one
 * handler for the call and returns that handler's result unchanged. The older string-array and
 * bool calls use SVUprawnienia, and the group and typed-permission calls use
 * PermissionListConnectionHandler. The class holds no fields, so calls share no state in this
 * code. Paired reads and saves, such as GetAllUserPermissions and SaveUserPermissionInDb, are
 * linked only through the data the client sends back.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using SelroTro.MotoCls.Uprawnienia;
using SelroTro.Ogolne.Models;
using SelroTro.MotoDB;

namespace SelroTro.ProfiBiznesWS
{
    [WebService(Namespace = "http://selrotro.example/")]
    public class WSUprawnienia : WSBazowy
    {
        /// <summary>
        /// Each call makes a fresh SVUprawnienia, and the string array is returned exactly as the
        /// service gives it.
        /// </summary>
        [WebMethod]
        public string[] ZwrocSlownikUprawnien()
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVUprawnienia sluzb = new SelroTro.MotoDB.SVUprawnienia();
            return sluzb.ZwrocSlownikUprawnien();
        }

        #region Sprint 8522

        [WebMethod]
        public Permission[] QueryPermissions()
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVUprawnienia sluzb = new SelroTro.MotoDB.SVUprawnienia();
            return sluzb.QueryPermissions();
        }

        /// <summary>
        /// This is the QueryPermissions overload that takes filter; because ASMX web methods cannot
        /// share a name without MessageName, it gets a separate name. filter is passed as is,
        /// including null.
        /// </summary>
        [WebMethod]
        public Permission[] QueryPermissionsBy(string filter)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVUprawnienia sluzb = new SelroTro.MotoDB.SVUprawnienia();
            return sluzb.QueryPermissions(filter);
        }

        #endregion

        /// <summary>
        /// Both uzytId and nrProfilu are passed on, and ZwrocListeUprawnien decides how they narrow
        /// the list.
        /// </summary>
        [WebMethod]
        public DcUprawnienie[] ZwrocListeUprawnien(int uzytId, int nrProfilu)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVUprawnienia sluzb = new SelroTro.MotoDB.SVUprawnienia();
            return sluzb.ZwrocListeUprawnien(uzytId, nrProfilu);
        }


        /// <summary>
        /// filiaId is the third argument beside uzyt_id and nrProfilu; all three reach
        /// ZwrocKodyUprawnien unchanged.
        /// </summary>
        [WebMethod]
        public string[] ZwrocKodyUprawnien(int uzyt_id, int nrProfilu, int filiaId)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVUprawnienia sluzb = new SelroTro.MotoDB.SVUprawnienia();
            return sluzb.ZwrocKodyUprawnien(uzyt_id, nrProfilu, filiaId);
        }


        [WebMethod]
        public bool ZapiszProfilUprawnien(string nazwa)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVUprawnienia sluzb = new SelroTro.MotoDB.SVUprawnienia();
            return sluzb.ZapiszProfilUprawnien(nazwa);
        }


        [WebMethod]
        public bool EdytujProfilUprawnien(int nr_profilu, string nazwa)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVUprawnienia sluzb = new SelroTro.MotoDB.SVUprawnienia();
            return sluzb.EdytujProfilUprawnien(nr_profilu, nazwa);
        }


        /// <summary>
        /// false comes back both on a failed check and on a false result from UsunProfilUprawnien.
        /// </summary>
        [WebMethod]
        public bool UsunProfilUprawnien(int nr_profilu)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVUprawnienia sluzb = new SelroTro.MotoDB.SVUprawnienia();
            return sluzb.UsunProfilUprawnien(nr_profilu);
        }


        /// <summary>
        /// listaDodanych and listaUsunietych are sent together in one call and neither is checked
        /// here, so null, empty or overlapping arrays reach ZapiszUprawnienia as given, with
        /// idZapisujacego passed last.
        /// </summary>
        [WebMethod]
        public bool ZapiszUprawnienia(string[] listaDodanych, string[] listaUsunietych, int nrProfilu, int idZapisujacego)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVUprawnienia sluzb = new SelroTro.MotoDB.SVUprawnienia();
            return sluzb.ZapiszUprawnienia(listaDodanych, listaUsunietych, nrProfilu, idZapisujacego);
        }


        /// <summary>
        /// This takes the same pair of arrays as ZapiszUprawnienia, but is keyed by uzytid alone
        /// and has no idZapisujacego argument.
        /// </summary>
        [WebMethod]
        public bool ZapiszUprawnieniaUzytkownika(string[] listaDodanych, string[] listaUsunietych, int uzytid)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVUprawnienia sluzb = new SelroTro.MotoDB.SVUprawnienia();
            return sluzb.ZapiszUprawnieniaUzytkownika(listaDodanych, listaUsunietych, uzytid);
        }


        [WebMethod]
        public bool UsunUprawnieniaUzytkownika(int uzytId)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVUprawnienia sluzb = new SelroTro.MotoDB.SVUprawnienia();
            return sluzb.UsunUprawnieniaUzytkownika(uzytId);
        }


        [WebMethod]
        public string[] ZwrocUprawnieniaPrefiks(int uzytId)
        {
            if (!SprawdzAutoryzacje())
                return null;

            var handler = new SVUprawnienia();

            return handler.ZwrocUprawnieniaPrefiks(uzytId);
        }

        /// <summary>
        /// List&lt;string&gt; appears as a plain string array in the WSDL, and the list is passed
        /// on without a null check.
        /// </summary>
        [WebMethod]
        public bool ZapiszUprawnieniaPrefiks(int uzytId, List<string> prefiksy)
        {
            if (!SprawdzAutoryzacje())
                return false;

            var handler = new SVUprawnienia();

            return handler.ZapiszUprawnieniaPrefiks(uzytId, prefiksy);
        }


        [WebMethod]
        public string[] ZwrocSlownikNrKodUprawnienia()
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVUprawnienia sluzb = new SelroTro.MotoDB.SVUprawnienia();
            return sluzb.ZwrocSlownikNrKodUprawnienia();
        }


        #region Sprint 10584

        /// <summary>
        /// zmiany is forwarded whole, after idUzytkownika and idZapisujacego in that order.
        /// </summary>
        [WebMethod]
        public bool ZapiszHistorieZmianUzytkownika(int idUzytkownika, int idZapisujacego, List<String> zmiany)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVUprawnienia sluzb = new SelroTro.MotoDB.SVUprawnienia();
            return sluzb.ZapiszHistorieZmianUzytkownika(idUzytkownika, idZapisujacego, zmiany);
        }


        [WebMethod]
        public string[] ZwrocSlownikNumerNazwaUprawnienia()
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVUprawnienia sluzb = new SelroTro.MotoDB.SVUprawnienia();
            return sluzb.ZwrocSlownikNumerNazwaUprawnienia();
        }


        #endregion

        /// <summary>
        /// admin is forwarded unchanged; this method does no branching on it.
        /// </summary>
        [WebMethod]
        public string[] ZwrocFilieZUprawnieniem(int uzytId, int nrProfilu, string kodUprawnienia, bool admin)
        {
            if (!SprawdzAutoryzacje())
                return null;
            SelroTro.MotoDB.SVUprawnienia sluzb = new SelroTro.MotoDB.SVUprawnienia();
            return sluzb.ZwrocFilieZUprawnieniem(uzytId, nrProfilu, kodUprawnienia, admin);
        }

        #region Historia zmian grupy uprawnien

        /// <summary>
        /// This uses the same argument order as ZapiszHistorieZmianUzytkownika: the group id, then
        /// idZapisujacego, then the change list.
        /// </summary>
        [WebMethod]
        public bool ZapiszHistorieZmianGrupUprawnien(int idGrupy, int idZapisujacego, List<String> zmiany)
        {
            if (!SprawdzAutoryzacje())
                return false;
            SelroTro.MotoDB.SVUprawnienia sluzb = new SelroTro.MotoDB.SVUprawnienia();
            return sluzb.ZapiszHistorieZmianGrupUprawnien(idGrupy, idZapisujacego, zmiany);
        }

        #endregion

        #region PermissionGroup v10445


        /// <summary>
        /// The methods in this region create a PermissionListConnectionHandler per call in place of
        /// SVUprawnienia.
        /// </summary>
        [WebMethod]
        public List<GroupPermissions> GetGroupPermissions()
        {
            if (!SprawdzAutoryzacje())
                return null;
            var handler = new PermissionListConnectionHandler();
            return handler.GetGroupPermissions();
        }

        [WebMethod]
        public List<Permission> GetAllPermissionFromDb()
        {
            if (!SprawdzAutoryzacje())
                return null;
            var handler = new PermissionListConnectionHandler();
            return handler.GetAllPermissionFromDb();
        }

        /// <summary>
        /// The result is void, so the reply does not show whether the check passed; reading
        /// GetGroupPermissions again shows what was stored.
        /// </summary>
        [WebMethod]
        public void SaveGroupPermissionInDb(List<ModifiedGroupPermissions> modifiedGroupPermissions)
        {
            if (!SprawdzAutoryzacje())
                return;
            var handler = new PermissionListConnectionHandler();
            handler.SaveGroupPermissionInDb(modifiedGroupPermissions);
        }

        /// <summary>
        /// The PermissionObject list returned here is the same type that SaveUserPermissionInDb
        /// takes back.
        /// </summary>
        [WebMethod]
        public List<PermissionObject> GetAllUserPermissions(int userId, int groupId)
        {
            if (!SprawdzAutoryzacje())
                return null;
            var handler = new PermissionListConnectionHandler();
            return handler.GetAllUserPermissions(userId, groupId);
        }

        /// <summary>
        /// false covers both a failed check and a false result from the handler, with id passed
        /// after the list.
        /// </summary>
        [WebMethod]
        public bool SaveUserPermissionInDb(List<PermissionObject> result, int id)
        {
            if (!SprawdzAutoryzacje())
                return false;
            var handler = new PermissionListConnectionHandler();
            return handler.SaveUserPermissionInDb(result, id);
        }


        #endregion
    }
}
