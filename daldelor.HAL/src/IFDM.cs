using System;
using daldelor.Logging;

namespace daldelor.HAL
{
	namespace Fdm
	{
        /// <summary>
        /// Errors that correspond to every FDM message (FDM integrators guideline v3.8.2., pp. 163)
        /// </summary>
		public enum ErrorCodeNoError
		{
			/// <summary>
			/// PinOk = 1 is only informational and tells the caller the PIN was accepted.
			/// </summary>
			None = 0,
			PinOk = 1
		};

        /// <summary>
        /// Warnings that correspond to every FDM message (FDM integrators guideline v3.8.2, pp. 164)
        /// </summary>
        public enum ErrorCodeWarning
		{
			/// <summary>
			/// Warnings are separate from errors, so a response may carry a warning and still be
			/// usable.
			/// </summary>
			None = 0,
			FdmDataStorage90PercentFull = 1,
			RequestAlreadyAnswered = 2,
			NoRecording = 3,
			Other = 99
		};

        /// <summary>
        /// Errors that correspond to every FDM message (FDM integrators guideline v3.8.2, pp. 164)
        /// </summary>
		public enum ErrorCodeError
		{
			/// <summary>
			/// Zero means no error in each of these enums, and 99 is used for anything the other
			/// codes do not cover.
			/// </summary>
			None = 0,
			NoVscOrFaultyVsc = 1,
			VscNotInitializedWithPinCode = 2,
			VscLocked = 3,
			PinNotValid = 4,
			FdmDataStorageFull = 5,
			UnknownMessageIdentifier = 6,
			InvalidDataInTheMessage = 7,
			FdmNotOperational = 8,
			FdmRealTimeClockCorrupted = 9,
			VscVersionIncompatibleWithFdm = 10,
			Other = 99
		}

        /// <summary>
        /// FDM messages tag the result of a request with a protocol level (FDM integrators guideline v3.8.2, pp. 161)
        /// </summary>
		public enum ErrorCodeErrorLevel
		{
			/// <summary>
			/// Level says which of Info, Warning or Error in IErrorState applies to a given
			/// response.
			/// </summary>
			NoError,
			Warning,
			Error
		}

        /// <summary>
        /// FDM messages error tag (FDM integrators guideline v3.8.2, pp. 161)
        /// </summary>
	    public interface IErrorState
	    {
            ErrorCodeErrorLevel Level { get; }
            ErrorCodeNoError Info { get; }
            ErrorCodeWarning Warning { get; }
            ErrorCodeError Error { get; }
            /// <summary>
            /// Error3 is not one of the enum codes; it is carried as a raw 16-bit value.
            /// </summary>
            ushort Error3 { get; }
	    }

        /// <summary>
        /// Head of a protocol message (FDM integrators guideline v3.8.2, pp. 161)
        /// </summary>
        public interface IHeader
        {
            /// <summary>
            /// Typ is the character that identifies the message type in the header.
            /// </summary>
            char Typ { get; }
            /// <summary>
            /// The sequence number is a signed 32-bit value; the seconds-since-1970 seed used in
            /// InitializeSequenceNr fits in it until 2038.
            /// </summary>
            Int32 SequenceNr { get; }
            /// <summary>
            /// The retry counter is a single byte, so it can go no higher than 255.
            /// </summary>
            Byte RetryCounter { get; }
        }

        /// <summary>
        /// Interface for requests (FDM integrators guideline v3.8.2, pp. 161)
        /// </summary>
        public interface IRequest : IHeader
        {
            /// <summary>
            /// Set an initial sequenceNr (typically the number of 1s since 1970). 
            /// sequenceNr is used to remember the actual sequence number and to asure
            /// monotone growth of sequenceNr's during the lifetime of an instance.
            /// </summary>
            void InitializeSequenceNr(Int32 initialSequenceNr);

            /// <summary>
            /// If the retry counter must be incremented and this is allowed
            /// </summary>
            /// <returns>true if a retry is possible</returns>
            bool CanIncrementRetryCounter();

