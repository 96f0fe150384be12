using System.Collections.Generic;
using daldelor.Logging;

namespace daldelor.HAL
{
	/// <summary>
	/// Use these constants to determine the outcome of an RFID operation.
	/// </summary>	
	public enum RfidResult
	{
		/// <summary>
		/// No success, no failure.
		/// </summary>
		None,

		/// <summary>
		/// Operation successful.
		/// </summary>
		Success,

		/// <summary>
		/// General operation failure.
		/// </summary>
		Error,

		/// <summary>
		/// Tag connection can not be established at this time.
		/// </summary>
		NotReady,

		/// <summary>
		/// Tag selection failed because no suitable tag is found.
		/// </summary>
		NoTag,

		/// <summary>
		/// Tag selection failed because no tag is found.
		/// </summary>
		InvalidTag,

		/// <summary>
		/// Tag authentication for application selection failed.
		/// </summary>
		AuthFail,

		/// <summary>
		/// Something about security, e.g. login or session
		/// </summary>
		InvalidAction,

		/// <summary>
		/// Operation successful.
		/// </summary>
		OperationSucceeded,

		/// <summary>
		/// No tag on the reader, or not of the kind the operation needs.
		/// </summary>
		OperationFailedNoTag,

		/// <summary>
		/// The tag did not answer as expected.
		/// </summary>
		OperationFailedIOError,

		/// <summary>
		/// The tag refused the key or password.
		/// </summary>
		OperationFailedAuthenticate,

		/// <summary>
		/// The tag technology could not be used.
		/// </summary>
		OperationFailedCriticalError,

		/// <summary>
		/// The given data does not fit the operation.
		/// </summary>
		OperationFailedInvalidData
	};

	/// <summary>
	/// Manages the device's RFID module.
	/// </summary>
	/// <remarks>
	/// This interface does not provide a coherent api to the underlying RFID hardware.
	/// Implementations may or may not support a specific command.
	/// Getter functions WILL NEVER reset a not-null value to null. This is to ensure the shown state is the last known state.
	/// When doing logical grouping of commands doy not forget to device failures/results of operations and refrain from doing
	/// conclusions based on multiple actions when one different action failed does not make sense. Example:
	///
	/// if(PageRFID.Deactivate() == CommandResult.Success) LedColor = Red;
	/// </remarks>
	public interface IRfid_3 : IBaseHardwareDescription_2, IEqualityComparer<byte[]>
	{
		/// <summary>
		/// Has Activate been called and the rfid module is controllable
		/// </summary>
		bool Activated { get; }

		/// <summary>
		/// Boot the rfid hardware
		/// </summary>
		/// <returns>True on success.</returns>
		bool Activate();

		/// <summary>
		/// Shutdown the rfid hardware
		/// </summary>
		/// <returns>True on success.</returns>
		bool Deactivate();

		/// <summary>
		/// Releases resources
		/// </summary>
		/// <returns>True on success.</returns>
		bool DeInit();

		/// <summary>
		/// Init the rfid module first thing.
		/// </summary>
		/// <param name="logger">Logging implementation.</param>
		/// <param name="prodcon"> User supplied Prod/Cons implementation</param>
		/// <returns>True on success.</returns>
        bool Init(ILogger logger,ProducerConsumer<SynchronizedProducerConsumerItem> prodcon);

		/// <summary>
		/// Selects the tag 'near' the reader.
		/// </summary>
		/// <param name="tagInfo">Returns the tagInfo of the tag.</param>
		/// <returns>
		/// <see cref="HAL.RfidResult"/>
		/// </returns>
		RfidResult Select(out TagInfo tagInfo);

		/// <summary>
		/// A new tag has arrived.
		/// </summary>
		/// <param name="tag">A reference to an unknown object. Use Select() to retrieve TagInfo.</param>
		void OnNewTag(object tag);

		/// <summary>
		/// Closes the current session, zerorizes e.g. storing of keys
		/// </summary>
		RfidResult CloseSession();

		/// <summary>
		/// Authenticate in selected application agains key reqtype.Keyx.
		/// </summary>
		/// <param name="keyIndex">The index of the key to authenticate with.</param>
		/// <param name="key">The key that will be used for authentication.</param>
		RfidResult Authenticate(int keyIndex, byte[] key);

