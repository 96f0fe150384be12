using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using Android.App;
using Android.Nfc;
using Android.Nfc.Tech;

using Java.Security;
using Javax.Crypto;
using Javax.Crypto.Spec;

using daldelor;
using daldelor.Logging;
using daldelor.HAL;


#region Using

#endregion


namespace Calletia.HAL.RFID.Android
{

    /// <summary>
    /// Android RFID ISO14443 A/B for ISO 7816 smart cards! 
    /// </summary>
    public class RFID : IRfid_3, IBaseHardwareDescription_2, IBaseHardwareDescription, IDisposable, IEqualityComparer<byte[]>
    {
        #region Constants

        private const string CN = "daldelor.HAL.Android.RFID.";

        /// <summary>
        /// Passed to IsoDep.SetTimeout right after a fresh IsoDep connect in
        /// GetTagTechnologyAndConnect; MifareClassic and MifareUltralight connections keep the
        /// platform's default timeout.
        /// </summary>
        private const int TAG_TIMEOUT = 500;    // (ms)

        /// <summary>
        /// Upper bound for selectTag's wait on _newTagEvent. The wait's result is ignored, so once
        /// it expires selectTag carries on with whatever _tag holds, which may be null.
        /// </summary>
        private const int WAIT_FOR_NEW_TAG_TIMEOUT = 2000;  // (ms)

        /// <summary>
        /// Single command byte that isNtagConnected sends to a connected MifareUltralight tag; only
        /// an 8-byte reply with the expected content makes the tag acceptable and sets
        /// LastDataPage.
        /// </summary>
        private const byte ULEV1_VERSION = 0x60;
        #endregion

        #region ProducerConsumer

        /// <summary>
        /// Defines the producerconsumer queue where all reader instances are 
        /// connected
        /// </summary>
        private ProducerConsumer<SynchronizedProducerConsumerItem> _prodcons = null;
        /// <summary>
        /// The queue may be shared with other reader instances, which is why every item carries an
        /// Owner and processor skips items that belong to someone else.
        /// </summary>
        public ProducerConsumer<SynchronizedProducerConsumerItem> ProdCons
        {
            get 
            { 
                return _prodcons; 
            }
            set 
            { 
                _prodcons = value;
                // Assigning the property registers this instance's processor with the new queue; a
                // null value throws here, because AddConsumerAction is called on it.
                _prodcons.AddConsumerAction(processor);
            }
        }

        /// <summary>
        /// Runs an item on the queue's consumer and blocks the calling thread until processor calls
        /// SignalFinished or _waitTimeoutMsec elapses. The public tag operations funnel through
        /// here, so platform tag objects are only used from the consumer's thread.
        /// </summary>
        private void executeSynchronizedProducerConsumerItem(SynchronizedProducerConsumerItem item)
        {
            string callsite = "executeSynchronizedProducerConsumerItem";

            // Owner has to be set before enqueueing: processor ignores items whose Owner is not
            // this instance, and such an item would only end in a timeout.
            item.Owner = this;

            ProdCons.Enqueue(item);
            // WaitOne gives false after 5000 ms by default; with _throwExceptionOnTimeout true the
            // caller then gets a TimeoutException carrying the item's text instead of its Result.
            if (!item.WaitOne(_waitTimeoutMsec, false))
            {
                onLog(LogLevel.Error, "timeout", callsite);
                if (_throwExceptionOnTimeout)
                {
                    throw new System.TimeoutException(item.ToString());
                }
            }
        }

        /// <summary>
        /// Ensures single thread operation.
        /// </summary>
        private void processor(SynchronizedProducerConsumerItem r)
        {
            // Invoked by the queue for every dequeued item, including those of other reader
            // instances sharing the queue.
            string csallsite = "processor";
            if (r == null)
            {
                return;
            }

            // Items from other RFID instances on the same queue are left for their own processor
            // to handle.
            if (r.Owner != this)
            {
                return;
            }

            try
            {
                // A null Action is logged here; the call below then throws, which the catch logs
                // once more, and the item still reaches SignalFinished.
                if (r.Action == null)
                {
                    onLog(LogLevel.Error, "action null", csallsite);
                }
                // Action is one of the private workers such as readBlock or selectTag; each writes
                // its outcome into the item's Result and output fields instead of returning it.
                r.Action(r);
            }
            catch (System.Exception ex)
            {
                onLog(LogLevel.Error, ex.Message, csallsite + "action");
            }

            // Signalling sits in its own try after the action, whether the action succeeded or
            // threw, so the caller waiting in executeSynchronizedProducerConsumerItem is released
            // unless SignalFinished itself fails.
            try
            {
                r.SignalFinished();
            }
            catch (System.Exception exx)
            {
                onLog(LogLevel.Error, exx.Message, csallsite + "signal");
            }
        }

        #endregion

        #region Activation

        /// <summary>
        /// Reports whether the device has a default NFC adapter and it is enabled; the value is
        /// read from the platform on every access and does not depend on Activate or Deactivate.
        /// </summary>
        public bool Activated
        {
            get
            {
                var adap = NfcAdapter.GetDefaultAdapter(global::Android.App.Application.Context);
                if (adap == null)
                {
                    return false;
                }
                return adap.IsEnabled;
            }
        }
        #endregion

        #region COnstructor
        

        /// <summary>
        /// Milliseconds each public call waits in executeSynchronizedProducerConsumerItem for its
        /// worker to finish.
        /// </summary>
        private int _waitTimeoutMsec = 5000;    // milliseconds of waiting for response 
        /// <summary>
        /// Read only in executeSynchronizedProducerConsumerItem; while true, a timed-out wait
        /// reaches the caller as a TimeoutException.
        /// </summary>
        private bool _throwExceptionOnTimeout = true;

        /// <summary>
        /// Session key derived by authenticate: Array.Resize turns it into a new 8-byte array for a
        /// single-DES key or a 16-byte array for a two-key 3DES key. authenticate and
        /// selectApplication zero it in place without changing its length, and readFile, writeFile
        /// and changeKey choose DES or 3DES from its length.
        /// </summary>
        private byte[] _sessionkey = new byte[16];      // for the session - set in authenticate()

        /// <summary>
        /// Manual-reset event created in the signalled state. OnNewTag sets it and authenticateNTAG
        /// resets it after a lost tag, so selectTag's wait only actually blocks after such a loss,
        /// until OnNewTag runs again or WAIT_FOR_NEW_TAG_TIMEOUT passes.
        /// </summary>
        private EventWaitHandle _newTagEvent = new EventWaitHandle(true, EventResetMode.ManualReset);

        #region IRFID Implementation

        public RFID()
        {
        }


        /// <summary>
        /// Logger is assigned before the queue, so logging is already available when processor is
        /// registered and begins receiving items; the method reports true in every case.
        /// </summary>
        public bool Init(ILogger logger, ProducerConsumer<SynchronizedProducerConsumerItem> prodcon)
        {
            Logger = logger;
            ProdCons = prodcon;
            return true;
        }


        /// <summary>
        /// Nothing is released here; the tag connection and the event are freed only by Dispose.
        /// </summary>
        public bool DeInit()
        {
            return true;
        }


        /// <summary>
        /// Activate and Deactivate both just report true; whether NFC is actually on comes from the
        /// Activated property.
        /// </summary>
        public bool Activate()
        {
            return true;
        }


        public bool Deactivate()
        {
            return true;
        }
        #endregion
        #endregion

        #region Mifare Classic 1K/2K

        /// <summary>
        /// The _bTag check runs on the caller's thread before anything is queued and gives a quick
        /// NoTag result; sector and block numbers are cast to byte, so values above 255 wrap
        /// around.
        /// </summary>
        public RfidResult ReadBlock(int sektorNr, int blockNr, byte[] keyA, byte[] keyB, out byte[] data)
        {

            data = null;
            if (_bTag == null)
            {
                return RfidResult.OperationFailedNoTag;
            }

            using (var response = new ReadResult())
            {
                response.Action = readBlock;
                response.SectorNumber = (byte)sektorNr;
                response.BlockNumber = (byte)blockNr;
                response.KeyA = keyA;
                response.KeyB = keyB;

                executeSynchronizedProducerConsumerItem(response);

                // Data remains null on every failure path of readBlock; on success it holds at
                // most 16 bytes.
                data = response.Data;
                return response.Result;
            }
        }


        /// <summary>
        /// Authenticates the sector with KeyA, then reads one block addressed relative to the first
        /// block of that sector.
        /// </summary>
        private void readBlock(SynchronizedProducerConsumerItem rr)
        {
            ReadResult response = rr as ReadResult;
            if (response == null)
            {
                return;
            }

            MifareClassic mf = null;
            try
            {
                // The cast throws InvalidCastException when the selected tag was connected as
                // IsoDep or MifareUltralight; that is reported as a critical error, not as NoTag.
                mf = (MifareClassic)_bTag;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, "readBlock()");
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            // Casting a null _bTag yields null without throwing, so a tag that vanished between
            // the public check and this worker is caught here.
            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            try
            {
                var auth = mf.AuthenticateSectorWithKeyA(response.SectorNumber, response.KeyA);
                if (!auth)
                {
                    response.Result = RfidResult.OperationFailedAuthenticate;
                    return;
                }


                // SectorToBlock gives the index of the sector's first block; on a 1K card sector 2
                // starts at block 8, so BlockNumber 1 reads block 9.
                var blockno = mf.SectorToBlock(response.SectorNumber);
                response.Data = mf.ReadBlock(blockno + response.BlockNumber);

                // Callers receive at most 16 bytes; a longer platform reply is cut to its first
                // 16.
                if (response.Data.Length > 16)
                {
                    byte[] dat = new byte[16];
                    Array.Copy(response.Data, dat, 16);
                    response.Data = dat;
                }

                response.Result = RfidResult.OperationSucceeded;
                return;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, "readBlock()");
                destroyTag();
                response.Result = RfidResult.OperationFailedIOError;
                return;
            }
        }


        /// <summary>
        /// Same wrapping as ReadBlock; the data array is handed to the worker untouched, and the
        /// sector and block numbers are truncated to byte.
        /// </summary>
        public RfidResult WriteBlock(int sektorNr, int blockNr, byte[] keyA, byte[] keyB, byte[] data)
        {
            if (_bTag == null)
            {
                return RfidResult.OperationFailedNoTag;
            }

            using (var response = new WriteResult())
            {
                response.Action = writeBlock;
                response.SectorNumber = (byte)sektorNr;
                response.BlockNumber = (byte)blockNr;
                response.KeyA = keyA;
                response.KeyB = keyB;
                response.Data = data;

                executeSynchronizedProducerConsumerItem(response);

                return response.Result;
            }
        }


        /// <summary>
        /// Uses the same sector-relative addressing as readBlock. Data is written exactly as given,
        /// so its length must be one the platform's WriteBlock accepts; a rejected write ends in
        /// the catch as an I/O error.
        /// </summary>
        private void writeBlock(SynchronizedProducerConsumerItem rr)
        {
            WriteResult response = rr as WriteResult;
            if (response == null)
            {
                return;
            }

            MifareClassic mf = null;
            try
            {
                mf = (MifareClassic)_bTag;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, Name + ".MifareWriteBlock()");
                response.Result = RfidResult.OperationFailedIOError;
                return;
            }

