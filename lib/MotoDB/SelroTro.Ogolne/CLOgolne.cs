namespace SelroTro.Ogolne
{
    /// <summary>
    /// Stan wspólny procesu, ustawiany przez usługi komisowe przed pracą na danych filii.
    /// </summary>
    public static class CLOgolne
    {
        public static int AktualnieWybranaFilia;
        public static ZwrotnicaRodzaj KierunekDane;
    }
}
