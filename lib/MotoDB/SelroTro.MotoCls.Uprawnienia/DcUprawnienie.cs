namespace SelroTro.MotoCls.Uprawnienia
{
    /// <summary>
    /// Uprawnienie użytkownika w filii, własne albo z profilu.
    /// </summary>
    public class DcUprawnienie
    {
        public int Numer { get; set; }

        public string Kod { get; set; }

        public string Nazwa { get; set; }

        public int FiliaId { get; set; }

        public bool ZProfilu { get; set; }
    }
}