		/// <summary>
		/// ChangeKey in selected application at index reqtype.Keyx with key reqtype.Key.
		/// </summary>
		/// <param name="keyIndex">The index of the key to change.</param>
		/// <param name="newKey">The key that will be used for change.</param>
		RfidResult ChangeKey(int keyIndex, byte[] newKey);

		/// <summary>
		/// ChangeKey in selected application at index reqtype.Keyx with key reqtype.Key.
		/// </summary>
		/// <param name="keyIndex">The index of the key to change.</param>
		/// <param name="newKey">The key that will be used for change.</param>
		/// <param name="oldKey">The key that is currently set.</param>
		RfidResult ChangeKey(int keyIndex, byte[] newKey, byte[] oldKey);

		/// <summary>
		/// This method gets all ApplicationIds on a Desfire card (read access free).
		/// </summary>
		/// <param name="appIds">will contain the application ids</param>
		RfidResult GetApplicationIds(out int[] appIds);

		/// <summary>
		/// This method gets all FileIds in the currently selected Application (read access free).
		/// </summary>
		/// <param name="fileIds">will contain the file ids</param>
		RfidResult GetFileIds(out int[] fileIds);
		
		/// <summary>
		/// This method formats a desfire card.
		/// </summary>
		RfidResult Format();

		/// <summary>
		/// This method selects an application.
		/// </summary>
		/// <param name="appId">The id of the application.</param>
		RfidResult SelectApplication(int appId);

		/// <summary>
		/// This method creates an application.
		/// </summary>
		/// <param name="appId">The id of the application.</param>
		/// <param name="keyCount">Number of keys (24 bit DWORD).</param>
		RfidResult CreateApplication(int appId, int keyCount);

		/// <summary>
		/// This method creates an application.
		/// </summary>
		/// <param name="appId">The id of the application.</param>
		/// <param name="keyCount">Number of keys (24 bit DWORD).</param>
		/// <param name="flags">Flag byte (1 byte). Set the flag to enables a master key of the application (0x0f)</param>
		RfidResult CreateApplication(int appId, int keyCount, byte flags);

		/// <summary>
		/// This method deletes an application.
		/// </summary>
		/// <param name="appId">The id of the application.</param>
		RfidResult DeleteApplication(int appId);

		/// <summary>
		/// This method creates a file with the given fileId.
		/// </summary>
		/// <param name="fileid">The file id.</param>
		/// <param name="size">File size (3 bytes)</param>
		/// <param name="keyWrite">Knum - Key number for writing</param>
		/// <param name="keyRead">Key number for reading (less significant nibble)</param>
		/// <param name="keyReadWrite">Key number for reading-writing (most significant nibble Knum)</param>
		/// <param name="keyChange">Number of key used for changing Knum</param>
		/// <param name="supportsTransactions">True for transaction files.</param>
		RfidResult CreateFile(int fileid, int size, int keyWrite, int keyRead, int keyReadWrite, int keyChange, bool supportsTransactions);

		/// <summary>
		/// This method delete the file with the given fileId.
		/// </summary>
		/// <param name="fileId">The file id.</param>
		RfidResult DeleteFile(int fileId);
		
		/// <summary>
		/// This method gets the size of the file with the given fileId.
		/// </summary>
		/// <param name="fileId">The file id.</param>
		/// <param name="size">Returns the file size.</param>
		RfidResult GetFileSize(int fileId, out int size);

		/// <summary>
		/// This method reads the file with the given fileId.
		/// </summary>
		/// <param name="fileId">The file id.</param>
		/// <param name="buf">Returns the read buffer.</param>
		RfidResult ReadFile(int fileId, out byte[] buf);

		/// <summary>
		/// This method writes data buffer to file fileId at given offset.
		/// </summary>
		/// <param name="fileId">The file id.</param>
		/// <param name="offset">The offset index.</param>
		/// <param name="data">The data buffer.</param>
		RfidResult WriteFile(int fileId, int offset, byte[] data);

		/// <summary>
		/// This method writes data buffer to file fileId.
		/// </summary>
		/// <param name="fileId">The file id.</param>
		/// <param name="data">The data buffer.</param>
		RfidResult WriteFile(int fileId, byte[] data);

		/// <summary>
		/// Commits the current transaction.
		/// </summary>
		/// <returns>Commit result.</returns>
		RfidResult Commit();

		/// <summary>
		/// Rollback.
		/// </summary>
		/// <returns>Rollback.</returns>
		RfidResult Rollback();
		
