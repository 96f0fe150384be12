using System;
using static Calletia.Aux.EscPos;
using System.IO;
using System.Linq;
using System.Text;

namespace Calletia.Aux
{
    /// <summary>
    /// Converts a Formatted PrintreceiptDocument to ESC/POS
    /// </summary>
    public class PrintReceiptToEscPosConverter
    {
        #region Const

        // option AT - must be sent before Escape-Sequences
        private const byte AT = 0x40;

        /// <summary>
        /// Set Count of Letters per line
        /// </summary>
        /// <remarks>
        /// The command is followed by four digits with the count of characters per line.
        /// On a CitizenCMP-20 "0042" selects font B, on an Epson printer "0056" does;
        /// any other count selects font A.
        /// </remarks>
        public const char CMD_MODE_CPL = 'M';

        /// <summary>
        /// These letters must match those the builder puts after ESC; a letter not listed here is
        /// printed as text.
        /// </summary>
        public const char CMD_AUTOSUSPEND = 'A';
        public const char CMD_SUSPEND = 'a';
        public const char CMD_CUT = 'C';
        public const char CMD_ENDPRINT = 'E';
        public const char CMD_BUZZER = 'Z';
        public const char CMD_BOLD_ON = 'B';
        public const char CMD_BOLD_OFF = 'b';
        public const char CMD_UNDERLINE_BEGIN = 'U';
        public const char CMD_UNDERLINE_END = 'u';
        public const char CMD_INVERTED_BEGIN = 'V';
        public const char CMD_INVERTED_END = 'v';
        public const char CMD_DOUBLEWIDTH_BEGIN = 'W';
        public const char CMD_DOUBLEWIDTH_END = 'w';
        public const char CMD_DOUBLEHEIGHT_BEGIN = 'H';
        public const char CMD_DOUBLEHEIGHT_END = 'h';

        #endregion Const

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="PrintReceiptToEscPosConverter"/> uses paper cutter.
        /// </summary>
        public bool UsePaperCutter { get; set; }
        /// <summary>
        /// Gets or sets the type of the printer.
        /// </summary>
        /// <value>The type of the printer.</value>
        public PrinterTypes PrinterType { get; set; }

        /// <summary>
        /// Gets or sets the code page.
        /// </summary>
        /// <value>The code page.</value>
        public int CodePage { get; set; }


        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintReceiptToEscPosConverter"/> class.
        /// </summary>
        public PrintReceiptToEscPosConverter()
        {
            // if nothing else mentioned dos 858 is best codepage for german & universal use
            this.CodePage = 858;

            // The printer type picks the code page table number and how chars-per-line counts map
            // to fonts.
            this.PrinterType = PrinterTypes.Epson;

            // Per Default, use the Cutter if there is one
            UsePaperCutter = true;
        }

        #endregion constructor

