/*
 * SOAP extension that sends exceptions raised by web service methods to ELMAH's default error log.
 * It keeps no per-service or per-method state, so both GetInitializer overloads return null and
 * Initialize does nothing. ProcessMessage is called at each message stage but acts only after the
 * response has been serialized.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;

using Elmah;

namespace SelroTro.ProfiBiznesWS.Infrastructure
{
    public class ELMAHExtension : SoapExtension
    {
        public override object GetInitializer(Type serviceType)
        {
            return null;
        }

        public override object GetInitializer(LogicalMethodInfo methodInfo,
                                                                            SoapExtensionAttribute attribute)
        {
            return null;
        }

        public override void Initialize(object initializer)
        {

        }

        public override void ProcessMessage(SoapMessage message)
        {

            if (message.Stage == SoapMessageStage.AfterSerialize)
            {
                // Checking one stage keeps the same exception from being logged once per stage;
                // the current HttpContext is passed so ELMAH records the request alongside the
                // error.
                if (message.Exception != null)
                {
                    var log = ErrorLog.GetDefault(HttpContext.Current);
                    var error = new Error(message.Exception, HttpContext.Current);
                    log.Log(error);
                }
            }
        }
    }
}
