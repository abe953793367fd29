using System;

namespace SelroTro.Ogolne.Integracje.Accounting.Xpertis
{
    /// <summary>
    /// Dokument do Xpertis; pola od Nip w dół wypełniają dopiero wyższe wersje eksportu.
    /// </summary>
    public class XpertisDto
    {
        public int Id { get; set; }
        public string Typ { get; set; }
        public string Numer { get; set; }
        public DateTime Data { get; set; }
        public string Kontrahent { get; set; }
        public decimal Netto { get; set; }
        public decimal Vat { get; set; }
        /// <summary>v2</summary>
        public string Nip { get; set; }
        public string Panstwo { get; set; }
        /// <summary>v4</summary>
        public string Waluta { get; set; }
        public decimal? Kurs { get; set; }
        /// <summary>v5</summary>
        public DateTime? Termin_Platnosci { get; set; }
        public int? Sposob_Plat_Id { get; set; }
        /// <summary>v6</summary>
        public string Uwagi { get; set; }
        /// <summary>v7</summary>
        public int? Filia_Id { get; set; }
        public int? Nr_Mag { get; set; }
    }
}
