/*
 * Checks the receipt pipeline. PrintReceiptDocBuilder turns text and style calls into a string
 * that mixes escape commands with text, wrapping and padding it to the current characters per
 * line. The plain-text view and CreatePrintPreview drop the commands.
 * PrintReceiptToEscPosConverter then turns such a document into ESC/POS bytes for the selected
 * printer type.
 */
using System.Linq;
using System.Text;
using Calletia.Aux;
using Xunit;

namespace Libraries.Tests
{
    public class PrintingTests
    {
        public PrintingTests()
        {
            // The converter's expected output includes a legacy code-page byte, so code-page
            // encodings must be registered first.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        [Fact]
        public void PrintWrapsAtCharsPerLineAndPreviewDropsCommands()
        {
            var b = new PrintReceiptDocBuilder();
            b.SelectCharsPerLineMode(10);
            b.Bold = true;
            b.Print("abcdefghijklmno");

            // Width 10 appears as ESC M with four digits, and Bold as ESC B, both ahead of the
            // text. The 15 characters break after 10 with CR LF.
            Assert.Equal("\u001bM0010\u001bBabcdefghij\r\nklmno", b.Document);
            Assert.Equal("abcdefghij\r\nklmno", b.DocumentPlainText);
        }

        [Fact]
        public void CentredRightAlignedAndWrappedTextFillTheLine()
        {
            var b = new PrintReceiptDocBuilder();
            b.SelectCharsPerLineMode(10);
            b.PrintCentered("abc");
            b.Print("ab");
            b.PrintAlignedRight("xy");
            b.PrintWrappedText("aaaa  bbbb cc", StringAlign.Far);

            // At width 10, "abc" gets 3 spaces on the left and 4 on the right. "xy" fills the line
            // after "ab" to the right. The wrapped text is split into words, so the double space
            // disappears, and StringAlign.Far right-pads each wrapped line to 10.
            Assert.Equal("   abc    \r\nab      xy\r\n aaaa bbbb\r\n        cc\r\n",
                PrintReceiptDocBuilder.CreatePrintPreview(b.Document));
        }

        [Fact]
        public void RightAlignedTextAfterAnOverfullLineStartsANewLine()
        {
            var b = new PrintReceiptDocBuilder();
            b.SelectCharsPerLineMode(10);
            foreach (char c in "abcdefghijkl")
                b.Print(c);
            b.PrintAlignedRight("xy");

            // Single characters run past the width of 10 without wrapping, so the right-aligned
            // text cannot share that line and starts a new one.
            Assert.Equal("abcdefghijkl\r\n        xy", b.DocumentPlainText);
        }

        // Fails on the first commit: long words were cut at CurrentCharsPerLine (32), not at the
        // double-width limit (16), so centring dropped the whole overlong line.
        [Fact]
        public void LongWordCentredInDoubleWidthKeepsEveryCharacterWithinTheWidth()
        {
            var b = new PrintReceiptDocBuilder();
            b.Doublewidth = true;
            b.PrintCentered(new string('x', 20));

            // Every x must survive, and no line may be wider than 16.
            string[] lines = b.DocumentPlainText.Split("\r\n");
            Assert.Equal(20, lines.Sum(l => l.Count(c => c == 'x')));
            Assert.All(lines, l => Assert.True(l.Length <= 16));
        }

        [Fact]
        public void ConverterEncodesTextAndStylesForEpson()
        {
            var b = new PrintReceiptDocBuilder();
            b.Bold = true;
            b.Print("\u00c4");
            b.Bold = false;
            b.Cut();

            byte[] bytes = new PrintReceiptToEscPosConverter().Convert(b.Document);

            // After the converter's opening commands, each ESC ! carries the style and wraps the
            // single byte that "Ä" becomes. Cut yields four line feeds and then GS V 1.
            Assert.Equal(new byte[] { 0x1B, (byte)'t', 19, 0x1B, (byte)'R', 0, 0x1B, (byte)'!', 8, 0x8E, 0x1B, (byte)'!', 0,
                0x0A, 0x0A, 0x0A, 0x0A, 0x1D, (byte)'V', 1 }, bytes);
        }

        [Fact]
        public void ConverterKeepsModeFlagsTogetherAndClosesADocumentWithoutCut()
        {
            var converter = new PrintReceiptToEscPosConverter { PrinterType = EscPos.PrinterTypes.CitizenCmp20 };
            byte[] bytes = converter.Convert("\u001bM0042\u001bH\u001bU\u001bh");

            // Each ESC ! repeats all active flags. The 42-column mode gives 1, double height adds
            // 16 to make 17, underline adds 128 to make 145, and ESC h removes 16 to leave 129.
            // Without a Cut, the converter ends the document with two feeds and GS V 1.
            Assert.Equal(new byte[] { 0x1B, (byte)'t', 9, 0x1B, (byte)'!', 1, 0x1B, (byte)'!', 17, 0x1B, (byte)'!', 145,
                0x1B, (byte)'!', 129, 0x0A, 0x0A, 0x1D, (byte)'V', 1 }, bytes);
        }

        [Fact]
        public void CutWithoutCutterFeedsFourLinesAndNoClosingFeed()
        {
            var converter = new PrintReceiptToEscPosConverter { UsePaperCutter = false };
            byte[] bytes = converter.Convert("A\u001bC");
            // Without a cutter, the cut command becomes four line feeds, and no closing feed is
            // added.
            Assert.Equal(4, bytes.Count(b => b == 0x0A));
        }
    }
}
