/*
 * Works out a print route from the stored choice, lets the settings view change it and sends a
 * document along it. The route lives in _bluetooth, read by both Choosen properties and written
 * only through choose(), which also stores it. print() and refreshBT() share the inherited IsBusy
 * flag, so neither starts while the other is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Calletia.Aux;
using daldelor.HAL;
using daldelor.Logging;
using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Base of the controllers that print receipts (Receipt, ReceiptHistory): the PrintSettings
    /// view and printing. The routes are the device's print service (IPrintService, when it is
    /// connected) and a paired Bluetooth printer (when the HAL has an IBluetoothRadio); the choice
    /// is stored (DataService), the first time the print service if it is there.
    /// </summary>
    public class PrintView : BaseView, IPrintSettings
    {
        /// <summary>
        /// null means no route: nothing is stored and neither route is supported. false means the
        /// print service and true means Bluetooth.
        /// </summary>
        private bool? _bluetooth;
        private bool _isSettingsViewVisible;
        private IList<BluetoothDevice> _btDevices = new List<BluetoothDevice>();
        private BluetoothDevice _selectedBTDevice;

        static PrintView()
        {
            // Code page 858 of the ESC/POS conversion.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public PrintView()
        {
            var choice = DependencyService.Resolve<DataService>().LoadPrinterChoice();
            // A stored choice wins even if its route is gone now. Without one, a connected print
            // service gives false and otherwise a Bluetooth radio gives true. Nothing is saved
            // here, so the next start decides again.
            if (choice != null)
                _bluetooth = choice.Bluetooth;
            else if (IsPrintServiceSupported)
                _bluetooth = false;
            else if (IsBluetoothSupported)
                _bluetooth = true;
            PrintSettingsUiCmd = new UiCmd(Properties.Resources.btn_PrintSettings, () => IsSettingsViewVisible = !IsSettingsViewVisible);
            RefreshBTUiCmd = new UiCmd(Properties.Resources.btn_Refresh, refreshBT);
            // Fills the printer list at once so the stored printer is selected before the user
            // prints.
            if (IsBluetoothSupported)
                refreshBT();
        }

        public bool IsPrintServiceSupported => DependencyService.Resolve<IPrintService>()?.IsConnected == true;

        public bool IsPrintServiceChoosen
        {
            get => _bluetooth == false;
            set
            {
                // Only true has an effect. Setting false never clears the route, so the two
                // properties act as a radio pair.
                if (value && _bluetooth != false)
                    choose(false);
            }
        }

        public bool IsBluetoothSupported => HAL.GetBest<IBluetoothRadio>() != null;

        public bool IsBluetoothChoosen
        {
            get => _bluetooth == true;
            set
            {
                if (value && _bluetooth != true)
                    choose(true);
            }
        }

        public IList<BluetoothDevice> BTDevices
        {
            get => _btDevices;
            private set => setProperty(ref _btDevices, value);
        }

        public BluetoothDevice SelectedBTDevice
        {
            get => _selectedBTDevice;
            set
            {
                if (value == _selectedBTDevice)
                    return;
                setProperty(ref _selectedBTDevice, value);
                // Picking a printer also switches to the Bluetooth route and stores its Id.
                // Clearing the selection keeps the current route.
                if (value != null)
                    choose(true);
            }
        }

        public IUiCommand RefreshBTUiCmd { get; }

        public bool IsSettingsViewVisible
        {
            get => _isSettingsViewVisible;
            private set => setProperty(ref _isSettingsViewVisible, value);
        }

        public IUiCommand PrintSettingsUiCmd { get; }

        /// <summary>
        /// Prints document (PrintReceiptDocBuilder.Document) through the chosen route.
        /// </summary>
        protected async void print(string document)
        {
            if (IsBusy)
                return;
            // Taken before the await so the background task uses the printer selected when
            // printing began.
            var printer = SelectedBTDevice;
            // The current route must be ready. With the print service chosen but not connected, or
            // with no route (_bluetooth null) or no printer selected, the user gets txt_NoPrinter.
            if (IsPrintServiceChoosen ? !IsPrintServiceSupported : (!IsBluetoothChoosen || printer == null))
            {
                Message = Properties.Resources.txt_NoPrinter;
                return;
            }

            IsBusy = true;
            Message = null;
            try
            {
                if (IsPrintServiceChoosen)
                    DependencyService.Resolve<IPrintService>().Print(document);
                else
                    await Task.Run(() =>
                    {
                        // Each job sets up its own printer instance and takes it down again, so no
                        // connection is kept between prints.
                        var bluetooth = HAL.GetBest<IBluetoothPrinter>();
                        bluetooth.Logger = DependencyService.Resolve<ILogger>();
                        bluetooth.Device = printer;
                        bluetooth.Init();
                        try
                        {
                            bluetooth.Print(new PrintReceiptToEscPosConverter().Convert(document));
                        }
                        finally
                        {
                            // Runs even when conversion or printing throws, so the printer is
                            // released before the exception reaches the catch below.
                            bluetooth.Deinit();
                        }
                    });
                Message = Properties.Resources.txt_Printed;
            }
            catch (Exception ex)
            {
                Log.OnLog(LogLevel.Warning, ex, "PrintView.print()");
                Message = string.Format(Properties.Resources.txt_PrintFailed, ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Stores the route (and the selected printer) and shows the choice.
        /// </summary>
        private void choose(bool bluetooth)
        {
            // Saves the current SelectedBTDevice Id with either route. When called from the
            // SelectedBTDevice setter, the field already holds the new device.
            DependencyService.Resolve<DataService>().SavePrinterChoice(new PrinterChoice { Bluetooth = bluetooth, BluetoothDeviceId = SelectedBTDevice?.Id });
            setProperty(ref _bluetooth, bluetooth, nameof(IsPrintServiceChoosen));
            setProperty(ref _bluetooth, bluetooth, nameof(IsBluetoothChoosen));
        }

        /// <summary>
        /// Lists the paired printers; the stored one is selected again.
        /// </summary>
        private async void refreshBT()
        {
            // Skipped while a print is running because IsBusy is shared. The list then stays as it
            // was.
            if (IsBusy)
                return;
            IsBusy = true;
            var radio = HAL.GetBest<IBluetoothRadio>();
            radio.Logger = DependencyService.Resolve<ILogger>();
            try
            {
                // The search runs off the UI thread. A false result leaves the list and the
                // selection unchanged.
                if (await Task.Run(() => radio.SearchPairedPrinters()))
                {
                    string stored = DependencyService.Resolve<DataService>().LoadPrinterChoice()?.BluetoothDeviceId;
                    BTDevices = radio.PairedPrinters;
                    // Set on the field directly so the setter's choose(true) does not run and
                    // rewrite the stored choice. A missing or unknown stored Id gives null.
                    _selectedBTDevice = BTDevices.FirstOrDefault(d => d.Id == stored);
                    setProperty(ref _selectedBTDevice, _selectedBTDevice, nameof(SelectedBTDevice));
                }
            }
            catch (Exception ex)
            {
                // Radio errors are shown to the user rather than logged.
                Message = ex.Message;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
