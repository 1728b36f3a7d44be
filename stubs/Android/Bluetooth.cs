// Stand-in for Android: Android.Bluetooth and Java.Util.UUID. The paired devices are the device's
// (Android.Host.Device.PairedDevices); what an RFCOMM socket writes is appended to Device.PrinterOutput(address).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Host;

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

        public static BluetoothAdapter DefaultAdapter => new BluetoothAdapter();

        public bool IsEnabled => true; // the device's Bluetooth is always on

        public ICollection<BluetoothDevice> BondedDevices =>
            Device.PairedDevices.Select(d => new BluetoothDevice(d.Endereco, d.Nome)).ToList();

        // As Android: any well-formed address (upper-case hex) gives a device, paired or not.
        public BluetoothDevice GetRemoteDevice(string address)
        {
            if (address == null || !Regex.IsMatch(address, "^[0-9A-F]{2}(:[0-9A-F]{2}){5}$"))
                throw new Java.Lang.IllegalArgumentException(address + " is not a valid Bluetooth address");
            return new BluetoothDevice(address, Device.PairedDevices.FirstOrDefault(d => d.Endereco == address).Nome);
        }

        internal static bool Pareado(string address) => Device.PairedDevices.Any(d => d.Endereco == address);
    }

    public sealed class BluetoothDevice : Java.Lang.Object
    {
        internal BluetoothDevice(string address, string name) { Address = address; Name = name; }

        public string Address { get; }
        public string Name { get; }

        /// <summary>
        /// The UUID is ignored here, so any service record gives a socket to the same device.
        /// </summary>
        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(this);
    }

    public sealed class BluetoothSocket : Java.Lang.Object
    {
        readonly BluetoothDevice device;
        string saida;
        internal BluetoothSocket(BluetoothDevice device) { this.device = device; OutputStream = new Saida(this); }

        public bool IsConnected => saida != null;
        public Stream OutputStream { get; }

        // Only a paired device answers; it is then taken to be in reach.
        public void Connect()
        {
            if (!BluetoothAdapter.Pareado(device.Address))
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
            saida = Device.PrinterOutput(device.Address);
        }

        public void Close() => saida = null;

        sealed class Saida : Stream
        {
            readonly BluetoothSocket s;
            public Saida(BluetoothSocket s) { this.s = s; }

            public override void Write(byte[] buffer, int offset, int count)
            {
                if (!s.IsConnected) throw new Java.IO.IOException("socket closed");
                using var f = new FileStream(s.saida, FileMode.Append, FileAccess.Write);
                f.Write(buffer, offset, count);
            }

            public override void Flush() { }
            public override bool CanRead => false;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        readonly Guid valor;
        UUID(Guid valor) { this.valor = valor; }

        public static UUID FromString(string name) =>
            Guid.TryParseExact(name ?? "", "D", out Guid g) ? new UUID(g) : throw new Java.Lang.IllegalArgumentException("Invalid UUID string: " + name);

        public override string ToString() => valor.ToString("D"); // lower case, as Java
    }
}
