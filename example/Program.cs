// The one short example: it does the configurator window's part for UI.Core and the generator.
// Example.exe <port> <family folder> [keyword=<keyword>] [<parameter id>=<value> ...]
// It probes the port for a device, selects the device's configuration from the family folder, connects, reads the
// device's configuration, writes the given parameters and saves, then disconnects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Configuration.Generator;
using Configuration.Generator.Factories;
using Configuration.Generator.Families;
using Configuration.Generator.Interpreters;
using Configuration.Generator.Shared;
using Configuration.Generator.Shared.Filters;
using Configuration.Generator.Shared.Mappers;
using Configuration.Generator.Shared.Services;
using Configuration.Generator.Shared.XmlModels;
using Configuration.Generator.Spec;
using Configuration.Generator.Validation;
using SerialPortWrapper;
using UI.Core;
using UI.Core.AssignableSensors;
using UI.Core.Communication.ResponseHandlers;
using UI.Core.Communication.ResponseParsers;
using UI.Core.Communication.ResponseValidators;
using UI.Core.Controls.Dependencies;
using UI.Core.Device;
using UI.Core.Factory;
using UI.Core.Services;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Exit codes: 2 when there are fewer than two arguments or a later argument lacks '=', 1
        /// when any step fails with its message on standard error, and 0 on success.
        /// </summary>
        private static int Main(string[] args)
        {
            if (args.Length < 2 || args.Skip(2).Any(x => !x.Contains("=")))
            {
                Console.Error.WriteLine("Usage: Example.exe <port> <family folder> [keyword=<keyword>] [<parameter id>=<value> ...]");
                return 2;
            }

            RegisterServices();
            // Each pair is split at its first '=' only, so a value may itself contain '=':
            // "101=a=b" gives key "101" and value "a=b". The async run is waited on synchronously
            // because Main returns an int.
            return Run(args[0], args[1], args.Skip(2).Select(x => x.Split(new[] { '=' }, 2)).ToList()).GetAwaiter().GetResult();
        }

        // What ResourceLocator hands out: the device and the executor, the login-list handler with its validator and parser
        // (the connection managers take it when CommandExecutor is made), and the services that the controls ask for.
        public static void RegisterServices()
        {
            // ResourceLocator builds an instance only when asked, so registration order does not
            // matter. CurrentDevice and CommandExecutor are singletons, which means this program
            // and the controls that locate them share one device state and one executor.
            ResourceLocator.RegisterSingleton<CurrentDevice, CurrentDevice>();
            ResourceLocator.RegisterSingleton<CommandExecutor, CommandExecutor>();
            // Registered per request: each lookup builds a new instance, and its constructor
            // parameters are located the same way.
            ResourceLocator.Register<ILogInListResponseValidator, LogInListResponseValidator>();
            ResourceLocator.Register<ILogInListResponseParser, LogInListResponseParser>();
            ResourceLocator.Register<ILogInListResponseHandler, LogInListResponseHandler>();
            ResourceLocator.Register<IProcessService, ProcessService>();
            ResourceLocator.Register<IHardwareVersionInterpreter, HardwareVersionInterpreter>();
            ResourceLocator.Register<IRuleDependencyCreator, RuleDependencyCreator>();
            ResourceLocator.Register<IVisibilityDependence, VisibilityDependence>();
            ResourceLocator.RegisterSingleton<AssignableSensorsCollection, AssignableSensorsCollection>();
        }

        private static async Task<int> Run(string port, string familyFolder, List<string[]> pairs)
        {
            var token = CancellationToken.None;
            // When keyword= is given more than once, the last one wins.
            string keyword = pairs.Where(x => x[0] == "keyword").Select(x => x[1]).LastOrDefault();
            // The other keys must be integer parameter ids. int.Parse throws on anything else, and
            // ToDictionary throws on a repeated id such as "101=1 101=2". The values stay strings.
            var parameters = pairs.Where(x => x[0] != "keyword").ToDictionary(x => int.Parse(x[0]), x => (object)x[1]);

            var currentDevice = ResourceLocator.GetInstance<CurrentDevice>();
            var commandExecutor = ResourceLocator.GetInstance<CommandExecutor>();

            // The port is probed before any configuration is loaded, because the device info
            // supplies the versions used to choose one.
            var info = await commandExecutor.OnGetDeviceInfoFromPort(port, ConnectionType.SerialPort, token);
            if (info.IsFailure)
            {
                return Fail(info.Error);
            }

            var device = info.Value;
            Console.WriteLine($"Device on {port}: FW {device.FirmwareVersion}, HW {device.HwVersion}, IMEI {device.Imei}, " +
                              $"SIM{device.ActiveSim} {device.Sim1Status}/{device.Sim2Status}, features {string.Join(",", device.FwHwFeatures.GetFeatures())}");

            var provider = CreateConfigurationProvider(familyFolder);
            // The provider is registered under IConfigurationProvider, the return type of
            // CreateConfigurationProvider, so anything located later, such as CustomIoControl's
            // constructor argument, gets this same provider.
            ResourceLocator.RegisterSingleton(provider);
            provider.InitializeExistingConfigurations();
            // The known configurations are loaded first. Then the one supporting the device's
            // configuration version, hardware version and spec id is looked up.
            var supported = provider.GetSupportedConfigurationVersion(device.ConfigurationVersion, device.HwVersion, device.SpecId);
            if (supported.IsFailure)
            {
                return Fail(supported.Error);
            }

            // Selecting by identity, together with the device's features and hardware information,
            // makes Provide return the chosen configuration.
            provider.SetCurrentConfigurationByIdentity(supported.Value.Identity, device.FwHwFeatures, device.HardwareInformation);
            var configuration = provider.Provide().Value;
            Console.WriteLine($"Configuration: {configuration.Title} {supported.Value.SoftwareVersion} ({supported.Value.FmType})");

            currentDevice.InitializeOnline(ConnectedDevice.Create(port, ConnectionType.SerialPort, device, supported.Value));
            var connect = await commandExecutor.OnConnectAsyncCommand(token);
            if (connect.IsFailure)
            {
                return Fail(connect.Error);
            }

            // From here on, the finally block disconnects on every exit, success and failure
            // alike. A failed connect above returns before this point and does not disconnect.
            try
            {
                // A keyword is sent only when one is given. Both a failed exchange and a refusal
                // end the run, and a refusal reports the retries left.
                if (keyword != null)
                {
                    var login = await commandExecutor.EnterKeyword(keyword, token);
                    if (login.IsFailure || !login.Value.ResultSuccess)
                    {
                        return Fail(login.IsFailure ? login.Error : $"Keyword refused, {login.Value.RetryLeft} retries left");
                    }
                }

                var values = await commandExecutor.OnReadConfigurationAsyncCommand(token);
                if (values.IsFailure)
                {
                    return Fail(values.Error);
                }

                // Collects the labels of every parameter in every view, nested controls included.
                // When several controls show the same parameter id, the first control's label is
                // kept.
                var labels = configuration.ViewConfigurations.SelectMany(x => Controls(x.UiControls))
                    .GroupBy(x => x.ParameterId).ToDictionary(x => x.Key, x => x.First().Label);
                foreach (var value in values.Value)
                {
                    int id = Convert.ToInt32(value.Key);
                    // The id is right-aligned in 6 columns and the label left-aligned in 20, so
                    // 101 prints as "   101" and a parameter with no label gets a blank label
                    // column.
                    Console.WriteLine($"{id,6} {(labels.TryGetValue(id, out string label) ? label : string.Empty),-20} {value.Value}");
                }

                // With no parameter pairs nothing is stored, so a run with only a port and a
                // folder just reads and lists.
                if (parameters.Count > 0)
                {
                    var store = await commandExecutor.OnStoreConfigurationAsyncCommand(parameters, token);
                    if (store.IsFailure)
                    {
                        return Fail(store.Error);
                    }

                    Console.WriteLine($"Saved {string.Join(", ", parameters.Select(x => $"{x.Key}={x.Value}"))}");
                }

                return 0;
            }
            finally
            {
                await commandExecutor.OnDisconnectAsyncCommand(token);
            }
        }

        private static IEnumerable<UiControl> Controls(IEnumerable<UiControl> controls)
        {
            // Flattens the control tree depth-first, each parent before its nested controls. A
            // null NestedControls counts as none.
            return controls.SelectMany(x => new[] { x }.Concat(Controls(x.NestedControls ?? Enumerable.Empty<UiControl>())));
        }

        public static IConfigurationProvider CreateConfigurationProvider(string familyFolder)
        {
            // The provider is assembled by hand rather than through ResourceLocator. The
            // extensions service, element parser, spec factory, interpreter, filter and parser are
            // each made once and shared by every part that takes them.
            var settings = new ConfigurationSettings(new Version(1, 0), true, familyFolder);
            var extensionsService = new ExtensionsService();
            var elementParser = new XElementParser();
            var specFactory = new SpecFactory(elementParser);
            var interpreter = new HardwareVersionInterpreter();
            var softwareFactory = new SoftwareFactory(new HardwareFactory(specFactory, elementParser, interpreter), elementParser, specFactory);
            var filter = new ConfigurationFilter(extensionsService);
            var parser = new ConfigurationParser(filter);
            var variationGenerator = new ConfigurationVariationGenerator(new ConfigurationVariationInheritor(interpreter),
                new HardwareConfigurationProvider(), new ConfigurationMapper(extensionsService), filter);
            return new ConfigurationProviderFactory(settings, extensionsService, new BaseExtensionFactory(softwareFactory, elementParser),
                new ConfigurationCompiler(new ConfigurationFormatter(), parser), variationGenerator, parser,
                new ConfigurationValidation(), new ConfigurationFamilyCreator()).Create();
        }

        private static int Fail(string message)
        {
            Console.Error.WriteLine(message);
            return 1;
        }
    }
}
