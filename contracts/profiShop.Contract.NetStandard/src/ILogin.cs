/*
 * LoginPage's bindings: event and point-of-sale pickers, each with a visibility flag, user and
 * password entries, and exit, download-config and enter buttons.
 */
using System.Collections;

namespace pelsalin
{
    /// <summary>
    /// LoginPage
    /// </summary>
    public interface ILogin : IBaseController
    {
        bool EventsVisible { get; }
        /// <summary>
        /// The list is untyped, so the page binds whatever item type the controller puts in it.
        /// </summary>
        IList Events { get; }
        object Event { get; set; }
        bool PointOfSalesVisible { get; }
        IList PointOfSales { get; }
        object PointOfSale { get; set; }
        string User { get; set; }
        string Password { get; set; }
        IUiCommand ExitUiCmd { get; }
        IUiCommand DownloadConfigUiCmd { get; }
        IUiCommand EnterUiCmd { get; }
    }
}
