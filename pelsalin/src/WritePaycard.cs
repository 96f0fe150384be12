/*
 * Takes a card as it was last read and an amount, shows the page and waits for a tap at once.
 * write loops on PaycardService.NextCard until the tapped card's id matches. It then writes a
 * clone with the credit lowered, and only after that write does recordDebit build and queue the
 * transaction, sale, position and receipt, before the send and the receipt page. write and cancel
 * do nothing while IsBusy is set.
 */
using System;
using System.Globalization;
using Calletia.Aux;
using Paycard;
using Soldevo.RestServer.Contract.Shop;
using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Controller of WritePaycardPage: waits for the read card on the reader and writes its credit
    /// less amount; another card is refused. Then it records the KartenTransaktion (Type 2, debit;
    /// Amount negative), the Sale, its SalePos (the config's ChargingArticle) and SaleReceipt,
    /// keeps the receipt for the history, sends the results and shows the Receipt. Repeat waits
    /// for the card again after a failed write, Cancel goes back (onCancel) without a change.
    /// </summary>
    public class WritePaycard : BaseView, IWritePaycard
    {
        /// <summary>
        /// The card as last read, never changed here: write clones it before lowering the credit,
        /// and recordDebit takes CreditOld from it.
        /// </summary>
        private readonly PcModel _card;
        private readonly decimal _amount;
        private readonly Action _onCancel;

        public WritePaycard(PcModel card, decimal amount, Action onCancel)
        {
            _card = card;
            _amount = amount;
            _onCancel = onCancel;
            Title = Properties.Resources.titel_WritePaycard;
            SubTitle = string.Format(Properties.Resources.txt_DebitTotal, amount);
            CancelUiCmd = new UiCmd(Properties.Resources.btn_Cancel, cancel);
            RepeatUiCmd = new UiCmd(Properties.Resources.btn_Repeat, write);
            Helper.ShowPage(new WritePaycardPage(this));
            Platform.ActivateNfc();
            // Starts waiting for the card at once; Repeat runs this same method after an attempt
            // ended early.
            write();
        }

        public string SubTitle { get; }

        public PcId IdOfPaycardToWrite => _card.Id;

        public IUiCommand CancelUiCmd { get; }

        public IUiCommand RepeatUiCmd { get; }

        private async void write()
        {
            if (IsBusy)
                return;

            var service = DependencyService.Resolve<PaycardService>();
            Message = Properties.Resources.txt_TapCard;
            PcModel written;
            while (true)
            {
                // NextCard reports reader messages through the callback; a null card ends this
                // attempt with NFC still on and nothing recorded.
                var read = await service.NextCard(message => Message = message);
                if (read == null)
                    return;
                // Any card but the one read before only changes the message, and the loop waits
                // for the next tap.
                if (!read.Id.Equals(_card.Id))
                {
                    Message = Properties.Resources.txt_WrongCard;
                    continue;
                }

                // The clone keeps _card at its old credit: with credit 20.00 and amount 5.50, next
                // gets 14.50 and _card stays at 20.00 for CreditOld.
                var next = (PcModel)_card.Clone();
                next.Credit -= _amount;
                written = await writeCard(paycards => paycards.Write(next));
                // A null result ends the attempt without recording anything, so Repeat starts over
                // from the read.
                if (written == null)
                    return;
                break;
            }

            Platform.DeactivateNfc();
            var receipt = recordDebit(written);
            // The send is not awaited, so the receipt page opens without waiting for the server;
            // recordDebit has already queued the results.
            _ = DependencyService.Resolve<SendResultDataToServer>().Send();
            new Receipt(receipt);
        }

        /// <summary>
        /// Queues the debit's results and keeps its receipt; gives the receipt.
        /// </summary>
        private StoredReceipt recordDebit(PcModel card)
        {
            var data = DependencyService.Resolve<DataService>();
            var config = data.LoadConfig();
            var session = Login.Session;
            // One timestamp serves the transaction, the sale and the receipt, so they all agree.
            var now = DateTime.Now;
            var transaction = new KartenTransaktionDto
            {
                ID = Guid.NewGuid().ToString(),
                CardUID = card.Id.Uid,
                TrxTimestamp = now,
                CreditOld = _card.Credit,
                Amount = -_amount,
                CreditNew = card.Credit,
                TrxCountCard = (int)card.WriteCounter,
                Type = 2,
                LoginSessionID = session.Id
            };
            var sale = new SaleDto
            {
                ID = Guid.NewGuid().ToString(),
                SaleNr = data.NextSaleNumber(),
                LoginSessionID = session.Id,
                TrxTimestamp = now,
                KartenTransaktionID = transaction.ID
            };
            var doc = receiptDocument(config, session, sale.SaleNr, now, transaction, card.Id.Number);
            var receipt = new StoredReceipt { SaleNr = sale.SaleNr, Timestamp = now, Printout = doc.Document, PrintoutPreview = doc.DocumentPlainText };

            data.AddResult(new ProfiShopResultDataDto { KartenTransaktion = transaction });
            data.AddResult(new ProfiShopResultDataDto { Sale = sale });
            data.AddResult(new ProfiShopResultDataDto
            {
                SalePos = new SalePosDto { SaleID = sale.ID, idSalePos = 0, ArtikelID = config.ChargingArticle.Id, Anzahl = 1, Price = _amount }
            });
            data.AddResult(new ProfiShopResultDataDto
            {
                SaleReceipt = new SaleReceiptDto { SaleID = sale.ID, Number = 0, PrintoutPreview = receipt.PrintoutPreview, Printout = receipt.Printout }
            });
            data.AddReceipt(receipt);
            return receipt;
        }

        /// <summary>
        /// The receipt: partner, event and point of sale, date and sale number, card number, old
        /// credit, amount, new credit.
        /// </summary>
        private static PrintReceiptDocBuilder receiptDocument(ProfiShopConfigDto config, LoginSession session, int saleNr, DateTime now, KartenTransaktionDto transaction, string cardNumber)
        {
            var partner = config.AccountingPartner;
            var doc = new PrintReceiptDocBuilder();
            doc.Bold = true;
            doc.PrintCentered(string.IsNullOrEmpty(partner.CompanyName) ? partner.FirstName + " " + partner.LastName : partner.CompanyName);
            doc.Bold = false;
            doc.PrintCentered(session.Event.Name);
            doc.PrintCentered(session.PointOfSale.Description);
            doc.PrintFullLine('-');
            // Invariant culture keeps the date and the "0.00" amounts below in a fixed form with a
            // point as decimal separator, whatever the device's language; -5.5 prints as -5.50.
            doc.Print(now.ToString("dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture));
            doc.PrintAlignedRight(Properties.Resources.label_SaleNr + " " + saleNr);
            line(doc, Properties.Resources.label_cardnr, cardNumber);
            line(doc, Properties.Resources.label_CreditOld, transaction.CreditOld.ToString("0.00", CultureInfo.InvariantCulture));
            line(doc, Properties.Resources.label_charge_amount, transaction.Amount.ToString("0.00", CultureInfo.InvariantCulture));
            doc.Bold = true;
            line(doc, Properties.Resources.label_CreditNew, transaction.CreditNew.ToString("0.00", CultureInfo.InvariantCulture));
            doc.Bold = false;
            doc.PrintFullLine('-');
            // EndPrint closes the document before recordDebit reads Document and DocumentPlainText
            // from it.
            doc.EndPrint();
            return doc;
        }

        private static void line(PrintReceiptDocBuilder doc, string label, string value)
        {
            doc.PrintCRLF();
            doc.Print(label);
            doc.PrintAlignedRight(value);
        }

        private void cancel()
        {
            if (IsBusy)
                return;
            // The pending read is stopped and NFC turned off before _onCancel hands control back,
            // with nothing recorded.
            DependencyService.Resolve<PaycardService>().StopReading();
            Platform.DeactivateNfc();
            _onCancel();
        }
    }
}
