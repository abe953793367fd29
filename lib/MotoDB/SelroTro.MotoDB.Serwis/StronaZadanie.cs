using System;

namespace SelroTro.MotoDB.Serwis
{
    /// <summary>Lista dokumentów z okresu DataOd–DataDo, strona Offset/Limit (0: wszystkie), sortowana po SortNazwa (numer, data, termin_platnosci, netto, brutto) rosnąco albo "desc".</summary>
    public class StronaZadanie : UwierzytelnienieZadanie
    {
        public DateTime DataOd { get; set; }
        public DateTime DataDo { get; set; }
        public int Offset { get; set; }
        public int Limit { get; set; }
        public string SortNazwa { get; set; }
        public string SortKierunek { get; set; }
    }
}
