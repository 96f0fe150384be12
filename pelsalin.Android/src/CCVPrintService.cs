/*
 * Binds to an external Android print service by component name, turns receipt text with ESC style
 * codes into a one-page PDF, and sends the PDF bytes to that service in a Messenger message. The
 * constructor starts a handler thread for replies and binds at once. The binding callbacks set or
 * clear the outgoing Messenger, and Print sends only while it is set. Receipt text goes through
 * CreateView, which builds a vertical layout of horizontal rows of styled TextViews, then through
 * CreatePdf, which lays that view out at a fixed size and draws it scaled onto a PDF page. Dispose
 * unbinds and then stops the reply thread.
 */
using Android.App;
using Android.OS;
using Android.Content;
using daldelor.Logging;
using Android.Graphics.Pdf;
using Android.Print;
using Android.Widget;
using Android.Graphics;
using System.IO;
using System.Text;
using Android.Views;
using Android.Print.Pdf;

namespace pelsalin;

/// <summary>
/// Service for communication with the CCV print service
/// </summary>
internal class CCVPrintService : Java.Lang.Object, IServiceConnection, Handler.ICallback, IPrintService
{
    /// <summary>
    /// Prefix that puts the class name in front of log messages and log sources.
    /// </summary>
    private const string CN = nameof(CCVPrintService) + ".";

    private HandlerThread _returnChannelThread;

    /// <summary>
    /// Messenger attached as ReplyTo to every print message, so any reply from the service reaches
    /// HandleMessage on the reply thread.
    /// </summary>
    private Messenger _returnChannel;

    /// <summary>
    /// Outgoing Messenger built from the service binder; it is null until OnServiceConnected runs
    /// and again after a disconnect or Unbind.
    /// </summary>
    private Messenger _messenger;

    private ComponentName _name;

    /// <summary>
    /// Records whether BindService succeeded, which is separate from IsConnected because the
    /// connection callback arrives later.
    /// </summary>
    private bool _isBound;

    public bool IsConnected => _messenger != null;

    public CCVPrintService() : base()
    {
        _name = new ComponentName("de.ccv.payment.printservice", "de.ccv.payment.printservice.DirectPrintService");

        //create a thread in which we are going to handle all callbacks from the print service
        _returnChannelThread = new HandlerThread("ReturnChannelThread", ThreadPriority.UrgentAudio);
        // The thread has to run before its Looper is used for the Handler below, so the reply
        // channel exists before any Print can send.
        _returnChannelThread.Start();
        //create a handler on the previously created thread
        _returnChannel = new Messenger(new Handler(_returnChannelThread.Looper, this));

        //initially bind the service at start of the app
        var bound = Bind();
        // Logs only whether the bind request was accepted; the connection itself comes later
        // through OnServiceConnected.
        Log.OnLog(LogLevel.Info, $"{CN}Bind: {bound}", CN);
    }

    /// <summary>
    /// Unbinds before closing the reply channel and stopping its thread, and each finally clears
    /// its field even if Dispose throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        //make sure to unbind the service when the app is terminated
        Unbind();

        try
        {
            _returnChannel?.Dispose();
        }
        finally
        {
            _returnChannel = null;
        }

