// Stands in for Xamarin.Forms.Forms.Init on Android: installs the headless platform, the dialog
// handlers of Page.DisplayAlert & co. and the UserDialogs implementation, all on the text screen.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Headless
{
    /// <summary>
    /// Start: HeadlessForms.Init(terminal); then build the Application on the UI thread with
    /// OnMain and pass it to Attach. Everything here is process-wide.
    /// </summary>
    public static class HeadlessForms
    {
        /// <summary>
        /// Also the subscriber held by MessagingCenter for the dialog signals.
        /// </summary>
        private static readonly object Gate = new object();

        public static HeadlessPlatformServices Platform { get; private set; }

        /// <summary>
        /// Where dialogs, toasts and loading texts are printed and answered.
        /// </summary>
        public static Terminal Terminal { get; private set; }

        /// <summary>
        /// Exceptions that escaped the UI thread (an async void handler after an await); the text
        /// screen prints them as "error: ...".
        /// </summary>
        public static ConcurrentQueue<Exception> Errors { get; } = new ConcurrentQueue<Exception>();

        /// <summary>
        /// The first call installs the platform; a later call only changes the terminal (tests run
        /// one script after another in one process).
        /// </summary>
        public static void Init(Terminal terminal, string runtimePlatform = Device.Android)
        {
            lock (Gate)
            {
                Terminal = terminal;
                UserDialogs.Instance = new TerminalUserDialogs(terminal);
                if (Platform != null)
                {
                    Platform.RuntimePlatform = runtimePlatform;
                    return;
                }

                Platform = new HeadlessPlatformServices(runtimePlatform);
                Device.PlatformServices = Platform;
                Device.Info = new HeadlessDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResources>();

                MessagingCenter.Subscribe<Page, AlertArguments>(Gate, Page.AlertSignalName, (page, arguments) => Terminal.DisplayAlert(arguments));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(Gate, Page.ActionSheetSignalName, (page, arguments) => Terminal.DisplayActionSheet(arguments));
                MessagingCenter.Subscribe<Page, PromptArguments>(Gate, Page.PromptSignalName, (page, arguments) => Terminal.DisplayPrompt(arguments));
            }
        }

        /// <summary>
        /// Does what the renderers do for IsPlatformEnabled: every page and view of the app, now
        /// and later, counts as shown (DisplayAlert & co. wait until it is).
        /// </summary>
        public static T Attach<T>(T application) where T : Application
        {
            application.DescendantAdded += (sender, e) => Enable(e.Element);
            application.ModalPushed += (sender, e) => Enable(e.Modal);
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && application.MainPage != null)
                {
                    Enable(application.MainPage);
                }
            };
            if (application.MainPage != null)
            {
                Enable(application.MainPage);
            }

            return application;
        }

        /// <summary>
        /// Marks the element and all its logical children as shown.
        /// </summary>
        public static void Enable(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
            }

            foreach (var child in element.LogicalChildren)
            {
                Enable(child);
            }
        }

        /// <summary>
        /// Runs the function on the UI thread; the task ends with its result.
        /// </summary>
        public static Task<T> OnMain<T>(Func<T> function)
        {
            var completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Platform.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    completion.SetResult(function());
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
            });
            return completion.Task;
        }

        /// <summary>
        /// Runs the asynchronous function on the UI thread; the task ends when its task does.
        /// </summary>
        public static Task OnMain(Func<Task> function)
        {
            var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Platform.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await function();
                    completion.SetResult(true);
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
            });
            return completion.Task;
        }
    }
}
