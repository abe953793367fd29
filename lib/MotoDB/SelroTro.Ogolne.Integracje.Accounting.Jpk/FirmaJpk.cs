namespace SelroTro.Ogolne.Integracje.Accounting.Jpk
{
    /// <summary>
    /// Podmiot JPK: dane centrali (filia z centrala 'T'), kod urzędu skarbowego i e-mail z ustawień.
    /// </summary>
    public class FirmaJpk
    {
        public string Nazwa { get; set; }
        public string Nip { get; set; }
        public string Ulica { get; set; }
        public string NrDomu { get; set; }
        public string KodPocztowy { get; set; }
        public string Miejscowosc { get; set; }
        public string KodUrzedu { get; set; }
        public string Email { get; set; }
    }
}
