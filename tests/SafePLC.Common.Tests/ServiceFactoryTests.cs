using System;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Options;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using SafePLC.Common;
using SafePLC.Common.Logger.Interfaces;
using SafePLC.Common.Modularity;
using SafePLC.Common.ServiceFactory;
using SafePLC.Common.Settings;
using SafePLC.Common.Settings.Interfaces;
using Xunit;

namespace SafePLC.Common.Tests
{
    public class ServiceFactoryTests
    {
        public interface IClock { }
        public class Clock : IClock { }
        public interface IAlarm { IClock Clock { get; } }
        public class Alarm : IAlarm
        {
            public Alarm(IClock clock) { Clock = clock; }
            public IClock Clock { get; }
        }

        [Fact]
        public void Standalone_factory_keeps_singletons_builds_transients_and_injects_constructors()
        {
            var factory = new ServiceFactory.ServiceFactory();
            factory.RegisterSingletonService<IClock, Clock>();
            // A registration by type is transient, so each GetService builds a new Alarm.
            factory.Register(typeof(IAlarm), typeof(Alarm));

            var clock = factory.GetService<IClock>();
            Assert.Same(clock, factory.GetService<IClock>());
            var alarm = factory.GetService<IAlarm>();
            Assert.NotSame(alarm, factory.GetService<IAlarm>());
            Assert.Same(clock, alarm.Clock);
            // CreateInstance injects the constructor of an unregistered concrete type as well.
            Assert.Same(clock, factory.CreateInstance<Alarm>().Clock);
        }

        [Fact]
        public void Standalone_factory_refuses_a_second_registration_and_an_unknown_interface()
        {
            var factory = new ServiceFactory.ServiceFactory();
            factory.RegisterSingletonService<IClock, Clock>();

            Assert.Throws<ApplicationException>(() => factory.RegisterSingletonService<IClock, Clock>());
            // An unknown interface throws rather than returning null.
            Assert.Throws<ApplicationException>(() => factory.GetService<IAlarm>());
            Assert.False(factory.IsRegistered(typeof(IAlarm)));
        }

        [Fact]
        public void ModuleHandler_loads_CommonModule_whose_logger_writes_a_file()
        {
            var dataHome = Path.Combine(Path.GetTempPath(), "safeplc-common-" + Guid.NewGuid());
            // Both variables point at the temp folder so the log lands under dataHome on Windows
            // and elsewhere. They are set for the whole process.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            Environment.SetEnvironmentVariable("LOCALAPPDATA", dataHome);
            var factory = new ServiceFactory.ServiceFactory();

            new ModuleHandler().RegisterModule(factory, "SafePLC.Common");
            var logger = factory.GetService<ILoggerFactory>().Create("Test");
            logger.LogInfo("written {0}", 42);
            // Debug lies below the file log level and must not reach the file.
            logger.LogDebug("dropped");

            var logDirectory = factory.GetService<ISettingsService>().GetLogDirectoryPath();
            // The log path is joined with backslashes: outside Windows it is one file name.
            var file = Directory.GetFiles(Path.GetDirectoryName(logDirectory + @"\x"), "*SafePLC-*.log").Single(f => f.StartsWith(dataHome));
            string text;
            // The logger may still hold the file open for writing, which a read-only share would
            // refuse.
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                text = new StreamReader(stream).ReadToEnd();
            File.Delete(file);
            Assert.Contains("[I]\tTest: written 42", text);
            Assert.DoesNotContain("dropped", text);
            Assert.Same(factory, ((IContainerProvider)factory).Resolve<IServiceFactory>());
            // The options are registered as a singleton.
            Assert.Same(factory.GetService<IOptions<CommonModuleOptions>>(), factory.GetService<IOptions<CommonModuleOptions>>());
            Assert.NotNull(factory.GetService<IOptions<CommonModuleOptions>>().Value);
        }

        [Fact]
        public void Forwarding_factory_registers_CommonModule_into_the_container_and_binds_its_options()
        {
            var container = new UnityContainerExtension();
            var factory = new ServiceFactory.ServiceFactory(container, container);
            var module = new CommonModule();

            module.RegisterTypes(factory);
            module.OnInitialized(factory);

            Assert.NotNull(factory.GetService<IOptions<CommonModuleOptions>>().Value);
            Assert.Same(factory.GetService<ISettingsService>(), container.Resolve<ISettingsService>());
            // ServiceLocator is static, so it sees what the forwarding factory put into the
            // container.
            Assert.True(ServiceLocator.IsRegistered<ISettingsService>());

            factory.RegisterSingletonService<IEventAggregator, EventAggregator>();
            // A registration made after the module was initialized is visible through
            // ServiceLocator too.
            Assert.Same(factory.GetService<IEventAggregator>(), ServiceLocator.GetService<IEventAggregator>());
        }
    }
}
