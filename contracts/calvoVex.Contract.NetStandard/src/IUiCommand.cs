using System.Windows.Input;

namespace pelsalin
{
    /// <summary>
    /// A page's button: the command it runs, its caption and whether it is shown.
    /// </summary>
    public interface IUiCommand : ICommand
    {
        string Text { get; }
        bool IsVisible { get; }
    }
}
