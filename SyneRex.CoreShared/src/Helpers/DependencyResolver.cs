using Autofac;

using SyneRex.CoreShared.DependencyInjection;

namespace SyneRex.CoreShared.Helpers
{
	/// <summary>
	/// Resolves a registered service from the application's container.
	/// </summary>
	public static class DependencyResolver
	{
		public static T Resolve<T>()
		{
			return AppContainer.Container.Resolve<T>();
		}
	}
}
