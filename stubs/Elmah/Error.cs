// Stand-in for ELMAH's Error (NuGet does not serve elmah.corelibrary): one recorded error.
using System;
using System.Web;

namespace Elmah
{
    public class Error
    {
        public Error(Exception e, HttpContext context)
        {
            Time = DateTime.Now;
            Type = e.GetType().FullName;
            Message = e.Message;
            Detail = e.ToString();
            Url = context?.Request.RawUrl;
        }

        public DateTime Time { get; }

        public string Type { get; }

        public string Message { get; }

        public string Detail { get; }

        public string Url { get; }
    }
}
