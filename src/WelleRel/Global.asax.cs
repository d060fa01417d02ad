/*
 * At start-up, registers the Web API configuration through GlobalConfiguration.Configure, then
 * adds the global MVC filters.
 */
using System.Web;
using System.Web.Http;
using System.Web.Mvc;

namespace WelleRel
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
        }
    }
}