        #region public
        /// <summary>
        /// Convert the specified doc.
        /// </summary>
        /// <returns>The convert.</returns>
        /// <param name="doc">Document</param>
        public byte[] Convert(string doc)
        {
            // Set once a cut or end command has been converted, so the closing feed and cut are
            // not added again at the end.
            bool dropcutCommand = false;

            // On .NET Core based runtimes, code page 858 is only available once a code pages
            // encoding provider is registered; otherwise this call throws.
            Encoding codepage = Encoding.GetEncoding(this.CodePage);

            char[] doctext = doc.ToCharArray();

            // ESC ! sets all print mode bits at once, so the current attribute set is kept here
            // and resent whole on every change; clearing one bit keeps the others.
            PrintModeFlags printModeFlags = 0;

            byte[] data;

            // send delimiter char (byte with value ESC) -> 0x1B = ESC
            byte ESCdelimiter = ESC;

            using (var ms = new MemoryStream())
            {
                // set Codepage: ESC t n

                byte codePageId;
                switch (this.PrinterType)
                {
                    case PrinterTypes.CitizenCmp20:
                        codePageId = 9;
                        break;
                    default:
                        codePageId = 19;
                        break;
                }

                byte[] openCmd = new byte[] { ESCdelimiter, (byte)'t', codePageId };
                ms.Write(openCmd, 0, openCmd.Length);

                // ESC R 0 is sent only to Epson printers; other types get only the code page
                // command.
                if (this.PrinterType == PrinterTypes.Epson)
                {
                    // select character table ( ESC/POS spec v1.09 page 16/115)
                    byte[] printOptions = new byte[] { ESCdelimiter, (byte)'R', 0x00 };
                    ms.Write(printOptions, 0, printOptions.Length);
                }

                int currentRead = 0;
                while (currentRead < doctext.Length)
                {
                    byte[] tmpData = new byte[0];

                    if (doctext[currentRead] == ESCdelimiter)
                    {
                        currentRead++;

                        // A document must not end with ESC, because the letter after it is read
                        // unconditionally.
                        switch (doctext[currentRead])
                        {
                            case CMD_MODE_CPL:
                                currentRead++;
                                // read CharsPerLine
                                string CharsPerLine = doc.Substring(currentRead, 4);
                                currentRead += 4;

                                switch (this.PrinterType)
                                {
                                    case PrinterTypes.CitizenCmp20:
                                        // Only the exact padded string matches; any other count
                                        // switches back to font A.
                                        if (CharsPerLine == "0042")
                                            // select font B
                                            printModeFlags = printModeFlags | PrintModeFlags.FontBinsteadOfA;
                                        else
                                            // select font A
                                            printModeFlags = printModeFlags & ~PrintModeFlags.FontBinsteadOfA;
                                        break;
                                    case PrinterTypes.Epson:
                                        if (CharsPerLine == "0056")
                                            // select font B
                                            printModeFlags = printModeFlags | PrintModeFlags.FontBinsteadOfA;
                                        else
                                            // select font A
                                            printModeFlags = printModeFlags & ~PrintModeFlags.FontBinsteadOfA;
                                        break;

                                }

                                // ESC/POS: ESC ! n # n = printModeFlags  // FontA = 12x24  FontB = 9x17
                                tmpData = new byte[] { ESCdelimiter, (byte)'!', (byte)printModeFlags };
                                break;
                            case CMD_AUTOSUSPEND:
                                // ignore automatisch suspend on new dataset - not really needed on esc/pos
                                currentRead = currentRead + 5;
                                break;
                            case CMD_SUSPEND:
                                // ignore suspend command - stops printing to paper but not to print queue - not really needed on esc/pos, due to buffering of data
                                currentRead = currentRead + 1;
                                break;
                            case CMD_CUT:
                            case CMD_ENDPRINT:
                                // With a cutter this writes four line feeds and then GS V 1 for a
                                // partial cut; without one, only the four line feeds. Either way
                                // the closing feed below is not added again.
                                dropcutCommand = true;
                                if (UsePaperCutter)
                                {
                                    //feed cut partial
                                    tmpData = new byte[] { LF, LF, LF, LF, GS, (byte)'V', 0x01 };
                                } else
                                    // 4 Zeilenvorschübe
                                    tmpData = new byte[] { LF, LF, LF, LF };

                                currentRead++;
                                break;
                            case CMD_BUZZER:
                                // beep
                                tmpData = new byte[] { RS };
                                currentRead++;
                                break;
                            case CMD_BOLD_ON:
                                printModeFlags = printModeFlags | PrintModeFlags.Emphasized;

                                // ESC/POS - see page 62
                                //ESC ! 8 -> Enable emphasized printing
                                tmpData = new byte[] { ESCdelimiter, (byte)'!', (byte)printModeFlags};
                                currentRead++;
                                break;
                            case CMD_BOLD_OFF:
                                printModeFlags = printModeFlags & ~PrintModeFlags.Emphasized; // remove bold attribute

                                // ESC ! 0 -> Disable emphasized mode
                                tmpData = new byte[] { ESCdelimiter, (byte)'!', (byte)printModeFlags };
                                currentRead++;
                                break;
                            case CMD_DOUBLEHEIGHT_BEGIN:
                                printModeFlags = printModeFlags | PrintModeFlags.DoubleHeight;

                                tmpData = new byte[] { ESCdelimiter, (byte)'!', (byte)printModeFlags };
                                currentRead++;
                                break;
                            case CMD_DOUBLEHEIGHT_END:
                                printModeFlags = printModeFlags & ~PrintModeFlags.DoubleHeight;

                                tmpData = new byte[] { ESCdelimiter, (byte)'!', (byte)printModeFlags };
                                currentRead++;
                                break;
                            case CMD_DOUBLEWIDTH_BEGIN:
                                printModeFlags = printModeFlags | PrintModeFlags.DoubleWidth;

                                tmpData = new byte[] { ESCdelimiter, (byte)'!', (byte)printModeFlags };
                                currentRead++;
                                break;
                            case CMD_DOUBLEWIDTH_END:
                                printModeFlags = printModeFlags & ~PrintModeFlags.DoubleWidth;

                                tmpData = new byte[] { ESCdelimiter, (byte)'!', (byte)printModeFlags };
                                currentRead++;
                                break;
                            case CMD_INVERTED_BEGIN:
                                // Inversion uses its own command, ESC B, and is not part of the
                                // ESC ! flags, so the other attributes are not resent.
                                tmpData = new byte[] { ESCdelimiter, (byte)'B', 1 };
                                currentRead++;
                                break;
                            case CMD_INVERTED_END:
                                tmpData = new byte[] { ESCdelimiter, (byte)'B', 0 };
                                currentRead++;
                                break;
                            case CMD_UNDERLINE_BEGIN:
                                printModeFlags = printModeFlags | PrintModeFlags.Underline;

                                tmpData = new byte[] { ESCdelimiter, (byte)'!', (byte)printModeFlags }; // set underline on
                                currentRead++;
                                break;
                            case CMD_UNDERLINE_END:
                                printModeFlags = printModeFlags & ~PrintModeFlags.Underline;

                                tmpData = new byte[] { ESCdelimiter, (byte)'!', (byte)printModeFlags }; // set underline off
                                currentRead++;
                                break;
                            // For an unknown letter only the ESC is consumed; the letter is
                            // printed as normal text in the next pass.
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // Each character is encoded on its own, so CR LF from the builder becomes
                        // the bytes 0x0D 0x0A.
                        tmpData = codepage.GetBytes(doctext, currentRead, 1);

                        // next character
                        currentRead++;
                    }

                    // write data part
                    ms.Write(tmpData, 0, tmpData.Length);
                }

                // A document without a cut or end command still gets a closing feed: two line
                // feeds and a partial cut, or five line feeds without a cutter.
                if (!dropcutCommand)
                {
                    if (this.UsePaperCutter)
                        data = new byte[] { LF, LF, GS, (byte)'V', 0x01 };
                    else
                        data = new byte[] { LF, LF, LF, LF, LF };

                    // write cut or endprint linefeed char
                    ms.Write(data, 0, data.Length);
                }

                return ms.ToArray();
            }
        }

        #endregion public
    }
}
