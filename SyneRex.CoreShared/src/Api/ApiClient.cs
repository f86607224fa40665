/*
 * Sends HTTP requests to the back end and returns their bodies as text, as JSON-deserialized
 * objects or as XML-parsed objects. Every call builds a new HttpClient through CreateHttpClient.
 * That method picks the primary or fallback base URL by reachability, adds client and application
 * headers, and attaches a bearer token for the stored current user. A 401 response triggers
 * Disconnect, and other failures are reported and give null. An exception raised while the device
 * is offline becomes a SynchronizationException. All dependencies are resolved from
 * AppContainer.Container, so the container must be built before any call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using SyneRex.CoreShared.Common.CustomException;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Common.Xml;
using SyneRex.CoreShared.Config;
using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using SyneRex.CoreShared.Service;

using Microsoft.AppCenter.Analytics;

using Autofac;

using Newtonsoft.Json;

using Plugin.Connectivity;

using Xamarin.Forms;

namespace SyneRex.CoreShared.Api
{
    /// <summary>
    /// Holds no instance state: every member is static, so User and _clientInfo are shared by every
    /// caller in the process.
    /// </summary>
    public class ApiClient
    {
        /// <summary>
        /// Reassigned on each CreateHttpClient call from the "CurrentUser" lookup, and null when no
        /// such user is stored. If that lookup throws, the assignment is skipped and the previous
        /// value stays.
        /// </summary>
        public static UserEntity User { get; private set; }
        /// <summary>
        /// Built on the first client creation and reused for all later requests, so a build or
        /// database version that changes afterwards is not reflected until the process restarts.
        /// </summary>
        private static string _clientInfo;

        #region Intialisation

        /// <summary>
        /// Probes port 443 of the given address with the given timeout (100 by default), whatever
        /// scheme the URL has.
        /// </summary>
        public static async Task<bool> IsApiReachable(string url, int timeOut = 100)
        {
            return await CrossConnectivity.Current.IsRemoteReachable(url, 443, timeOut);
        }

        /// <summary>
        /// Returns a new client that the caller owns and must dispose. When overridenUrl is given,
        /// both branches use it, so the fallback applies only to the configured BaseApiUrl.
        /// </summary>
        protected static async Task<HttpClient> CreateHttpClient(string accept, string overridenUrl = null)
        {
            HttpClientHandler handler = new HttpClientHandler() { };

            HttpClient appHttpClient;
            // Example: overridenUrl is null and BaseApiUrl does not answer within the timeout, so
            // the client is based on BaseApiUrlFallback, which is used without being probed.
            if (await IsApiReachable(overridenUrl ?? AppContainer.Container.Resolve<IVelvalinConfiguration>().BaseApiUrl))
            {
                appHttpClient = new HttpClient(handler) { BaseAddress = new Uri(overridenUrl ?? AppContainer.Container.Resolve<IVelvalinConfiguration>().BaseApiUrl) };
            }
            else
            {
                appHttpClient = new HttpClient(handler) { BaseAddress = new Uri(overridenUrl ?? AppContainer.Container.Resolve<IVelvalinConfiguration>().BaseApiUrlFallback) };
            }

            // Produces "V-<build version> | B-<database version> | P-<runtime platform>". If the
            // database info record is null, the B- part is left empty.
            if (string.IsNullOrWhiteSpace(_clientInfo))
            {
                var dataBaseInfo = await AppContainer.Container.Resolve<IDataBaseInfoManager>().Get();
                _clientInfo = $"V-{AppContainer.Container.Resolve<IBuildNumberProvider>().GetBuildVersion()} | B-{dataBaseInfo?.Version} | P-{Device.RuntimePlatform}";
            }

            appHttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(accept));
            appHttpClient.DefaultRequestHeaders.Add("client", _clientInfo);
            appHttpClient.DefaultRequestHeaders.Add("applicationmobile", AppContainer.Container.Resolve<IVelvalinConfiguration>().Application);

            // Ten minutes: TimeSpan(hours 0, minutes 10, seconds 0).
            appHttpClient.Timeout = new TimeSpan(0, 10, 0);
            try
            {
                User = await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser");
                if (User != null)
                {
                    string token = await AppContainer.Container.Resolve<IAccountStoreService>().GetToken(User.Username);
                    // The Authorization header is attached only when the account store returns a
                    // non-empty token for the current user's name. Otherwise the request goes out
                    // unauthenticated.
                    if (token != null && !String.IsNullOrEmpty(token))
                    {
                        appHttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                    }
                }
                return appHttpClient;
            }
            catch (Exception)
            {
                // A failure while reading the user or token still yields a usable client, just
                // without an Authorization header.
                return appHttpClient;
            }
        }
        #endregion Intialisation

        #region Méthodes HTTP

        /// <summary>
        /// Joins the parts with no separator, so the caller must supply any slash. Example:
        /// "animals/" and "42" give "animals/42", resolved against the client's BaseAddress.
        /// </summary>
        private static string CreateRequest(string objectType, string index)
        {
            string request = objectType;

            if (!string.IsNullOrEmpty(index))
            {
                request += index;
            }

            return request;
        }

        /// <summary>
        /// Forces the Accept header to "application/json" and passes url through as the overridden
        /// base address.
        /// </summary>
        public static async Task<T> ConnectJSON<T>(string objectType, string index = null, Enumerator.Method method = Enumerator.Method.GET, string content = null, Dictionary<string, string> additionalHeaders = null, string url = null)
        {
            return JsonConvert.DeserializeObject<T>(await Connect(objectType, index, method, content, "application/json", additionalHeaders, url));
        }

        /// <summary>
        /// Reads the XML body through XmlParser with "ResponseEntity" as the element name, keeping
        /// the default XML Accept header and adding no extra headers.
        /// </summary>
        public static async Task<T> Connect<T>(string objectType, string index = null, Enumerator.Method method = Enumerator.Method.GET, string content = null, string overridenUrl = null) where T : new()
        {
            return XmlParser<T>.XmlToObject(await Connect(objectType, index, method, content, overridenUrl: overridenUrl), "ResponseEntity");
        }

        /// <summary>
        /// Returns the response body on a 2xx status and null on any other status or handled error.
        /// Throws SynchronizationException when an exception occurs while the device is offline.
        /// </summary>
        public static async Task<string> Connect(string objectType, string index = null, Enumerator.Method method = Enumerator.Method.GET, string content = null, string accept = "application/xml", Dictionary<string, string> additionalHeaders = null, string overridenUrl = null)
        {
            try
            {
                using (var client = await CreateHttpClient(accept, overridenUrl))
                {
                    HttpContent httpContent = null;
                    if (content != null)
                    {
                        // The body is tagged with the same media type as the Accept header, so
                        // JSON calls send JSON and XML calls send XML.
                        httpContent = new StringContent(content, System.Text.Encoding.UTF8, accept);
                    }

                    if (additionalHeaders != null)
                    {
                        // A caller-supplied header replaces any default header of the same name,
                        // including "client" and "applicationmobile".
                        foreach (KeyValuePair<string, string> header in additionalHeaders)
                        {
                            if (client.DefaultRequestHeaders.Contains(header.Key))
                            {
                                client.DefaultRequestHeaders.Remove(header.Key);
                            }
                            client.DefaultRequestHeaders.Add(header.Key, header.Value);
                        }
                    }

                    HttpResponseMessage response = null;
                    try
                    {
                        // Any method other than PUT, POST or DELETE is sent as GET.
                        if (method == Enumerator.Method.PUT)
                        {
                            // PUT sends the prepared content, or no body when content is null.
                            response = await client.PutAsync(CreateRequest(objectType, index), httpContent);
                        }
                        else if (method == Enumerator.Method.POST)
                        {
                            response = await client.PostAsync(CreateRequest(objectType, index), httpContent);
                        }
                        else if (method == Enumerator.Method.DELETE)
                        {
                            // DELETE sends no body, so content is ignored for this method.
                            response = await client.DeleteAsync(CreateRequest(objectType, index));
                        }
                        else
                        {
                            response = await client.GetAsync(CreateRequest(objectType, index));
                        }

                        if (response.IsSuccessStatusCode)
                        {
                            // The body is read here, before the finally block disposes the
                            // response.
                            return await response.Content.ReadAsStringAsync();
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            // A 401 logs the stored user out before returning null.
                            await Disconnect();
                            return null;
                        }
                        else
                        {
                            // Records the active connection types, the user name and the status
                            // code as an analytics event, then falls through to return null.
                            string s = string.Join(", ", CrossConnectivity.Current.ConnectionTypes.Select(connectionType => connectionType.ToString()));
                            Analytics.TrackEvent("ApiClientException", new Dictionary<string, string>
                            {
                                { "STATUS", $"Online via {s}" },
                                { "USER", User.Username },
                                { "ErrorCode", response.StatusCode.ToString() }
                            });
                        }
                        return null;
                    }
                    finally
                    {
                        // Only the response is disposed here; the client is disposed by the
                        // enclosing using block.
                        response?.Dispose();
                    }
                }
            }
            catch (SynchronizationException e)
            {
                // A SynchronizationException raised inside the request is reported and then
                // rethrown unchanged.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                throw;
            }
            catch (Exception ex)
            {
                // Other exceptions are turned into SynchronizationException when offline and are
                // not reported. When online they are reported and null is returned, so callers
                // cannot tell a network error from a server error by the return value alone.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    throw new SynchronizationException();
                }
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return null;
            }
        }

        /// <summary>
        /// Posts the bytes as multipart form data under the field "image" with the given filename.
        /// Returns true only on a 2xx status, and any exception gives false.
        /// </summary>
        public static async Task<bool> SendFile(string url, string filename, byte[] fileBytes, string accept = "application/xml")
        {
            try
            {
                using (var client = await CreateHttpClient(accept))
                {
                    HttpContent httpContent = null;
                    // With null fileBytes the POST is sent with no body.
                    if (fileBytes != null)
                    {
                        MultipartFormDataContent multipartFormDataContent = new MultipartFormDataContent();
                        multipartFormDataContent.Headers.ContentType.MediaType = "multipart/form-data";
                        multipartFormDataContent.Add(new ByteArrayContent(fileBytes), "image", filename);
                        httpContent = multipartFormDataContent;
                    }

                    var response = await client.PostAsync(CreateRequest(url, null), httpContent);
                    if (response.IsSuccessStatusCode)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                //Ne rien faire (peut être que l'api à quelque part à planté mais ne nous concerne pas ici)
            }
            return false;
        }

        #endregion Méthode HTTP

        /// <summary>
        /// Looks the user up again through IUserManager instead of using the static User, and does
        /// nothing when no current user is stored.
        /// </summary>
        public static async Task Disconnect()
        {
            if (await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser") != null)
            {
                await AppContainer.Container.Resolve<IUserManager>().DisconnectAndPopupLogin();
            }
        }
    }
}