            try
            {
                var auth = mf.AuthenticateSectorWithKeyA(response.SectorNumber, response.KeyA);
                if (!auth)
                {
                    response.Result = RfidResult.OperationFailedAuthenticate;
                    return;
                }

                var blockno = mf.SectorToBlock(response.SectorNumber);
                mf.WriteBlock(blockno + response.BlockNumber, response.Data);
                response.Result = RfidResult.OperationSucceeded;
                return;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, Name + ".MifareWriteBlock()");
                destroyTag();
                response.Result = RfidResult.OperationFailedIOError;
                return;
            }
        }


        /// <summary>
        /// Returns the first three blocks of a sector as one 48-byte array, or null data on any
        /// failure.
        /// </summary>
        public RfidResult ReadSector(int sektorNr, byte[] keyA, byte[] keyB, out byte[] data)
        {
            data = null;
            if (_bTag == null)
            {
                return RfidResult.OperationFailedNoTag;
            }

            using (var response = new ReadSectorResult())
            {
                response.Action = readSector;
                response.SectorNumber = (byte)sektorNr;
                response.KeyA = keyA;
                response.KeyB = keyB;
                response.Data = null;

                executeSynchronizedProducerConsumerItem(response);

                data = response.Data;
                return response.Result;
            }
        }


        private void readSector(SynchronizedProducerConsumerItem rr)
        {
            ReadSectorResult response = rr as ReadSectorResult;
            if (response == null)
            {
                return;
            }

            MifareClassic mf = null;
            try
            {
                mf = (MifareClassic)_bTag;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, Name + ".MifareReadSector()");
                response.Result = RfidResult.OperationFailedIOError;
                return;
            }

            try
            {
                var auth = mf.AuthenticateSectorWithKeyA(response.SectorNumber, response.KeyA);
                if (!auth)
                {
                    response.Result = RfidResult.OperationFailedAuthenticate;
                    return;
                }

                var blockno = mf.SectorToBlock(response.SectorNumber);
                response.Data = new byte[3 * 16]; // 48 bytes => sector * (3 * 16B)
                // Only the first three blocks are read; for sector 1 on a 1K card that means
                // blocks 4, 5 and 6 copied to offsets 0, 16 and 32, and the sector's fourth block
                // is never returned.
                for (int i = 0; i < 3; i++)
                {
                    // Each ReadBlock reply must hold at least 16 bytes; only its first 16 are
                    // copied.
                    Array.Copy(mf.ReadBlock(blockno + i), 0, response.Data, 16 * i, 16);
                }

                response.Result = RfidResult.OperationSucceeded;
                return;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, Name + ".MifareReadSector()");
                destroyTag();
                response.Result = RfidResult.OperationFailedIOError;
                return;
            }
        }


        /// <summary>
        /// data has to be exactly 48 bytes, 16 for each of the first three blocks of the sector; a
        /// null array throws NullReferenceException here, before anything is queued.
        /// </summary>
        public RfidResult WriteSector(int sektorNr, byte[] keyA, byte[] keyB, byte[] data)
        {

            if (_bTag == null)
            {
                return RfidResult.OperationFailedNoTag;
            }

            if (data.Length != 3 * 16)
            {
                return RfidResult.OperationFailedInvalidData;
            }

            using (var response = new WriteSectorResult())
            {
                response.Action = writeSector;
                response.SectorNumber = (byte)sektorNr;
                response.KeyA = keyA;
                response.KeyB = keyB;
                response.Data = data;

                executeSynchronizedProducerConsumerItem(response);
                return response.Result;
            }
        }


        private void writeSector(SynchronizedProducerConsumerItem rr)
        {
            WriteSectorResult response = rr as WriteSectorResult;
            if (response == null)
            {
                return;
            }


            MifareClassic mf = null;
            try
            {
                mf = (MifareClassic)_bTag;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, "writeSector()");
                response.Result = RfidResult.OperationFailedIOError;
            }

            try
            {
                var auth = mf.AuthenticateSectorWithKeyA(response.SectorNumber, response.KeyA);
                if (!auth)
                {
                    response.Result = RfidResult.OperationFailedAuthenticate;
                    return;
                }
                var blockno = mf.SectorToBlock(response.SectorNumber);
                // Blocks are written one after another, so an exception after the first write
                // leaves the sector partly updated while the result reports an I/O error.
                for (int i = 0; i < 3; i++)
                {
                    byte[] ba = new byte[16];
                    Array.Copy(response.Data, i * 16, ba, 0, 16);
                    mf.WriteBlock(blockno + i, ba);
                }
                response.Result = RfidResult.OperationSucceeded;
                return;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, "writeSector()");
                response.Result = RfidResult.OperationFailedIOError;
            }
        }

        #endregion

        #region Assemblys
        #region ISummaryInformation Interface Members

        /// <summary>
        /// Read from this assembly's metadata at run time, not from the reader hardware.
        /// </summary>
        public Version AssemblyVersion
        {
            get { return GetType().Assembly.GetName().Version; }
        }

        public string Name
        {
            get { return "Android.RFID"; }
        }

        public string Description
        {
            get { return "daldelor.HAL.Android.RFID"; }
        }

        /// <summary>
        /// Returns the version of the Card Reader CR
        /// </summary>
        public System.Version HardwareVersion
        {
            get
            {
                // No version is queried from the platform; a default Version, 0.0, is returned on
                // every call.
                return new Version();
            }
        }

        /// <summary>
        /// Returns the version of the Card Reader CR - Firmware
        /// </summary>
        public System.Version FirmwareVersion
        {
            get
            {
                // Same as HardwareVersion: a default Version with no platform query.
                return new Version();
            }
        }

        public System.Version InterfaceVersion
        {
            get
            {
                // Fixed interface version, 1.0.
                return new Version(1, 0);
            }
        }
        #endregion

        /// <summary>
        /// Content equality for byte arrays under the IEqualityComparer&lt;byte[]&gt; contract: two
        /// nulls are equal, a single null is not, otherwise the lengths and every byte must match.
        /// </summary>
        public bool Equals(byte[] x, byte[] y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return true;
                }

                return false;
            }

            if (y == null)
            {
                return false;
            }

            if (x.Length != y.Length)
            {
                return false;
            }

            for (int i = 0; i < x.Length; i++)
            {
                if (x[i] != y[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sums the bytes, so arrays that Equals treats as equal always hash alike, while reordered
        /// contents collide, e.g. {1,2} and {2,1} both give 3. obj must not be null, since its
        /// Length is read directly.
        /// </summary>
        public int GetHashCode(byte[] obj)
        {
            int hc = 0;
            for (int i = 0; i < obj.Length; i++)
            {
                hc += obj[i];
            }
            return hc;
        }

        /// <summary>
        /// Compares two arrays and returns true on equal.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="array1"></param>
        /// <param name="array2"></param>
        /// <returns></returns>
        private bool CompareArrays<T>(T[] array1, T[] array2)
        {
            // Two null arrays count as equal; authenticate uses this to check that the card
            // returned the reader's own random bytes.
            if (array1 == null && array2 == null)
            {
                return true;
            }
            else if (array1 == null || array2 == null)
            {
                return false;
            }
            else
            {
                if (array1.Length != array2.Length)
                {
                    return false;
                }

                // EqualityComparer<T>.Default compares bytes by value, so this is an
                // element-by-element content check.
                EqualityComparer<T> comparer = EqualityComparer<T>.Default;
                for (int i = 0; i < array1.Length; i++)
                {
                    if (!comparer.Equals(array1[i], array2[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        #endregion

        #region ILogProvider Implementation

        /// <summary>
        /// Set by Init; while it is null, onLog drops every message without error.
        /// </summary>
        public ILogger Logger
        {
            get;
            set;
        }

        /// <summary>
        /// Writes a log message using the protocol agent log log provider if this
        /// object has one attached.
        /// </summary>
        /// <param name="logLevel">Defines the logging level</param>
        /// <param name="message">Defines the logging message</param>
        /// <param name="callsite">Defines the callsite information if it is
        /// known. This performance data is not available i.e. at
        /// ip.Runtime{Exception,Debug}Report() without additional effort.</param>
        private void onLog(LogLevel logLevel, string message, string callsite)
        {
            if (Logger != null)
            {
                Logger.Write(logLevel, message, callsite);
            }
        }
        #endregion

        #region Destruction

        private void destroyTag()
        {
        }


        /// <summary>
        /// Closes the cached connection if it is still open, then disposes it and the tag event.
        /// Each half has its own try, so a failure while releasing the tag still lets the event be
        /// disposed, and both fields end up null either way.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_bTag != null)
                {
                    if (_bTag.IsConnected)
                    {
                        onLog(LogLevel.Informational, "isconnected => closing...", Name + "Dispose()");
                        _bTag.Close();
                    }
                    onLog(LogLevel.Informational, "disposing...", Name + "Dispose()");
                    _bTag.Dispose();
                }
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, Name + "Dispose()");
            }
            finally
            {
                _bTag = null;
            }

            try
            {
                _newTagEvent?.Dispose();
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, Name + "Dispose()");
            }
            finally
            {
                _newTagEvent = null;
            }
        }


        #endregion

        #region On NewTag

        /// <summary>
        /// Connected technology object for the current tag, created and cached by selectTag.
        /// Workers cast it to MifareClassic, IsoDep or MifareUltralight, and the public methods
        /// read it for a quick NoTag check before queueing.
        /// </summary>
        BasicTagTechnology _bTag = null;
        /// <summary>
        /// Last platform tag handed to OnNewTag; selectTag connects to it and clears it when no
        /// supported technology can be connected.
        /// </summary>
        global::Android.Nfc.Tag _tag = null;

        /// <summary>
        /// Called by the host with the platform tag from its NFC discovery. It only records the tag
        /// and wakes selectTag; the old connection in _bTag stays in place until selectTag compares
        /// and replaces it.
        /// </summary>
        public void OnNewTag(object tag)
        {
            string callsite = ".OnNewTag()";
            try
            {
                // A non-Tag object fails this cast and a null one fails at GetId; both land in the
                // catch, which clears _tag so the next select reports NoTag.
                _tag = (global::Android.Nfc.Tag)tag;

                var uid = _tag.GetId();
                // The UID is logged as contiguous hex digits, e.g. bytes 04 A1 0B become 04A10B.
                onLog(LogLevel.Informational, BitConverter.ToString(uid).Replace("-", string.Empty), callsite);

                // Releases a pending selectTag wait; the event stays signalled afterwards because
                // it is manual-reset.
                _newTagEvent.Set();
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                _tag = null;
            }
        }

        #endregion


        /// <summary>
        /// Alias of Select with the same result and out value.
        /// </summary>
        public RfidResult SelectTag(out TagInfo taginfo)
        {
            return Select(out taginfo);
        }

        /// <summary>
        /// Has to run before the tag operations, because it is where _bTag gets its connection.
        /// taginfo stays null unless a supported chip is recognised.
        /// </summary>
        public RfidResult Select(out TagInfo taginfo)
        {
            taginfo = null;

            using (var response = new SelectTagResult())
            {
                response.Action = selectTag;
                executeSynchronizedProducerConsumerItem(response);
                taginfo = response.TagInfo;
                return response.Result;
            }
        }


        /// <summary>
        /// Makes _bTag a live connection to the tag last passed to OnNewTag, reusing the cached
        /// object when it is still connected and still belongs to that tag and connecting afresh
        /// otherwise, then classifies the chip by the connected technology.
        /// </summary>
        private void selectTag(SynchronizedProducerConsumerItem rr)
        {
            string callsite = ".selectTag()";

            var response = rr as SelectTagResult;
            if (response == null)
            {
                return;
            }

            try
            {
                // The boolean result is ignored: after the timeout the method continues with
                // whatever _tag holds at that moment.
                _newTagEvent.WaitOne(WAIT_FOR_NEW_TAG_TIMEOUT);

                // No tag since start-up or since a failed connect: the cached connection is
                // dropped as well.
                if (_tag == null)
                {
                    _bTag = null;
                    response.Result = RfidResult.OperationFailedNoTag;
                    return;
                }

                try
                {
                    // A cached object that has lost its connection is discarded; IsConnected can
                    // throw itself, for example a SecurityException, which likewise discards it.
                    if (_bTag != null && (false == _bTag.IsConnected))
                    {
                        _bTag = null;
                    }
                }
                catch (Java.Lang.SecurityException ex)
                {
                    this.onLog(LogLevel.Critical, ex.Message, callsite);
                    _bTag = null;
                }
                catch (Exception ex)
                {
                    this.onLog(LogLevel.Critical, ex.Message, callsite);
                    _bTag = null;
                }

                try
                {
                    // A connection made to an earlier tag is discarded when its Tag does not Equal
                    // the tag most recently delivered by OnNewTag.
                    if (_bTag != null && (false == _bTag.Tag.Equals(_tag)))
                    {
                        _bTag = null;
                    }
                }
                catch (Java.Lang.SecurityException ex)
                {
                    this.onLog(LogLevel.Critical, ex.Message, callsite);
                    _bTag = null;
                }
                catch (Exception ex)
                {
                    this.onLog(LogLevel.Critical, ex.Message, callsite);
                    _bTag = null;
                }

                if (_bTag == null)
                {
                    // Reconnects through the first supported technology in the tag's list; null
                    // means none matched or a MifareUltralight tag failed the probe.
                    _bTag = GetTagTechnologyAndConnect(_tag);

                    if (_bTag == null)
                    {
                        _tag = null;
                        response.Result = RfidResult.OperationFailedNoTag;
                        return;
                    }

                    // Connect errors are swallowed in GetTagTechnologyAndConnect, so a returned
                    // object may be unconnected; that case counts as no tag and _tag is cleared,
                    // so later selects fail quickly until OnNewTag delivers a tag again.
                    if (!_bTag.IsConnected)
                    {
                        _bTag = null;
                        _tag = null;
                        response.Result = RfidResult.OperationFailedNoTag;
                        return;
                    }
                }

                var uid = _bTag.Tag.GetId();
                onLog(LogLevel.Informational, BitConverter.ToString(uid).Replace("-", string.Empty), callsite);

                // The chip type follows the connected technology: MifareClassic by a size of 1024
                // or 2048, IsoDep as MifareDesfireEV1, and MifareUltralight as MifareUltralight.
                if (_bTag is MifareClassic)
                {
                    if (((MifareClassic)_bTag).Size == 1024)
                    {
                        // Block "3" (0,1,2,3) and "7" eines Sektors sind Schlüssel - kein Zugriff!
                        response.TagInfo = new TagInfo(ChipType.MifareClassic1k, uid);
                        response.Result = RfidResult.OperationSucceeded;
                        return;
                    }
                    else if (((MifareClassic)_bTag).Size == 2048)
                    {
                        // Block "3" (0,1,2,3) und "7" eines Sektors sind Schlüssel - kein Zugriff!
                        response.TagInfo = new TagInfo(ChipType.MifareClassic2k, uid);
                        response.Result = RfidResult.OperationSucceeded;
                        return;
                    }
                }
                else if (_bTag is IsoDep)
                {
                    // kein Zugriff auf "rohe" Daten
                    response.TagInfo = new TagInfo(ChipType.MifareDesfireEV1, uid);
                    response.Result = RfidResult.OperationSucceeded;
                    return;
                }
                else if (_bTag is MifareUltralight)
                {
                    response.TagInfo = new TagInfo(ChipType.MifareUltralight, uid);
                    response.Result = RfidResult.OperationSucceeded;
                    return;
                }

                // Reached for a MifareClassic of any size other than 1024 or 2048; taginfo stays
                // null while the connection remains cached in _bTag.
                response.Result = RfidResult.OperationFailedCriticalError;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedIOError;
                destroyTag();
            }
        }

        /// <summary>
        /// Walks the tag's technology list in platform order and returns the first match among
        /// MifareClassic, IsoDep and MifareUltralight, connecting it if needed. MifareClassic and
        /// IsoDep objects are returned even when Connect throws, since the exception is swallowed,
        /// and selectTag then checks IsConnected. A MifareUltralight is returned only after it
        /// connects and passes isNtagConnected; otherwise it is closed and the search continues,
        /// ending in null if nothing else matches.
        /// </summary>
        private BasicTagTechnology GetTagTechnologyAndConnect(global::Android.Nfc.Tag tag)
        {
            string callsite = "GetTagTechnologyAndConnect()";
            if (tag == null)
            {
                return null;
            }

            var techlist = tag.GetTechList();
            foreach (var tech in techlist)
            {
                // The platform reports names such as android.nfc.tech.MifareClassic, which differ
                // from the binding's full name Android.Nfc.Tech.MifareClassic only in case, hence
                // the case-insensitive comparison.
                if (tech.Equals(typeof(MifareClassic).FullName, StringComparison.OrdinalIgnoreCase))
                {
                    MifareClassic mife = MifareClassic.Get(tag);
                    if (mife.IsConnected == false)
                    {
                        try
                        {
                            mife.Connect();
                            onLog(LogLevel.Informational, string.Format("{0} IsConnected={1} Timeout={2}",
                                tech, mife.IsConnected, mife.Timeout), callsite);
                        }
                        catch { }
                    }
                    return mife;
                }
                else if (tech.Equals(typeof(IsoDep).FullName, StringComparison.OrdinalIgnoreCase))
                {
                    IsoDep mf = IsoDep.Get(tag);
                    if (mf.IsConnected == false)
                    {
                        try
                        {
                            mf.Connect();
                            // The 500 ms transceive timeout is set only on a fresh IsoDep
                            // connection, not on an object that was already connected.
                            mf.SetTimeout(TAG_TIMEOUT);
                            onLog(LogLevel.Informational, string.Format("{0} IsConnected={1} Timeout={2}",
                                tech, mf.IsConnected, mf.Timeout), callsite);
                        }
                        catch
                        { }
                    }
                    return mf;
                }
                else if (tech.Equals(typeof(MifareUltralight).FullName, StringComparison.OrdinalIgnoreCase))
                {
                    MifareUltralight mf = MifareUltralight.Get(tag);
                    if (mf.IsConnected == false)
                    {
                        try
                        {
                            mf.Connect();
                            onLog(LogLevel.Informational, string.Format("{0} IsConnected={1} Timeout={2} Type={3}",
                                tech, mf.IsConnected, mf.Timeout, mf.Type), callsite);

                            // The probe needs the open connection; an Ultralight object that is
                            // already connected skips this block entirely and is not returned.
                            if (isNtagConnected(mf))
                            {
                                return mf;
                            }
                            // Closes a tag that failed the probe so the loop can try the remaining
                            // technologies with a clean state.
                            mf.Close();
                        }
                        catch { }
                    }
                }
            }
            return null;
        }

        #region Mifare Classic - Management

        /// <summary>
        /// 
        /// </summary>
        /// <param name="keyIndex">ISO 14443-5.3 dependent!!!</param>
        /// <param name="key"></param>
        /// <returns></returns>
        public RfidResult Authenticate(int keyIndex, byte[] key)
        {
            if (_bTag == null)
            {
                return RfidResult.OperationFailedNoTag;
            }

            using (var response = new AuthenticateResult())
            {
                response.Action = authenticate;
                response.KeyData = key;
                // keyIndex goes to the card as a single byte; key is the raw DES or two-key 3DES
                // key, and a 16-byte key whose two halves are equal leads to an 8-byte single-DES
                // session key.
                response.KeyIndex = keyIndex;

                executeSynchronizedProducerConsumerItem(response);
                return response.Result;
            }
        }


        /// <summary>
        /// Challenge-response authentication with the selected application's key: the card sends an
        /// enciphered 8-byte challenge, the reader answers with its own random and the rotated
        /// challenge, and the card proves the key by returning the reader's random rotated. Every
        /// cryptographic step, including those that prepare data for the card, goes through the
        /// cipher initialised in decrypt mode. On success _sessionkey is rebuilt from both randoms.
        /// </summary>
        public void authenticate(SynchronizedProducerConsumerItem rr)
        {
            string callsite = "authenticate()";
            var response = rr as AuthenticateResult;
            if (response == null)
            {
                return;
            }

            // Cleared first so a failed authentication leaves no key from an earlier session; the
            // array keeps its current length of 8 or 16.
            Array.Clear(_sessionkey, 0, _sessionkey.Length);

            IsoDep mf = null;
            try
            {
                mf = (IsoDep)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            try
            {
                // Setup desedata with keydata
                Cipher ascipher = Cipher.GetInstance("DESede/CBC/NoPadding", "BC");
                // Zero IV; Java's Cipher returns to its initialised state after each DoFinal, so
                // every later DoFinal call on ascipher starts CBC again from the zero IV.
                ascipher.Init(CipherMode.DecryptMode, new SecretKeySpec(response.KeyData, "DESede"), new IvParameterSpec(new byte[8]));

                // Request challenge from card
                var buffer = transceive(mf, DesfireCmd.DF_AUTHENTICATE, new byte[] { (byte)response.KeyIndex });
                // The reply must be the status byte plus 8 challenge bytes, 9 in all, with the
                // additional-frame status asking for the second pass.
                if ((buffer == null) || (buffer.Length != 9) || (buffer[0] != DesfireStatus.DF_ADDITIONAL_FRAME))
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }

                // Encrypt challenge from card
                var randa = new byte[8];
                // The reader's random 8 bytes, kept for checking the card's answer and for
                // building the session key.
                var rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
                rng.GetBytes(randa);
                var encRanda = ascipher.DoFinal(randa);
                // Deciphers the card's challenge, skipping the status byte; randb then holds the
                // plain challenge used for the reply and the session key.
                var randb = ascipher.DoFinal(buffer, 1, buffer.Length - 1);

                // rotate encrypted challenge from card by 1 Byte and xor it with encrypted random
                // random challenge is encrypted and send back to card
                var tmp = rotateLeft(randb);
                // The XOR with the first output block followed by another decipher chains the two
                // 8-byte blocks by hand, since each DoFinal restarts from the zero IV. rotateLeft
                // turns bytes 01..08 into 02..08 01 beforehand.
                tmp = xorBytes(encRanda, tmp);
                var resp = ascipher.DoFinal(tmp);

                // send_resp carries the processed reader random in bytes 0..7 and the processed
                // rotated challenge in bytes 8..15, sent together in one additional-frame command.
                var send_resp = new byte[16];
                Array.Copy(encRanda, 0, send_resp, 0, encRanda.Length);
                Array.Copy(resp, 0, send_resp, 8, resp.Length);

                buffer = transceive(mf, DesfireCmd.DF_ADDITIONAL_FRAME, send_resp);
                // The card answers OK only when it recognised its own rotated challenge; its reply
                // is the status byte followed by 8 bytes of its own proof.
                if ((buffer == null) || (buffer.Length != 9) || (buffer[0] != DesfireStatus.DF_OPERATION_OK))
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }

                // Check reply from card
                var rnotshifted = ascipher.DoFinal(buffer, 1, 8);
                // The deciphered proof is the reader random rotated left by the card; rotateRight
                // undoes that, turning 02..08 01 back into 01..08.
                var rcard = rotateRight(rnotshifted);
                // A mismatch means the card holds a different key, reported as an authentication
                // failure rather than an I/O error.
                if (!CompareArrays<byte>(randa, rcard))
                {
                    response.Result = RfidResult.OperationFailedAuthenticate;
                    return;
                }

                // determine if we are using DES(8B) or 3DES(16B) and setup session key
                if (this.compareArrayPart<byte>(response.KeyData, 0, response.KeyData, 8, 8))
                {
                    // DES - 8bytes
                    Array.Resize(ref _sessionkey, 8);
                    // Array.Resize replaces the array, so from here _sessionkey is a new 8-byte
                    // array: randa[0..3] then randb[0..3]. With randa 00..07 and randb 10..17 that
                    // gives 00 01 02 03 10 11 12 13.
                    Array.Copy(randa, 0, _sessionkey, 0, 4);                // session key  MSB 
                    Array.Copy(randb, 0, _sessionkey, 4, 4);                //     key  LSB
                }
                else
                {
                    // 2K3DES - 16bytes
                    Array.Resize(ref _sessionkey, 16);
                    // For 16 bytes the halves interleave: randa[0..3], randb[0..3], randa[4..7],
                    // randb[4..7]; with the same example this is 00 01 02 03 10 11 12 13 04 05 06
                    // 07 14 15 16 17.
                    Array.Copy(randa, 0, _sessionkey, 0, 4);                // session key  MSB
                    Array.Copy(randb, 0, _sessionkey, 4, 4);                //     key  LMB1
                    Array.Copy(randa, 4, _sessionkey, 8, 4);                //     key  LMB2
                    Array.Copy(randb, 4, _sessionkey, 12, 4);               //     key  LSB 
                }
                response.Result = RfidResult.OperationSucceeded;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                destroyTag();
                response.Result = RfidResult.OperationFailedIOError;
            }

        }


        public RfidResult ChangeKey(int keyIndex, byte[] newKey)
        {
            // Same as the three-argument form with oldKey null, which sends the new key followed
            // only by its own CRC.
            return ChangeKey(keyIndex, newKey, null);
        }


        /// <summary>
        /// No _bTag check happens here on the caller's thread; the worker does it instead.
        /// </summary>
        public RfidResult ChangeKey(int keyIndex, byte[] newKey, byte[] oldKey)
        {
            using (var response = new ChangeKeyResult())
            {
                response.KeyIndex = keyIndex;
                response.NewKeyData = newKey;
                response.OldKeyData = oldKey;
                response.Action = changeKey;

                executeSynchronizedProducerConsumerItem(response);
                return response.Result;
            }
        }


        /// <summary>
        /// Builds a 24-byte key block, enciphers it in place with the session key through
        /// decryptForSend and sends it behind the key number. A prior authenticate in the same
        /// application is needed so that _sessionkey matches the card's session.
        /// </summary>
        private void changeKey(SynchronizedProducerConsumerItem rr)
        {
            string callsite = "changeKey()";
            var response = rr as ChangeKeyResult;
            if (response == null)
            {
                return;
            }

            if (_bTag == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            IsoDep mf = null;
            try
            {
                mf = (IsoDep)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            try
            {
                var uid = _bTag.Tag.GetId();
                onLog(LogLevel.Informational, BitConverter.ToString(uid).Replace("-", string.Empty), callsite);

                // 24 bytes are three 8-byte blocks, the unit decryptForSend works on; any bytes
                // the layout below leaves unused stay zero as padding.
                byte[] buffer = new byte[24];

                if (response.OldKeyData != null)
                {
                    // With an old key: XOR of new and old key in bytes 0..15, the CRC of that XOR
                    // in 16..17, and the CRC routine applied to NewKeyData over OldKeyData.Length
                    // bytes in 18..19. Both keys need to be 16 bytes for this layout, since
                    // xorBytes takes its length from OldKeyData and reads NewKeyData at the same
                    // indices.
                    var keydataX = xorBytes(response.NewKeyData, response.OldKeyData);
                    var crc = crc16(keydataX, keydataX.Length);
                    var crcOld = crc16(response.NewKeyData, response.OldKeyData.Length);
                    Array.Copy(keydataX, 0, buffer, 0, keydataX.Length);
                    Array.Copy(crc, 0, buffer, 16, crc.Length);
                    Array.Copy(crcOld, 0, buffer, 18, crcOld.Length);
                }
                else
                {
                    // Without an old key the new key is followed directly by its 2-byte CRC; a
                    // 16-byte key fills 0..15, the CRC 16..17, and 18..23 stay zero.
                    var crc = crc16(response.NewKeyData, response.NewKeyData.Length);
                    Array.Copy(response.NewKeyData, 0, buffer, 0, response.NewKeyData.Length);
                    Array.Copy(crc, 0, buffer, response.NewKeyData.Length, crc.Length);
                }
                // Enciphers all three blocks in place with chaining; the same array comes back.
                buffer = decryptForSend(buffer);

                // The command payload is the key-number byte followed by the 24 enciphered bytes,
                // 25 in all, which fits in a single transceive frame.
                byte[] package = new byte[buffer.Length + 1];
                package[0] = (byte)response.KeyIndex;
                Array.Copy(buffer, 0, package, 1, buffer.Length);

                uid = _bTag.Tag.GetId();
                onLog(LogLevel.Informational, BitConverter.ToString(uid).Replace("-", string.Empty), callsite);

                // A 100 ms pause before sending; the check below then aborts with an exception,
                // reported as an I/O error, if _bTag has become null or another object in the
                // meantime.
                System.Threading.Thread.Sleep(100);

                if (_bTag == null || _bTag != mf)
                {
                    throw new Exception("another tag");
                }

                // write key to card
                if (transceive(mf, DesfireCmd.DF_CHANGE_KEY, package)[0] != DesfireStatus.DF_OPERATION_OK)
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }
                response.Result = RfidResult.OperationSucceeded;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedIOError;
                destroyTag();
            }
        }


        /// <summary>
        /// Sends DF_COMMIT_TRANSACTION with an empty payload; it is the counterpart of Rollback for
        /// files created with supportsTransactions.
        /// </summary>
        public RfidResult Commit()
        {
            using (var response = new RfidSimpleResult())
            {
                response.Action = commit;

                executeSynchronizedProducerConsumerItem(response);
                return response.Result;
            }
        }


        private void commit(SynchronizedProducerConsumerItem rr)
        {
            string callsite = "commit()";
            var response = rr as RfidSimpleResult;
            if (response == null)
            {
                return;
            }

            if (_bTag == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            IsoDep mf = null;
            try
            {
                mf = (IsoDep)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            // The elapsed time is logged after success or an exception, but a non-OK status
            // returns early and skips the log.
            Stopwatch sw = Stopwatch.StartNew();

            try
            {
                if (transceive(mf, DesfireCmd.DF_COMMIT_TRANSACTION, new byte[] { })[0] != DesfireStatus.DF_OPERATION_OK)
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }
                response.Result = RfidResult.OperationSucceeded;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                destroyTag();
                response.Result = RfidResult.OperationFailedIOError;
            }
            sw.Stop();

            onLog(LogLevel.Informational, String.Format("{0}ms", sw.ElapsedMilliseconds), callsite);
        }


        /// <summary>
        /// Sends DF_ABORT_TRANSACTION with an empty payload, the counterpart of Commit; only the
        /// card's status decides the result.
        /// </summary>
        public RfidResult Rollback()
        {
            using (var response = new RfidSimpleResult())
            {
                response.Action = rollback;

                executeSynchronizedProducerConsumerItem(response);
                return response.Result;
            }
        }


        private void rollback(SynchronizedProducerConsumerItem rr)
        {
            string callsite = "rollback()";
            var response = rr as RfidSimpleResult;
            if (response == null)
            {
                return;
            }

            if (_bTag == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            IsoDep mf = null;
            try
            {
                mf = (IsoDep)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            try
            {
                if (transceive(mf, DesfireCmd.DF_ABORT_TRANSACTION, new byte[] { })[0] != DesfireStatus.DF_OPERATION_OK)
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }
                response.Result = RfidResult.OperationSucceeded;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, callsite);
                destroyTag();
                response.Result = RfidResult.OperationFailedIOError;
            }
        }

        /// <summary>
        /// This command clears the complete PICC: All applications and files are deleted and all memory is released for future 
        /// application files .pg.38
        /// </summary>
        /// <returns></returns>
        public RfidResult Format()
        {
            using (var response = new RfidSimpleResult())
            {
                response.Action = format;

                executeSynchronizedProducerConsumerItem(response);
                return response.Result;
            }
        }


        /// <summary>
        /// Sends DF_FORMAT_PICC with an empty payload; whether the card allows it depends on its
        /// current authentication, and any non-OK status becomes an I/O error.
        /// </summary>
        private void format(SynchronizedProducerConsumerItem rr)
        {
            string callsite = "format()";
            var response = rr as RfidSimpleResult;
            if (response == null)
            {
                return;
            }

            if (_bTag == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            IsoDep mf = null;
            try
            {
                mf = (IsoDep)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            try
            {
               if(transceive(mf, DesfireCmd.DF_FORMAT_PICC, new byte[] { })[0] != DesfireStatus.DF_OPERATION_OK)
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }
                response.Result = RfidResult.OperationSucceeded;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, callsite);
                destroyTag();
                response.Result = RfidResult.OperationFailedIOError;
            }
        }
        #endregion

        #region Mifare Desfire - Application

        /// <summary>
        /// appIds is an empty array, not null, when no tag is present or the worker fails; the
        /// worker replaces it only on success.
        /// </summary>
        public RfidResult GetApplicationIds(out int[] appIds)
        {
            appIds = new int[] { };

            if (_bTag == null)
            {
                return RfidResult.OperationFailedNoTag;
            }

            using (var response = new GetApplicationIdsResult())
            {
                response.Action = getApplicationIds;
                response.AppIds = appIds;

                executeSynchronizedProducerConsumerItem(response);
                appIds = response.AppIds;
                return response.Result;
            }
        }


        /// <summary>
        /// Collects the 3-byte application IDs from the first reply and from every additional frame
        /// the card announces.
        /// </summary>
        private void getApplicationIds(SynchronizedProducerConsumerItem rr)
        {
            string callsite = "getApplicationIds()";
            var response = rr as GetApplicationIdsResult;
            if (response == null)
            {
                return;
            }

            response.Result = default(RfidResult);

            IsoDep mf = null;
            try
            {
                mf = (IsoDep)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            try
            {
                var appIds = new List<int>();

                var buf = transceive(mf, DesfireCmd.DF_GET_APPLICATION_IDS, new byte[] { });
                if (buf[0] != DesfireStatus.DF_ADDITIONAL_FRAME && buf[0] != DesfireStatus.DF_OPERATION_OK)
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }

                // Each ID takes 3 bytes after the status byte, low byte first, widened with a zero
                // high byte: 01 02 03 becomes 0x030201. A reply whose data length is not a
                // multiple of 3 indexes past its end and ends in the catch.
                for (int i = 1; i < buf.Length; i += 3)
                {
                    byte[] temp = new byte[] { buf[i], buf[i + 1], buf[i + 2], 0 };
                    appIds.Add(BitConverter.ToInt32(temp, 0));
                }

                // Continuation frames are fetched with the raw platform Transceive and the single
                // additional-frame command byte until the status turns OK.
                while (buf[0] == DesfireStatus.DF_ADDITIONAL_FRAME)
                {
                    buf = mf.Transceive(new byte[] { (byte)DesfireCmd.DF_ADDITIONAL_FRAME });
                    if (buf[0] != DesfireStatus.DF_ADDITIONAL_FRAME && buf[0] != DesfireStatus.DF_OPERATION_OK)
                    {
                        response.Result = RfidResult.OperationFailedIOError;
                        return;
                    }

                    for (int i = 1; i < buf.Length; i += 3)
                    {
                        byte[] temp = new byte[] { buf[i], buf[i + 1], buf[i + 2], 0 };
                        appIds.Add(BitConverter.ToInt32(temp, 0));
                    }
                }

                response.AppIds = appIds.ToArray();
                response.Result = RfidResult.OperationSucceeded;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, callsite);
                destroyTag();
                response.Result = RfidResult.OperationFailedIOError;
            }
        }


        /// <summary>
        /// Switching applications clears the session key, so authenticate has to be repeated after
        /// each select before key changes or file reads and writes.
        /// </summary>
        public RfidResult SelectApplication(int appId)
        {
            using (var response = new RfidAppResult())
            {
                response.AppId = appId;
                response.Action = selectApplication;

                executeSynchronizedProducerConsumerItem(response);
                return response.Result;
            }
        }


        private void selectApplication(SynchronizedProducerConsumerItem rr)
        {
            string callsite = "selectApplication()";
            var response = rr as RfidAppResult;
            if (response == null)
            {
                return;
            }

            response.Result = default(RfidResult);
            // Zero-fills _sessionkey in place; its length stays as it was.
            Array.Clear(_sessionkey, 0, _sessionkey.Length);

            IsoDep mf = null;
            try
            {
                mf = (IsoDep)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            try
            {
                // message appId 3Bytes
                byte[] buf = BitConverter.GetBytes(response.AppId);
                // BitConverter yields 4 bytes in host order; keeping the first three leaves the
                // low 24 bits low byte first on a little-endian host, e.g. 0x123456 becomes 56 34
                // 12.
                Array.Resize(ref buf, 3);
                if (transceive(mf, DesfireCmd.DF_SELECT_APPLICATION, buf)[0] != DesfireStatus.DF_OPERATION_OK)
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }
                response.Result = RfidResult.OperationSucceeded;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, callsite);
                destroyTag();
                response.Result = RfidResult.OperationFailedIOError;
            }
        }


        public RfidResult CreateApplication(int appId, int keyCount)
        {
            // The default flags value 0x0F is passed through unchanged as the settings byte of the
            // create command.
            return CreateApplication(appId, keyCount, 0x0F);
        }


        public RfidResult CreateApplication(int appId, int keyCount, byte flags)
        {
            using (var response = new CreateApplicationResult())
            {
                response.Action = createApplication;
                response.AppId = appId;
                response.KeyCount = keyCount;
                response.Flags = flags;

                executeSynchronizedProducerConsumerItem(response);
                return response.Result;
            }
        }


        private void createApplication(SynchronizedProducerConsumerItem rr)
        {
            string callsite = "createApplication()";
            var response = rr as CreateApplicationResult;
            if (response == null)
            {
                return;
            }

            response.Result = default(RfidResult);
            onLog(LogLevel.Debug, string.Format("appid = {0}", response.AppId), callsite);

            if (_bTag == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            IsoDep mf = null;
            try
            {
                mf = (IsoDep)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            try
            {
                // Only the low three bytes of the ID go out. The frame is command, 3 ID bytes,
                // flags, key count cast to byte, sent with the raw platform Transceive rather than
                // the chunking helper.
                byte[] appidbuffer = BitConverter.GetBytes(response.AppId);

                if (mf.Transceive(new byte[] { (byte)DesfireCmd.DF_CREATE_APPLICATION, appidbuffer[0], appidbuffer[1], appidbuffer[2], response.Flags, (byte)response.KeyCount })[0] != DesfireStatus.DF_OPERATION_OK)
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }
                response.Result = RfidResult.OperationSucceeded;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, callsite);
                destroyTag();
                response.Result = RfidResult.OperationFailedIOError;
            }
        }


        public RfidResult DeleteApplication(int appId)
        {
            using (var response = new RfidAppResult())
            {
                response.Action = deleteApplication;
                response.AppId = appId;

                executeSynchronizedProducerConsumerItem(response);
                return response.Result;
            }
        }


        private void deleteApplication(SynchronizedProducerConsumerItem rr)
        {

            string callsite = "deleteApplication()";
            var response = rr as RfidAppResult;
            if (response == null)
            {
                return;
            }

            onLog(LogLevel.Debug, string.Format("appid = {0}", response.AppId), callsite);

            if (_bTag == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            IsoDep mf = null;
            try
            {
                mf = (IsoDep)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            try
            {
                // message appId 3Bytes
                byte[] buf = BitConverter.GetBytes(response.AppId);
                // Same 3-byte ID encoding as selectApplication.
                Array.Resize(ref buf, 3);
                if (transceive(mf, DesfireCmd.DF_DELETE_APPLICATION, buf)[0] != DesfireStatus.DF_OPERATION_OK)
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }
                response.Result = RfidResult.OperationSucceeded;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, callsite);
                destroyTag();
                response.Result = RfidResult.OperationFailedIOError;
            }
        }


        #endregion

        #region Mifare Desfire - File

        /// <summary>
        /// Each key argument is a key number stored in one 4-bit field of the access rights, so
        /// values above 15 spill into the neighbouring field; supportsTransactions selects a backup
        /// data file instead of a standard one.
        /// </summary>
        public RfidResult CreateFile(int fileid, int size, int keyWrite, int keyRead, int keyReadWrite, int keyChange, bool supportsTransactions)
        {
            using (var response = new CreateFileResult())
            {
                response.Action = createFile;
                response.FileID = fileid;
                response.Size = size;
                response.KeyWrite = keyWrite;
                response.KeyRead = keyRead;
                response.KeyReadWrite = keyReadWrite;
                response.KeyChange = keyChange;
                response.IsBackupedFile = supportsTransactions;

                executeSynchronizedProducerConsumerItem(response);
                return response.Result;
            }
        }


        private void createFile(SynchronizedProducerConsumerItem rr)
        {
            string callsite = "createFile()";
            var response = rr as CreateFileResult;
            if (response == null)
            {
                return;
            }

            if (_bTag == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            IsoDep mf = null;
            try
            {
                mf = (IsoDep)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            try
            {
                // The size goes out as its low three bytes in BitConverter order, so sizes up to
                // 0xFFFFFF bytes can be expressed.
                byte[] sizebuffer = BitConverter.GetBytes(response.Size);
                byte[] accessrights = accessRightsToByteArray(response.KeyRead, response.KeyWrite, response.KeyReadWrite, response.KeyChange);

                // Creation attributes: file number, the fixed settings byte 0x03, two access-right
                // bytes, three size bytes; readFile later insists on that same 0x03 in the file
                // settings.
                byte[] attributes = new byte[] { (byte)response.FileID, 0x03, accessrights[0], accessrights[1], sizebuffer[0], sizebuffer[1], sizebuffer[2] };

                byte[] buffer;
                if (response.IsBackupedFile)
                {
                    buffer = transceive(mf, DesfireCmd.DF_CREATE_BACKUP_DATA_FILE, attributes);
                }
                else
                {
                    buffer = transceive(mf, DesfireCmd.DF_CREATE_STD_DATA_FILE, attributes);
                }
                if (buffer[0] != DesfireStatus.DF_OPERATION_OK)
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }

                response.Result = RfidResult.OperationSucceeded;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, callsite);
                destroyTag();
                response.Result = RfidResult.OperationFailedIOError;
            }
        }

        public RfidResult DeleteFile(int fileId)
        {
            using (var response = new RfidFileResult())
            {
                response.Action = deleteFile;
                response.FileID = fileId;

                executeSynchronizedProducerConsumerItem(response);
                return response.Result;
            }
        }


        private void deleteFile(SynchronizedProducerConsumerItem rr)
        {
            string callsite = "deleteFile()";

            var response = rr as RfidFileResult;
            if (response == null)
            {
                return;
            }

            if (_bTag == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            IsoDep mf = null;
            try
            {
                mf = (IsoDep)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            try
            {
                if (transceive(mf, DesfireCmd.DF_DELETE_FILE, new byte[] { (byte)response.FileID })[0] != DesfireStatus.DF_OPERATION_OK)
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }

                response.Result = RfidResult.OperationSucceeded;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, callsite);
                destroyTag();
                response.Result = RfidResult.OperationFailedIOError;
            }
        }

        /// <summary>
        /// fileIds is an empty array, not null, when no tag is present or the worker fails.
        /// </summary>
        public RfidResult GetFileIds(out int[] fileIds)
        {
            fileIds = new int[] { };
            if (_bTag == null)
            {
                return RfidResult.OperationFailedNoTag;
            }

            using (var response = new GetFileIdsResult())
            {
                response.Action = getFileIds;

                executeSynchronizedProducerConsumerItem(response);
                fileIds = response.FileIds;
                return response.Result;
            }
        }


        private void getFileIds(SynchronizedProducerConsumerItem rr)
        {
            string callsite = "getFileIds()";

            var response = rr as GetFileIdsResult;
            if (response == null)
            {
                return;
            }

            response.FileIds = new int[] { };

            if (_bTag == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            IsoDep mf = null;
            try
            {
                mf = (IsoDep)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            try
            {
                var ids = new List<int>();

                byte[] buffer = transceive(mf, DesfireCmd.DF_GET_FILE_IDS, new byte[] { });
                onLog(LogLevel.Debug, BitConverter.ToString(buffer), callsite);
                if (buffer[0] != DesfireStatus.DF_ADDITIONAL_FRAME && buffer[0] != DesfireStatus.DF_OPERATION_OK)
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }

                // Each byte after the status byte is one file number, widened to int; continuation
                // frames are handled the same way below.
                for (int i = 1; i < buffer.Length; i++)
                {
                    ids.Add(buffer[i]);
                }
                while (buffer[0] == DesfireStatus.DF_ADDITIONAL_FRAME)
                {
                    buffer = mf.Transceive(new byte[] { (byte)DesfireCmd.DF_ADDITIONAL_FRAME });
                    onLog(LogLevel.Debug, BitConverter.ToString(buffer), callsite);
                    if (buffer[0] != DesfireStatus.DF_ADDITIONAL_FRAME && buffer[0] != DesfireStatus.DF_OPERATION_OK)
                    {
                        response.Result = RfidResult.OperationFailedIOError;
                        return;
                    }
                    for (int i = 1; i < buffer.Length; i++)
                    {
                        ids.Add(buffer[i]);
                    }
                }

                response.FileIds = ids.ToArray();
                response.Result = RfidResult.OperationSucceeded;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, callsite);
                destroyTag();
                response.Result = RfidResult.OperationFailedIOError;
            }
        }

        /// <summary>
        /// size is 0 on every failure, since the worker resets it before any check.
        /// </summary>
        public RfidResult GetFileSize(int fileId, out int size)
        {
            using (var response = new GetFileSizeResult())
            {
                response.Action = getFileSize;
                response.FileID = fileId;

                executeSynchronizedProducerConsumerItem(response);
                size = response.Size;
                return response.Result;
            }
        }


        private void getFileSize(SynchronizedProducerConsumerItem rr)
        {

            string callsite = "getFileSize()";
            var response = rr as GetFileSizeResult;
            if (response == null)
            {
                return;
            }

            response.Size = 0;

            if (_bTag == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            IsoDep mf = null;
            try
            {
                mf = (IsoDep)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            try
            {
                byte[] buffer = transceive(mf, DesfireCmd.DF_GET_FILE_SETTINGS, new byte[] { (byte)response.FileID });
                if (buffer[0] != DesfireStatus.DF_OPERATION_OK)
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }

                byte[] len;
                // buffer[1] is the file type; only standard and backup data files are handled,
                // with the size at bytes 5..7 read as a 24-bit little-endian number, e.g. 20 00 00
                // gives 32. Other types throw NotSupportedException, which the catch reports as an
                // I/O error.
                switch (buffer[1])
                {
                    case DesfireFileTypes.DF_STANDARD_DATA_FILE:
                    case DesfireFileTypes.DF_BACKUP_DATA_FILE:
                        len = new byte[] { buffer[5], buffer[6], buffer[7], 0x00 };
                        response.Size = BitConverter.ToInt32(len, 0);
                        break;
                    default:
                        throw new NotSupportedException();
                }

                response.Result = RfidResult.OperationSucceeded;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, callsite);
                destroyTag();
                response.Result = RfidResult.OperationFailedIOError;
            }
        }


        public RfidResult ReadFile(int fileId, out byte[] buf)
        {
            using (var response = new ReadFileResult())
            {
                response.Action = readFile;
                response.FileID = fileId;

                executeSynchronizedProducerConsumerItem(response);
                buf = response.Data;
                return response.Result;
            }
        }


        /// <summary>
        /// Reads a whole data file with one ReadData command and checks it against the session key:
        /// the reply is deciphered, its CRC and 0x80 marker verified, and the data trimmed to the
        /// file size from the settings. A prior authenticate in the selected application is needed.
        /// </summary>
        private void readFile(SynchronizedProducerConsumerItem rr)
        {
            string callsite = "readFile()";

            var response = rr as ReadFileResult;
            if (response == null)
            {
                return;
            }

            response.Data = new byte[0];

            if (_bTag == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            IsoDep mf = null;
            try
            {
                mf = (IsoDep)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            try
            {
                byte[] buffer = transceive(mf, DesfireCmd.DF_GET_FILE_SETTINGS, new byte[] { (byte)response.FileID });
                int size = 0;
                if (buffer[0] != DesfireStatus.DF_OPERATION_OK)
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }
                byte[] len;
                switch (buffer[1])
                {
                    case DesfireFileTypes.DF_STANDARD_DATA_FILE:
                    case DesfireFileTypes.DF_BACKUP_DATA_FILE: len = new byte[] { buffer[5], buffer[6], buffer[7], 0x00 };
                        size = BitConverter.ToInt32(len, 0);
                        break;
                    default:
                        throw new NotSupportedException();
                }
                // Any other value in settings byte 2 is refused before reading; it has to match
                // the 0x03 that createFile writes.
                if (buffer[2] != 0x03)
                {
                        throw new NotSupportedException();
                }
                // Offset and length are three zero bytes each; the reply is then checked against
                // the full file size taken from the settings.
                buffer = transceive(mf, DesfireCmd.DF_READ_DATA, new byte[] { (byte)response.FileID, 0, 0, 0, 0, 0, 0 });
                if (buffer[0] != DesfireStatus.DF_ADDITIONAL_FRAME && buffer[0] != DesfireStatus.DF_OPERATION_OK)
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }
                // The enciphered data after the status byte must fill whole 8-byte blocks, which
                // the decipher below requires.
                if ((buffer.Length - 1) % 8 != 0)
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }
                Cipher decipher = null;
                // The session key length picks the cipher: 16 bytes means 3DES, anything else
                // single DES, both in CBC with a zero IV, deciphering the whole reply in one call.
                if (_sessionkey.Length == 16)
                {
                    decipher = Cipher.GetInstance("DESede/CBC/NoPadding", "BC");
                    decipher.Init(CipherMode.DecryptMode, new SecretKeySpec(_sessionkey, "DESede"), new IvParameterSpec(new byte[8]));
                }
                else
                {
                    decipher = Cipher.GetInstance("DES/CBC/NoPadding", "BC");
                    decipher.Init(CipherMode.DecryptMode, new SecretKeySpec(_sessionkey, "DES"), new IvParameterSpec(new byte[8]));
                }
                byte[] decBuffer = decipher.DoFinal(buffer, 1, buffer.Length - 1);
                //crcbuffer = [size*[1B]]0x80[crc16[2B]] - to calculate crc size = 2 + 1, crc = 2
                var crcbuffer = crc16(decBuffer, size);
                // Layout for a 10-byte file: data at 0..9, CRC at 10..11, marker 0x80 at 12 and 3
                // padding bytes, 16 in all; the CRC is recomputed over bytes 0..9 and compared
                // with 10..11.
                if (!compareArrayPart<byte>(crcbuffer, 0, decBuffer, size, crcbuffer.Length))
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }
                // A deciphered block shorter than size + 3 bytes makes this index throw, which the
                // catch reports as an I/O error.
                if (decBuffer[size + 2] != 0x80)
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }
                // Drops CRC, marker and padding so Data is exactly the file's size.
                Array.Resize<byte>(ref decBuffer, size);

                response.Data = decBuffer;
                response.Result = RfidResult.OperationSucceeded;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, callsite);
                destroyTag();
                response.Result = RfidResult.OperationFailedIOError;
            }
        }

        public RfidResult WriteFile(int fileId, byte[] filedata)
        {
            // Writes from offset 0 of the file.
            return WriteFile(fileId, 0, filedata);
        }


        public RfidResult WriteFile(int fileId, int offset, byte[] data)
        {
            using (var response = new WriteFileResult())
            {
                response.Action = writeFile;
                response.FileID = fileId;
                response.Data = data;
                response.Offset = offset;

                executeSynchronizedProducerConsumerItem(response);
                return response.Result;
            }
        }


        /// <summary>
        /// Appends a CRC to the data, pads to whole 8-byte blocks, enciphers with the session key
        /// and sends the result behind the file number, offset and plain length. A prior
        /// authenticate is needed so the card can decipher it.
        /// </summary>
        private void writeFile(SynchronizedProducerConsumerItem rr)
        {
            string callsite = "writeFile()";

            var response = rr as WriteFileResult;
            if (response == null)
            {
                return;
            }

            if (_bTag == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            IsoDep mf = null;
            try
            {
                mf = (IsoDep)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            try
            {

                var uid = _bTag.Tag.GetId();
                onLog(LogLevel.Informational, BitConverter.ToString(uid).Replace("-", string.Empty), callsite);


                // add crc
                byte[] offsetbuffer = BitConverter.GetBytes(response.Offset);
                // Offset and length use the low three bytes of their BitConverter output; a null
                // Data throws on its Length here and ends up as an I/O error.
                byte[] sizebuffer = BitConverter.GetBytes(response.Data.Length);
                byte[] crcbuffer = crc16(response.Data, response.Data.Length);

                // Padding example: 10 data bytes plus 2 CRC bytes give 12, 12 % 8 = 4, so 8 - 4 =
                // 4 zero bytes follow for 16 in all; 6 data bytes give exactly 8 and no padding.
                int rest = (response.Data.Length + crcbuffer.Length) % 8;
                if (rest > 0)
                {
                    rest = 8 - rest;
                }

                byte[] nbuffer = new byte[response.Data.Length + crcbuffer.Length + rest];
                Array.Copy(response.Data, nbuffer, response.Data.Length);
                Array.Copy(crcbuffer, 0, nbuffer, response.Data.Length, crcbuffer.Length);

                // encrypt 
                byte[] encbuffer = decryptForSend(nbuffer);

                // The length field carries the plain data length, not the padded one.
                byte[] attributes = new byte[] { (byte)response.FileID, offsetbuffer[0], offsetbuffer[1], offsetbuffer[2], sizebuffer[0], sizebuffer[1], sizebuffer[2] };

                // Payloads longer than 59 bytes are split by transceive into additional frames;
                // only the status of the last reply is checked here.
                if (transceive(mf, DesfireCmd.DF_WRITE_DATA, concate(attributes, encbuffer))[0] != DesfireStatus.DF_OPERATION_OK)
                {
                    response.Result = RfidResult.OperationFailedIOError;
                    return;
                }
                response.Result = RfidResult.OperationSucceeded;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, callsite);
                destroyTag();
                response.Result = RfidResult.OperationFailedIOError;
            }
        }

        /// <summary>
        /// Enciphers a buffer for the card in place, 8 bytes at a time: each block is XORed with
        /// the previous output block, starting from zeros, and passed through the session-key
        /// cipher in decrypt mode. Because every DoFinal restarts from the zero IV, the chaining is
        /// done here by hand. buffer.Length must be a multiple of 8, or the final Array.Copy
        /// throws; the same array is returned.
        /// </summary>
        private byte[] decryptForSend(byte[] buffer)
        {
            Cipher decipher = null;
            // Here an 8-byte key selects DES and any other length 3DES, while readFile tests for
            // 16; both agree for the 8- and 16-byte keys that authenticate produces.
            if (_sessionkey.Length == 8)
            {
                decipher = Cipher.GetInstance("DES/CBC/NoPadding", "BC");
                decipher.Init(CipherMode.DecryptMode, new SecretKeySpec(_sessionkey, "DES"), new IvParameterSpec(new byte[8]));
            }
            else
            {
                decipher = Cipher.GetInstance("DESede/CBC/NoPadding", "BC");
                decipher.Init(CipherMode.DecryptMode, new SecretKeySpec(_sessionkey, "DESede"), new IvParameterSpec(new byte[8]));
            }
            byte[] previous = new byte[8];
            byte[] buf = new byte[8];
            for (int i = 0; i < buffer.Length; i += 8)
            {
                Array.Copy(buffer, i, buf, 0, buf.Length);
                buf = xorBytes(previous, buf);
                previous = decipher.DoFinal(buf);
                Array.Copy(previous, 0, buffer, i, previous.Length);
            }
            return buffer;
        }

        /// <summary>
        /// Packs four 4-bit key numbers into 16 bits as read&lt;&lt;12 | write&lt;&lt;8 |
        /// readwrite&lt;&lt;4 | change, so 1, 2, 3, 4 gives 0x1234. createFile takes the first two
        /// of the four BitConverter bytes, 34 12 on a little-endian host. Each value is cast to
        /// byte before shifting, so only values 0..15 stay inside their own nibble.
        /// </summary>
        private byte[] accessRightsToByteArray(int key_read_access, int key_write_access, int key_rw_access, int key_change_acc_bits)
        {
            return BitConverter.GetBytes(0x0000 | (byte)key_read_access << 12
                                    | (byte)key_write_access << 8
                                    | (byte)key_rw_access << 4
                                    | (byte)key_change_acc_bits);
        }

        /// <summary>
        /// Returns a new array holding data1 followed by data2; neither input may be null.
        /// </summary>
        private byte[] concate(byte[] data1, byte[] data2)
        {
            byte[] buffer = new byte[data1.Length + data2.Length];
            Array.Copy(data1, 0, buffer, 0, data1.Length);
            Array.Copy(data2, 0, buffer, data1.Length, data2.Length);
            return buffer;
        }
        /// <summary>
        /// Compares length elements starting at offset1 and offset2. Running past the end of either
        /// array yields false instead of throwing, length 0 yields true, and two null arrays count
        /// as equal regardless of the offsets.
        /// </summary>
        private bool compareArrayPart<T>(T[] array1, int offset1, T[] array2, int offset2, int length)
        {
            if (array1 == null && array2 == null)
            {
                return true;
            }
            else if (array1 == null || array2 == null)
            {
                return false;
            }
            else
            {
                EqualityComparer<T> comparer = EqualityComparer<T>.Default;
                for (int i = 0; i < length; i++)
                {
                    if (i + offset1 >= array1.Length || i + offset2 >= array2.Length)
                    {
                        return false;
                    }

                    if (!comparer.Equals(array1[i + offset1], array2[i + offset2]))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        //crc16 for buffer with len
        private byte[] crc16(byte[] buffer, int len)
        {
            // Folds each of the first len bytes into a 16-bit register seeded with 0x6363 using
            // shifts and XORs, and returns the register as the 2 bytes from BitConverter. len must
            // not exceed buffer.Length. The Int16 casts keep 16 bits, and the & 0xFF and & 0x0F
            // masks stop the sign extension of a negative register from leaking into the result.
            Int16 wCrc = 0x6363;

            for (int i = 0; i < len; i++)
            {
                Int16 byt = (Int16)(buffer[i] ^ wCrc);
                byt = (Int16)((byt ^ (byt << 4)) & 0xFF);
                wCrc = (Int16)(((wCrc >> 8) & 0xFF) ^ (byt << 8) ^ (byt << 3) ^ ((byt >> 4) & 0x0F));
            }

            // lo-hi
            return BitConverter.GetBytes(wCrc);

        }
        /// <summary>
        /// The result takes its length from buffer2, and buffer1 must be at least that long; 0F F0
        /// XOR FF FF gives F0 0F.
        /// </summary>
        private byte[] xorBytes(byte[] buffer1, byte[] buffer2)
        {
            byte[] keydata = new byte[buffer2.Length];
            for (int i = 0; i < buffer2.Length; i++)
            {
                keydata[i] = (byte)(buffer1[i] ^ buffer2[i]);
            }
            return keydata;
        }
        /// <summary>
        /// Cyclic shift by one byte toward index 0: 01 02 03 becomes 02 03 01. An empty array
        /// throws at the first index.
        /// </summary>
        private byte[] rotateLeft(byte[] data)
        {
            byte[] ret = new byte[data.Length];
            ret[data.Length - 1] = data[0];
            for (int i = 1; i < data.Length; i++)
            {
                ret[i - 1] = data[i];
            }
            return ret;
        }

        /// <summary>
        /// Inverse of rotateLeft: 01 02 03 becomes 03 01 02.
        /// </summary>
        private byte[] rotateRight(byte[] data)
        {
            byte[] ret = new byte[data.Length];
            ret[0] = data[data.Length - 1];
            for (int i = 1; i < ret.Length; i++)
            {
                ret[i] = data[i - 1];
            }
            return ret;
        }

        /// <summary>
        /// Sends a card command whose payload may exceed one frame: the payload goes out in chunks
        /// of up to 59 bytes behind a one-byte command, the first chunk with cmd and each further
        /// chunk with DF_ADDITIONAL_FRAME. Only the reply to the last frame is returned, and
        /// replies to earlier frames are not examined. An error status is logged but still returned
        /// normally, so callers inspect rec[0].
        /// </summary>
        private byte[] transceive(IsoDep mf, DesfireCmd cmd, byte[] message)
        {
            int maxTransceiceLength = 59;
            byte[] msg = new byte[maxTransceiceLength + 1];
            byte[] rec = null;

            DesfireCmd localCmd = cmd;
            int lastPos = 0;
            do
            {
                msg[0] = (byte)localCmd;
                // Example: a 70-byte payload sends cmd plus bytes 0..58 (60 bytes), then the
                // buffer shrinks to 12 for DF_ADDITIONAL_FRAME plus bytes 59..69. An empty payload
                // shrinks it to 1 and sends the command byte alone, once.
                if (message.Length - lastPos < maxTransceiceLength)
                {
                    Array.Resize(ref msg, message.Length - lastPos + 1);
                }
                Array.Copy(message, lastPos, msg, 1, msg.Length - 1);
                try
                {
                    rec = mf.Transceive(msg);
                }
                catch (TagLostException ex)
                {
                    // A lost tag is logged with its stack trace and rethrown; the calling worker's
                    // catch turns it into an I/O error.
                    this.onLog(LogLevel.Critical, ex.Message, "transceive()");
                    this.onLog(LogLevel.Critical, ex.StackTrace, "transceive()");
                    throw;
                }
                catch (Exception)
                {
                    throw;
                }
                if (rec[0] != DesfireStatus.DF_ADDITIONAL_FRAME && rec[0] != DesfireStatus.DF_OPERATION_OK)
                {
                    this.onLog(LogLevel.Error, String.Format("Message: {0:X} Staus: {1:X} {2} len: {3}", cmd, rec[0], DesfireStatus.ToString(rec[0]), rec.Length), "transceive()");
                }
                lastPos += maxTransceiceLength;
                localCmd = DesfireCmd.DF_ADDITIONAL_FRAME;
            } while (lastPos < message.Length);


            return rec;
        }
        #endregion

        #region Mifare Ultralight

        /// <summary>
        /// User data on the probed tags starts at page 4; clearData and MemorySize count from here.
        /// </summary>
        public byte FirstDataPage
        {
            get
            {
                return 4;
            }
        }

        /// <summary>
        /// 0 until isNtagConnected accepts a tag; it then holds the last user page and anchors the
        /// configuration pages that enableAuthentication writes, LastDataPage+2 to +5. A later tag
        /// that fails the probe leaves the old value in place.
        /// </summary>
        public byte LastDataPage
        {
            get;
            private set;
        }

        public int MemorySize
        {
            get
            {
                // Pages in the inclusive range times 4 bytes: LastDataPage 39 gives 36 pages or
                // 144 bytes, 129 gives 504 bytes and 225 gives 888 bytes.
                return (LastDataPage - FirstDataPage + 1) * PageSize;
            }
        }

        public byte PageSize
        {
            get { return 4; }
        }

        /// <summary>
        /// need connection
        /// </summary>
        /// <param name="mf"></param>
        /// <returns></returns>
        private bool isNtagConnected(MifareUltralight mf)
        {
            // Probes the connected tag with ULEV1_VERSION and accepts only an 8-byte reply with
            // the expected bytes at 1..3 and a known value at byte 6, from which LastDataPage is
            // set. A transceive exception is logged and counts as a rejection.
            string callsite = "daldelor.HAL.Android.RFID.isNtagConnected()";

            byte[] buffer = null;
            try
            {
                buffer = mf.Transceive(new byte[] { ULEV1_VERSION });
                onLog(LogLevel.Informational, BitConverter.ToString(buffer), callsite);
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
            }

            if ((buffer == null) || (8 != buffer.Length))
            {
                return false;
            }

            if ((buffer[1] != 0x04) || (buffer[2] != 0x04) || (buffer[3] != 0x02))
            {
                return false;
            }

            // Byte 6 selects the end of user memory: 0x0F gives page 39, 0x11 page 129 and 0x13
            // page 225; any other value rejects the tag and leaves LastDataPage unchanged.
            switch (buffer[6])
            {
                case 0x0F:
                    LastDataPage = 39;
                    break;
                case 0x11:
                    LastDataPage = 129;
                    break;
                case 0x13:
                    LastDataPage = 225;
                    break;
                default:
                    return false;
            }

            return true;
        }


        /// <summary>
        /// Password check for a MifareUltralight tag accepted by the probe: key is the 4-byte
        /// password and pack the 2-byte answer the tag is expected to return.
        /// </summary>
        public RfidResult Authenticate(uint key, ushort pack)
        {

            if (_bTag == null)
            {
                return RfidResult.OperationFailedNoTag;
            }

            using (var response = new NTAGAuthenticateResult())
            {
                response.Action = authenticateNTAG;
                response.Key = key;
                response.Pack = pack;

                executeSynchronizedProducerConsumerItem(response);
                return response.Result;
            }
        }


        private void authenticateNTAG(SynchronizedProducerConsumerItem rr)
        {
            string callsite = "daldelor.HAL.Android.RFID.authenticateNTAG()";

            var response = rr as NTAGAuthenticateResult;
            if (response == null)
            {
                return;
            }

            response.Result = default(RfidResult);

            MifareUltralight mf = null;
            try
            {
                mf = (MifareUltralight)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            // Reconnects when the platform object has been closed; a failed connect is reported as
            // no tag rather than as an I/O error.
            if (!mf.IsConnected)
            {
                try
                {
                    mf.Connect();
                    if (!mf.IsConnected)
                    {
                        response.Result = RfidResult.OperationFailedNoTag;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    onLog(LogLevel.Critical, ex.Message, callsite);
                    response.Result = RfidResult.OperationFailedNoTag;
                    return;
                }
            }

            try
            {
                // key and pack are split in BitConverter order, low byte first on a little-endian
                // host. The command is the fixed byte 0x1B followed by the 4 key bytes, and
                // success needs the first two reply bytes to equal pack's, so pack 0x1234 expects
                // 34 12.
                byte[] keybuffer = BitConverter.GetBytes(response.Key);
                byte[] packbuffer = BitConverter.GetBytes(response.Pack);
                var recbuffer = mf.Transceive(new byte[] { 0x1B, keybuffer[0], keybuffer[1], keybuffer[2], keybuffer[3] });
                if ((recbuffer != null) && (recbuffer.Length >= 2) && (recbuffer[0] == packbuffer[0]) && (recbuffer[1] == packbuffer[1]))
                {
                    response.Result = RfidResult.OperationSucceeded;
                    return;
                }

                response.Result = RfidResult.OperationFailedAuthenticate;
                return;
            }
            catch (TagLostException ex)
            {
                this.onLog(LogLevel.Error, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedNoTag;
                // Resetting the event makes the next selectTag wait up to WAIT_FOR_NEW_TAG_TIMEOUT
                // for OnNewTag to deliver a tag again.
                _newTagEvent.Reset();
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Error, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedIOError;
            }
        }


        public RfidResult DisableAuthentication()
        {
            if (_bTag == null)
            {
                return RfidResult.OperationFailedNoTag;
            }

            using (var response = new RfidSimpleResult())
            {
                response.Action = disableAuthentication;

                executeSynchronizedProducerConsumerItem(response);
                return response.Result;
            }
        }


        private void disableAuthentication(SynchronizedProducerConsumerItem rr)
        {
            const string callsite = "disableAuthentication()";

            var response = rr as RfidSimpleResult;
            if (response == null)
            {
                return;
            }

            response.Result = default(RfidResult);

            MifareUltralight mf = null;
            try
            {
                mf = (MifareUltralight)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            if (!mf.IsConnected)
            {
                try
                {
                    mf.Connect();
                    if (!mf.IsConnected)
                    {
                        response.Result = RfidResult.OperationFailedNoTag;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    this.onLog(LogLevel.Critical, ex.Message, callsite);
                    response.Result = RfidResult.OperationFailedNoTag;
                    return;
                }
            }

            response.Result = RfidResult.OperationFailedIOError;
            onLog(LogLevel.Warning, "not implemented", callsite);
            // see https://www.nxp.com/docs/en/application-note/AN11650.pdf

            return;
        }



        /// <summary>
        /// Writes password protection settings into the configuration pages after LastDataPage, so
        /// isNtagConnected has to have accepted this tag first.
        /// </summary>
        public RfidResult EnableAuthentication(uint key, ushort pack)
        {
            if (_bTag == null)
            {
                return RfidResult.OperationFailedNoTag;
            }

            using (var response = new NTAGAuthenticateResult())
            {
                response.Action = enableAuthentication;
                response.Key = key;
                response.Pack = pack;

                executeSynchronizedProducerConsumerItem(response);
                return response.Result;
            }
        }


        private void enableAuthentication(SynchronizedProducerConsumerItem rr)
        {
            const string callsite = "daldelor.HAL.Android.RFID.enableAuthentication()";

            var response = rr as NTAGAuthenticateResult;
            if (response == null)
            {
                return;
            }

            response.Result = default(RfidResult);

            MifareUltralight mf = null;
            try
            {
                mf = (MifareUltralight)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            if (!mf.IsConnected)
            {
                try
                {
                    mf.Connect();
                    if (!mf.IsConnected)
                    {
                        response.Result = RfidResult.OperationFailedNoTag;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    this.onLog(LogLevel.Critical, ex.Message, callsite);
                    response.Result = RfidResult.OperationFailedNoTag;
                    return;
                }
            }

            try
            {
                // AUTH0
                var page = (UInt16)(LastDataPage + 3);
                var buffer = mf.ReadPages(page);
                Array.Resize(ref buffer, PageSize);
                var bitbuffer = new BitArray(buffer);
                // BitArray numbers bits from the least significant bit of byte 0, so index 7 is
                // the top bit of the page's first byte; all other bits of the page are written
                // back as read.
                bitbuffer.Set(7, true);
                bitbuffer.CopyTo(buffer, 0);
                mf.WritePage(page, buffer);

                // PACK
                buffer = new byte[] { (byte)(response.Pack & 0xFF), (byte)((response.Pack & 0xFF00) >> 8), 0x00, 0x00 };
                // The PACK page holds pack's low byte, its high byte and two zero bytes, so 0x1234
                // becomes 34 12 00 00.
                page = (UInt16)(LastDataPage + 5);
                mf.WritePage(page, buffer);

                // Key
                buffer = BitConverter.GetBytes(response.Key);
                // The key page takes the 4 BitConverter bytes of the password as one whole page.
                page = (UInt16)(LastDataPage + 4);
                mf.WritePage(page, buffer);

                // AUTHLIM
                page = (UInt16)(LastDataPage + 2);
                buffer = mf.ReadPages(page);
                Array.Resize(ref buffer, PageSize);
                // Only byte 3 of the read page is cleared; bytes 0..2 go back as they were read.
                buffer[3] = 0;
                mf.WritePage(page, buffer);

                // Pages are written one at a time, so an exception midway leaves the earlier pages
                // already changed while the result reports an I/O error.
                response.Result = RfidResult.OperationSucceeded;
                return;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Error, ex.Message, callsite);
            }
            response.Result = RfidResult.OperationFailedIOError;
        }


        public RfidResult ClearData()
        {
            if (_bTag == null)
            {
                return RfidResult.OperationFailedNoTag;
            }

            using (var response = new RfidSimpleResult())
            {
                response.Action = clearData;

                executeSynchronizedProducerConsumerItem(response);
                return response.Result;
            }
        }


        /// <summary>
        /// Overwrites each user page from FirstDataPage through LastDataPage with zeros, one page
        /// per write; an exception midway leaves earlier pages cleared and reports an I/O error.
        /// </summary>
        private void clearData(SynchronizedProducerConsumerItem rr)
        {

            const string callsite = "daldelor.HAL.Android.RFID.clearData()";
            var response = rr as RfidSimpleResult;

            if (response == null)
            {
                return;
            }

            response.Result = default(RfidResult);

            MifareUltralight mf = null;
            try
            {
                mf = (MifareUltralight)_bTag;
            }
            catch (Exception ex)
            {
                this.onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            if (!mf.IsConnected)
            {
                try
                {
                    mf.Connect();
                    if (!mf.IsConnected)
                    {
                        response.Result = RfidResult.OperationFailedNoTag;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    onLog(LogLevel.Critical, ex.Message, callsite);
                    response.Result = RfidResult.OperationFailedNoTag;
                    return;
                }
            }

            try
            {
                byte[] pagebuffer = new byte[PageSize];

                for (int i = FirstDataPage; i <= LastDataPage; i++)
                {
                    mf.WritePage(i, pagebuffer);
                }
                response.Result = RfidResult.OperationSucceeded;
                return;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Error, ex.Message, callsite);
            }

            response.Result = RfidResult.OperationFailedIOError;
        }


        /// <summary>
        /// data is null when no tag is present; otherwise it is what the worker left, trimmed to
        /// size on success.
        /// </summary>
        public RfidResult ReadData(int startPage, int size, out byte[] data)
        {
            if (_bTag == null)
            {
                data = null;
                return RfidResult.OperationFailedNoTag;
            }

            using (var response = new ReadWriteResult())
            {
                response.Action = readData;
                response.Page = startPage;
                response.Size = size;
                response.Data = null;

                executeSynchronizedProducerConsumerItem(response);

                data = response.Data;
                return response.Result;
            }
        }


        private void readData(SynchronizedProducerConsumerItem rr)
        {

            const string callsite = "daldelor.HAL.Android.RFID.readData()";
            var response = rr as ReadWriteResult;

            if (response == null)
            {
                return;
            }

            response.Result = default(RfidResult);

            MifareUltralight mf = null;
            try
            {
                mf = (MifareUltralight)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            if (!mf.IsConnected)
            {
                try
                {
                    mf.Connect();
                    if (!mf.IsConnected)
                    {
                        response.Result = RfidResult.OperationFailedNoTag;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    this.onLog(LogLevel.Critical, ex.Message, callsite);
                    response.Result = RfidResult.OperationFailedNoTag;
                    return;
                }
            }

            try
            {
                // Size is rounded up to whole pages, then to groups of four pages because each
                // ReadPages returns four: size 10 gives 3 pages, rounded to 4, one read of 16
                // bytes; size 20 gives 5 pages, rounded to 8, with reads at startPage and
                // startPage+4.
                int pages = response.Size / PageSize + (((response.Size % PageSize) > 0) ? 1 : 0);
                pages = (pages / 4 + ((pages % 4) > 0 ? 1 : 0)) * 4;
                response.Data = new byte[pages * PageSize];
                onLog(LogLevel.Debug, string.Format("pages = {0} = {1} bytes (size = {2})", pages, pages * PageSize, response.Size), callsite);
                for (int i = response.Page; i < response.Page + pages; i += 4)
                {
                    var pagebuffer = mf.ReadPages(i);
                    onLog(LogLevel.Debug, BitConverter.ToString(pagebuffer), callsite);
                    // Each read's 16 bytes land at the offset of its first page relative to
                    // startPage, so the buffer fills without gaps.
                    Array.Copy(pagebuffer, 0, response.Data, (i - response.Page) * PageSize, 4 * PageSize);
                }

                if (response.Data != null)
                {
                    if (response.Size != response.Data.Length)
                    {
                        // Trims the rounded-up buffer back to the requested size, e.g. from 16
                        // bytes down to 10.
                        Array.Resize<byte>(ref response.Data, response.Size);
                    }
                    response.Result = RfidResult.OperationSucceeded;
                }
                else
                {
                    response.Result = RfidResult.OperationFailedAuthenticate;
                }

                return;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Error, ex.Message, callsite);
                onLog(LogLevel.Error, ex.StackTrace, callsite);
            }

            response.Result = RfidResult.OperationFailedIOError;
        }


        /// <summary>
        /// Writes data starting at startPage; the caller's array is not modified, because the
        /// padding in the worker works on a resized copy.
        /// </summary>
        public RfidResult WriteData(int startPage, byte[] data)
        {
            if (_bTag == null)
            {
                return RfidResult.OperationFailedNoTag;
            }

            using (var response = new ReadWriteResult())
            {
                response.Action = writeData;
                response.Data = data;
                response.Page = startPage;

                executeSynchronizedProducerConsumerItem(response);

                data = response.Data;
                return response.Result;
            }
        }


        private void writeData(SynchronizedProducerConsumerItem rr)
        {

            const string callsite = "daldelor.HAL.Android.RFID.writeData()";
            var response = rr as ReadWriteResult;
            if (response == null)
            {
                return;
            }

            response.Result = default(RfidResult);

            MifareUltralight mf = null;
            try
            {
                mf = (MifareUltralight)_bTag;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Critical, ex.Message, callsite);
                response.Result = RfidResult.OperationFailedCriticalError;
                return;
            }

            if (mf == null)
            {
                response.Result = RfidResult.OperationFailedNoTag;
                return;
            }

            if (!mf.IsConnected)
            {
                try
                {
                    mf.Connect();
                    if (!mf.IsConnected)
                    {
                        response.Result = RfidResult.OperationFailedNoTag;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    this.onLog(LogLevel.Critical, ex.Message, callsite);
                    response.Result = RfidResult.OperationFailedNoTag;
                    return;
                }
            }

            try
            {
                // Pads with zeros to whole 4-byte pages: 6 bytes become 8 and are written as two
                // pages, startPage and startPage+1.
                int length = response.Data.Length % PageSize;
                if (length != 0)
                {
                    Array.Resize<byte>(ref response.Data, response.Data.Length + PageSize - length);
                }

                var pages = response.Data.Length / PageSize;

                byte[] pagebuffer = new byte[PageSize];
                for (int i = 0; i < pages; i++)
                {
                    Array.Copy(response.Data, i * PageSize, pagebuffer, 0, PageSize);
                    // Pages are written in order one at a time, so a failure leaves the pages
                    // before it written.
                    mf.WritePage(i + response.Page, pagebuffer);
                }

                response.Result = RfidResult.OperationSucceeded;
                return;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Error, ex.Message, callsite);
            }

            response.Result = RfidResult.OperationFailedIOError;
        }

        #endregion

        /// <summary>
        /// Reports success without touching the tag; the connection in _bTag stays open until
        /// Dispose or the next select replaces it.
        /// </summary>
        public RfidResult CloseSession()
        {
            return RfidResult.OperationSucceeded;
        }


        #region SimpleProducerConsumerItems


        /// <summary>
        /// Carries sector, block, data and keys of one block write from WriteBlock to writeBlock;
        /// only Result flows back.
        /// </summary>
        private class WriteResult : RfidSimpleResult
        {
            public byte SectorNumber;
            public byte BlockNumber;
            public byte[] Data;
            public byte[] KeyA;
            public byte[] KeyB;
        }

        /// <summary>
        /// Carries the addressing and keys of one block read; readBlock fills Data and Result,
        /// which ReadBlock reads back after the wait.
        /// </summary>
        private class ReadResult : RfidSimpleResult
        {
            public byte SectorNumber;
            public byte BlockNumber;
            public byte[] Data;
            public byte[] KeyA;
            public byte[] KeyB;
        }

        /// <summary>
        /// Carries one 48-byte, three-block sector write from WriteSector to writeSector.
        /// </summary>
        private class WriteSectorResult : RfidSimpleResult
        {
            public byte SectorNumber;
            public byte[] Data;
            public byte[] KeyA;
            public byte[] KeyB;
        }

        /// <summary>
        /// Carries one sector read; readSector fills Data with 48 bytes on success.
        /// </summary>
        private class ReadSectorResult : RfidSimpleResult
        {
            public byte SectorNumber;
            public byte[] Data;
            public byte[] KeyA;
            public byte[] KeyB;
        }

        private class BoolResult : SynchronizedProducerConsumerItem
        {
            public bool Success;
        }

        /// <summary>
        /// Hält das Ergebnis einer im Producerconsumer ausgeführten Operation vor.
        /// </summary>
        private class RfidSimpleResult : SynchronizedProducerConsumerItem
        {
            /// <summary>
            /// Written by the workers and returned by the public methods once the wait in
            /// executeSynchronizedProducerConsumerItem ends.
            /// </summary>
            public RfidResult Result;
        }

        /// <summary>
        /// Base for the file-level items; FileID goes to the card as a single byte.
        /// </summary>
        private class RfidFileResult : RfidSimpleResult
        {
            public int FileID;
        }

        /// <summary>
        /// Base for the application-level items; AppId goes to the card as its low three bytes.
        /// </summary>
        private class RfidAppResult : RfidSimpleResult
        {
            public int AppId;
        }

        /// <summary>
        /// TagInfo stays null unless selectTag recognises a supported chip.
        /// </summary>
        private class SelectTagResult : RfidSimpleResult
        {
            public TagInfo TagInfo;
        }

        /// <summary>
        /// KeyIndex goes to the card as one byte; KeyData is used directly as the DES or 3DES key.
        /// </summary>
        private class AuthenticateResult : RfidSimpleResult
        {
            public int KeyIndex;
            public byte[] KeyData;
        }

        /// <summary>
        /// A null OldKeyData selects the key-block layout without the old key.
        /// </summary>
        private class ChangeKeyResult : RfidSimpleResult
        {
            public int KeyIndex;
            public byte[] OldKeyData;
            public byte[] NewKeyData;
        }

        /// <summary>
        /// AppIds keeps the empty array passed in by the caller unless the worker succeeds.
        /// </summary>
        private class GetApplicationIdsResult : RfidSimpleResult
        {
            public int[] AppIds;
        }

        /// <summary>
        /// KeyCount is cast to one byte in the create command; Flags is sent exactly as given.
        /// </summary>
        private class CreateApplicationResult : RfidAppResult
        {
            public int KeyCount;
            public byte Flags;
        }

        private class GetFileIdsResult : RfidSimpleResult
        {
            public int[] FileIds;
        }

        /// <summary>
        /// Size is reset to 0 by the worker before any check, so it reads 0 on failure.
        /// </summary>
        private class GetFileSizeResult : RfidFileResult
        {
            public int Size;
        }

        /// <summary>
        /// Key fields hold key numbers 0..15 for accessRightsToByteArray; IsBackupedFile chooses
        /// the backup data file command.
        /// </summary>
        private class CreateFileResult : RfidFileResult
        {
            public int KeyWrite;
            public int KeyRead;
            public int KeyReadWrite;
            public int KeyChange;
            public int Size;
            public bool IsBackupedFile;
        }

        /// <summary>
        /// Offset and the plain Data length each go out as their low three bytes.
        /// </summary>
        private class WriteFileResult : RfidFileResult
        {
            public int Offset;
            public byte[] Data;
        }

        /// <summary>
        /// Data is an empty array on failure and the trimmed file contents on success.
        /// </summary>
        private class ReadFileResult : RfidFileResult
        {
            public byte[] Data;
        }

        /// <summary>
        /// Page and Size are inputs for reads; Data is output for reads and input for writes. Data
        /// is a field, so the workers can hand it to Array.Resize by ref.
        /// </summary>
        private class ReadWriteResult : RfidSimpleResult
        {
            public int Page;
            public int Size;
            public byte[] Data;
        }

        /// <summary>
        /// Shared by Authenticate and EnableAuthentication for the Ultralight password and its
        /// expected 2-byte answer.
        /// </summary>
        private class NTAGAuthenticateResult : RfidSimpleResult
        {
            public uint Key;
            public ushort Pack;
        }
        #endregion
    }
}
