/*
 * Reads and writes permission assignments: the permission dictionary (uprawnienie), group codes
 * (profil_uprawnien_kod) and per-branch user codes (uprawnienie_uzytkownika). Each save is one SQL
 * statement with array parameters, so the input lists are split into parallel arrays whose entries
 * must stay aligned by index.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelroTro.MotoDB;
using SelroTro.MotoDB.Utilities.ConnectionHandler;
using SelroTro.Ogolne.Models;

namespace SelroTro.MotoCls.Uprawnienia
{
    /// <summary>
    /// Edytor uprawnień grup (profili uprawnień) i użytkowników. Kody spoza słownika, grupy i filie,
    /// których nie ma, są przy zapisie pomijane.
    /// </summary>
    public class PermissionListConnectionHandler
    {
        /// <summary>
        /// One handler serves every method of the instance.
        /// </summary>
        private readonly IConnectionHandler _polaczenie = new SimpleConnectionHandler();

        public List<Permission> GetAllPermissionFromDb()
        {
            return new SVUprawnienia().QueryPermissions().ToList();
        }

        /// <summary>
        /// Grupy z kodami ich uprawnień.
        /// </summary>
        public List<GroupPermissions> GetGroupPermissions()
        {
            // array() gives each group its codes in sorted order, and an empty array rather than
            // null for a group with no codes.
            return _polaczenie.ZwrocTabele(
                "select p.nr_profilu, p.nazwa, array(select kod from profil_uprawnien_kod k where k.nr_profilu = p.nr_profilu order by kod) as kody " +
                "from profil_uprawnien p order by p.nr_profilu").Rows.Cast<DataRow>()
                .Select(w => new GroupPermissions { GroupId = (int)w["nr_profilu"], GroupName = (string)w["nazwa"], Permissions = ((string[])w["kody"]).ToList() }).ToList();
        }

        /// <summary>
        /// Nadaje (Granted) lub odbiera grupom podane uprawnienia.
        /// </summary>
        public void SaveGroupPermissionInDb(List<ModifiedGroupPermissions> modifiedGroupPermissions)
        {
            // unnest turns the three arrays into rows, so entry i of each comes from the same
            // item. The CTE d deletes revoked pairs, and the insert adds granted pairs only where
            // both the group and the code exist. distinct together with on conflict do nothing
            // makes a repeated or already held grant harmless.
            _polaczenie.WykonajPolecenie(
                "with x as (select * from unnest(@p0::int[], @p1::text[], @p2::bool[]) x(nr_profilu, kod, jest)), " +
                "d as (delete from profil_uprawnien_kod k using x where k.nr_profilu = x.nr_profilu and k.kod = x.kod and not x.jest) " +
                "insert into profil_uprawnien_kod select distinct p.nr_profilu, s.kod from x join profil_uprawnien p on p.nr_profilu = x.nr_profilu " +
                "join uprawnienie s on s.kod = x.kod where x.jest on conflict do nothing",
                modifiedGroupPermissions.Select(m => m.GroupId).ToArray(), modifiedGroupPermissions.Select(m => m.Code).ToArray(),
                modifiedGroupPermissions.Select(m => m.Granted).ToArray());
        }

        /// <summary>
        /// Wszystkie uprawnienia słownika: czy daje je grupa groupId i w których filiach ma je użytkownik.
        /// </summary>
        public List<PermissionObject> GetAllUserPermissions(int userId, int groupId)
        {
            // @p0 is the user and @p1 the group. z_grupy is true when the group holds the code.
            // filie holds the user's sorted distinct branches for it, empty when there are none.
            return _polaczenie.ZwrocTabele(
                "select s.*, exists (select 1 from profil_uprawnien_kod k where k.nr_profilu = @p1 and k.kod = s.kod) as z_grupy, " +
                "array(select distinct filia_id from uprawnienie_uzytkownika u where u.uzyt_id = @p0 and u.kod = s.kod order by 1) as filie " +
                "from uprawnienie s order by s.numer", userId, groupId).Rows.Cast<DataRow>()
                .Select(w => new PermissionObject
                {
                    Id = (int)w["numer"], Code = (string)w["kod"], Name = w["nazwa"] as string, FromGroup = (bool)w["z_grupy"], BranchIds = ((int[])w["filie"]).ToList()
                }).ToList();
        }

        /// <summary>
        /// Zastępuje filie użytkownika id w każdym podanym uprawnieniu jego BranchIds; false, gdy użytkownika nie ma.
        /// </summary>
        public bool SaveUserPermissionInDb(List<PermissionObject> result, int id)
        {
            // Flattens the list into (branch, code) pairs, so Code "A" with BranchIds [1,3] gives
            // (1,A) and (3,A). A null or empty BranchIds adds no pairs, so that code is left with
            // no branches.
            var pary = result.SelectMany(o => (o.BranchIds ?? new List<int>()).Select(f => new { f, o.Code })).ToList();
            // Both the delete and the insert join u, so nothing changes for a missing user, and
            // count(*) over u then gives 0 and the method returns false. The insert skips branches
            // and codes that are absent from filia or uprawnienie. count(*) yields a bigint, hence
            // the long cast.
            return (long)_polaczenie.ZwrocWartosc(
                "with u as (select uzyt_id from uzytkownik where uzyt_id = @p0), " +
                "d as (delete from uprawnienie_uzytkownika w using u where w.uzyt_id = u.uzyt_id and w.kod = any(@p1::text[])), " +
                "i as (insert into uprawnienie_uzytkownika (uzyt_id, filia_id, kod) select distinct u.uzyt_id, f.filia_id, s.kod " +
                "from u, unnest(@p2::int[], @p3::text[]) x(filia_id, kod) join filia f on f.filia_id = x.filia_id join uprawnienie s on s.kod = x.kod) " +
                "select count(*) from u", id, result.Select(o => o.Code).ToArray(), pary.Select(p => p.f).ToArray(), pary.Select(p => p.Code).ToArray()) > 0;
        }
    }
}
