/*
 * Registers AutoMapper profiles when the web application starts: Application_Start calls
 * AutoMapperBootstrap, and the other lifecycle handlers are empty.
 */
using System;
using System.Linq;
using System.Reflection;
using AutoMapper;

namespace SelroTro.ProfiBiznesWS
{
    public class Global : System.Web.HttpApplication
    {

        protected void Application_Start(object sender, EventArgs e)
        {
            AutoMapperBootstrap();
        }

        protected void Session_Start(object sender, EventArgs e)
        {

        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {

        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {

        }

        protected void Application_Error(object sender, EventArgs e)
        {

        }

        protected void Session_End(object sender, EventArgs e)
        {

        }

        protected void Application_End(object sender, EventArgs e)
        {

        }

        private static void AutoMapperBootstrap()
        {
            // Only assemblies already loaded at this moment are scanned, skipping AutoMapper's own
            // and dynamic ones, so profiles in assemblies loaded later are not registered.
            var assemblies =
                AppDomain.CurrentDomain.GetAssemblies()
                    .Where(x => x != typeof (Mapper).Assembly)
                    .Where(x => !x.IsDynamic);

            // This sets the static mapper configuration, so it must run before any Mapper.Map
            // call.
            Mapper.Initialize(cfg => { cfg.AddProfiles(assemblies); });
        }
    }
}
