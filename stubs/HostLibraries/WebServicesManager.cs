// Stands in for the host program's library LMWebCreatorKernelRes10: the manager of the online
// services, talking HTTP to the service at PHOTOGALLERY_SERVICE_URL (by default the replacement
// server of stubs/PhotogalleryServer on this machine). Sign-in is a plain stand-in: a token is
// made up when there is none.
using System;
using LMHypKernelWrp10;
using Newtonsoft.Json;

namespace LMWebCreatorKernelRes10
{
    public class ServiceRoute
    {
        public string list { get; set; }
        public string edit { get; set; }
    }

    public class ServiceDescription
    {
        public ServiceRoute route { get; set; }
    }

    public class WebServicesManager
    {
        protected CLMKernel m_kernel;
        protected string serviceName;
        protected ServiceDescription serviceJson;
        protected string accessToken;

        public WebServicesManager(ref CLMKernel kernel)
        {
            m_kernel = kernel;
        }

        public static string ServiceAddress
        {
            get { return Environment.GetEnvironmentVariable("PHOTOGALLERY_SERVICE_URL") ?? "http://127.0.0.1:8085/"; }
        }

        public ServiceDescription GetService(string name)
        {
            string response = WebRequestHelper.GetRequest(ServiceAddress + "services/" + name);
            return string.IsNullOrEmpty(response) ? null : JsonConvert.DeserializeObject<ServiceDescription>(response);
        }

        public void CheckAccessToken()
        {
            if (accessToken == null) accessToken = Guid.NewGuid().ToString("N");
        }

        public string InjectAccessToken(string url)
        {
            return AddParameter(url, "access_token", accessToken);
        }

        public string InjectPageLanguage(string url)
        {
            return AddParameter(url, "lang", GetPageLanguage());
        }

        public string InjectLocale(string url)
        {
            string lang;
            m_kernel.GetAppliactionLanguage(out lang);
            return AddParameter(url, "locale", lang);
        }

        public string GetPageLanguage()
        {
            dynamic pageObject;
            m_kernel.GetObjectFromName(m_kernel.GetPageObjectName(), out pageObject);
            return pageObject.WebResLang;
        }

        private static string AddParameter(string url, string name, string value)
        {
            return url + (url.Contains("?") ? "&" : "?") + name + "=" + Uri.EscapeDataString(value ?? "");
        }
    }
}
