// The start on this machine, in place of the Android head's MainActivity.OnCreate: the platform
// services, the headless Forms platform, the screen size and new App(builder); then the text
// screen on the console until "quit" or the end of the input.
using System;
using Autofac;
using Headless;
using Melreza.Core;
using Melreza.Core.Service;
using Melreza.Core.Service.Interface;
using Melreza.Droid.Services;
using SyneRex.CoreShared.Data;
using Xamarin.Forms;

namespace Melreza.Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // A pipe or a file plays the user: its lines are echoed on the screen.
            var terminal = new Terminal(Console.In, Console.Out, Console.IsInputRedirected);
            // MELREZA_OFFLINE=1: the phone starts in airplane mode (the app's start runs before
            // the "offline" command can be read).
            if (Environment.GetEnvironmentVariable("MELREZA_OFFLINE") == "1")
            {
                AirplaneMode.Set(true);
            }

            Start(terminal);
            new TextScreen(terminal).Run();
        }

        /// <summary>
        /// What MainActivity.OnCreate does before the first page shows; gives the App, made and
        /// set as Application.Current on the UI thread.
        /// </summary>
        public static App Start(Terminal terminal)
        {
            SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_e_sqlite3());

            // DroidSQLite keeps bovindb.db3 in the Personal folder, which always exists on the
            // phone; here it is $HOME/Documents, made when missing (else the path is relative).
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);

            //Create IOC container
            var builder = new ContainerBuilder();

            //INTERFACE TO REGISTER
            builder.RegisterType<DroidSQLite>().As<ISqLite>().SingleInstance();
            builder.RegisterType<BarcodeService>().As<IBarcodeService>().SingleInstance();
            builder.RegisterType<BuildNumberProvider>().As<IBuildNumberProvider>().SingleInstance();
            builder.RegisterType<SwitchIdleService>().As<ISwitchIdleService>().SingleInstance();
            builder.RegisterType<UpdateService>().As<IUpdateService>().SingleInstance();
            builder.RegisterType<MystifySoftKeyboardService>().As<IMystifySoftKeyboardService>().SingleInstance();
            builder.RegisterType<BluetoothPlateformSpecificic>().As<IBluetoothPlateformSpecificic>().SingleInstance();
            builder.RegisterType<Statusbar>().As<SyneRex.CoreShared.Services.IStatusBarPlatformSpecific>().SingleInstance();

            // Forms, the dialogs (UserDialogs.Init) and the popups on the text screen.
            HeadlessForms.Init(terminal);

            // A phone of 1080x1920 pixels at density 3, in density-independent units.
            App.ScreenHeight = 640;
            App.ScreenWidth = 360;

            //we load the content of the application that we want to display
            return HeadlessForms.OnMain(() =>
            {
                var app = new App(builder);
                Application.Current = app;
                return HeadlessForms.Attach(app);
            }).Result;
        }
    }
}
