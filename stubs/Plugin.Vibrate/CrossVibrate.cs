// Stand-in for the Xam.Plugins.Vibrate package: a device without a vibration motor.
using System;
using Plugin.Vibrate.Abstractions;

namespace Plugin.Vibrate
{
    public static class CrossVibrate
    {
        public static IVibrate Current { get; } = new VibrateImplementation();
    }

    /// <summary>
    /// Nothing moves: the call is accepted and does nothing.
    /// </summary>
    internal class VibrateImplementation : IVibrate
    {
        public void Vibration(TimeSpan? vibrateSpan = null)
        {
        }
    }
}

namespace Plugin.Vibrate.Abstractions
{
    public interface IVibrate
    {
        void Vibration(TimeSpan? vibrateSpan = null);
    }
}
