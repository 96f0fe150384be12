using System.Globalization;
using Paycard;

namespace pelsalin
{
    /// <summary>
    /// Controller of DebitPage, the page of the logged-in session: StartReadingCardUiCmd reads a
    /// card (ReadPaycard), the keypad types the amount (digits shift in from the right as cents,
    /// "2", "5", "0" give "2.50"), OkUiCmd debits it (WritePaycard); MenuUiCmd logs out to Login,
    /// ExitUiCmd ends the app.
    /// </summary>
    public class Debit : BaseView, IDebit
    {
        private PcModel _currentPaycard;
        private string _input = string.Empty;

        public Debit()
        {
            Title = Properties.Resources.titel_Debit;
            Digit0UiCmd = new UiCmd("0", () => digit(0));
            Digit1UiCmd = new UiCmd("1", () => digit(1));
            Digit2UiCmd = new UiCmd("2", () => digit(2));
            Digit3UiCmd = new UiCmd("3", () => digit(3));
            Digit4UiCmd = new UiCmd("4", () => digit(4));
            Digit5UiCmd = new UiCmd("5", () => digit(5));
            Digit6UiCmd = new UiCmd("6", () => digit(6));
            Digit7UiCmd = new UiCmd("7", () => digit(7));
            Digit8UiCmd = new UiCmd("8", () => digit(8));
            Digit9UiCmd = new UiCmd("9", () => digit(9));
            BsUiCmd = new UiCmd("<", backspace);
            MenuUiCmd = new UiCmd(Properties.Resources.btn_Menu, logout);
            ResetUiCmd = new UiCmd(Properties.Resources.btn_Reset, reset);
            OkUiCmd = new UiCmd(Properties.Resources.btn_OK, ok);
            ExitUiCmd = new UiCmd(Properties.Resources.btn_Exit, () => new Unload());
            DebitHistoryUiCmd = new UiCmd(Properties.Resources.btn_DebitHistory, () => new ReceiptHistory(show));
            PaycardInfoUiCmd = new UiCmd(Properties.Resources.btn_PaycardInfo, () =>
            {
                if (CurrentPaycard != null)
                    new PaycardInfo(CurrentPaycard, show);
            });
            GetAllUiCmd = new UiCmd(Properties.Resources.btn_GetAll, getAll);
            StartReadingCardUiCmd = new UiCmd(Properties.Resources.btn_ReadCard, () => new ReadPaycard(Login.Session.User.Id, Login.Session.Id, card =>
            {
                CurrentPaycard = card;
                Message = null;
                show();
            }, show));
            show();
        }

        public PcModel CurrentPaycard
        {
            get => _currentPaycard;
            private set => setProperty(ref _currentPaycard, value);
        }

        public string Input
        {
            get => _input;
            private set => setProperty(ref _input, value);
        }

        public IUiCommand Digit0UiCmd { get; }

        public IUiCommand Digit1UiCmd { get; }

        public IUiCommand Digit2UiCmd { get; }

        public IUiCommand Digit3UiCmd { get; }

        public IUiCommand Digit4UiCmd { get; }

        public IUiCommand Digit5UiCmd { get; }

        public IUiCommand Digit6UiCmd { get; }

        public IUiCommand Digit7UiCmd { get; }

        public IUiCommand Digit8UiCmd { get; }

        public IUiCommand Digit9UiCmd { get; }

        public IUiCommand BsUiCmd { get; }

        public IUiCommand MenuUiCmd { get; }

        public IUiCommand ResetUiCmd { get; }

        public IUiCommand OkUiCmd { get; }

        public IUiCommand ExitUiCmd { get; }

        public IUiCommand DebitHistoryUiCmd { get; }

        public IUiCommand PaycardInfoUiCmd { get; }

        public IUiCommand GetAllUiCmd { get; }

        private void show()
        {
            Helper.ShowPage(new DebitPage(this));
        }

        /// <summary>
        /// The typed amount; 0 when nothing is typed.
        /// </summary>
        private decimal amount()
        {
            return Input.Length == 0 ? 0 : decimal.Parse(Input, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Shifts the digit in as the last cent digit, up to 7 digits (99999.99).
        /// </summary>
        private void digit(int value)
        {
            long cents = (long)(amount() * 100) * 10 + value;
            if (cents < 10000000)
                Input = (cents / 100m).ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Removes the last digit; nothing typed is left when no digit other than 0 remains.
        /// </summary>
        private void backspace()
        {
            long cents = (long)(amount() * 100) / 10;
            Input = cents == 0 ? string.Empty : (cents / 100m).ToString("0.00", CultureInfo.InvariantCulture);
        }

        private void reset()
        {
            Input = string.Empty;
            CurrentPaycard = null;
            Message = null;
        }

        /// <summary>
        /// The card's credit above its lower limit.
        /// </summary>
        private decimal usableCredit()
        {
            return CurrentPaycard.Credit - CurrentPaycard.CreditLowerLimit;
        }

        private void getAll()
        {
            if (CurrentPaycard != null)
                Input = usableCredit().ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Debits the typed amount from the read card when the card may be debited and the amount
        /// is above 0 and within the usable credit; else tells why not.
        /// </summary>
        private void ok()
        {
            if (CurrentPaycard == null)
                Message = Properties.Resources.txt_TapCard;
            else if (!CurrentPaycard.IsValidForDebit)
                Message = Properties.Resources.txt_CardInvalid;
            else if (amount() <= 0)
                Message = Properties.Resources.txt_EnterAmount;
            else if (amount() > usableCredit())
                Message = string.Format(Properties.Resources.txt_CreditInsufficient, usableCredit());
            else
            {
                Message = null;
                new WritePaycard(CurrentPaycard, amount(), show);
            }
        }

        /// <summary>
        /// Ends the session (SessionFinish) and goes back to Login.
        /// </summary>
        private void logout()
        {
            Login.Logout();
            new Login();
        }
    }
}
