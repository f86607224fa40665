/*
 * Builds a diagnostic snapshot at construction: app build and version from VersionTracking, device
 * data from DeviceInfo, active connection types from CrossConnectivity, and the name, operator
 * number, language and email of the user that IUserManager returns for "CurrentUser". Of all the
 * properties, only Message, OperatorNumber and AppMobileConcerned are left to XmlSerializer; the
 * rest are marked XmlIgnore.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Localisation;
using SyneRex.CoreShared.Managers;
using Autofac;
using Plugin.Connectivity;
using Xamarin.Essentials;
using System.Xml.Serialization;

namespace SyneRex.CoreShared.Models
{
    public class MailEntity
    {
        public string Message { get; set; }
        
        [XmlIgnore]
        
        public string AppBuild { get; private set; }
        [XmlIgnore]
        public string AppVersion { get; private set; }
        [XmlIgnore]
        public string DeviceName { get; private set; }
        [XmlIgnore]
        public string PlateformType { get; private set; }
        [XmlIgnore]
        public bool IsDevice { get; private set; }
        [XmlIgnore]
        public string Manufacturer { get; private set; }
        [XmlIgnore]
        public string Model { get; private set; }
        [XmlIgnore]
        public string Platform { get; private set; }
        [XmlIgnore]
        public string Version { get; private set; }
        [XmlIgnore]
        public int VersionNumber { get; private set; }
        [XmlIgnore]
        public string ConnectivityType { get; private set; }
        [XmlIgnore]
        public string UserName { get; private set; }
        public string OperatorNumber { get; set; }
        [XmlIgnore]
        public string UserLangue { get; private set; }
        [XmlIgnore]
        public string UserEmail { get; private set; }
        
        public string AppMobileConcerned { get; set; }

        public MailEntity()
        {
            // Any exception in these steps is swallowed, so values set before the failing step
            // stay and later ones keep their defaults; for example, AppMobileConcerned then stays
            // null instead of empty.
            try
            {
                AppBuild = VersionTracking.CurrentBuild.ToString();
                AppVersion = VersionTracking.CurrentVersion;
                DeviceName = DeviceInfo.DeviceType.ToString();
                PlateformType = DeviceInfo.Idiom.ToString();
                // True only for the phone and tablet idioms; desktop, TV, watch and unknown give
                // false.
                IsDevice = DeviceInfo.Idiom == DeviceIdiom.Phone || DeviceInfo.Idiom == DeviceIdiom.Tablet;
                Manufacturer = DeviceInfo.Manufacturer;
                Model = DeviceInfo.Model;
                Platform = DeviceInfo.Platform.ToString();
                Version = DeviceInfo.VersionString;
                VersionNumber = 0;
                // Joins every active connection type, e.g. "WiFi, Cellular"; with no active types
                // the result is an empty string.
                ConnectivityType = string.Join(", ", CrossConnectivity.Current.ConnectionTypes.Select(connectionType => connectionType.ToString()));
                // Task.Run moves the lookup to the thread pool and .Result blocks the constructor
                // until it completes; a faulted task surfaces here as an AggregateException.
                var userManager = Task.Run(() => AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Result;
                UserName = userManager?.Username;
                OperatorNumber = userManager.Numero_Operateur;
                UserLangue = AppResources.Culture.TwoLetterISOLanguageName;
                // Falls back to Email when PreferedEmail is null, empty or whitespace.
                UserEmail = string.IsNullOrWhiteSpace(userManager.PreferedEmail) ? userManager.Email : userManager.PreferedEmail;

                AppMobileConcerned = "";
            }
            catch (Exception)
            {
            }
        }
    }
}
