using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Threading.Tasks;

namespace ToolBarLib.utils
{
    public class FileUtility
    {
        /// <summary>
        /// Returns false only when the request throws. An error status still returns true, since
        /// PostAsync does not throw on status codes.
        /// </summary>
        public static async Task<bool> DeleteFile(string fileName)
        {
            using var httpClient = new HttpClient();

            var formFields = new Dictionary<string, string>
            {
                {"filename", fileName}
            };

            var content = new FormUrlEncodedContent(formFields);

            try
            {
                // baseUrl must end with '/'. The file name goes both in the query string and in
                // the form body.
                await httpClient.PostAsync(ConfigurationManager.AppSettings["baseUrl"] + 
                    "api/Annotate/DeleteFile?filename=" + Uri.EscapeDataString(fileName ?? String.Empty), content);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
