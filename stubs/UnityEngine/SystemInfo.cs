// Stand-in for UnityEngine.SystemInfo: facts about the machine the game runs on.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3,
    }

    public sealed class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";

        // Memory in megabytes.
        public static int systemMemorySize
        {
            get
            {
                // Memory the .NET garbage collector may use, not installed RAM as Unity gives;
                // 4096 when that is not positive.
                long bytes = GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
                return bytes > 0 ? (int)(bytes / (1024 * 1024)) : 4096;
            }
        }

        public static int graphicsMemorySize => 1024;
        public static string graphicsDeviceName => "Stand-in";
        public static string graphicsDeviceVendor => "Stand-in";
        public static int graphicsShaderLevel => 50;
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static string deviceModel => "PC";
        public static string deviceName => Environment.MachineName;
        public static DeviceType deviceType => DeviceType.Desktop;
        public static bool supportsGyroscope => false;
        public static bool supportsAccelerometer => false;
        public static bool supportsVibration => false;
        public static bool supportsLocationService => false;
        public static bool supportsRenderTextures => true;
        public static bool supportsImageEffects => true;
        public static bool supportsComputeShaders => false;
        public static int maxTextureSize => 8192;

        // Stable for this machine and user.
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash;
                using (SHA1 sha = SHA1.Create())
                {
                    // A hash of machine and user names here, so renaming either changes it; Unity
                    // derives it from hardware identifiers.
                    hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                }
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        public static bool SupportsTextureFormat(TextureFormat format) => true;
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
    }
}
