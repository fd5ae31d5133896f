/*
 * Shows the IO items of the current configuration that carry this element's custom IO item name.
 * The constructor builds an IoGenerator from services located through ResourceLocator. It then
 * hands the generator the matching items of the first IO configuration that has any. Model exposes
 * what the generator built, and CustomControlScan runs the generator's endless scan.
 */
using System.Threading;
using System.Threading.Tasks;
using Configuration.Generator;
using Configuration.Generator.Conventions;
using Configuration.Generator.Shared.XmlModels;
using Teltonika.Functional;
using UI.Core.Controls.Dependencies;
using UI.Core.Device;
using UI.Core.Factory.Controls.Models;
using UI.Core.Utils;

namespace UI.Core.Factory.Controls
{
    /// <summary>
    /// Table of the IO items that the configuration marks with this control's custom IO item name.
    /// </summary>
    public class CustomIoControl : ControlBase
    {
        private readonly IoGenerator _ioGenerator;

        public CustomIoControl(UiControl uiControl, IConfigurationProvider configurationProvider)
        {
            // The executor, current device and visibility dependence come from ResourceLocator, so
            // they must be registered or constructible before this control is built. Each control
            // gets its own events container.
            _ioGenerator = new IoGenerator(ResourceLocator.GetInstance<CommandExecutor>(),
                ResourceLocator.GetInstance<CurrentDevice>(), ResourceLocator.GetInstance<IVisibilityDependence>(),
                new IoEventsContainer());

            configurationProvider.Provide().OnSuccess(configuration =>
            {
                foreach (var ioConfiguration in configuration.IoConfigurations)
                {
                    // Items are matched by exact, case-sensitive equality of the custom IO item
                    // name.
                    var items = ioConfiguration.IoItems.FindAll(x => x.CustomIoItemName == uiControl.CustomIoItemName);
                    if (items.Count == 0)
                    {
                        continue;
                    }

                    // The copy keeps the IO configuration's name, command mask and external data
                    // but holds only the matching items.
                    _ioGenerator.CreateControls(new IoConfiguration
                    {
                        Name = ioConfiguration.Name,
                        CommandMask = ioConfiguration.CommandMask,
                        ExternalData = ioConfiguration.ExternalData,
                        IoItems = items
                    }, true);
                    // Only the first IO configuration with matching items is used; later ones are
                    // skipped even if they match too.
                    break;
                }
            });
        }

        public override ControlType ControlType => ControlType.CustomIo;

        public IoModel Model => _ioGenerator.Model;

        public override bool AllowIoScan => true;

        /// <summary>
        /// The returned task is the generator's scan, and cancelling the token is how it stops.
        /// </summary>
        public override Task CustomControlScan(CancellationToken cancellationToken) =>
            _ioGenerator.InfiniteScan(cancellationToken);
    }
}
