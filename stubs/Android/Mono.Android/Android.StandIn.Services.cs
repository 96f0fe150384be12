// Stand-in only (no Android counterpart): the services of other apps on the simulated device that the app binds (the card terminal's print service).
using System;
using System.IO;
using Android.Content;
using Android.OS;

namespace Android.StandIn
{
    internal static class BoundServices
    {
        /// <summary>
        /// The binder of the named service; null when the device has no such service.
        /// </summary>
        public static IBinder Bind(ComponentName component)
        {
            if (component?.ClassName == "de.ccv.payment.printservice.DirectPrintService")
                return PrintService.Messenger.Binder;
            return null;
        }
    }

    /// <summary>
    /// The terminal's print service: message 1 prints the PDF in the data's "pdfData", here written
    /// to print/&lt;yyyyMMdd-HHmmss-fff&gt;.pdf under the device root.
    /// </summary>
    internal sealed class PrintService : Handler.ICallback
    {
        private static readonly Lazy<Messenger> _messenger = new Lazy<Messenger>(() =>
        {
            var thread = new HandlerThread("PrintService", ThreadPriority.UrgentAudio);
            thread.Start();
            return new Messenger(new Handler(thread.Looper, new PrintService()));
        });

        public static Messenger Messenger => _messenger.Value;

        public bool HandleMessage(Message msg)
        {
            byte[] pdf = msg.Data?.GetByteArray("pdfData");
            if (msg.What != 1 || pdf == null)
                return false;
            Directory.CreateDirectory(Device.PathOf("print"));
            File.WriteAllBytes(Device.PathOf("print/" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".pdf"), pdf);
            return true;
        }
    }
}
