/*
 * Holds a minimal article row: id, prefix, index and name, named like columns.
 */
namespace OnlineSuppliers.Structures.Models
{
    public class SimpleArticleDBO
    {
        public int art_id { get; set; }
        public string prefiks { get; set; }
        public string indeks { get; set; }
        public string nazwa { get; set; }
    }
}
