/*
 * Turns an IO configuration into a table model and then keeps its status column live.
 * CreateControls builds one IoTrackItem per selected IoItem. It creates a control only for each
 * sub-setting the item configures, and raises the matching Show flag on the shared Model so the
 * view can hide unused columns. InfiniteScan then polls the device until cancelled, picking the
 * request from the mask, external flag and model name stored by CreateControls. It writes the
 * returned values into the matching rows. CreateControls must therefore run first; both methods
 * mutate Model, which is the class's only output.
 */
using Configuration.Generator.Shared.XmlModels;
using NLog;
using SerialPortWrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Teltonika.Functional;
using Teltonika.Wpf.Localization;
using UI.Core.Controls.Dependencies;
using UI.Core.Communication.Responses.AdvancedResponses;
using UI.Core.Conventions;
using UI.Core.Device;
using UI.Core.Factory.Controls;
using UI.Core.Factory.Controls.Models;

namespace UI.Core.Utils
{
    public class IoGenerator
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Source of the status requests InfiniteScan sends; each request returns a Result holding
        /// key/value responses.
        /// </summary>
        private readonly IInternalStatus _commandExecutor;
        private readonly CurrentDevice _currentDevice;
        private readonly IVisibilityDependence _visibilityDependence;
        /// <summary>
        /// Copied from the configuration by CreateControls, together with the external flag below,
        /// and read on every InfiniteScan pass to choose the request.
        /// </summary>
        private string _commandMask;
        private bool _external;
        /// <summary>
        /// Its predicate is checked once per row while building. A predicate assigned after
        /// CreateControls never reaches rows already built, since those rows were given a null
        /// callback.
        /// </summary>
        private readonly IoEventsContainer _eventsContainer;
        public IoModel Model { get; }

        public IoGenerator(CommandExecutor commandExecutor, CurrentDevice currentDevice, IVisibilityDependence visibilityDependence, IoEventsContainer eventsContainer)
        {
            _commandExecutor = commandExecutor;
            _currentDevice = currentDevice;
            _visibilityDependence = visibilityDependence;
            Model = new IoModel();
            _eventsContainer = eventsContainer;
        }

