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
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        [Fact]
        public void CutWithoutCutterFeedsFourLinesAndNoClosingFeed()
        {
            var converter = new PrintReceiptToEscPosConverter { UsePaperCutter = false };
            byte[] bytes = converter.Convert("A\u001bC");
            Assert.Equal(4, bytes.Count(b => b == 0x0A));
        }
    }
}
