/*
 * Checks whether the device reports internet access and, if it does, asks a web endpoint for the
 * public IP by reading the "origin" field of its JSON reply. GetIPAddress calls IsConnected first,
 * and a failed request is reported to App Center and turned into an empty string rather than an
 * exception.
 */
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Gardanor.Mobile.Helpers
{
    public static class ConnectivityHelper
    {
        public static bool IsConnected()
        {
            // Only NetworkAccess.Internet counts; ConstrainedInternet, Local, None and Unknown all
            // return false.
            if (Connectivity.Current.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.Internet) {
                return true;
            }
            return false;

        }


        public static async Task<string> GetIPAddress()
        {
            if (IsConnected())
            {


                try {
                    using HttpClient client = new HttpClient();

                    var ipResponse = await client.GetAsync("https://api.gardanor.example/ip");

                    var strpIpResponse = await ipResponse.Content.ReadAsStringAsync();

                    dynamic deserilizedObj = JsonConvert.DeserializeObject(strpIpResponse);

                    // The null-conditional returns null, not an empty string, when the body
                    // deserializes to null.
                    return deserilizedObj?.origin;
                }
                catch (Exception ex) {

                    Crashes.TrackError(ex);

                    return string.Empty;
                }

            }
            else {
                return string.Empty;
            }

        }



    }
}