        /// <summary>
        /// Items are appended to Model.IoTrackItems rather than replacing earlier ones, so a second
        /// call adds a second set of rows. An empty IoItems list fails after Controls, the mask and
        /// the external flag are already set, but before Name is set.
        /// </summary>
        public Result CreateControls(IoConfiguration configuration, bool customControl)
        {
            _commandMask = configuration.CommandMask;
            _external = configuration.ExternalData;
            Model.Controls = Generators.GenerateControls(configuration.UiControls, null);
            if (configuration.IoItems.Count == 0)
            {
                return Result.Fail("Empty io configuration");
            }

            Model.Name = configuration.Name;
            // With customControl false, items carrying a CustomIoItemName are left out; with true,
            // every item is kept.
            foreach (var ioItem in customControl
                ? configuration.IoItems
                : configuration.IoItems.FindAll(x => string.IsNullOrEmpty(x.CustomIoItemName)))
            {
                // The dash shows until InfiniteScan delivers a value for this row.
                var item = new IoTrackItem
                {
                    Name = LabelControl.Create(ioItem.IoId, ioItem.Name),
                    StatusValue = "-"
                };
                _visibilityDependence.OnIoElement(ioItem, item);
                if (!string.IsNullOrEmpty(ioItem.Units))
                {
                    // The units label text is looked up under "units." plus the unit string, with
                    // the raw unit string also passed to the lookup.
                    item.Units = LabelControl.Create(ioItem.Units,
                        LanguageDictionary.Current.Translate("units." + ioItem.Units, null, ioItem.Units));
                    Model.ShowUnits = true;
                }

                if (!(ioItem.PriorityUiControl is null))
                {
                    item.Priority = StateSwitchControl.CreateIo(
                            ioItem.PriorityUiControl, ioItem.PriorityUiControl.CollectionConfiguration.CollectionItems.Count,
                            _eventsContainer.OnItemMouseUpPredicate is null ? (Action<object>)null : (stateItem) =>
                    {
                        // The predicate is re-checked with ?. because it may be cleared after the
                        // row is built.
                        _eventsContainer.OnItemMouseUpPredicate?.Invoke(stateItem, ioItem, item);
                    });
                    Model.ShowPriority = true;
                }

                if (!(ioItem.OperandUiControl is null))
                {
                    item.Operand = ComboBoxControl.Create(ioItem.OperandUiControl);
                    Model.ShowOperand = true;
                }

                if (!(ioItem.EventOnlyUiControl is null))
                {
                    item.EventOnly = StateSwitchControl.CreateIo(ioItem.EventOnlyUiControl,
                            ioItem.EventOnlyUiControl.CollectionConfiguration.CollectionItems.Count, null);
                    Model.ShowEvent = true;
                }

                // Phone and SMS text exist only when SmsEventId is positive. The phone control is
                // keyed 1000 below it, e.g. SmsEventId 1250 gives 250.
                if (ioItem.SmsEventId > 0)
                {
                    item.Phone = ComboBoxControl.Create(ioItem.SmsEventId - 1000, ioItem.PhoneUiControl, 0);
                    Model.ShowPhone = true;
                }

                // A text control alone is not enough; without a positive SmsEventId no text box is
                // made.
                if (!(ioItem.TextUiControl is null) && ioItem.SmsEventId > 0)
                {
                    item.Text = TextBoxControl.Create(ioItem.SmsEventId, ioItem.TextUiControl, string.Empty);
                    Model.ShowSmsText = true;
                }

                if (!(ioItem.LowLevelUiControl is null))
                {
                    // These controls take ids offset from the IO id: for IoId 100, low level is
                    // 103, high level 102, averaging constant 105 and CAN id 102.
                    item.LowLevel = DoubleUpDownControl.Create(ioItem.IoId + 3, ioItem.LowLevelUiControl, 0, nameof(item.LowLevel));
                    Model.ShowLevels = true;
                }

                if (!(ioItem.HighLevelUiControl is null))
                {
                    item.HighLevel = DoubleUpDownControl.Create(ioItem.IoId + 2, ioItem.HighLevelUiControl, 0, nameof(item.HighLevel));
                    Model.ShowLevels = true;
                }

                if (!(ioItem.AveragingConstantUiControl is null))
                {
                    item.AveragingConstant = DoubleUpDownControl.Create(ioItem.IoId + 5, ioItem.AveragingConstantUiControl, 0, nameof(item.AveragingConstant));
                    Model.ShowAvaragingConstant = true;
                }

                if (!(ioItem.CanTypeControl is null))
                {
                    item.CanType = StateSwitchControl.CreateIo(ioItem.IoId, ioItem.CanTypeControl, 0,
                            ioItem.CanTypeControl.CollectionConfiguration.CollectionItems.Count);
                    Model.ShowCanType = true;
                }

                if (!(ioItem.DataMaskControl is null))
                {
                    item.DataMask = BitMaskControl.Create(ioItem.DataMaskControl);
                    Model.ShowDataMask = true;
                }

                if (!(ioItem.CanIdControl is null))
                {
                    // The CAN id box starts as eight zeros.
                    item.CanId = TextBoxControl.Create(ioItem.IoId + 2, ioItem.CanIdControl, "00000000");
                    Model.ShowCanId = true;
                }

                if (!(ioItem.CanSrcControl is null))
                {
                    item.CanSrc = StateSwitchControl.CreateIo(ioItem.CanSrcControl,
                            ioItem.CanSrcControl.CollectionConfiguration.CollectionItems.Count, null);
                    Model.ShowCanSrc = true;
                }

                if (!(ioItem.TimeIntervalControl is null))
                {
                    item.TimeInterval = DoubleUpDownControl.Create(ioItem.TimeIntervalControl, "");
                    Model.ShowTimeInterval = true;
                }

                // Every selected item becomes a row, even one with no optional controls.
                Model.IoTrackItems.Add(item);
            }

            return Result.Ok();

        }

