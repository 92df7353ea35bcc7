/*
 * Creates, updates and deletes named sessions on a remote server by sending form-encoded POSTs,
 * and turns each reply into a WebViewHelperResult. A call succeeds only when the status is 200 and
 * the body is exactly "Success". A few known body texts map to specific messages, and any
 * exception becomes a failed result carrying its message, so the three methods return rather than
 * throw. Each call creates and disposes its own HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using System.Net.Http;

namespace DND5E.Core.Helpers
{
    class WebViewHelper
    {
        // A setting, so runs can point it at a server on this machine.
        private static readonly string BASE_URL = Environment.GetEnvironmentVariable("SESSION_SYNC_URL") ?? "http://www.sessionsync.example/";

        /// <summary>
        /// Rejects a null or empty name before any request is made, then sends the name as the form
        /// field "name" to Data/Create. Paths are appended straight onto BASE_URL, so that value
        /// needs a trailing slash.
        /// </summary>
        public async Task<WebViewHelperResult> CreateSession(string sessionName)
        {
            try
            {
                if (String.IsNullOrEmpty(sessionName))
                    return new WebViewHelperResult() { Succeeded = false, Message = "Error: Session Name cannot be empty!" };
                        
                using (var webSessionCreateClient = new HttpClient())
                { 
                    var values = new Dictionary<string, string>
                    {
                        {"name", sessionName}
                    };

                    // Thirty seconds. A timeout surfaces as an exception and therefore as a failed
                    // result with its message.
                    webSessionCreateClient.Timeout = new TimeSpan(0, 0, 30);

                    var content = new FormUrlEncodedContent(values);
                    var webSessionCreateResponse = await webSessionCreateClient.PostAsync(BASE_URL + "Data/Create", content);
                    var retValue = await webSessionCreateResponse.Content.ReadAsStringAsync();

                    if (webSessionCreateResponse.StatusCode == System.Net.HttpStatusCode.OK && retValue == "Success")
                    {
                        return new WebViewHelperResult() { Succeeded = true, Message = "Session Created Sucessfully!" };
                    }

                    // This is checked on the body alone, so the message is returned whatever the
                    // status code.
                    if (retValue == "Already Exists!")
                        return new WebViewHelperResult() { Succeeded = false, Message = "Error: Session Name already exists on server!" };

                    return new WebViewHelperResult() { Succeeded = false, Message = "Error: 101 - Session Did not Create!"};
                }
            }
            catch (Exception e)
            {
                return new WebViewHelperResult() { Succeeded = false, Message = "Error: " + e.Message};
            }
        }

        /// <summary>
        /// Unlike create and delete, this method does not check the name for emptiness and sets no
        /// timeout, so HttpClient's default applies. The name and data go as form fields.
        /// </summary>
        public async Task<WebViewHelperResult> UpdateSession(string name, string data)
        {
            try
            {
                string url = BASE_URL + "Data/Update";

                using (var webSessionUpdateClient = new HttpClient())
                {
                    var values = new Dictionary<string, string>
                    {
                        {"name", name},
                        {"data", data}
                    };

                    var content = new FormUrlEncodedContent(values);
                    var webSessionUpdateResponse = await webSessionUpdateClient.PostAsync(url, content);
                    var retValue = await webSessionUpdateResponse.Content.ReadAsStringAsync();

                    if (webSessionUpdateResponse.StatusCode == System.Net.HttpStatusCode.OK && retValue == "Success")
                        return new WebViewHelperResult() { Succeeded = true, Message = "Gamesync Session Updated Sucessfully!" };

                    return new WebViewHelperResult() { Succeeded = false, Message = "Error: 101 - Update Did not succeed!"};
                }
            }
            catch (Exception e)
            {
                return new WebViewHelperResult() { Succeeded = false, Message = "Error: " + e.Message };
            }
        }

        /// <summary>
        /// Mirrors CreateSession against Data/Delete, with the same empty-name guard, 30-second
        /// timeout and status-plus-body success rule.
        /// </summary>
        public async Task<WebViewHelperResult> DeleteSession(string sessionName)
        {
            try
            {
                if (string.IsNullOrEmpty(sessionName))
                    return new WebViewHelperResult() { Succeeded = false, Message = "Error: Session Name cannon be empty!" };

                using (var webSessionDeleteClient = new HttpClient())
                { 
                    var values = new Dictionary<string, string>
                    {
                        {"name", sessionName}
                    };

                    webSessionDeleteClient.Timeout = new TimeSpan(0, 0, 30);

                    var content = new FormUrlEncodedContent(values);
                    var webSessionDeleteResponse = await webSessionDeleteClient.PostAsync(BASE_URL + "Data/Delete", content);
                    var retValue = await webSessionDeleteResponse.Content.ReadAsStringAsync();


                    if (webSessionDeleteResponse.StatusCode == System.Net.HttpStatusCode.OK && retValue == "Success")
                        return new WebViewHelperResult() { Succeeded = true, Message = "Session Deleted Sucessfully!"};

                    // As in create, this body text maps to its message regardless of status. Any
                    // other reply yields the generic failure.
                    if (retValue == "Session does not exist!")
                        return new WebViewHelperResult() { Succeeded = false, Message = "Error: Session Name did not exist on server!" };

                    return new WebViewHelperResult() { Succeeded = false, Message = "Error: 101 - Session Did not Delete!"};
                }
            }
            catch (Exception e)
            {
                return new WebViewHelperResult() { Succeeded = false, Message = "Error: " + e.Message };
            }
        }
    }


}
