namespace SelroTro.MotoDB.DanePodmiotu
{
    /// <summary>
    /// Zapytania danych podmiotu.
    /// </summary>
    public class Queries
    {
        public string ZwrocFilie => "select * from filia order by filia_id";
    }
}