		/// <summary>
		/// Clears card data.
		/// </summary>
		/// <returns>Success result.</returns>
		RfidResult ClearData();

		/// <summary>
		/// Activate password and PACK authentication on the Basic Tag by setting the given password and PACK and the PROT bit.
		/// Once activated, the tag can only be accessed by using PWD_XX, RD and WR commands after authenticating with that PWD and PACK.
		/// </summary>
		/// <param name="key">The 8 '0' or '1' digits represent a 32 bit number.</param>
		/// <param name="pack">The 2 '0' or '1' digits represent a 16 bit number.</param>
		/// <returns>Returns the response of the operation.</returns>
		RfidResult EnableAuthentication(uint key, ushort pack);

		/// <summary>
		/// De-activate password and PACK authentication on Basic Tag by clearing the PROT bit.
		/// </summary>
		RfidResult DisableAuthentication();

		/// <summary>
		/// Authenticate with Basic Tag by the given password and PACK.
		/// </summary>
		/// <param name="key">The 8 '0' or '1' digits represent a 32 bit number.</param>
		/// <param name="pack">The 2 '0' or '1' digits represent a 16 bit number.</param>
		RfidResult Authenticate(uint key, ushort pack);

		/// <summary>
		/// Returns the start page of the user memory.
		/// </summary>
		byte FirstDataPage { get; }

		/// <summary>
		/// Returns the last page of the user memory.
		/// </summary>
		byte LastDataPage { get; }

		/// <summary>
		/// Returns the memory size of the tag in bytes.
		/// </summary>
		int MemorySize { get; }

		/// <summary>
		/// Returns the tag's page size in bytes.
		/// </summary>
		byte PageSize { get; }

		/// <summary>
		/// Reads data from the tag's memory.
		/// </summary>
		/// <param name="startPage">The page to start reading from.</param>
		/// <param name="size">The amount of blocks.</param>
		/// <param name="data">Returns the contents read.</param>
		RfidResult ReadData(int startPage, int size, out byte[] data);

		/// <summary>
		/// Writes data into the tag's memory.
		/// </summary>
		/// <param name="startPage">The block to start writing to.</param>
		/// <param name="data">The data to write.</param>
		RfidResult WriteData(int startPage, byte[] data);
		
		#region Mifare
		/// <summary>
		/// This method reads a block from as RFID Mifare tag.
		/// </summary>
		/// <param name="sektorNr">The tags sector [0..15].</param>
		/// <param name="blockNr">The sector number [0..3].</param>
		/// <param name="keyA">Reader key A.</param>
		/// <param name="keyB">Reader key B.</param>
		/// <param name="data">Data buffer read from tag.</param>
		/// <returns>see RFID.None and RFID.Success defines.</returns>
		RfidResult ReadBlock(int sektorNr, int blockNr, byte[] keyA, byte[] keyB, out byte[] data);

		/// <summary>
		/// Reads 3 blocks from a Mifare tag with AuthType B.
		/// </summary>
		/// <param name="sektorNr">The tag's sector to process  [0..15].</param>
		/// <param name="keyA">KEY A for the desired sectorNr.</param>
		/// <param name="keyB">KEY B for the desired sectorNr.</param>
		/// <param name="data">Data buffer read from tag.</param>
		RfidResult ReadSector(int sektorNr, byte[] keyA, byte[] keyB, out byte[] data);

		/// <summary>
		/// Writes a block to a sector of a Mifare tag.
		/// </summary>
		/// <param name="sektorNr">The tag's sector to write to [0..15].</param>
		/// <param name="blockNr">The sector block to write [0..3].</param>
		/// <param name="keyA">KEY A for the desired sector.</param>
		/// <param name="keyB">KEY B for the desired sector.</param>
		/// <param name="data">The data buffer to write to tag.</param>
		RfidResult WriteBlock(int sektorNr, int blockNr, byte[] keyA, byte[] keyB, byte[] data);

		/// <summary>
		/// Writes 4 blocks to Mifare tag's sector.
		/// </summary>
		/// <param name="sektorNr">The desired sector [0..15].</param>
		/// <param name="keyA">KEY A for the desired sector.</param>
		/// <param name="keyB">KEY B for the desired sector.</param>
		/// <param name="data">The data to write to the tag.</param>
		RfidResult WriteSector(int sektorNr, byte[] keyA, byte[] keyB, byte[] data);
		#endregion Mifare
	}
}