        try
        {
            _returnChannelThread?.Quit();
            _returnChannelThread?.Dispose();
        }
        finally
        {
            _returnChannelThread = null;
        }
    }

    public bool Bind()
    {
        if (IsConnected)
        {
            return true;
        }

        // Stores the BindService result, so a refused bind leaves _isBound false and Unbind does
        // nothing.
        return _isBound = Application.Context.BindService(GetServiceIntent(), this, Android.Content.Bind.AutoCreate);
    }

    public void Unbind()
    {
        // The service stays bound before its connection callback and after a disconnect, so the
        // binding is released even when not connected.
        if (!_isBound)
        {
            return;
        }

        try
        {
            _messenger?.Dispose();
        }
        finally
        {
            _messenger = null;
        }

        // Runs only after a successful Bind, because _isBound is set only from the BindService
        // result.
        Application.Context.UnbindService(this);
        _isBound = false;
    }

    public bool HandleMessage(Message responseMessage)
    {
        // Replies from the print service are taken as handled without being read.
        return true;
    }

    public void OnServiceConnected(ComponentName name, IBinder service)
    {
        Log.OnLog(LogLevel.Trace, name.PackageName, $"{CN}OnServiceConnected()");
        // Once this is set, IsConnected turns true and Print starts sending.
        _messenger = new Messenger(service);
    }

    public void OnServiceDisconnected(ComponentName name)
    {
        Log.OnLog(LogLevel.Trace, name.PackageName, $"{CN}OnServiceDisconnected()");

        _messenger = null;
    }

    private Intent GetServiceIntent()
    {
        var serviceIntent = new Intent();
        serviceIntent.SetComponent(this._name);
        return serviceIntent;
    }

    public void Print(string escReceipt)
        => Print(CreatePdf(escReceipt));

    /// <summary>
    /// Drops the data without an error when no service is connected, and nothing is queued or
    /// retried.
    /// </summary>
    public void Print(byte[] pdfdata)
    {
        if (IsConnected == false)
        {
            return;
        }

        var bundle = new Bundle();
        bundle.PutByteArray("pdfData", pdfdata);

        // Message with what code 1 and both arguments 0; the PDF travels in the Bundle under the
        // key "pdfData".
        var printMessage = Message.Obtain(null, 1, 0, 0);
        printMessage.ReplyTo = _returnChannel;
        printMessage.Data = bundle;

        _messenger.Send(printMessage);
    }


    const int PAPER_WIDTH_PX = 256;
    const int PAPER_WIDTH_MILS = 2244; // A920 58mm printer = 2244 mils
    const char ESC = (char)27;
    const int TEXT_SIZE = 8;
    const char LINEFEED = (char)10;


    byte[] CreatePdf(string escReceipt)
    {
        var pageLayout = CreateView(escReceipt, Android.App.Application.Context);
        return CreatePdf(pageLayout);
    }

    byte[] CreatePdf(LinearLayout pageLayout)
    {
        // Measure receives raw ints rather than MeasureSpec values, so the layout is measured
        // against 256 and 1024 as given; the page is laid out at a fixed 256 x 1024 px, scaled
        // onto the page's points below, and content below 1024 px is not drawn.
        pageLayout.Measure(PAPER_WIDTH_PX, 1024);
        pageLayout.Layout(0, 0, PAPER_WIDTH_PX, 1024);

        // The height of 8976 mils is four times the 2244-mil width, matching the 4:1 ratio of the
        // 256 x 1024 px layout.
        var mediaSize = new PrintAttributes.MediaSize("A920", "A920", PAPER_WIDTH_MILS, 8976);

        PrintAttributes attributes = new PrintAttributes.Builder()
            .SetMediaSize(mediaSize)
            .SetMinMargins(PrintAttributes.Margins.NoMargins)
            .Build();

        var pdfDocument = new PrintedPdfDocument(pageLayout.Context, attributes);

        PdfDocument.Page page = pdfDocument.StartPage(1);
        // The page canvas counts in points (1/72 in): 256 px become the 2244 mils of the width.
        float scale = PAPER_WIDTH_MILS * 72f / 1000f / PAPER_WIDTH_PX;
        // Scale is 2244 * 72 / 1000 / 256 ≈ 0.631, so 256 px gives about 161.6 points of width and
        // 1024 px about 646.3 points of height, which is the page size.
        page.Canvas.Scale(scale, scale);
        pageLayout.Draw(page.Canvas);
        pdfDocument.FinishPage(page);

        using (var stream = new MemoryStream())
        {
            // The document is written into memory before Close, and the returned array is a copy
            // of those bytes.
            pdfDocument.WriteTo(stream);
            pdfDocument.Close();
            return stream.ToArray();
        }
    }


    /// <summary>
    /// Builds one row per line: text between codes becomes a TextView with the current style, ESC
    /// applies the command letter that follows it, and a linefeed ends the row. For example, "A"
    /// ESC "B" "b" LF gives a row with a normal "A" followed by a bold "b".
    /// </summary>
    internal LinearLayout CreateView(string escReceipt, Context context)
    {
        LinearLayout pageLayout = CreateLayout(context);
        LinearLayout row = CreateRow(context);

        // CRLF becomes LF, so Windows line endings do not leave carriage returns in the text.
        escReceipt = escReceipt.Replace("\r\n", new(LINEFEED, 1));
        // A final line without its linefeed still ends a row.
        if (escReceipt.Length > 0 && escReceipt[escReceipt.Length - 1] != LINEFEED)
            escReceipt += LINEFEED;

        bool isBold = false;
        bool isUnderline = false;
        bool isDoubleHeight = false;
        bool isDoubleWidth = false;

        var sb = new StringBuilder();
        // The index moves forward inside the loop body as well, since ESC sequences use more than
        // one character.
        for (int i = 0; i < escReceipt.Length;)
        {
            char c = escReceipt[i++];

            if (c == ESC) // control code
            {
            }
            else if (c == LINEFEED) // linefeed
            {
            }
            else
            {
                // standard character
                sb.Append(c);
                continue;
            }

            // control character sequence detected: display pending text

            if (sb.Length > 0)
            {
                // Pending text is drawn with the style that was in force while it was collected,
                // before the code that ends it changes the style.
                var textView = CreateTextView(context, text: sb.ToString(), bold: isBold, underlined: isUnderline, doubleHeight: isDoubleHeight, doubleWidth: isDoubleWidth);
                row.AddView(textView);
                sb.Clear();
            }


            if (c == LINEFEED)
            {
                // An empty line still gets a one-space TextView so it keeps a text line's height
                // on the page.
                if (row.ChildCount == 0)
                {
                    row.AddView(CreateTextView(context));
                }

                pageLayout.AddView(row);
                row = CreateRow(context);
                continue;
            }

            // read control character 
            c = escReceipt[i++];
            // Unknown command letters are consumed and ignored, and the style stays unchanged.
            switch (c)
            {
                case 'M': // set font
                    // Skips four characters after 'M' (five counting 'M' itself) without reading
                    // them.
                    i = i + 4; // jump over 4 characters
                    break;

                case 'B': // bold on
                    isBold = true;
                    break;

                case 'b': // bold off
                    isBold = false;
                    break;

                case 'U': // underline on
                    isUnderline = true;
                    break;

                case 'u': // underline off
                    isUnderline = false;
                    break;

                case 'H': // double height on
                    isDoubleHeight = true;
                    break;

                case 'h': // double height off
                    isDoubleHeight = false;
                    break;

                case 'W': // double width on
                    isDoubleWidth = true;
                    break;

                case 'w': // double width off
                    isDoubleWidth = false;
                    break;

                default:
                    break;
            }
        }

        return pageLayout;

    }

    private LinearLayout CreateLayout(Context context)
    {
        var layout = new LinearLayout(context) { Orientation = Orientation.Vertical };
        var lparam = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
        lparam.BottomMargin = 0;
        lparam.TopMargin = 0;
        lparam.MarginStart = 0;
        lparam.LeftMargin = 0;
        lparam.RightMargin = 0;
        layout.LayoutParameters = lparam;
        layout.DividerPadding = 0;
        layout.SetBackgroundColor(Color.White);
        layout.SetPadding(0, 0, 0, 0);

        return layout;
    }


    private LinearLayout CreateRow(Context context)
    {
        var layout = new LinearLayout(context) { Orientation = Orientation.Horizontal };
        var lparam = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
        lparam.BottomMargin = 0;
        lparam.TopMargin = 0;
        lparam.MarginStart = 0;
        lparam.LeftMargin = 0;
        lparam.RightMargin = 0;
        layout.LayoutParameters = lparam;
        layout.DividerPadding = 0;
        layout.SetBackgroundColor(Color.White);
        layout.SetPadding(0, 0, 0, 0);

        return layout;
    }

    private TextView CreateTextView(
        Context context,
        string text = " ",
        bool bold = false,
        bool underlined = false,
        bool doubleHeight = false,
        bool doubleWidth = false
    )
    {
        var textView = new TextView(context);
        textView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        textView.Text = text;
        textView.SetTypeface(
            Typeface.Monospace,
            bold
            ? TypefaceStyle.Bold
            : TypefaceStyle.Normal
            );

        if (underlined)
        {
            textView.PaintFlags |= PaintFlags.UnderlineText;
        }

        // Sizes are in raw pixels: 8 px normally and 16 px for double height.
        textView.SetTextSize(Android.Util.ComplexUnitType.Px, doubleHeight ? TEXT_SIZE * 2 : TEXT_SIZE);

        // Double height doubles the size, so TextScaleX makes up the width: height alone halves it
        // back to normal width, width alone doubles it at 8 px, and both together keep 1.0 at 16
        // px.
        if ((doubleWidth && doubleHeight) || (!doubleWidth && !doubleHeight))
        {
            textView.TextScaleX = 1.0f;
        }
        else if (doubleHeight)
        {
            textView.TextScaleX = 0.5f;
        }
        else if (doubleWidth)
        {
            textView.TextScaleX = 2.0f;
        }


        textView.SetTextColor(Color.Black);
        textView.SetBackgroundColor(Color.White);

        return textView;
    }
}
