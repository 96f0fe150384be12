// Stand-in for android.graphics and android.graphics.pdf (Xamarin.Android binding): colors, typefaces, a text canvas, PDF documents.
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public static Color Black => new Color(unchecked((int)0xFF000000));
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1
    }

    public enum PaintFlags
    {
        UnderlineText = 0x8
    }

    public sealed class Typeface
    {
        public static Typeface Monospace { get; } = new Typeface();
    }

    /// <summary>
    /// Takes the text lines drawn on it, top to bottom.
    /// </summary>
    public sealed class Canvas
    {
        internal List<string> Lines { get; } = new List<string>();

        internal void DrawLine(string text)
        {
            Lines.Add(text ?? string.Empty);
        }

        /// <summary>
        /// The lines keep their order and text at any scale.
        /// </summary>
        public void Scale(float sx, float sy)
        {
        }
    }
}

namespace Android.Graphics.Pdf
{
    /// <summary>
    /// One page, written as a PDF of the page's text lines in Courier (WinAnsi).
    /// </summary>
    public class PdfDocument
    {
        protected double WidthPt = 595, HeightPt = 842;
        private Page _page;

        protected Page Start()
        {
            // Each start replaces the one kept page, so only the last started page is written,
            // while Android's PdfDocument writes every finished page.
            return _page = new Page();
        }

        public void FinishPage(Page page)
        {
        }

        public void Close()
        {
            _page = null;
        }

        public void WriteTo(Stream output)
        {
            const double size = 6;
            var text = new StringBuilder(FormattableString.Invariant($"BT /F1 {size} Tf {size + 1} TL 4 {HeightPt - size - 4} Td\n"));
            foreach (string line in _page.Canvas.Lines)
                text.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
            text.Append("ET");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                FormattableString.Invariant($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {WidthPt:0.##} {HeightPt:0.##}] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>"),
                $"<< /Length {Encoding.Latin1.GetByteCount(text.ToString())} >>\nstream\n{text}\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = Encoding.Latin1.GetByteCount(pdf.ToString());
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            pdf.Append(string.Concat(offsets.Select(o => o.ToString("D10") + " 00000 n \n")));
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            byte[] bytes = Encoding.Latin1.GetBytes(pdf.ToString());
            output.Write(bytes, 0, bytes.Length);
        }

        public sealed class Page
        {
            public Canvas Canvas { get; } = new Canvas();
        }
    }
}
