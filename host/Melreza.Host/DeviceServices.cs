// Stand-ins for the Android platform services that MainActivity registers (Droid/Services), for the
// ones whose Droid class needs Android; DroidSQLite itself is compiled in from the Android head.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using Melreza.Core.Models;
using Melreza.Core.Service;
using Melreza.Core.Service.Interface;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.Services;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace Melreza.Host
{
    /// <summary>
    /// Stand-in for Droid BuildNumberProvider (the installed package's version): the version of
    /// this program, "major.minor.build"; the build number is its third number.
    /// </summary>
    public class BuildNumberProvider : IBuildNumberProvider
    {
        private static readonly Version Version = typeof(BuildNumberProvider).Assembly.GetName().Version;

        public int GetBuildNumber()
        {
            return Version.Build;
        }

        public string GetBuildVersion()
        {
            return Version.ToString(3);
        }
    }

    /// <summary>
    /// Stand-in for Droid BarcodeService (ZXing with an Android bitmap): the same QR code, drawn
    /// by ZXing.Net into a PNG. The margin of 10 is inside the given width and height; the stream
    /// starts at its first byte and belongs to the caller.
    /// </summary>
    public class BarcodeService : IBarcodeService
    {
        public Stream ConvertImageStream(string text, int width = 720, int height = 720)
        {
            var writer = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new EncodingOptions
                {
                    Width = width,
                    Height = height,
                    Margin = 10
                }
            };

            var image = writer.Write(text);

            var stream = new MemoryStream();
            WritePng(image, stream);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// A grey-scale PNG (8 bits) of the BGRA pixels.
        /// </summary>
        private static void WritePng(PixelData image, Stream stream)
        {
            stream.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);

            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)image.Width);
            WriteBigEndian(header, 4, (uint)image.Height);
            header[8] = 8; // bit depth
            header[9] = 0; // grey-scale
            WriteChunk(stream, "IHDR", header);

            var data = new MemoryStream();
            using (var zlib = new ZLibStream(data, CompressionLevel.Optimal, true))
            {
                var row = new byte[image.Width + 1];
                for (var y = 0; y < image.Height; y++)
                {
                    row[0] = 0; // no filter
                    for (var x = 0; x < image.Width; x++)
                    {
                        var pixel = (y * image.Width + x) * 4;
                        row[x + 1] = (byte)((image.Pixels[pixel] + image.Pixels[pixel + 1] + image.Pixels[pixel + 2]) / 3);
                    }

                    zlib.Write(row, 0, row.Length);
                }
            }

            WriteChunk(stream, "IDAT", data.ToArray());
            WriteChunk(stream, "IEND", new byte[0]);
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var length = new byte[4];
            WriteBigEndian(length, 0, (uint)data.Length);
            stream.Write(length, 0, 4);

            var typeAndData = new byte[4 + data.Length];
            for (var i = 0; i < 4; i++)
            {
                typeAndData[i] = (byte)type[i];
            }

            Array.Copy(data, 0, typeAndData, 4, data.Length);
            stream.Write(typeAndData, 0, typeAndData.Length);

            var crc = new byte[4];
            WriteBigEndian(crc, 0, Crc32(typeAndData));
            stream.Write(crc, 0, 4);
        }

        private static uint Crc32(byte[] bytes)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }

            return crc ^ 0xFFFFFFFFu;
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }

    /// <summary>
    /// Stand-in for Droid SwitchIdleService (the window's keep-screen-on flag): the text screen
    /// never sleeps, so the flag is only kept.
    /// </summary>
    public class SwitchIdleService : ISwitchIdleService
    {
        public bool KeepScreenOn { get; private set; }

        public void SwitchIt(bool state)
        {
            KeepScreenOn = state;
        }
    }

    /// <summary>
    /// Stand-in for Droid UpdateService (the installed package name and the store): the same
    /// package name; no store page to read here, so no update is found; going to the store prints
    /// the store address on the screen.
    /// </summary>
    public class UpdateService : IUpdateService
    {
        public const string PACKAGENAME = "melreza.velvalin.be";

        public string GetBundleId()
        {
            return PACKAGENAME;
        }

        public bool IsUpdateAvailable(string buildVersion)
        {
            return false;
        }

        public void GoToStore(string langue)
        {
            Device.OpenUri(new Uri("market://details?id=" + PACKAGENAME));
        }
    }

    /// <summary>
    /// Stand-in for Droid MystifySoftKeyboardService (hides the soft keyboard): the text screen
    /// has no soft keyboard.
    /// </summary>
    public class MystifySoftKeyboardService : IMystifySoftKeyboardService
    {
        public void DeMystify()
        {
        }

        public void Mystify()
        {
        }
    }

    /// <summary>
    /// Stand-in for Droid BluetoothPlateformSpecificic (serial reader over the Bluetooth adapter):
    /// this machine has no adapter, so nothing is paired, the state stays Disabled and a start
    /// reports NoAdapter once, as the Droid loop does when the adapter is missing.
    /// </summary>
    public class BluetoothPlateformSpecificic : IBluetoothPlateformSpecificic
    {
        public CancellationTokenSource CancellationToken { get; private set; }

        public event EventHandler WhenErrorHappened;

        /// <summary>
        /// Never raised: with no adapter the state does not change and nothing is read.
        /// </summary>
        public event EventHandler WhenStateIsChanging
        {
            add { }
            remove { }
        }

        public event EventHandler WhenHasRedSomething
        {
            add { }
            remove { }
        }

        public string Data { get; private set; }

        public Enumerator.SerialBluetoothError ErrorCode { get; private set; }

        public Enumerator.SerialBluetoothState StateCode { get; private set; } = Enumerator.SerialBluetoothState.Disabled;

        public void Start(string name, int sleepTime = 200, bool readAsCharArray = false)
        {
            CancellationToken = new CancellationTokenSource();
            // The event fires before ErrorCode is updated, as in the Droid class.
            WhenErrorHappened?.Invoke(Enumerator.SerialBluetoothError.NoAdapter, null);
            ErrorCode = Enumerator.SerialBluetoothError.NoAdapter;
        }

        public void Cancel()
        {
            CancellationToken?.Cancel();
        }

        public bool IsListening()
        {
            return false;
        }

        public List<IBluetoothDevice> BluetoothDeviceList()
        {
            ErrorCode = Enumerator.SerialBluetoothError.NoAdapter;
            return new List<IBluetoothDevice>();
        }

        public List<IBluetoothDevice> AllFlexDevice()
        {
            return BluetoothDeviceList();
        }

        public void OpenSetting()
        {
        }
    }

    /// <summary>
    /// Stand-in for Droid Statusbar (tints the window's status bar): the text screen has no status
    /// bar, so the colour is only kept.
    /// </summary>
    public class Statusbar : IStatusBarPlatformSpecific
    {
        public Color Color { get; private set; }

        public void SetStatusBarColor(Color color)
        {
            Color = color;
        }
    }
}
