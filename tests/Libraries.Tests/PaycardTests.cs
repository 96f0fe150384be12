/*
 * Checks the PcModel card model. The stored hash must reveal tampering, and validity must hang on
 * issue state, server validation and blacklisting. Credit limits must come from the edition or
 * from offline activation. The tests also cover Clone, complimentary bit numbering, and the PcNTAG
 * per-UID key derivation and encryption round trip.
 */
using System;
using System.Linq;
using Paycard;
using Xunit;

namespace Libraries.Tests
{
    public class PaycardTests
    {
        static PcModel Card()
        {
            var card = new PcModel(Cardtype.DesFire)
            {
                Id = new PcId("04A1B2C3D4E5F6", "1234"),
                Mandant = 7,
                IsInitialized = true,
                IsIssued = true,
                DataVersion = 3,
                Credit = 12.5m,
                Edition = new PaycardEdition { Name = "E1", LowerLimit = -5m, UpperLimit = 50m }
            };
            // The hash is computed last over the finished card, so any field changed afterwards no
            // longer matches it.
            card.Hash = card.CalcHash();
            return card;
        }

        [Fact]
        public void MatchingHashIsValidTamperedCreditIsSuspectedScamUnknownDataVersionIsNot()
        {
            var good = Card();
            var tampered = Card();
            // Only the credit changes after hashing. This card must be invalid, flagged as a
            // suspected scam and reported as a ContentError.
            tampered.Credit = 99m;

            Assert.True(good.IsValid);
            Assert.False(good.SuspectedScam);
            Assert.False(tampered.IsValid);
            Assert.True(tampered.SuspectedScam);
            Assert.Equal(LocalValidationResults.ContentError, tampered.LocalValidationResult);

            var future = Card();
            // A data version of 6 makes the card invalid without flagging it as a scam, unlike a
            // hash mismatch on the known version 3.
            future.DataVersion = 6;
            Assert.False(future.IsValid);
            Assert.False(future.SuspectedScam);
        }

        [Fact]
        public void CloneKeepsTheCardsStateForTheNextWrite()
        {
            var card = Card();
            card.WasIssued = true;

            var copy = (PcModel)card.Clone();

            Assert.True(copy.WasIssued);
            // The copy is expected to compare equal and to carry both the credit and the WasIssued
            // flag.
            Assert.Equal(card, copy);
            Assert.Equal(card.Credit, copy.Credit);
        }

        [Fact]
        public void DebitNeedsServerValidationAndPaymentNeedsIssue()
        {
            var card = Card();
            // The card is issued but not validated by the server, so payment is allowed and debit
            // is not.
            Assert.False(card.IsValidForDebit);
            Assert.True(card.IsValidForPayment);

            card.IsValidatedByServer = PcModel.OnlineValidationStates.Valid;
            Assert.True(card.IsValidForDebit);

            card.IsIssued = false;
            Assert.False(card.IsValidForDebit);
            Assert.False(card.IsValidForPayment);
            // WasAutoIssued stands in for IsIssued for payment only; debit stays refused.
            card.WasAutoIssued = true;
            Assert.True(card.IsValidForPayment);

            // A blacklisted card fails payment and overall validity, whatever its issue flags.
            card.IsValidatedByServer = PcModel.OnlineValidationStates.Blacklisted;
            Assert.False(card.IsValidForPayment);
            Assert.False(card.IsValid);
        }

        [Fact]
        public void LimitsComeFromEditionAndOfflineActivation()
        {
            var card = Card();
            Assert.Equal(-5m, card.CreditLowerLimit);
            Assert.Equal(50m, card.CreditUpperLimit);
            // The maximum charge is the headroom up to the edition's upper limit: 50 − 12.5 =
            // 37.5.
            Assert.Equal(37.5m, card.MaxCharge);

            card.IsOfflineActivated = true;
            card.Credit = 60m;
            // Offline activation raises the lower limit to 0. With the credit at 60 above the
            // upper limit of 50, MaxCharge is expected to be 0 rather than 50 − 60 = −10.
            Assert.Equal(0m, card.CreditLowerLimit);
            Assert.Equal(0m, card.MaxCharge);
        }

        [Fact]
        public void ComplimentaryNumbersMapToBitsFromOne()
        {
            var card = new PcModel();
            card.ComplSet(1, true);
            card.ComplSet(16, true);
            card.ComplSet(16, true);
            // Number n maps to bit n − 1: 1 gives 0x0001 and 16 gives 0x8000. Setting 16 twice
            // changes nothing.
            Assert.Equal(0x8001, card.ComplBits);
            Assert.True(card.ComplIsSet(16));
            Assert.False(card.ComplIsSet(2));

            card.ComplSet(1, false);
            card.ComplSet(1, false);
            Assert.Equal(0x8000, card.ComplBits);
            // Only 16 numbers fit, so 17 must throw ArgumentException.
            Assert.Throws<ArgumentException>(() => card.ComplSet(17, true));
        }

        [Fact]
        public void NtagKeysAreDiversifiedPerUidAndAesRoundTrips()
        {
            byte[] master1 = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            byte[] master2 = Enumerable.Range(100, 16).Select(i => (byte)i).ToArray();
            byte[] uid = { 0x04, 0xA1, 0xB2, 0xC3, 0xD4, 0xE5, 0xF6 };
            byte[] otherUid = { 0x04, 0xA1, 0xB2, 0xC3, 0xD4, 0xE5, 0xF7 };

            // Two 16-byte master keys and a 7-byte UID yield a 32-byte key. The key must be
            // reproducible, and it must change when only the last UID byte changes. The
            // single-uint overload must also depend on the UID.
            byte[] key = PcNTAG.CreateIndividualKey(master1, master2, uid);
            Assert.Equal(32, key.Length);
            Assert.Equal(key, PcNTAG.CreateIndividualKey(master1, master2, uid));
            Assert.NotEqual(key, PcNTAG.CreateIndividualKey(master1, master2, otherUid));
            Assert.NotEqual(PcNTAG.CreateIndividualKey(0x12345678u, uid), PcNTAG.CreateIndividualKey(0x12345678u, otherUid));

            byte[] data = Enumerable.Range(0, 20).Select(i => (byte)i).ToArray();
            byte[] cipher = PcNTAG.Encode(key, data);
            // 20 plain bytes become 32 cipher bytes, two 16-byte blocks. Decode must return
            // exactly the original 20 bytes.
            Assert.Equal(32, cipher.Length);
            Assert.NotEqual(data, cipher.Take(20).ToArray());
            Assert.Equal(data, PcNTAG.Decode(key, cipher));
        }
    }
}
