/*
 * Holds one settable, process-wide Autofac container that other code resolves services from.
 */
using Autofac;

namespace SyneRex.CoreShared.DependencyInjection
{
    public static class AppContainer
    {
        public static IContainer Container { get; set; }
    }
}
