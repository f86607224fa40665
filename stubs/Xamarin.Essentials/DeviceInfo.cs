// Stand-in for the Xamarin.Essentials package: DeviceInfo, read from this machine, which plays an Android phone.
using System;
using System.Runtime.InteropServices;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The machine's name and operating system stand for the phone's model, maker and OS version; the
    /// platform is Android and the idiom a phone, as the app runs here in place of its Android head.
    /// </summary>
    public static class DeviceInfo
    {
        public static string Model => Environment.MachineName;

        public static string Manufacturer => RuntimeInformation.OSDescription;

        public static string VersionString => Environment.OSVersion.Version.ToString();

        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceIdiom Idiom => DeviceIdiom.Phone;

        /// <summary>
        /// Virtual: no physical phone is behind it.
        /// </summary>
        public static DeviceType DeviceType => DeviceType.Virtual;
    }

    public enum DevicePlatform
    {
        Android,
        iOS
    }

    public enum DeviceIdiom
    {
        Phone,
        Tablet
    }

    public enum DeviceType
    {
        Virtual
    }
}
