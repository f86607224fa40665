using Autofac;
using Melreza.Core.Config;
using Melreza.Core.ViewModels;
using SyneRex.CoreShared.Config;
using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Service;

namespace Melreza.Core
{
    /// <summary>
    /// Builds the app's container on top of the platform services the head has already registered
    /// in the builder.
    /// </summary>
    public class AppSetup
    {
        /// <summary>
        /// Repositories, managers and services are registered by name for every interface they
        /// implement. Repositories and services keep no per-call state, or state that must be
        /// shared (the badge counts, the sync guard), so one instance serves the app; managers are
        /// created for each resolve because a push keeps its batch on the manager.
        /// </summary>
        public IContainer CreateContainer(ContainerBuilder builder)
        {
            var assembly = typeof(AppSetup).Assembly;

            builder.RegisterAssemblyTypes(assembly).Where(t => t.Name.EndsWith("Repository")).AsImplementedInterfaces().SingleInstance();
            builder.RegisterAssemblyTypes(assembly).Where(t => t.Name.EndsWith("Manager")).AsImplementedInterfaces();
            builder.RegisterAssemblyTypes(assembly).Where(t => t.Name.EndsWith("Service")).AsImplementedInterfaces().SingleInstance();

            // The loading state doubles as the "sync already running" flag, so it is shared.
            builder.RegisterType<LoadingInfo>().AsSelf().SingleInstance();
            builder.RegisterType<MelrezaConfiguration>().As<IVelvalinConfiguration>().SingleInstance();

            builder.RegisterType<DataBaseInfoRepository>().As<IDataBaseInfoRepository>().SingleInstance();
            builder.RegisterType<DataBaseInfoManager>().As<IDataBaseInfoManager>();
            builder.RegisterType<AccountStoreService>().As<IAccountStoreService>().SingleInstance();
            builder.RegisterType<AppCenterEventHandlerService>().As<IAppCenterEventHandlerService>().SingleInstance();

            return builder.Build();
        }
    }
}