        /// <summary>
        /// Runs until the token is cancelled. For external data whose model name contains neither
        /// "obd" nor "can", it returns on the first pass because there is no request to send.
        /// </summary>
        public async Task InfiniteScan(CancellationToken cancellationToken)
        {
            // Program-number scanning is switched on only for an online configuration on a device
            // advertising CAN auto scan, and only when the model name contains "can" in any letter
            // case.
            if(_currentDevice.ConfigurationType == ConfigurationType.Online && _currentDevice.StatusProtocolFeatures.HasFlag(StatusProtocolFeatures.CanAutoScanEnabled) && Model.Name.ToLowerInvariant().Contains("can"))
            {
                Model.ProgramNumberScanEnabled = true;
            }

            while (!cancellationToken.IsCancellationRequested)
            {
                Result<List<ResponseValue>> result;
                // Request choice, first match wins: a non-empty mask on a device with extended
                // status support; otherwise plain IO status for non-external data; otherwise OBD
                // or LVCAN by model name, with "obd" checked before "can".
                if (!string.IsNullOrEmpty(_commandMask)
                    && _currentDevice.StatusProtocolFeatures.HasFlag(StatusProtocolFeatures.ExtendedStatusData))
                {
                    // The mask is parsed as hex, e.g. "1A" becomes 26; text that is not hex makes
                    // Convert throw out of the loop.
                    ExtendedStatusDataGroups group = (ExtendedStatusDataGroups)Convert.ToUInt64(_commandMask, 16); // HEX to UINT64 conversion
                    result = await _commandExecutor.OnGetExtendedStatusGroup(group, cancellationToken);
                }
                else if (!_external)
                {
                    result = await _commandExecutor.OnGetIoStatus(cancellationToken);
                }
                else
                {
                    if (Model.Name.ToLowerInvariant().Contains("obd"))
                    {
                        result = await _commandExecutor.OnGetObdStatus(cancellationToken);
                    }
                    else if (Model.Name.ToLowerInvariant().Contains("can"))
                    {
                        result = await _commandExecutor.OnGetLvcanStatus(cancellationToken);
                    }
                    else
                    {
                        return;
                    }
                }

                // A failed request waits 30 seconds before the next pass; a successful one waits 5
                // seconds.
                if (result.IsFailure)
                {
                    // ContinueWith runs even when the delay is cancelled, and its own task
                    // completes normally. Cancellation here therefore logs and ends the loop at
                    // the while check instead of throwing.
                    await Task.Delay(30000, cancellationToken).ContinueWith(task =>
                        Log.Info("Canceled during execution")).ConfigureAwait(false);
                }
                else
                {
                    foreach (var responseValue in result.Value)
                    {
                        // Rows without a priority control match on their name's property id
                        // converted to an unsigned number; rows with one match on the priority
                        // property id. Only the first matching row is updated, and unmatched keys
                        // are ignored.
                        var item = Model.IoTrackItems.FirstOrDefault(x => (x.Priority is null ? Convert.ToUInt32(x.Name.PropertyId) == (uint)responseValue.Key : x.Priority.Property.Id == (uint)responseValue.Key));
                        if (!(item is null))
                        {
                            // Each response value is cast to StatusData, and its converted text
                            // replaces the dash.
                            item.StatusValue = ((StatusData)responseValue.Value).ConvertedValue;
                            if (_external)
                            {
                                // Availability is flagged only for rows fed by external data.
                                item.StatusAvaliable = true;
                            }

                            if (!Model.ShowValues)
                            {
                                Model.ShowValues = true;
                            }
                        }
                    }
                    await Task.Delay(5000, cancellationToken).ContinueWith(task => Log.Info("Canceled during delay")).ConfigureAwait(false);
                }
            }

            
        }
    }
}
