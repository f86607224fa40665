// Stands in for the Android ISystemResourcesProvider: the Device.Styles keys the platform
// provides (new Application() asks for them).
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Headless
{
    internal sealed class HeadlessSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            foreach (var key in new[]
            {
                Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey,
                Device.Styles.CaptionStyleKey, Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey
            })
            {
                resources[key] = new Style(typeof(Label));
            }

            return resources;
        }
    }
}