            /// <summary>
            /// Increment the retry counter
            /// </summary>
            void IncrementRetryCounter();

        }


        /// <summary>
        /// Interface for response (FDM integrators guideline v3.8.2, pp. 161)
        /// </summary>
        public interface IResponse : IHeader
        {
            IErrorState State { get; }
            String FdmUniqueProductionNumber { get; }
        }


        /// <summary>
        /// Interface for the IDENT response (FDM integrators guideline v3.8.2, pp. 161)
        /// </summary>
        public interface IIdentResponse : IResponse
        {
            string FdmFirmwareVersionNumber { get; }
            string FdmCommunicationProtocolVersion { get; }
            IVscIdentificationNr VscIdentNumber { get; }
            Int16 VscVersionNumber { get; }
        }


        /// <summary>
        /// Interface for the STATUS response (FDM integrators guideline v3.8.2, pp. 161)
        /// </summary>
        public interface IStatusResponse : IResponse
        {
            // currently no response attributes
        }


        /// <summary>
        /// VSC identification
        /// </summary>
        public interface IVscIdentificationNr
        {
            String VatIdentNr { get; }
            String VscSerialNr { get; }
            String Value { get; }
        }


        /// <summary>
        /// Interface for the SET PIN request (FDM integrators guideline v3.8.2, pp. 161)
        /// </summary>
        public interface ISetPinRequest : IRequest
        {
            string PinCode { get; }
        }


        /// <summary>
        /// Interface for the SET PIN response (FDM integrators guideline v3.8.2, pp. 161)
        /// </summary>
        public interface ISetPinResponse : IResponse
        {
            IVscIdentificationNr VscIdentNr { get; }
        }


        /// <summary>
        /// Interface for the SIGN HASH request, iface provides type-safe access to data-section (FDM integrators guideline v3.8.2, pp. 161)
        /// </summary>
        public interface ISignHashRequest : IRequest
        {
            ISignTicketData TicketData { get; }
        }


        /// <summary>
        /// Interface for the SIGN HASH response, iface provides type-safe access to response data-section (FDM integrators guideline v3.8.2, pp. 161)
        /// </summary>
        public interface ISignHashResponse : IResponse
        {
            IVscIdentificationNr VscIdentNumber { get; }
            /// <summary>
            /// This is null when the response does not include a date or time.
            /// </summary>
            DateTime? Datetime { get; }
            EventCode? Eventcode { get; }
            /// <summary>
            /// These are signed 32-bit numbers, while ISignTicketData.TicketNr is unsigned, so
            /// ticket numbers above int.MaxValue cannot be returned the same way.
            /// </summary>
            Int32 TicketNr1 { get; }
            Int32 TicketNr2 { get; }
            string Signature { get; }
        }


        /// <summary>
        /// Interface for the GET Log req. (FDM integrators guideline v3.8.2, pp. 161)
        /// </summary>
        public interface IErrorLogRequest : IRequest
        {
            /// <summary>
            /// A log entry is found by its date plus its index within that date.
            /// </summary>
            DateTime DateOfLogEntry { get; }
            int LogEntryIndex { get; }
        }


        /// <summary>
        /// Interface for the GET Log resp. (FDM integrators guideline v3.8.2, pp. 161)
        /// </summary>
        public interface IErrorLogResponse : IResponse
        {
            /// <summary>
            /// If there are log entries at the queried (date/index) coordination, this property is set
            /// </summary>
            DateTime? LoggedError { get; }

            /// <summary>
            /// If there are log entries at the queried (date/index) coordination, this property is set
            /// </summary>
            int IndexOfLoggedErrorAtDate { get; }

            /// <summary>
            /// If there are log entries at the queried (date/index) coordination, this property is set
            /// </summary>
            int AmountErrorsLoggedAtDate { get; }

            /// <summary>
            /// Response state
            /// </summary>
            IErrorState EntryState { get; }
        }
	


