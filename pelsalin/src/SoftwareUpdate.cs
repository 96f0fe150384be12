using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Fetches a newer app package (registered by App): the server's newest package, when its
    /// versionCode is above the installed app's (AppInfo.BuildString), is downloaded to
    /// packages/profi_&lt;versionCode&gt;.apk in the app's files folder, where the next start
    /// finds it and installs it.
    /// </summary>
    public class SoftwareUpdate
    {
        /// <summary>
        /// Asks the server for its newest package and downloads a newer one; a failure is logged.
        /// </summary>
        public async Task Download()
        {
            try
            {
                using (var client = DependencyService.Resolve<HttpClientFactory>().GetClient())
                {
                    int versionCode;
                    using (var response = await client.GetAsync("api/shop/package"))
                    {
                        response.EnsureSuccessStatusCode();
                        if (response.StatusCode == HttpStatusCode.NoContent)
                            return;
                        versionCode = (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("versionCode").GetInt32();
                    }
                    if (versionCode <= int.Parse(AppInfo.BuildString))
                        return;

                    var file = Path.Combine(DependencyService.Resolve<IPlatformHelper>().AppDataDirectory, "packages", $"profi_{versionCode}.apk");
                    File.WriteAllBytes(file, await client.GetByteArrayAsync("api/shop/package/file"));
                    Log.OnLog(daldelor.Logging.LogLevel.Info, file, "SoftwareUpdate.Download()");
                }
            }
            catch (Exception ex)
            {
                Log.OnLog(daldelor.Logging.LogLevel.Warning, ex.Message, "SoftwareUpdate.Download()");
            }
        }
    }
}
