/*
 * Models one stored-value paycard and decides whether it may be paid with, refunded, debited or
 * charged. Setters for Id, Credit and Hash clear a cached validation flag, and the IsValid getter
 * runs validate() again when that flag is clear. validate() checks the required fields and the
 * data version, compares the stored Hash with CalcHash() from data version 3 on, and then asks the
 * static ValidateExternal callback. The IsValidFor* getters combine that local result with the
 * server state in IsValidatedByServer, the issue flags and the edition's own rules. Credit and
 * LocalValidationResult changes raise PropertyChanged, and log output goes through
 * PaycardGlobals.Logger when one is set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using daldelor.Logging;
using System.Security.Cryptography;
using System.IO;

namespace Paycard
{
    /// <summary>
    /// Class for paycard object
    /// </summary>
    public class PcModel : ICloneable
    {
        /// <summary>
        /// Occurs when card was changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Creates a copy from this paycard
        /// </summary>
        /// <returns>copy of paycard</returns>
        public object Clone()
        {
            // The constructor sets CardType before the initializer runs, so the IsInitialized
            // setter below already sees the right card type. The copy gets fresh strings for Uid
            // and Number but shares this card's Hash array, because the Hash getter returns its
            // 16-byte field directly. The PropertyChanged subscribers are not copied, so the
            // change events raised by these setters reach no one.
            PcModel newPaycard = new PcModel(this.CardType)
            {
                Id = new PcId(string.Copy(this.Id.Uid), string.Copy(this.Id.Number)),
                IsInitialized = this.IsInitialized,
                WasIssued = this.WasIssued,
                Currency = this.Currency,
                WriteCounter = this.WriteCounter,
                Credit = this.Credit,
                DataVersion = this.DataVersion,
                Edition = this.Edition,
                IsIssued = this.IsIssued,
                Mandant = this.Mandant,
                ComplBits = this.ComplBits,
                ComplGroup = this.ComplGroup,

                Hash = this.Hash,

                SuspectedScam = this.SuspectedScam,
                IsValidatedByServer = this.IsValidatedByServer,
                LocalValidationResult = this.LocalValidationResult,
                WasAutoIssued = this.WasAutoIssued,
                IsOfflineActivated = this.IsOfflineActivated,
                MonthlyTopupRemaining = this.MonthlyTopupRemaining
            };

            // The clone's validation flag is clear, because the Id and Hash setters reset it, so
            // its first IsValid read validates the card again.
            return newPaycard;
        }

        #region Logger
        /// <summary>
        /// Prefix placed in front of every log location, so a call with "validate()" is logged as
        /// "PcModel.validate()".
        /// </summary>
        private const string CN = "PcModel.";

        /// <summary>
        /// Logging does nothing while PaycardGlobals.Logger is null, so callers never need to check
        /// for a logger.
        /// </summary>
        void onLog(LogLevel lvl, string msg, string loc)
        {
            if (PaycardGlobals.Logger != null)
                PaycardGlobals.Logger.Write(lvl, msg, CN + loc);
        }
        #endregion

        /// <summary>
        /// Set through the Id property, which also invalidates the cached validation.
        /// </summary>
        private PcId _id;
        /// <summary>
        /// Credit in currency units; CalcHash stores it as whole hundredths.
        /// </summary>
        private decimal _credit;
        /// <summary>
        /// Stored card hash, always kept at exactly 16 bytes by the Hash property.
        /// </summary>
        private byte[] _hash;
        /// <summary>
        /// Cache flag: true once validate() has finished for an initialized card, so IsValid can
        /// reuse _isValid without recomputing the hash.
        /// </summary>
        private bool _isValidated;
        /// <summary>
        /// Cached local validation result; it is only meaningful while _isValidated is true.
        /// </summary>
        private bool _isValid;
        /// <summary>
        /// Backing field for IsInitialized; for MifareClassic cards it is forced to true on every
        /// read and write.
        /// </summary>
        private bool _isInitialized;
        private LocalValidationResults _localValidationResult;

        /// <summary>
        /// callback (deprecated)
        /// </summary>
        public static Func<PcModel, LocalValidationResults> ValidateExternal;

        /// <summary>
        /// Consturctor of paycard class
        /// </summary>
        public PcModel()
        {
            // Id is assigned before init() because init() does not touch Id, and Equals,
            // GetHashCode and validate all read it.
            this.Id = new PcId();
            init();
        }

        /// <summary>
        ///  Consturctor of paycard class
        /// </summary>
        /// <param name="cardtype">parameter to set the cardtype</param>
        public PcModel(Cardtype cardtype)
        {
            this.Id = new PcId();
            init();
            CardType = cardtype;
        }

        /// <summary>
        /// Default-Initialisation function
        /// </summary>
        private void init()
        {
            // init() leaves Id, CardType, WasIssued, WasAutoIssued, LocalValidationResult,
            // MonthlyTopupRemaining and the initialized flag as they are. A Reset therefore keeps
            // the card's identity and type.
            this.Currency = Currencies.EUR;
            this.WriteCounter = 0;
            // Mandant 0 fails validate(), so a freshly initialised card is invalid until a real
            // mandant is set.
            this.Mandant = 0;

            this.Edition = new PaycardEdition();

            this._credit = 0.0M;
            this.IsIssued = false;
            this.DataVersion = 0;

            this.ComplGroup = 0;
            this.ComplBits = 0;

            // The fields are written directly here, so no change event fires and the Credit and
            // Hash setters are bypassed; Reset raises a single event afterwards.
            this._hash = new byte[16];
            _isValidated = false;
            _isValid = false;
            SuspectedScam = false;
            IsOfflineActivated = false;           
            IsValidatedByServer = OnlineValidationStates.NotValidated;
        }

        /// <summary>
        /// Compares the Uid of paycard with another uid
        /// </summary>
        /// <param name="obj">paycard to compare to</param>
        /// <returns>true if the uids are the same</returns>
        public override bool Equals(object obj)
        {
            // Two cards are equal only if both the Id and the 16-byte hash match, so the same card
            // read before and after a credit change compares unequal.
            PcModel other = obj as PcModel;
            if (other == null)
                return false;

            if (!other.Id.Equals(Id))
                return false;

            if (!PaycardGlobals.CompareArrays(other.Hash, Hash))
                return false;


            return true;
        }

        /// <summary>
        /// Equal paycards have equal ids, so the id's hash code serves.
        /// </summary>
        public override int GetHashCode()
        {
            // Consistent with Equals: cards that are equal share an Id, so they share this hash
            // code even though Equals also checks the hash bytes.
            return Id.GetHashCode();
        }

        /// <summary>
        /// Triggert a propertychanged event an log cause excptions 
        /// </summary>
        /// <param name="prop">Property name</param>
        private void onPropertyChanged(string prop)
        {
            try
            {
                // The null-conditional call skips the event when nobody has subscribed.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
            }
            catch (Exception ex)
            {
                var lc = "onPropertyChanged";
                // An exception thrown by a subscriber is logged and swallowed, so a failing
                // handler cannot abort the setter that raised the event.
                onLog(LogLevel.Warn, ex.Message + ", " + prop, lc);
                onLog(LogLevel.Debug, ex.StackTrace, lc);
            }
        }
        /// <summary>
        /// Resets all paycard values and inits it as new card.
        /// </summary>
        public void Reset()
        {
            init();
            // An empty property name tells bound listeners that all properties may have changed.
            onPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Enable or disables the complimentary with the nr complNr
        /// </summary>
        /// <param name="complNr">number of complimentary</param>
        /// <param name="set">true=set; false=not set</param>
        public void ComplSet(ushort complNr, bool set)
        {
            // complNr runs from 1 to MaximumCountOfComplimentaries; larger numbers are rejected
            // before any bit is shifted.
            if (complNr > MaximumCountOfComplimentaries)
                throw new ArgumentException(errorInvalidComplimentaryNumber + complNr.ToString());

            // Subtraction binds tighter than the shift, so complNr 3 gives 1 << 2 = 4 (binary
            // 100), and complNr 16 gives 0x8000.
            ushort tempComplBits = (ushort)(1 << complNr - 1);
            // The XOR only flips the bit when its current state differs from the requested one, so
            // setting a bit that is already set, or clearing a bit that is already clear, changes
            // nothing.
            if (set && ((this.ComplBits & tempComplBits) != tempComplBits) || (!set && ((this.ComplBits & tempComplBits) == tempComplBits)))
                this.ComplBits ^= tempComplBits;
        }
        /// <summary>
        /// Checks if the complimentary complNr is set
        /// </summary>
        /// <param name="complNr">number of complimentary</param>
        /// <returns>true if the complimentary is set</returns>
        public bool ComplIsSet(ushort complNr)
        {
            if (complNr > MaximumCountOfComplimentaries)
                throw new ArgumentException(errorInvalidComplimentaryNumber + complNr.ToString());

            // Uses the same mapping as ComplSet, so complNr n reads bit n-1.
            ushort tempComplBits = (ushort)(1 << complNr - 1);
            return ((this.ComplBits & tempComplBits) == tempComplBits);
        }

        /// <summary>
        /// Resets all complimentarys
        /// </summary>
        public void ComplResetAll()
        {
            this.ComplBits = 0;
        }

        /// <summary>
        /// the id (uid and card number)
        /// </summary>
        public PcId Id
        {
            get { return _id; }
            set
            {
                // Any new Id invalidates the cached result, because validate() checks the Id and
                // CalcHash reads its Number and Uid.
                _id = value;
                _isValidated = false;
            }
        }
        /// <summary>
        /// Indicates if card was ever issued
        /// </summary>
        public bool WasIssued { get; set; }
        /// <summary>
        /// Indicates if card is currently issued
        /// </summary>
        public bool IsIssued { get; set; }
        /// <summary>
        /// Indicates if card was automatically issued (not a real issued ticket, can be ignored with override scheme)
        /// </summary>
        public bool WasAutoIssued { get; set; }
        /// <summary>
        /// currency of the card (obsolete)
        /// </summary>
        public Currencies Currency { get; set; }
        /// <summary>
        /// mifare classic card type (obsolete)
        /// </summary>
        public Cardtype CardType { get; set; }
        /// <summary>
        /// write counter for chip write access 
        /// </summary>
        public uint WriteCounter { get; set; }

        /// <summary>
        /// the complimentarys
        /// </summary>
        public ushort ComplBits { get; set; }
        /// <summary>
        /// group to what paycard belongs
        /// </summary>
        public uint ComplGroup { get; set; }

        /// <summary>
        /// Indicates if card was recived after a scamming atempt was detected
        /// </summary>
        public bool SuspectedScam { get; set; }
        /// <summary>
        /// mandanat of the card
        /// </summary>
        public int Mandant { get; set; }
        /// <summary>
        /// paycard information about its edition
        /// </summary>
        public PaycardEdition Edition { get; set; }
        /// <summary>
        /// paycard data version (0=old paycard version where limit and dvt attributes are not stored in the card>=1.10 limit and dvt is stored in the card | >2.00 attributes are validated; | >=3:header/data is validated with md5 security "hash")
        /// </summary>
        public UInt16 DataVersion { get; set; }
        /// <summary>
        /// card is activated for offline mode
        /// </summary>
        public bool IsOfflineActivated { get; set; }

        /// <summary>
        /// result of local validation
        /// </summary>
        public LocalValidationResults LocalValidationResult
        {
            get { return _localValidationResult; }
            set
            {
                _localValidationResult = value;
                // Raised on every assignment, even when the value is unchanged; validate() assigns
                // this on most of its paths.
                onPropertyChanged("LocalValidationResult");
            }
        }
        
        /// <summary>
        /// Returns the secified CreditLowerLimit for this paycard´s edition
        /// </summary>
        public decimal CreditLowerLimit
        {
            get
            {
                // An offline-activated card may not go below zero, whatever lower limit its
                // edition allows.
                if (this.IsOfflineActivated)
                    return 0.0M;
                return Edition.LowerLimit;
            }
        }
        /// <summary>
        /// Returns the secified CreditUpperLimit for this paycard´s edition
        /// </summary>
        public decimal CreditUpperLimit
        {
            get
            {
                return Edition.UpperLimit;
            }
        }
       
        /// <summary>
        /// Remaining amount for monthly topup Null: not topup card, 0: no remaining topup (month is full)
        /// </summary>
        public decimal? MonthlyTopupRemaining { get;  set; } = null;

        /// <summary>
        /// Indicates if a card was sucessfully initialized
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                // A MifareClassic card always counts as initialized, so the value stored for one
                // is ignored.
                if (CardType == Cardtype.MifareClassic)
                    this._isInitialized = true;

                return this._isInitialized;
            }
            set
            {
                if (CardType == Cardtype.MifareClassic)
                    this._isInitialized = true;
                else
                    this._isInitialized = value;
            }
        }

        /// <summary>
        /// Maxmimum possible charge for this card
        /// </summary>
        public decimal MaxCharge
        {
            get
            {
                // Example: an upper limit of 50 with a credit of 42.50 allows 7.50 more, while a
                // credit of 60 yields a negative value that is clamped to 0.
                decimal max = this.CreditUpperLimit - this._credit;
                if (max > 0)
                    return max;
                return 0.0M;
            }
        }

        /// <summary>
        /// Current credit amount
        /// </summary>
        public decimal Credit
        {
            get
            {
                return _credit;
            }
            set
            {
                // Assigning an unchanged value does nothing, so it neither clears the validation
                // cache nor raises an event.
                if (value != _credit)
                {
                    _credit = value;
                    // Clearing the cache forces the next IsValid read to compare the hash again
                    // using the new credit.
                    _isValidated = false;
                    onPropertyChanged("Credit");
                }
            }
        }
        /// <summary>
        /// Hash for validating the paycardcard data
        /// </summary>
        public byte[] Hash
        {
            get
            {
                // A null or wrongly sized hash is replaced by 16 zero bytes, so callers and
                // CompareArrays always see 16 bytes.
                if (this._hash == null || this._hash.Length != 16)
                    _hash = new byte[16];
                return _hash;

            }
            set
            {
                // The array is stored by reference, not copied, so a caller that later changes it
                // also changes the card's hash.
                this._hash = value;
                _isValidated = false;
                if (this._hash == null || this._hash.Length != 16)
                    _hash = new byte[16];
            }
        }

        /// <summary>
        /// Calculates the hash for paycards
        /// </summary>
        /// <returns>calculated hash</returns>
        public byte[] CalcHash()
        {
            // The MD5 instance is cleared in the finally block, whether the method returns
            // normally or throws.
            MD5 hasher = MD5.Create();


            try
            {
                byte[] buffer;
                int pos = 0;

                // Unknown card types are logged and get null instead of a hash. validate() then
                // compares the stored hash against null.
                switch (this.CardType)
                {
                    case Cardtype.MifareClassic:
                        // Data part for Mifare Classic: 16 number + 8 uid + 4 credit + 4 group + 2
                        // bits + 2 version = 36 bytes, doubled by the sorted copy to 72.
                        buffer = new byte[72];
                        break;
                    case Cardtype.Desfire:
                    case Cardtype.DesFireVirtualCard:
                        // For DESFire the UID slot is 14 bytes, so the data part is 42 bytes and
                        // the whole buffer is 84.
                        buffer = new byte[84];
                        break;
                    default:
                        onLog(LogLevel.Info, String.Format("Unhandeld CardType:{0}", CardType), "PcModel.CalcHash()");
                        return null;
                }

                // The card number is left-padded with '0' to 16 ASCII characters, so "1234"
                // becomes "0000000000001234". A number longer than 16 characters makes CopyTo
                // throw, and the catch block logs and rethrows.
                Encoding.ASCII.GetBytes(this.Id.Number.PadLeft(16, '0')).CopyTo(buffer, pos);
                pos += 16;
                Encoding.ASCII.GetBytes(this.Id.Uid).CopyTo(buffer, pos);
                // The position advances by the fixed UID slot width, not by the UID's actual
                // length; unused slot bytes stay zero until the loop below replaces them.
                switch (this.CardType)
                {
                    case Cardtype.MifareClassic:
                        pos += 8;
                        break;
                    case Cardtype.Desfire:
                    case Cardtype.DesFireVirtualCard:
                        pos += 14;
                        break;
                }
                // The credit is truncated to whole hundredths: 12.345 becomes 1234. BitConverter
                // uses the machine's byte order.
                BitConverter.GetBytes((int)(this._credit * 100)).CopyTo(buffer, pos);
                pos += 4;
                BitConverter.GetBytes(this.ComplGroup).CopyTo(buffer, pos);
                pos += 4;
                BitConverter.GetBytes(this.ComplBits).CopyTo(buffer, pos);
                pos += 2;
                BitConverter.GetBytes(this.DataVersion).CopyTo(buffer, pos);
                pos += 2;

                // The sorted copy of the first pos bytes fills exactly the second half of the
                // buffer, so pos ends equal to buffer.Length.
                byte[] sortedCopy = new byte[pos];
                Array.Copy(buffer, 0, sortedCopy, 0, pos);
                Array.Sort(sortedCopy);
                sortedCopy.CopyTo(buffer, pos);
                pos += sortedCopy.Length;

                // Every zero byte is replaced by its own index, so a zero at index 5 becomes 5;
                // index 0 stays 0. A byte counter is enough because the buffer is at most 84 bytes
                // long.
                for (byte i = 0; i < buffer.Length; i++)
                    if (buffer[i] == 0)
                        buffer[i] = i;
                return hasher.ComputeHash(buffer);
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Warn, ex.Message, "PcModel.CalcHash()");
                throw;
            }
            finally
            {
                hasher.Clear();
            }
        }
        /// <summary>
        /// OnlineValidationStates of a paycard
        /// </summary>
        public enum OnlineValidationStates
        {
            /// <summary>
            /// Default state; IsValidForPayment and IsValidForReturn accept it, but IsValidForDebit
            /// rejects it.
            /// </summary>
            NotValidated,
            Valid,
            CardUnknown,
            Blacklisted,
            Inactive
        }

        /// <summary>
        /// Shared by all instances: it holds the last hash logged as suspect, so the same
        /// mismatching card is logged once and not on every validation.
        /// </summary>
        private static byte[] _lastPaycardHashScamWarning = new byte[16];

        /// <summary>
        /// gets/sets a result of an online validation
        /// </summary>
        public OnlineValidationStates IsValidatedByServer { get; set; }

        /// <summary>
        /// Indicates if card is valid (locally true or false, OnlineValidation not included)
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Uses the cached local result when one exists, and otherwise computes it now.
                if (!_isValidated)
                    validate();

                // A negative server answer overrides a good local result.
                switch (IsValidatedByServer)
                {
                    case OnlineValidationStates.CardUnknown:
                    case OnlineValidationStates.Blacklisted:
                    case OnlineValidationStates.Inactive:
                        return false;
                }

                return _isValid;
            }
        }   

        /// <summary>
        /// Indicates if the card is valid for a payment
        /// </summary>
        public bool IsValidForPayment
        {
            get
            {
                var lc = "PcModel.IsValidForPayment:Get";
                // The checks run from cheap to costly; IsValid may compute an MD5 hash.
                if (!this.IsInitialized)
                    return false;
                if (!IsValid)
                    return false;

                switch (IsValidatedByServer)
                {
                    case OnlineValidationStates.NotValidated:
                    case OnlineValidationStates.Valid:
                        break;
                    case OnlineValidationStates.CardUnknown:
                    case OnlineValidationStates.Blacklisted:
                    case OnlineValidationStates.Inactive:
                        return false;

                    // Reached only by values outside the declared enum members; such states are
                    // logged and refused.
                    default:
                        onLog(LogLevel.Info, "Unhandled default state: " + IsValidatedByServer.ToString(), lc);
                        return false;
                }

                // An automatically issued card counts as issued for payment, unlike for refunds,
                // debits and charges.
                if (!IsIssued && !this.WasAutoIssued)
                    return false;
                return this.Edition.IsValidForPayment;
            }
        }
        /// <summary>
        /// Indicates if the card is valid for a refund
        /// </summary>
        public bool IsValidForReturn
        {
            get
            {
                var lc = "PcModel.IsValidForReturn:G";
                if (!this.IsInitialized)
                    return false;
                if (!IsValid)
                    return false;

                switch (IsValidatedByServer)
                {
                    case OnlineValidationStates.NotValidated:
                    case OnlineValidationStates.Valid:
                        break;
                    case OnlineValidationStates.CardUnknown:
                    case OnlineValidationStates.Blacklisted:
                    case OnlineValidationStates.Inactive:
                        return false;

                    default:
                        onLog(LogLevel.Info, "Unhandled default state: " + IsValidatedByServer.ToString(), lc);
                        return false;
                }

                // Refunds require a card that is currently issued; automatic issue is not enough.
                if (!IsIssued)
                    return false;
                return this.Edition.IsValidForReturn;
            }
        }

        /// <summary>
        /// Indicates if the card is valid for a debit
        /// </summary>
        public bool IsValidForDebit
        {
            get
            {
                if (!this.IsInitialized)
                    return false;

                if (!IsValid)
                    return false;

                // Debit needs an explicit Valid answer from the server; the NotValidated state is
                // refused here.
                switch (IsValidatedByServer)
                {
                    case OnlineValidationStates.NotValidated:
                    case OnlineValidationStates.CardUnknown:
                    case OnlineValidationStates.Blacklisted:
                    case OnlineValidationStates.Inactive:
                        return false;
                }


                if (!IsIssued)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Indicates if the card is valid for a charge
        /// </summary>
        public bool IsValidForCharge
        {
            get
            {
                if (!this.IsInitialized)
                    return false;
                if (!IsValid)
                    return false;

                // Charging adds no server-state or issue checks beyond those already inside
                // IsValid.
                return this.Edition.IsValidForCharge;
            }
        }

        private void validate()
        {
            var lc = "validate()";
            var invalidText = "Card invalid, reason='{0}' param='{1}'";

            // Both flags are cleared first, so a card ends up valid only by reaching the
            // assignment at the end of the try block.
            _isValidated = false;
            _isValid = false;
            
            try
            {
                // Checks run in this order: required values, data version, hash, then the external
                // callback. The first failure sets LocalValidationResult and returns with _isValid
                // false.
                if (!this.Id.IsValid() || this.Edition == null || !this.Edition.IsValid() || this.Mandant == 0)
                {
                    this.LocalValidationResult = LocalValidationResults.Invalid;
                    onLog(LogLevel.Trace, String.Format(invalidText, "An obligatory value was empty.", string.Empty), lc);
                    return;
                }

                if (IsInitialized)
                {
                    // Only data versions 0 to 5 are accepted; the hash is checked only for
                    // versions 3 to 5.
                    if (DataVersion > 5)
                    {
                        this.LocalValidationResult = LocalValidationResults.ContentError;
                        onLog(LogLevel.Trace, String.Format(invalidText, "Data version invalid.", this.DataVersion.ToString()), lc);
                        return;
                    }

                    if (DataVersion >= 3)
                    {
                        var calcHash = CalcHash();
                        if (!PaycardGlobals.CompareArrays(_hash, calcHash))
                        {
                            this.LocalValidationResult = LocalValidationResults.ContentError;
                            // SuspectedScam is set but never cleared here; only init() resets it.
                            this.SuspectedScam = true;
                            if (!PaycardGlobals.CompareArrays(_hash, _lastPaycardHashScamWarning))
                            {
                                // The suspect hash is copied into the static buffer so that the
                                // next card with the same hash skips the log entry.
                                this._hash.CopyTo(_lastPaycardHashScamWarning, 0);
                                onLog(LogLevel.Info, String.Format("Possibly corrupted or scammed paycard: uid='{0}' nr='{1}' credit='{2}' issued='{3}' dataversion='{4}' ",
                                    this.Id.Uid, this.Id.Number, this._credit.ToString(), this.IsIssued.ToString(), this.DataVersion), lc);
                            }
                            return;
                        }
                    }
                }

                // The callback is static, so one assignment applies it to every card; any result
                // other than Valid rejects the card.
                if (ValidateExternal != null)
                {
                    this.LocalValidationResult = ValidateExternal.Invoke(this);
                    if (this.LocalValidationResult != LocalValidationResults.Valid)
                    {
                        onLog(LogLevel.Info, String.Format(invalidText, "External validation failed.", "-"), lc);
                        return;
                    }
                }

                // LocalValidationResult is not set on this path. Without an external callback, it
                // keeps whatever value it had before.
                _isValid = true;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Warn, ex.Message, lc);
                throw;
            }
            finally
            {
                // An uninitialized card never keeps its result cached, so every IsValid read
                // validates it again, until it becomes initialized.
                if (IsInitialized)
                    _isValidated = true;
            }
        }
        public override string ToString()
        {
            // A card prints only its Id, so credit and hash stay out of text output.
            return Id.ToString();
        }

        /// <summary>
        /// Maximum number of complimentaries (the complBits memember has this width)
        /// </summary>
        public static int MaximumCountOfComplimentaries = 16;
        /// <summary>
        /// The rejected number is appended to this text in the exception message.
        /// </summary>
        private const string errorInvalidComplimentaryNumber = "Invalid complimentary number: ";
    }
}
