using System;
using System.IO;

namespace Calletia.Aux
{
    /// <summary>
    /// Receipt-printer control codes: the ASCII control bytes 0 to 32 and the PrintModeFlags bit
    /// layout. The class holds only constants and nested enums, so its members are used without an
    /// instance.
    /// </summary>
    public class EscPos
    {

        public const byte NUL = 0; // Null 
        public const byte SOH = 1; // Start of Heading 
        public const byte STX = 2; // Start of Text 
        public const byte ETX = 3; // End of Text 
        public const byte EOT = 4; // End of Transmission 
        public const byte ENQ = 5; // Enquiry 
        public const byte ACK = 6; // Acknowledgment 
        public const byte BEL = 7; // Bell 

        public const byte BS = 8;    // 0x08 // Backspace 
        public const byte HT = 9;     // 0x09  // Horizontal Tab 
        public const byte LF = 10;     // 0x0a // Line feed 
        /// <summary>
        /// HOM and CLR reuse the byte values of ASCII VT and FF (the names shown in parentheses),
        /// so code matching on 11 or 12 finds either name.
        /// </summary>
        public const byte HOM = 11;     // (vt) // Home 
        public const byte CLR = 12;     // (np) // Clear 
        public const byte CR = 13;     // 0x0d (enter) // ASCII carriage return 
        public const byte SO = 14;     // Shift Out 
        public const byte SI = 15;     // Shift In 

        public const byte DLE = 16;     // Data Link Escape (DC0) 
        public const byte DC1 = 17;     // Device Control One 
        public const byte DC2 = 18;     // Device Control Two 
        public const byte DC3 = 19;     // Device Control Three 
        public const byte DC4 = 20;     // Device Control Four 
        public const byte NAK = 21;     // Negative Acknowledgement 
        public const byte SYN = 22;     // Synchronous Idle 
        public const byte ETB = 23;     // End of Transmission Block 

        public const byte CAN = 24;     // Cancel 
        public const byte EM = 25;     // End of medium 
        public const byte SUB = 26;     // Substitute 
        public const byte ESC = 27;     // Escape 
        public const byte FS = 28;     // File Separator 
        public const byte GS = 29;     // Group Separator 
        public const byte RS = 30;     // Record Separator 
        public const byte US = 31;     // Unit Separator 

        public const byte SP = 32;               // 0x20 // Space 



        /// <summary>
        /// Each flag is one bit of a single print-mode byte, so modes combine with bitwise OR; for
        /// example Emphasized | DoubleHeight | Underline = 8 + 16 + 128 = 152.
        /// </summary>
        [Flags]
        public enum PrintModeFlags : byte
        {
            FontBinsteadOfA = 1,
            /// <summary>
            /// The reserved bits keep their positions so that the named flags sit on fixed bit
            /// values.
            /// </summary>
            Reserved1 = 2,
            Reserved2 = 4,
            Emphasized = 8,
            DoubleHeight = 16,
            DoubleWidth = 32,
            Reserved3 = 64,
            Underline = 128
        }

        /// <summary>
        /// The numeric values are explicit, so stored or compared values keep their meaning if
        /// members are reordered.
        /// </summary>
        public enum PrinterTypes
        { 
             CitizenCmp20=0
            ,Epson=1
        }
    }
}
