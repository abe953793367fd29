// Stand-in for ELMAH's ErrorLog (NuGet does not serve elmah.corelibrary): appends each error to
// App_Data/elmah.log in the application folder, one entry per error.
using System;
using System.IO;
using System.Web;

namespace Elmah
{
    public class ErrorLog
    {
        private static readonly object Blokada = new object();

        private readonly string _plik;

        private ErrorLog(string plik)
        {
            _plik = plik;
        }

        public static ErrorLog GetDefault(HttpContext context)
        {
            return new ErrorLog(Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data", "elmah.log"));
        }

        /// <summary>
        /// Records the error and returns its id.
        /// </summary>
        public string Log(Error error)
        {
            string id = Guid.NewGuid().ToString();
            lock (Blokada)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_plik));
                File.AppendAllText(_plik, $"{id}\t{error.Time:o}\t{error.Type}\t{error.Url}\t{error.Message}{Environment.NewLine}{error.Detail}{Environment.NewLine}");
            }
            return id;
        }
    }
}
