// Stand-in for android.print and android.print.pdf (Xamarin.Android binding): print attributes and the printed PDF document.
using Android.Content;
using Android.Graphics.Pdf;

namespace Android.Print
{
    public sealed class PrintAttributes
    {
        private PrintAttributes() { }

        public MediaSize Size { get; private set; }

        public sealed class MediaSize
        {
            public MediaSize(string id, string label, int widthMils, int heightMils)
            {
                // The id and label are dropped here; Android's MediaSize keeps them.
                WidthMils = widthMils;
                HeightMils = heightMils;
            }

            public int WidthMils { get; }

            public int HeightMils { get; }
        }

        public sealed class Margins
        {
            public static Margins NoMargins { get; } = new Margins();
        }

        public sealed class Builder
        {
            private readonly PrintAttributes _attributes = new PrintAttributes();

            public Builder SetMediaSize(MediaSize mediaSize)
            {
                _attributes.Size = mediaSize;
                return this;
            }

            /// <summary>
            /// Ignored here; Android keeps the margins in the attributes.
            /// </summary>
            public Builder SetMinMargins(Margins margins) => this;

            public PrintAttributes Build() => _attributes;
        }
    }
}

namespace Android.Print.Pdf
{
    /// <summary>
    /// A PDF document whose pages have the media size of the attributes.
    /// </summary>
    public class PrintedPdfDocument : PdfDocument
    {
        public PrintedPdfDocument(Context context, Android.Print.PrintAttributes attributes)
        {
            WidthPt = attributes.Size.WidthMils * 72 / 1000.0;
            HeightPt = attributes.Size.HeightMils * 72 / 1000.0;
        }

        public Page StartPage(int pageNumber)
        {
            return Start();
        }
    }
}
