/*
 * Holds one online supplier row, with properties named like the database columns they are read
 * from.
 */
namespace OnlineSuppliers.Structures.Models
{
    public class OnlineSupplierDBO
    {
        public int dos_id { get; set; }
        public int kontr_id { get; set; }
        public int filia_id { get; set; }
        /// <summary>
        /// The repositories select only rows whose rodzaj is 'I'.
        /// </summary>
        public string rodzaj { get; set; }
        public string skrot { get; set; }
        public string adres_ws1 { get; set; }
        public string adres_ws2 { get; set; }
        public string fiks { get; set; }
        public string motonet { get; set; }
        public string pin { get; set; }
        /// <summary>
        /// The pipeline query keeps only suppliers whose aktywny is 'T'.
        /// </summary>
        public string aktywny { get; set; }
        public int priorytet { get; set; }
        public int uprawnienia { get; set; }
        public int nr_interfejsu { get; set; }
        public string dane_polaczenia { get; set; }
    }
}
