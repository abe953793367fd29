/*
 * Maps a supplier id to its priority number, named like columns.
 */
namespace OnlineSuppliers.Structures.Models
{
    public class OnlinePriorityDBO
    {
        public int dos_id { get; set; }
        public int priorytet { get; set; }
    }
}
