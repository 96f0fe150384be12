/*
 * Builds a receipt as one string of text mixed with printer commands, each an ESC character
 * followed by one letter; the chars-per-line command also carries four digits. The Print methods
 * append text and count the columns used on the current line, starting a new line when the next
 * character would not fit. The style setters append their on or off command. The line width starts
 * at 32 and is changed by SelectCharsPerLineMode, and double width halves the width available for
 * text. Document returns the command string, and CreatePrintPreview strips the commands out again
 * for a plain-text view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Calletia.Aux
{
    public class PrintReceiptDocBuilder
    {
        #region Private Members

        const int _DefaultCharsPerLine = 32;
        const int _LineFeedCountAtEnd = 4;
        const string CRLF = "\r\n";
        // ESC
        public const string ESC = "\x1b";

        /// <summary>
        /// Columns used on the current line. Each character counts 2 in double width, so this is
        /// compared against the full CurrentCharsPerLine rather than a halved width. Only PrintCRLF
        /// resets it.
        /// </summary>
        int _charsSinceCRLF = 0;
        StringBuilder document;

        private bool _doubleheight = false;
        private bool _doublewidth = false;
        private bool _underline = false;
        private bool _bold = false;
        private bool _whiteonblack = false;

        #endregion Private Members

        #region Public Properties

        /// <summary>
        /// Replaces digit '0' with 'O'
        /// </summary>
        public bool UseUpperCaseOInsteadOf0 { get; set; }

        /// <summary>
        /// Gets the actual characters per line.
        /// 
        /// Will be changed afterwards on CMD_MODE_CPL (SelectCharsPerLineMode (int CharsPerLine) 
        /// </summary>
        /// <value>Count of characters per line.</value>
        int CurrentCharsPerLine
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the document.
        /// </summary>
        /// <value>The document.</value>
        public string Document
        {
            get
            {
                // Builds a new string from the buffer on each call, so a string already returned
                // does not change with later appends.
                return document.ToString();
            }
        }

        /// <summary>
        /// Gets the formatted text for plaintext display
        /// </summary>
        public string DocumentPlainText
        {
            get { return PrintReceiptDocBuilder.CreatePrintPreview(this.Document); }
        }
        #endregion Public Properties

        #region Printer Commands

        /// <summary>
        /// Each command is ESC plus one letter. CreatePrintPreview skips exactly one character
        /// after ESC, or five after ESC M, so a command of another length would leave stray
        /// characters in the preview.
        /// </summary>
        public string CMD_CUT = ESC + "C";
        public string CMD_MODE_CPL = ESC + "M";
        public string CMD_AUTOSUSPEND = ESC + "A";
        public string CMD_SUSPEND = ESC + "a";
        public string CMD_ENDPRINT = ESC + "E";
        public string CMD_BOLD_ON = ESC + "B";
        public string CMD_BOLD_OFF = ESC + "b";
        public string CMD_UNDERLINE_BEGIN = ESC + "U";
        public string CMD_UNDERLINE_END = ESC + "u";
        public string CMD_INVERTED_BEGIN = ESC + "V";
        public string CMD_INVERTED_END = ESC + "v";
        public string CMD_DOUBLEWIDTH_BEGIN = ESC + "W";
        public string CMD_DOUBLEWIDTH_END = ESC + "w";
        public string CMD_DOUBLEHEIGHT_BEGIN = ESC + "H";
        public string CMD_DOUBLEHEIGHT_END = ESC + "h";

        #endregion Printer Commands

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="PrintReceiptDocBuilder"/> class.
        /// </summary>
        public PrintReceiptDocBuilder()
        {
            document = new StringBuilder();
            CurrentCharsPerLine = _DefaultCharsPerLine;
        }

        #endregion Constructor

        #region Public Methods
        /// <summary>
        /// Creates a plain-text printable version of a PrintReceiptDocument
        /// </summary>
        /// <param name="formattedDocument">Formatted document.</param>
        public static string CreatePrintPreview(string formattedDocument)
        {
            char ESC = '\x1b';

            List<char> chars = new List<char>(formattedDocument.Length);

            int i = 0;
            while (i < formattedDocument.Length)
            {
                // Skips a run of commands. After ESC, an 'M' is skipped together with its four
                // digits (ESC M 0042 drops five characters after ESC); any other letter is skipped
                // alone.
                while (i < formattedDocument.Length && formattedDocument[i] == ESC)
                {
                    i++;
                    if (i < formattedDocument.Length && formattedDocument[i] == 'M')
                        i = i + 5;
                    else
                        i++;
                }

                // A command at the very end of the document leaves nothing to copy.
                if (i >= formattedDocument.Length)
                    break;

                chars.Add(formattedDocument[i]);
                i++;
            }
            return new string(chars.ToArray());

        }

        #endregion Public Methods

        #region private methods

        void append(char c)
        {
            append(c.ToString());
        }

        void append(string s)
        {
            document.Append(s);
        }

        #endregion private methods

        #region printer functions

        #region DoubleHeight

        public bool Doubleheight
        {
            get { return _doubleheight; }
            set
            {
                // Changing the height in the middle of a line first ends that line, so one line
                // never mixes heights. The command is appended even when the value does not
                // change.
                if (value != _doubleheight && _charsSinceCRLF > 0)
                    PrintCRLF();

                _doubleheight = value;

                append(_doubleheight ? CMD_DOUBLEHEIGHT_BEGIN : CMD_DOUBLEHEIGHT_END);
            }
        }

        #endregion DoubleHeight

        #region DoubleWidth

        public bool Doublewidth
        {
            get { return _doublewidth; }
            set
            {
                // Unlike Doubleheight, this does not break the line; the column counting in Print
                // accounts for the wider characters from the next one on. The command is appended
                // on every assignment.
                _doublewidth = value;

                append(_doublewidth ? CMD_DOUBLEWIDTH_BEGIN : CMD_DOUBLEWIDTH_END);
            }
        }

        #endregion DoubleWidth

        #region Underline

        public bool Underline
        {
            get { return _underline; }
            set
            {
                _underline = value;
                append(_underline ? CMD_UNDERLINE_BEGIN : CMD_UNDERLINE_END);
            }
        }

        #endregion Underline

        #region Bold

        public bool Bold
        {
            get { return _bold; }
            set
            {
                _bold = value;
                append(_bold ? CMD_BOLD_ON : CMD_BOLD_OFF);
            }
        }
        #endregion Bold

        #region WhiteOnBlack

        public bool WhiteOnBlack
        {
            get { return _whiteonblack; }
            set
            {
                _whiteonblack = value;
                append(_whiteonblack ? CMD_INVERTED_BEGIN : CMD_INVERTED_END);
            }

        }

        #endregion WhiteOnBlack

        #region Ausdrucksfunktionen

        public void Cut()
        {
            append(CMD_CUT);
        }

        public void PrintCRLF()
        {
            append(CRLF); // CRLF
            _charsSinceCRLF = 0;
        }

        public void PrintLine(string s)
        {
            Print(s);
            PrintCRLF();
        }

        public void PrintCentered(string str)
        {
            printcentered(str);
        }

        public void PrintAlignedRight(string str)
        {
            // Embedded CRLF pairs are dropped so the text stays on the current line.
            string strVal = str.Replace(CRLF, "");

            // Characters that still fit on the current line: with 32 per line and 20 used, 12
            // remain, or 6 in double width.
            int regLen = CurrentCharsPerLine - _charsSinceCRLF;
            if (Doublewidth)
                regLen = regLen / 2;

            // A full or overfull line, or a single column left in double width (1 / 2 = 0), starts
            // a new line with its full width.
            if (regLen <= 0)
            {
                PrintCRLF();
                regLen = CurrentCharsPerLine;
                if (Doublewidth)
                    regLen = regLen / 2;
            }

            // Overlong text keeps its first characters, then PadLeft fills the rest so the text
            // ends in the last column.
            if (strVal.Length > regLen) strVal = strVal.Substring(0, regLen);

            Print(strVal.PadLeft(regLen, ' '));
        }

        /// <summary>
        /// Prints the string, breaking the line when it is full
        /// </summary>
        /// <param name="s"></param>
        public void Print(string s)
        {
            // CRLF pairs in the string break the line; a lone '\r' or '\n' is printed and counted
            // like any other character.
            int regLen = CurrentCharsPerLine;

            int i = 0;
            while (i < s.Length)
            {
                if (s[i].Equals('\r') && (i + 1) < s.Length)
                {
                    if (s[i + 1].Equals('\n'))
                    {
                        PrintCRLF();
                        i = i + 2;
                        continue;
                    }

                }

                // A character that does not fit in the columns left, e.g. a double-width one in
                // the last column, starts a new line.
                if (_charsSinceCRLF > 0 && _charsSinceCRLF + (Doublewidth ? 2 : 1) > regLen)
                {
                    PrintCRLF();
                }

                Print(s[i]);
                i++;
            }
        }

        /// <summary>
        /// Prints a character.
        /// </summary>
        /// <param name="c"></param>
        public void Print(char c)
        {
            // Every printing path, including PrintLine, centered, right-aligned and wrapped text,
            // ends here, so all of them get this substitution.
            if (UseUpperCaseOInsteadOf0 && c == '0')
                c = 'O';

            append(c);

            _charsSinceCRLF += Doublewidth ? 2 : 1;
        }

        /// <summary>
        /// Inserts the string preformatted.
        /// </summary>
        /// <param name="text">Text.</param>
        public void InsertPreformatted(string text)
        {
            // The text bypasses Print, so it gets no wrapping, no '0' substitution and no column
            // counting; the following PrintCRLF resets the count anyway. Escape sequences in the
            // text pass through unchanged.
            document.Append(text);
            PrintCRLF();
        }

        public void EndPrint()
        {
            // If double height was on and the line has text, setting false ends that line; the
            // double-height end command is appended in every case, before the four CRLFs that feed
            // the paper.
            Doubleheight = false;

            for (int i = 0; i < _LineFeedCountAtEnd; i++)
                PrintCRLF();
        }

        public void PrintFullLine(char c)
        {
            // Starts on a fresh line and repeats the character for the usable width, for example
            // 16 times in double width at 32 per line, which fills the line exactly without
            // wrapping.
            if (_charsSinceCRLF > 0)
                PrintCRLF();

            int lineLen = CurrentCharsPerLine;

            if (Doublewidth)
                lineLen /= 2;

            Print(new string(c, lineLen));
        }

        public void SelectCharsPerLineMode(int CharsPerLine)
        {
            // The count must fit the four digits that follow ESC M, so 42 is written as ESC M
            // 0042. A value outside 1 to 9999 changes nothing.
            if (CharsPerLine <= 0 || CharsPerLine > 9999)
                return;

            if (_charsSinceCRLF > 0)
                PrintCRLF();

            append(CMD_MODE_CPL + CharsPerLine.ToString().PadLeft(4, '0'));
            CurrentCharsPerLine = CharsPerLine;
        }

        #endregion Ausdrucksfunktionen

        #region Multiline & align handling

        /// <summary>
        /// Prints wrapped and aligned text to display.
        /// </summary>
        /// <param name="str">String.</param>
        /// <param name="align">Align.</param>
        public void PrintWrappedText(string str, StringAlign align)
        {
            if (_charsSinceCRLF > 0)
                PrintCRLF();

            int regLen = CurrentCharsPerLine;

            if (Doublewidth)
                regLen = regLen / 2;

            // Wraps at word boundaries to the usable width. The result ends every line with CRLF,
            // including the last one; that final CRLF is removed so no empty line is printed.
            string multiline = LimitMultilineStringWidth(str, regLen);

            if (multiline.EndsWith(CRLF))
                multiline = multiline.Substring(0, multiline.Length - CRLF.Length);


            // Each line is trimmed before it is aligned. Far pads the line to the full width on
            // the left, and Center uses center().
            var linesplit = multiline.Replace("\r", "").Split('\n');
            for (int j = 0; j < linesplit.Length; j++)
            {
                string line = linesplit[j].Trim();

                switch (align)
                {
                    case StringAlign.Near:
                        {
                            this.PrintLine(line);

                            break;
                        }
                    case StringAlign.Center:
                        this.PrintLine(center(line, regLen));
                        break;

                    case StringAlign.Far:
                        this.PrintLine(line.PadLeft(regLen));
                        break;
                }
            }

        }

        private void printcentered(string s)
        {
            int lineLen = CurrentCharsPerLine;

            if (Doublewidth)
                lineLen /= 2;

            // Text that fits is centered on one line; longer text is wrapped and each of its lines
            // is centered.
            if (s.Length > lineLen)
            {
                PrintWrappedText(s, StringAlign.Center);
                return;
            }

            this.PrintLine(center(s, lineLen));
        }

        /// <summary>
        /// Centers the text
        /// </summary>
        /// <returns>The center.</returns>
        /// <param name="text">Text</param>
        /// <param name="charsperline">Chars per line</param>
        private string center(string text, int charsperline)
        {
            if (text.Length > charsperline)
                return string.Empty;

            // Integer division puts the odd spare column on the right: "hello" in 12 columns gets
            // 3 spaces on the left and 4 on the right. Text wider than the line gives an empty
            // string; both callers pass only text that fits.
            int padding = (charsperline - text.Length) / 2;

            string retVal = text.PadLeft(text.Length + padding, ' ');

            return retVal.PadRight(charsperline);
        }

        /// <summary>
        /// Limits the multi-line string width.
        /// </summary>
        /// <returns>The multi-line string width.</returns>
        /// <param name="text">Text</param>
        /// <param name="maxCharsPerLine">Max chars per line</param>
        public string LimitMultilineStringWidth(string text, int maxCharsPerLine)
        {
            // Removing '\n' and then splitting on '\r' makes both "\r\n" and a lone '\r' into line
            // breaks, while a lone '\n' joins the lines on either side.
            text = text.Replace("\n", string.Empty);

            string[]         oldLines = text.Split('\r');

            StringBuilder newTextLines = new StringBuilder(text.Length);

            foreach (var oldLine in oldLines)
            {
                // Splitting on single spaces yields empty words where spaces repeat. These are
                // skipped below, so a run of spaces collapses to one.
                string[] words = oldLine.Split(' ');

                StringBuilder line = new StringBuilder(text.Length + 15);

                int c = 0;
                foreach (var word in words)
                {
                    var tmpWord = word;

                    // Words longer than maxCharsPerLine are cut into chunks of that length,
                    // and each chunk is placed like a word.
                    while (tmpWord.Length > maxCharsPerLine)
                    {
                        // For example, "abcdefghij" at width 4 becomes the lines "abcd", "efgh"
                        // and "ij".
                        var chunk = tmpWord.Substring(0, maxCharsPerLine);

                        c = AppendWord(maxCharsPerLine, line, c, chunk);
                        tmpWord = tmpWord.Substring(chunk.Length);
                    }

                    if (tmpWord.Length > 0)
                    {
                        c = AppendWord(maxCharsPerLine, line, c, tmpWord);
                    }
                }

                if (line.Length > 0)
                {
                    // Removes the separator after the last word.
                    if (line[line.Length - 1] == ' ')
                        line.Remove(line.Length - 1, 1);
                }

                newTextLines.Append(line.ToString());
                newTextLines.Append(CRLF);
            }

            return newTextLines.ToString();
        }

        private int AppendWord(int maxCharsPerLine, StringBuilder sb, int c, string word)
        {
            // c includes the space after each placed word, so a word fits when c plus its length
            // is at most the width. At width 10, "ab cdefg " gives c = 9, and "h" still fits,
            // making a 10-character line. The trailing space is removed before the break.
            if (c > 0 && c + word.Length > maxCharsPerLine)
            {
                if (sb[sb.Length - 1] == ' ')
                    sb.Remove(sb.Length - 1, 1);

                sb.Append(CRLF);
                c = 0;
            }

            sb.Append(word);
            c += word.Length;
            sb.Append(" ");
            c += 1;
            return c;
        }

        #endregion

        #endregion printer functions
    }

    #region enums

    public enum StringAlign
    {
        Near,
        Center,
        Far
    }

    #endregion enums
}
