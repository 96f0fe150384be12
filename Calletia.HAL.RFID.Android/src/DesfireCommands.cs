/*
 * Names the single-byte command codes and the file-type codes used when talking to the card, so
 * other code can refer to them by name instead of by raw numbers.
 */
namespace Calletia.HAL.RFID.Android
{
	/// <summary>
	/// The enum's underlying type is int, so a member must be cast to byte before it is placed in a
	/// byte buffer; every value listed here fits in one byte.
	/// </summary>
	public enum DesfireCmd
	{
		DF_AUTHENTICATE = 0x0A,
		DF_CREDIT = 0x0C,
		DF_AUTHENTICATE_ISO = 0x1A,
		DF_LIMITED_CREDIT = 0x1C,
		DF_WRITE_RECORD = 0x3B,
		DF_WRITE_DATA = 0x3D,
		DF_GET_KEY_SETTINGS = 0x45,
		DF_GET_CARD_UID = 0x51,
		DF_CHANGE_KEY_SETTINGS = 0x54,
		DF_SELECT_APPLICATION = 0x5A,
		DF_SET_CONFIGURATION = 0x5C,
		DF_CHANGE_FILE_SETTINGS = 0x5F,
		DF_GET_VERSION = 0x60,
		DF_GET_ISO_FILE_IDS = 0x61,
		DF_GET_KEY_VERSION = 0x64,
		DF_GET_APPLICATION_IDS = 0x6A,
		DF_GET_VALUE = 0x6C,
		DF_GET_DF_NAMES = 0x6D,
		DF_GET_FREE_MEMORY = 0x6E,
		DF_GET_FILE_IDS = 0x6F,
		DF_ABORT_TRANSACTION = 0xA7,
		DF_AUTHENTICATE_AES = 0xAA,
		DF_READ_RECORDS = 0xBB,
		DF_READ_DATA = 0xBD,
		DF_CREATE_CYCLIC_RECORD_FILE = 0xC0,
		DF_CREATE_LINEAR_RECORD_FILE = 0xC1,
		DF_CHANGE_KEY = 0xC4,
		DF_COMMIT_TRANSACTION = 0xC7,
		DF_CREATE_APPLICATION = 0xCA,
		DF_CREATE_BACKUP_DATA_FILE = 0xCB,
		DF_CREATE_VALUE_FILE = 0xCC,
		DF_CREATE_STD_DATA_FILE = 0xCD,
		DF_DELETE_APPLICATION = 0xDA,
		DF_DEBIT = 0xDC,
		DF_DELETE_FILE = 0xDF,
		DF_CLEAR_RECORD_FILE = 0xEB,
		DF_GET_FILE_SETTINGS = 0xF5,
		DF_FORMAT_PICC = 0xFC,
		//1)	Reply Codes:
		DF_ADDITIONAL_FRAME = 0xAF
	};

	/// <summary>
	/// These are const fields, so their values are copied into calling code at compile time, and
	/// changing one takes effect only after every assembly that uses it is rebuilt.
	/// </summary>
	public static class DesfireFileTypes
	{
		/// <summary>
		/// Standard data file
		/// </summary>
		public const byte DF_STANDARD_DATA_FILE = 0x00;
		/// <summary>
		/// Backup data file
		/// </summary>
		public const byte DF_BACKUP_DATA_FILE = 0x01;
		/// <summary>
		/// Value file
		/// </summary>
		public const byte DF_VALUE_FILE = 0x02;
		/// <summary>
		/// Linear record file
		/// </summary>
		public const byte DF_LINEAR_RECORD_FILE = 0x03;
		/// <summary>
		/// Cyclic record file
		/// </summary>
		public const byte DF_CYCLIC_RECORD_FILE = 0x04;
	}
}
