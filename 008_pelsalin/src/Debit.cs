using Paycard;

namespace pelsalin
{
    /// <summary>
    /// Controller of DebitPage, the page of the logged-in session: MenuUiCmd logs out to Login,
    /// ExitUiCmd ends the app. Reading a card and debiting it are not done yet: the keypad, OK,
    /// reset, history, info and get-all commands do nothing.
    /// </summary>
    public class Debit : BaseView, IDebit
    {
        public Debit()
        {
            Title = Properties.Resources.titel_Debit;
            Digit0UiCmd = new UiCmd("0", () => { });
            Digit1UiCmd = new UiCmd("1", () => { });
            Digit2UiCmd = new UiCmd("2", () => { });
            Digit3UiCmd = new UiCmd("3", () => { });
            Digit4UiCmd = new UiCmd("4", () => { });
            Digit5UiCmd = new UiCmd("5", () => { });
            Digit6UiCmd = new UiCmd("6", () => { });
            Digit7UiCmd = new UiCmd("7", () => { });
            Digit8UiCmd = new UiCmd("8", () => { });
            Digit9UiCmd = new UiCmd("9", () => { });
            BsUiCmd = new UiCmd("<", () => { });
            MenuUiCmd = new UiCmd(Properties.Resources.btn_Menu, logout);
            ResetUiCmd = new UiCmd(Properties.Resources.btn_Reset, () => { });
            OkUiCmd = new UiCmd(Properties.Resources.btn_OK, () => { });
            ExitUiCmd = new UiCmd(Properties.Resources.btn_Exit, () => new Unload());
            DebitHistoryUiCmd = new UiCmd(Properties.Resources.btn_DebitHistory, () => { });
            PaycardInfoUiCmd = new UiCmd(Properties.Resources.btn_PaycardInfo, () => { });
            GetAllUiCmd = new UiCmd(Properties.Resources.btn_GetAll, () => { });
            Helper.ShowPage(new DebitPage(this));
        }

        public PcModel CurrentPaycard { get; }

        public string Input { get; }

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