        /// <summary>
        /// Interface for the OVERVIEW STATISTICS response (FDM integrators guideline v3.8.2, pp. 161)
        /// </summary>
        public interface IOverviewStatisticsResponse : IResponse
        {
            /// <summary>
            /// Each of these is null when there are no matching transactions or errors to report.
            /// </summary>
            DateTime? OldestTrx { get; }
            DateTime? LatestTrx { get; }
            DateTime? OldestErr { get; }
            DateTime? LatestErr { get; }
            int NumberOfDumpsToPort3 { get; }
            DateTime RealTimeClock { get; }
            IRcrsProductionNumber LastConnectedCashRegisterSystem { get; }
            IVscIdentificationNr LastConnectedVsc { get; }
        }


        /// <summary>
        /// FDM messages have a producton 
        /// Note: Not correct in FDM documentation: It is not a "Rechtssubjekt" but a EDP-factory production number
        /// </summary>
        public interface IRcrsProductionNumber
        {
            string Nr { get; }
        }


        /// <summary>
        /// Interface for the ticket data to be signed
        /// </summary>
        public interface ISignTicketData
        {
            DateTime ClientTimestamp { get; }
            IUserId UserId { get; }
            IRcrsProductionNumber DeviceProductionNr { get; }
            /// <summary>
            /// The ticket number is unsigned 32-bit, so it can never be negative.
            /// </summary>
            UInt32 TicketNr { get; }
            EventCode EventCode { get; }
            /// <summary>
            /// Amounts are decimal so that money does not pick up binary floating-point rounding
            /// errors.
            /// </summary>
            decimal TotalAmount { get; }
            /// <summary>
            /// Four VAT amounts are kept, A to D, one per VAT code.
            /// </summary>
            IVatAmount VatAmountA { get; }
            IVatAmount VatAmountB { get; }
            IVatAmount VatAmountC { get; }
            IVatAmount VatAmountD { get; }
            string Hash { get; }
        }


        /// <summary>
        /// Event codes used on tickets
        /// </summary>
        public enum EventCode
        {
            /// <summary>
            /// The numbers match the event codes used in the protocol, so do not reorder or
            /// renumber them.
            /// </summary>
            VatReceiptSales = 0,
            VatReceiptRefund = 1,
            ProFormaSales = 2,
            ProFormaRefund = 3,
            TrainingSales = 4,
            TrainingRefund = 5
        }


        /// <summary>
        /// Interface for the user identification
        /// </summary>
        public interface IUserId
        {
            string SocialSecurityNumber { get; }
        }


        /// <summary>
        /// Interface for Total amount on ticket
        /// </summary>
        public interface IVatAmount
        {
            Char VatCode { get; }
            decimal VatRate { get; }
            decimal Total { get; }
        }
	}


    /// <summary>
    /// Interface of the Fiscal Device Manager (FDM)
    /// </summary>
    public interface IFdm : IBaseHardwareDescription_2
    {	
		/// <summary>
		/// Each call sends one request and returns its typed response; the outcome is read from the
		/// response's State.
		/// </summary>
		Fdm.IIdentResponse GetFdmIdent();

		Fdm.IStatusResponse GetFdmStatus();
		
		Fdm.ISetPinResponse SetPin(string pin);

		/// <summary>
		/// The ticket data is signed by the device, and the signature comes back in
		/// ISignHashResponse.
		/// </summary>
		Fdm.ISignHashResponse SignHash(Fdm.ISignTicketData ticketData);

		Fdm.IOverviewStatisticsResponse GetOverviewStatistics();

		/// <summary>
		/// Errors are looked up one at a time by date and the index within that date;
		/// AmountErrorsLoggedAtDate tells how many indexes there are.
		/// </summary>
		Fdm.IErrorLogResponse GetErrorLog(DateTime date, int entryIndexAtDate);
			
		/// <summary>
		/// Logging goes through a delegate here, not through ILogger, so callers have to supply a
		/// level and two strings.
		/// </summary>
		void Initialize(string portname, Action<LogLevel, string, string> log);

		/// <summary>
		/// The last request sent, which is useful for retries and for checking the sequence number.
		/// </summary>
		Fdm.IRequest LastRequest { get;}
	}
}
