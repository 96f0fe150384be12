using System;

namespace pelsalin
{
    /// <summary>
    /// A page button's command with its caption; it is shown and can always run.
    /// </summary>
    public class UiCmd : IUiCommand
    {
        private readonly Action _execute;

        public UiCmd(string text, Action execute)
        {
            Text = text;
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public string Text { get; }

        public bool IsVisible => true;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
