using Android.Hardware.Fingerprints;
using Java.Lang;
using System;

namespace Melreza.Droid.Services
{
    /// <summary>
    /// Unhandled Java exceptions passed here are only written to the console. Nothing is rethrown
    /// or reported.
    /// </summary>
    public class CustomExceptionHandler : Java.Lang.Object, Java.Lang.Thread.IUncaughtExceptionHandler
    {
        public CustomExceptionHandler()
        {
        }

        public nint Handle { get; private set; }

        /// <summary>
        /// Stores the raw handle without taking JNI ownership.
        /// </summary>
        public CustomExceptionHandler(nint ptr, Android.Runtime.JniHandleOwnership exceptionHandler)
        {
            Handle = ptr;
        }


        public CustomExceptionHandler(Java.Lang.Thread.IUncaughtExceptionHandler exceptionHandler)
        {
            Handle = ((Android.Runtime.IJavaObject)exceptionHandler).Handle;
        }


        public void UncaughtException(Java.Lang.Thread t, Throwable e)
        {
            System.Console.WriteLine(e);
        }
    }
}
