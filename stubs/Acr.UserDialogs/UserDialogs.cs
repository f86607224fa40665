// Stand-in for the Acr.UserDialogs package: UserDialogs.Instance, set by the device stand-in.
using System;

namespace Acr.UserDialogs
{
    /// <summary>
    /// Holds the dialogs of the running device. Nothing is set by default: the program that plays the
    /// device sets its own implementation before the app starts.
    /// </summary>
    public static class UserDialogs
    {
        private static IUserDialogs _instance;

        public static IUserDialogs Instance
        {
            get => _instance ?? throw new InvalidOperationException("UserDialogs not initialised");
            set => _instance = value;
        }
    }
}
