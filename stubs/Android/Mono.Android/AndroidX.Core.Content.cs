// Stand-in for AndroidX.Core.Content (Xamarin.AndroidX.Core binding): FileProvider.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.StandIn;

namespace AndroidX.Core.Content
{
    public static class FileProvider
    {
        /// <summary>
        /// content://&lt;authority&gt;/&lt;path under the device root&gt; for a provider of that
        /// authority declared in the app's manifest.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            XNamespace a = "http://schemas.android.com/apk/res/android";
            bool declared = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Descendants("provider")
                .Any(p => (string)p.Attribute(a + "authorities") == authority);
            if (!declared)
                throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            return new Android.Net.Uri("content://" + authority + "/" + Path.GetRelativePath(Device.Root, file.AbsolutePath).Replace('\\', '/'));
        }
    }
}
