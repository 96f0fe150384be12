/*
 * Turns the single-byte status codes a DESFire card returns into named constants and readable
 * messages. The constants are what callers compare a response byte against. They are also the keys
 * of a private table, and ToString uses that table to turn any byte into text. The table is filled
 * once and never changed, so calls can happen in any order.
 */
using System.Collections.Generic;

namespace Calletia.HAL.RFID.Android
{
    public static class DesfireStatus
    {
        /// <summary>
        /// All 22 values are distinct, so each constant has exactly one entry in the message table.
        /// </summary>
        public const byte DF_OPERATION_OK = 0x00;
        public const byte DF_NO_CHANGES = 0x0c;
        public const byte DF_OUT_OF_EEPROM_ERROR = 0x0e;
        public const byte DF_ILLEGAL_COMMAND_CODE = 0x1c;
        public const byte DF_INTEGRITY_ERROR = 0x1e;
        public const byte DF_NO_SUCH_KEY = 0x40;
        public const byte DF_LENGTH_ERROR = 0x7e;
        public const byte DF_PERMISSION_DENIED = 0x9d;
        public const byte DF_PARAMETER_ERROR = 0x9e;
        public const byte DF_APPLICATION_NOT_FOUND = 0xa0;
        public const byte DF_APPL_INTEGRITY_ERROR = 0xa1;
        /// <summary>
        /// The table describes 0xAC as a success and 0xAF as a request for another frame, so a
        /// non-zero byte is not by itself a failure.
        /// </summary>
        public const byte DF_AUTHENTICATION_CORRECT = 0xac;
        public const byte DF_AUTHENTICATION_ERROR = 0xae;
        public const byte DF_ADDITIONAL_FRAME = 0xaf;
        public const byte DF_BOUNDARY_ERROR = 0xbe;
        public const byte DF_CARD_INTEGRITY_ERROR = 0xc1;
        public const byte DF_COMMAND_ABORTED = 0xca;
        public const byte DF_CARD_DISABLED_ERROR = 0xcd;
        public const byte DF_COUNT_ERROR = 0xce;
        public const byte DF_DUPLICATE_ERROR = 0xde;
        public const byte DF_FILE_NOT_FOUND = 0xf0;
        public const byte DF_FILE_INTEGRITY_ERROR = 0xf1;

        /// <summary>
        /// The collection initializer calls Add for each entry. A constant with a repeated value
        /// would therefore throw when the class is first used, which would break every member.
        /// Messages are returned exactly as written, including any leading space.
        /// </summary>
        private static Dictionary<byte, string> _desfireStatusToString = new Dictionary<byte, string>()
        {
            { DF_OPERATION_OK, "OK" },
            { DF_NO_CHANGES," no changes done to backup file, no need to commit/abort" },
            { DF_OUT_OF_EEPROM_ERROR," insufficient NV-memory to complete command" },
            { DF_ILLEGAL_COMMAND_CODE,"command code not supported" },
            { DF_INTEGRITY_ERROR,"CRC or MAC does not match, or invalid padding bytes"  },
            { DF_NO_SUCH_KEY,"invalid key number specified" },
            { DF_LENGTH_ERROR,"length of command string invalid" },
            { DF_PERMISSION_DENIED,"current configuration or status does not allow the requested command" },
            { DF_PARAMETER_ERROR,"value of the parameter(s) invalid" },
            { DF_APPLICATION_NOT_FOUND,"requested application not present on the card" },
            { DF_APPL_INTEGRITY_ERROR,"unrecoverable error within application, application will be disabled" },
            { DF_AUTHENTICATION_CORRECT,"Desfire success : successfull authentication" },
            { DF_AUTHENTICATION_ERROR,"current authentication status does not allow the requested command" },
            { DF_ADDITIONAL_FRAME,"additionnal data frame is expecred to be sent" },
            { DF_BOUNDARY_ERROR,"attempt to read or write data out of the file's or record's limits" },
            { DF_CARD_INTEGRITY_ERROR,"unrecoverable error within the card, the card will be disabled" },
            { DF_COMMAND_ABORTED,"the current command has been aborted" },
            { DF_CARD_DISABLED_ERROR,"card was disabled by an unrecoverable error" },
            { DF_COUNT_ERROR,"maximum number of 28 applications has been reached" },
            { DF_DUPLICATE_ERROR,"the specified file or application already exists" },
            { DF_FILE_NOT_FOUND,"the specified file does not exists" },
            { DF_FILE_INTEGRITY_ERROR,"unrecoverable error within file; file will be disabled" },
        };

        /// <summary>
        /// Looks the byte up in the table. For example, 0x9d returns the permission text, while
        /// 0x01 is not in the table and gets the fallback. The result is never null.
        /// </summary>
        public static string ToString(byte status)
        {
            if (_desfireStatusToString.ContainsKey(status))
            {
                return _desfireStatusToString[status];
            }
            else
            {
                // Any byte without a table entry ends up here, whether or not the card defines it.
                return "unknown status or error";
            }
        }
    }
}
