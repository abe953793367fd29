/*
 * Maps rotacja onto Rotation; its key is rot_id, which reads alias to id.
 */
using SelroTro.KsztaltowanieCeny.Repository.Models;

namespace SelroTro.KsztaltowanieCeny.Repository.Services.Branches
{
    public class RotationService : Galaz<Rotation>
    {
        public RotationService() : base("rotacja", "rot_id", "id_podgrupy", "nazwa id_podgrupy", "Name ParentID") { }
    }
}
