using System;

namespace SyneRex.CoreShared.Common.CustomException
{
    /// <summary>
    /// Exception triggered in case of synchronization error
    /// </summary>
    public class SynchronizationException : System.Exception
    {
        /// <summary>
        /// Defualt constructor
        /// </summary>
        public SynchronizationException() : base()
        {
        }

        /// <summary>
        /// Synchronization exception constructor with message
        /// </summary>
        /// <param name="message"></param>
        public SynchronizationException(string message) : base(message)
        {
        }

        /// <summary>
        /// Sybchronization exception constructor 
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public SynchronizationException(string message, Exception innerException) : base(message, innerException)
        {
        }

    }
}
