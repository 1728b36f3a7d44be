// Stand-in for Android: the device that hosts the app (its folders and settings).
// Not an Android API: the device host (stubs/AndroidHost) and the tests set it up.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Android.Host
{
    /// <summary>
    /// The device folder: files/ (GetExternalFilesDir), the Android id, the paired Bluetooth
    /// devices, the image the camera hands back and what each Bluetooth printer received.
    /// </summary>
    public static class Device
    {
        static string pasta = Path.Combine(Path.GetTempPath(), "coletor-device");

        /// <summary>The device folder; created on first use.</summary>
        public static string Folder
        {
            get { Directory.CreateDirectory(pasta); return pasta; }
            set
            {
                pasta = Path.GetFullPath(value);
                // On the device the app's local data folder (LocalApplicationData) is its own.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Criar(Path.Combine(pasta, "data")));
            }
        }

        /// <summary>What GetExternalFilesDir(null) gives.</summary>
        public static string FilesDir => Criar(Path.Combine(Folder, "files"));

        /// <summary>The Android id (Settings.Secure.AndroidId), from the file android_id.</summary>
        public static string AndroidId
        {
            get
            {
                string arq = Path.Combine(Folder, "android_id");
                if (!File.Exists(arq)) File.WriteAllText(arq, Guid.NewGuid().ToString("N").Substring(0, 16));
                return File.ReadAllText(arq).Trim();
            }
            set { File.WriteAllText(Path.Combine(Folder, "android_id"), value); }
        }

        /// <summary>The paired Bluetooth devices, one "name|address" a line in bluetooth.txt.</summary>
        public static List<(string Nome, string Endereco)> PairedDevices
        {
            get
            {
                string arq = Path.Combine(Folder, "bluetooth.txt");
                if (!File.Exists(arq)) return new List<(string, string)>();
                return File.ReadAllLines(arq).Where(l => l.Contains('|'))
                    .Select(l => (l.Split('|')[0].Trim(), l.Split('|')[1].Trim())).ToList();
            }
        }

        public static void PairDevice(string nome, string endereco) =>
            File.AppendAllText(Path.Combine(Folder, "bluetooth.txt"), nome + "|" + endereco + "\n");

        /// <summary>The file a Bluetooth printer's output is appended to.</summary>
        public static string PrinterOutput(string endereco) =>
            Path.Combine(Criar(Path.Combine(Folder, "printers")), endereco.Replace(':', '-') + ".bin");

        /// <summary>The image the camera (or the gallery) hands back; null: the user cancels.</summary>
        public static string CameraImage { get; set; }

        static string Criar(string dir) { Directory.CreateDirectory(dir); return dir; }
    }
}
