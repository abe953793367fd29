namespace SelroTro.MotoDB
{
    /// <summary>
    /// Koszyk: rezerwacje RZ oznaczone koszyk 'T', numerowane w rejestrze rodzaju T.
    /// </summary>
    public class SVKoszyk
    {
        /// <summary>
        /// Nowa rezerwacja w koszyku z trasą odbioru, dostawą i trasą (0 - brak); -1 gdy kontrahenta nie ma.
        /// </summary>
        public int UtworzNowaRezerwacjeWKoszyku(int filia_id, int kontr_id, char drukowanie_uwag, int uzyt_id, decimal kurs, int nr_waluty, int nr_magazynu,
            int id_tabeli_kursu, char docelowo, bool odbiorOsobisty, string trasa, int dostawaId, int trasaId)
        {
            return new SVSprzedaz().NowaRezerwacja(filia_id, kontr_id, drukowanie_uwag, uzyt_id, kurs, nr_waluty, nr_magazynu, id_tabeli_kursu, docelowo, odbiorOsobisty,
                true, trasa, dostawaId, trasaId);
        }
    }
}
