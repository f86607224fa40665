/*
 * Implements Java's uncaught-exception handler interface by writing the throwable to the console;
 * nothing here installs the handler or passes the exception on.
 */
using Android.Hardware.Fingerprints;
using Java.Lang;
using System;

namespace Melreza.Droid.Services
{
    public class CustomExceptionHandler : Java.Lang.Object, Java.Lang.Thread.IUncaughtExceptionHandler
    {
        public CustomExceptionHandler()
        {
        }

        /// <summary>
        /// Hides the inherited Handle and returns the same JNI reference as nint.
        /// </summary>
        public new nint Handle => base.Handle;

        /// <summary>
        /// Wraps the raw handle using the given JNI ownership.
        /// </summary>
        public CustomExceptionHandler(nint ptr, Android.Runtime.JniHandleOwnership exceptionHandler)
            : base(ptr, exceptionHandler)
        {
        }


        public CustomExceptionHandler(Java.Lang.Thread.IUncaughtExceptionHandler exceptionHandler)
        {
        }


        public void UncaughtException(Java.Lang.Thread t, Throwable e)
        {
            System.Console.WriteLine(e);
        }
    }
}
