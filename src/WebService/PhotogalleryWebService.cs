/*
 * Client for the photogallery service built on WebServicesManager. The constructor sets
 * serviceName, which looks up the service description serviceJson, and its routes give the list
 * URL and the edit URL.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using LMWebCreatorKernelRes10;
using LMHypKernelWrp10;
using LMServicePhotogallery.Model;

namespace LMServicePhotogallery.WebService
{
    public class PhotogalleryWebService : WebServicesManager
    {
        public PhotogalleryWebService(ref CLMKernel kernel) : base(ref kernel)
        {
            serviceName = "photogallery";
        }

        /// <summary>
        /// serviceJson is looked up once and reused. The list route gets the access token and page
        /// language before the GET. A missing service or an empty response returns an empty list,
        /// while a request or JSON error propagates to the caller.
        /// </summary>
        public List<Photogallery> GetPhotogalleries()
        {
            List<Photogallery> photogalleries = new List<Photogallery>();
            
			if (serviceJson == null)
            {
                serviceJson = GetService(serviceName);
            }

            if (serviceJson != null)
            {

                string response = WebRequestHelper.GetRequest(InjectPageLanguage(InjectAccessToken(serviceJson.route.list)));
                if (!string.IsNullOrEmpty(response))
                {
                    photogalleries = JsonConvert.DeserializeObject<List<Photogallery>>(response);
                }
            }

            return photogalleries;
        }

        /// <summary>
        /// Returns an empty string until serviceJson has been loaded, for example by
        /// GetPhotogalleries.
        /// </summary>
        public string GetDefaultEditRoute()
        {
            string defaultUrl = string.Empty;
            if (serviceJson != null)
            {
                defaultUrl = InjectLocale(InjectAccessToken(serviceJson.route.edit));
            }
            return defaultUrl;
        }

        private void bgWorkerGetService_DoWork(object sender, DoWorkEventArgs e)
        {
            serviceJson = GetService(serviceName);
        }
    }
}
