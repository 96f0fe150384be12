// Stand-in for android.bluetooth (Xamarin.Android binding): paired devices from the device folder, RFCOMM sockets writing to printer files.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.StandIn;
using Java.Util;

namespace Android.Bluetooth
{
    public enum Bond
    {
        Bonded = 12
    }

    /// <summary>
    /// The simulated phone's Bluetooth adapter. Its bonded devices are listed in
    /// bluetooth/paired.json under Device.Root: [{"name": "...", "address": "00:11:22:33:44:55"}];
    /// an optional "link" is "off" (the printer is off or out of range) or "drops" (the link drops
    /// at the first write).
    /// </summary>
    public sealed class BluetoothAdapter
    {
        private BluetoothAdapter() { }

        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        public ICollection<BluetoothDevice> BondedDevices
        {
            get
            {
                string path = Device.PathOf("bluetooth/paired.json");
                if (!File.Exists(path))
                    return new List<BluetoothDevice>();
                using (JsonDocument paired = JsonDocument.Parse(File.ReadAllText(path)))
                    return paired.RootElement.EnumerateArray()
                        .Select(d => new BluetoothDevice(d.GetProperty("name").GetString(), d.GetProperty("address").GetString(),
                            d.TryGetProperty("link", out JsonElement link) ? link.GetString() : null))
                        .ToList();
            }
        }
    }

    public sealed class BluetoothDevice
    {
        internal BluetoothDevice(string name, string address, string link)
        {
            Name = name;
            Address = address;
            Link = link;
        }

        public string Name { get; }

        public string Address { get; }

        internal string Link { get; }

        public Bond BondState
        {
            get { return Bond.Bonded; }
        }

        public BluetoothSocket CreateRfcommSocketToServiceRecord(UUID uuid)
        {
            return new BluetoothSocket(this);
        }
    }

    /// <summary>
    /// A connection to a paired printer: what is written is appended to
    /// bluetooth/&lt;address with '-'&gt;.prn under Device.Root; the printer sends nothing back.
    /// A printer that is off cannot be connected; a link that drops fails each write.
    /// </summary>
    public sealed class BluetoothSocket
    {
        private readonly BluetoothDevice _device;

        internal BluetoothSocket(BluetoothDevice device)
        {
            _device = device;
        }

        public bool IsConnected { get; private set; }

        public Stream OutputStream { get; private set; }

        public Stream InputStream { get; private set; }

        public void Connect()
        {
            if (_device.Link == "off")
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
            OutputStream = _device.Link == "drops" ? new DroppedStream()
                : new FileStream(Device.PathOf("bluetooth/" + _device.Address.Replace(':', '-') + ".prn"), FileMode.Append);
            InputStream = Stream.Null;
            IsConnected = true;
        }

        public void Close()
        {
            OutputStream?.Dispose();
            IsConnected = false;
        }

        private sealed class DroppedStream : MemoryStream
        {
            public override void Write(byte[] buffer, int offset, int count)
            {
                throw new Java.IO.IOException("Broken pipe");
            }
        }
    }
}
