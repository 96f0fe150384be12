using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Calletia.Aux;
using daldelor;
using daldelor.HAL;
using daldelor.Logging;
using Paycard;
using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Reads and writes the paycards on the reader (registered by App).
    /// </summary>
    /// <remarks>
    /// Card layout (DESFire EV1, legacy DES/2K3DES security):
    /// - Application AppId (0x504301) with 3 keys, each diversified per card by
    ///   PcDesfire.CreateIndividualDesfireKey(key, UID) from the config's DefireKeys of the lowest
    ///   SetId: key 0 (Idx 0) application master key, key 1 (Idx 1) read, key 2 (Idx 2) write.
    ///   The card master key of the blank card stays the factory key (16 zero bytes).
    /// - Two enciphered backup files (read key 1, write key 2, read&amp;write key 2, change key 0),
    ///   written in one transaction (Commit), so a write changes both or neither:
    ///   file 1, the record (RecordSize bytes, little-endian):
    ///     0 Number (int32), 4 Credit in cents (int32), 8 WriteCounter (uint32),
    ///     12 ComplGroup (uint32), 16 ComplBits (uint16), 18 DataVersion (uint16, 3),
    ///     20 Edition code (4 ASCII bytes, zero-padded), 24 Mandant (int32),
    ///     28 flags: 1 IsIssued, 2 WasIssued, 4 WasAutoIssued, 8 IsOfflineActivated;
    ///   file 2, the hash (16 bytes, PcModel.CalcHash).
    /// - PcModel.Id.Uid is the UID in hex (upper case), Id.Number the record's number.
    /// A DESFire card without the application is blank (IsInitialized false).
    /// </remarks>
    public class PaycardService
    {
        public const int AppId = 0x504301;
        private const int RecordFile = 1;
        private const int HashFile = 2;
        private const int RecordSize = 29;

        private readonly object _guard = new object();
        // The EventBroker holds its handlers weakly: this field keeps the handler.
        private readonly EventHandler<GenericEventArg<NewTag>> _newTag;
        private IRfid_3 _rfid;
        private TaskCompletionSource<PcModel> _waiting;

        public PaycardService()
        {
            _newTag = (sender, e) => onNewTag();
        }

        /// <summary>
        /// Waits for the next card on the reader and reads it: a card without the paycard
        /// application comes back blank (IsInitialized false); a card that cannot be read throws
        /// with the message for the user; StopReading cancels.
        /// </summary>
        public Task<PcModel> ReadCard()
        {
            driver();
            var waiting = new TaskCompletionSource<PcModel>(TaskCreationOptions.RunContinuationsAsynchronously);
            Interlocked.Exchange(ref _waiting, waiting)?.TrySetCanceled();
            return waiting.Task;
        }

        /// <summary>
        /// Waits for the next card that can be read; a card that cannot be read is shown through
        /// showError and the wait goes on. Null when the wait was stopped or the reader could not
        /// start.
        /// </summary>
        public async Task<PcModel> NextCard(Action<string> showError)
        {
            while (true)
            {
                Task<PcModel> reading = null;
                try
                {
                    reading = ReadCard();
                    return await reading;
                }
                catch (TaskCanceledException)
                {
                    return null;
                }
                catch (Exception ex)
                {
                    showError(ex.Message);
                    // Without a reading the reader could not start: there is nothing to wait for.
                    if (reading == null)
                        return null;
                }
            }
        }

        public void StopReading()
        {
            Interlocked.Exchange(ref _waiting, null)?.TrySetCanceled();
        }

        /// <summary>
        /// Writes card (its new credit and data) to the same card on the reader: WriteCounter+1
        /// and a new hash; gives the written card. A failed write throws with the message for
        /// the user and can be repeated.
        /// </summary>
        public Task<PcModel> Write(PcModel card)
        {
            return Task.Run(() => write(card, false));
        }

        /// <summary>
        /// Creates the application with its keys and files on the blank card on the reader, then
        /// writes card to it like Write.
        /// </summary>
        public Task<PcModel> Init(PcModel card)
        {
            return Task.Run(() => write(card, true));
        }

        private IRfid_3 driver()
        {
            lock (_guard)
            {
                if (_rfid != null)
                    return _rfid;
                var logger = DependencyService.Resolve<ILogger>();
                PaycardGlobals.Logger = logger;
                var rfid = HAL.GetBest<IRfid_3>(new InterfaceVersionComparer<IRfid_3>());
                var prodcon = new ProducerConsumer<SynchronizedProducerConsumerItem>("rfid", logger);
                rfid.Init(logger, prodcon);
                prodcon.Start();
                DependencyService.Resolve<EventBroker>().Subscribe(_newTag);
                _rfid = rfid;
                return rfid;
            }
        }

        /// <summary>
        /// A tag reached the driver: the one waiting gets the card read (off the tag thread).
        /// </summary>
        private void onNewTag()
        {
            var waiting = Interlocked.Exchange(ref _waiting, null);
            if (waiting == null)
                return;
            Task.Run(() =>
            {
                try
                {
                    waiting.TrySetResult(read());
                }
                catch (Exception ex)
                {
                    waiting.TrySetException(ex);
                }
            });
        }

        private PcModel read()
        {
            var rfid = driver();
            string uid = select(rfid, out byte[] uidBytes);
            check(rfid.SelectApplication(0), Properties.Resources.txt_CardReadFailed);
            check(rfid.GetApplicationIds(out int[] appIds), Properties.Resources.txt_CardReadFailed);
            var card = new PcModel(Cardtype.Desfire) { Id = new PcId(uid, string.Empty) };
            if (!appIds.Contains(AppId))
                return card;

            check(rfid.SelectApplication(AppId), Properties.Resources.txt_CardReadFailed);
            check(rfid.Authenticate(1, cardKeys(uidBytes)[1]), Properties.Resources.txt_CardReadFailed);
            check(rfid.ReadFile(RecordFile, out byte[] record), Properties.Resources.txt_CardReadFailed);
            check(rfid.ReadFile(HashFile, out byte[] hash), Properties.Resources.txt_CardReadFailed);

            card.Id.Number = BitConverter.ToInt32(record, 0).ToString();
            card.Credit = BitConverter.ToInt32(record, 4) / 100m;
            card.WriteCounter = BitConverter.ToUInt32(record, 8);
            card.ComplGroup = BitConverter.ToUInt32(record, 12);
            card.ComplBits = BitConverter.ToUInt16(record, 16);
            card.DataVersion = BitConverter.ToUInt16(record, 18);
            string edition = Encoding.ASCII.GetString(record, 20, 4).TrimEnd('\0');
            card.Mandant = BitConverter.ToInt32(record, 24);
            card.IsIssued = (record[28] & 1) != 0;
            card.WasIssued = (record[28] & 2) != 0;
            card.WasAutoIssued = (record[28] & 4) != 0;
            card.IsOfflineActivated = (record[28] & 8) != 0;
            card.Hash = hash;
            card.IsInitialized = true;
            // An edition the config does not know stays empty, so the card is invalid.
            var dto = DependencyService.Resolve<DataService>().LoadConfig().Editions.FirstOrDefault(e => e.Id == edition);
            if (dto != null)
                card.Edition = new PaycardEdition { Name = dto.Id, Description = dto.Description, LowerLimit = dto.MinCardLimit, UpperLimit = dto.MaxCardLimit };
            return card;
        }

        private PcModel write(PcModel card, bool create)
        {
            var next = (PcModel)card.Clone();
            next.WriteCounter++;
            next.DataVersion = 3;
            next.Hash = next.CalcHash();
            byte[] record = toRecord(next);

            var rfid = driver();
            string uid = select(rfid, out byte[] uidBytes);
            if (uid != card.Id.Uid)
                throw new InvalidOperationException(Properties.Resources.txt_WrongCard);
            byte[][] keys = cardKeys(uidBytes);
            if (create)
                createApplication(rfid, keys);
            else
            {
                check(rfid.SelectApplication(AppId), Properties.Resources.txt_CardWriteFailed);
                check(rfid.Authenticate(2, keys[2]), Properties.Resources.txt_CardWriteFailed);
                check(rfid.ReadFile(RecordFile, out byte[] stored), Properties.Resources.txt_CardWriteFailed);
                // The card must still hold what was read, or already what is written now (a
                // repeated write whose first Commit reached the card).
                if (BitConverter.ToInt32(stored, 0).ToString() != card.Id.Number
                    || (BitConverter.ToUInt32(stored, 8) != card.WriteCounter && !stored.SequenceEqual(record)))
                    throw new InvalidOperationException(Properties.Resources.txt_WrongCard);
            }
            check(rfid.WriteFile(RecordFile, record), Properties.Resources.txt_CardWriteFailed);
            check(rfid.WriteFile(HashFile, next.Hash), Properties.Resources.txt_CardWriteFailed);
            check(rfid.Commit(), Properties.Resources.txt_CardWriteFailed);
            next.IsInitialized = true;
            return next;
        }

        /// <summary>
        /// Creates the application with the card's keys and the two files; an application left
        /// by an interrupted attempt is deleted first (with the card master key).
        /// </summary>
        private static void createApplication(IRfid_3 rfid, byte[][] keys)
        {
            string failed = Properties.Resources.txt_CardWriteFailed;
            byte[] blank = new byte[16];
            check(rfid.SelectApplication(0), failed);
            check(rfid.Authenticate(0, blank), failed);
            check(rfid.GetApplicationIds(out int[] appIds), failed);
            if (appIds.Contains(AppId))
                check(rfid.DeleteApplication(AppId), failed);
            check(rfid.CreateApplication(AppId, 3), failed);
            check(rfid.SelectApplication(AppId), failed);
            check(rfid.Authenticate(0, blank), failed);
            check(rfid.ChangeKey(1, keys[1], blank), failed);
            check(rfid.ChangeKey(2, keys[2], blank), failed);
            // Key 0 last: changing the key in use ends the authentication.
            check(rfid.ChangeKey(0, keys[0]), failed);
            check(rfid.Authenticate(0, keys[0]), failed);
            check(rfid.CreateFile(RecordFile, RecordSize, 2, 1, 2, 0, true), failed);
            check(rfid.CreateFile(HashFile, 16, 2, 1, 2, 0, true), failed);
            check(rfid.Authenticate(2, keys[2]), failed);
        }

        private static byte[] toRecord(PcModel card)
        {
            byte[] record = new byte[RecordSize];
            BitConverter.GetBytes(int.Parse(card.Id.Number)).CopyTo(record, 0);
            BitConverter.GetBytes((int)(card.Credit * 100)).CopyTo(record, 4);
            BitConverter.GetBytes(card.WriteCounter).CopyTo(record, 8);
            BitConverter.GetBytes(card.ComplGroup).CopyTo(record, 12);
            BitConverter.GetBytes(card.ComplBits).CopyTo(record, 16);
            BitConverter.GetBytes(card.DataVersion).CopyTo(record, 18);
            Encoding.ASCII.GetBytes(card.Edition.Name).CopyTo(record, 20);
            BitConverter.GetBytes(card.Mandant).CopyTo(record, 24);
            record[28] = (byte)((card.IsIssued ? 1 : 0) | (card.WasIssued ? 2 : 0) | (card.WasAutoIssued ? 4 : 0) | (card.IsOfflineActivated ? 8 : 0));
            return record;
        }

        /// <summary>
        /// The card's keys 0-2 from the first key set of the config.
        /// </summary>
        private static byte[][] cardKeys(byte[] uid)
        {
            var keys = DependencyService.Resolve<DataService>().LoadConfig().DefireKeys;
            int set = keys.Min(k => k.SetId);
            return Enumerable.Range(0, 3).Select(i => PcDesfire.CreateIndividualDesfireKey(keys.Single(k => k.SetId == set && k.Idx == i).deskey, uid)).ToArray();
        }

        /// <summary>
        /// Selects the DESFire card on the reader; gives its UID in hex.
        /// </summary>
        private static string select(IRfid_3 rfid, out byte[] uid)
        {
            check(rfid.Select(out TagInfo tagInfo), Properties.Resources.txt_CardReadFailed);
            if (tagInfo.Tagtype != ChipType.MifareDesfireEV1)
                throw new InvalidOperationException(Properties.Resources.txt_NoPaycard);
            uid = tagInfo.Uid;
            return Convert.ToHexString(uid);
        }

        private static void check(RfidResult result, string message)
        {
            if (result != RfidResult.OperationSucceeded)
                throw new InvalidOperationException(message);
        }
    }
}
