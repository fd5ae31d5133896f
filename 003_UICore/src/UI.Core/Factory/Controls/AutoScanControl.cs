/*
 * Lets the user fetch the CAN program numbers from a connected device and store a chosen number as
 * a configuration parameter. CustomControlScan turns program-number scanning on only for an online
 * configuration whose status protocol reports CAN auto-scan support. ScanProgramNumberCommand asks
 * the command executor for the numbers and publishes them in CanProgramNumbers.
 * SetProgramNumberCommand writes a number into PropertyVault.Default under a fixed parameter id.
 * The Busy flag is raised for the length of a scan, and the scan command's can-execute check reads
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using Teltonika.Functional;
using UI.Core.Communication.Events.Notification;
using UI.Core.Conventions;
using UI.Core.EventMessenger;
using UI.Core.Localization;
using WPF.Base;
using Configuration.Generator.Conventions;
using UI.Core.Device;

namespace UI.Core.Factory.Controls
{
    public class AutoScanControl : ControlBase, ILocalizable
    {
        /// <summary>
        /// Parameter id under which OnSetProgramNumber stores the chosen number in
        /// PropertyVault.Default.
        /// </summary>
        private const int LvCanProgramNumberId = 45002;
        private readonly IInternalStatus _commandExecutor;
        /// <summary>
        /// Written only through the plain setter below, which raises no change notification.
        /// </summary>
        private bool _programNumberScanEnabled;
        private bool _busy;
        private readonly CurrentDevice _currentDevice;
        private static readonly NLog.ILogger Log = NLog.LogManager.GetCurrentClassLogger();
        private IEnumerable _canProgramNumbers;
        private int _selectedProgramNumber;

        public override ControlType ControlType => ControlType.AutoScanControl;
        public string PropertyId => "";
        public string LocalizationKey => "";
        public string TooltipLocalizationKey => "";
        public string UnlocalizedValue => "";
        public object[] Params => null;
        public string ParameterGroupName { get; set; }

        public bool ProgramNumberScanEnabled
        {
            get => _programNumberScanEnabled;
            set => _programNumberScanEnabled = value;
        }

        /// <summary>
        /// The set command is enabled only while SelectedProgramNumber is nonzero, but it stores
        /// the ushort passed as the command parameter, not SelectedProgramNumber.
        /// </summary>
        public AutoScanControl(CommandExecutor commandExecutor, CurrentDevice currentDevice)
        {
            _currentDevice = currentDevice;
            ScanProgramNumberCommand = new AsyncCommand(OnScanProgramNumber, () => !_busy);
            SetProgramNumberCommand = new AsyncCommand<ushort>(OnSetProgramNumber, () => SelectedProgramNumber != 0);
            _commandExecutor = commandExecutor;
        }
        
        public override async Task CustomControlScan(CancellationToken cancellationToken)
        {
            // Both conditions must hold. An online configuration with the CanAutoScanEnabled flag
            // gives true, and an offline configuration or a missing flag gives false.
            ProgramNumberScanEnabled = _currentDevice.ConfigurationType == ConfigurationType.Online && _currentDevice.StatusProtocolFeatures.HasFlag(StatusProtocolFeatures.CanAutoScanEnabled);
        }

        /// <summary>
        /// Stores the number synchronously and returns a completed Ok result in every case; the
        /// cancellation token is not used.
        /// </summary>
        private Task<Result> OnSetProgramNumber(ushort programNumber, CancellationToken cancellationToken)
        {
            PropertyVault.Default.UpdateProperty(LvCanProgramNumberId, programNumber);
            return Task.FromResult(Result.Ok());
        }

        private async Task OnScanProgramNumber(CancellationToken cancellationToken)
        {
            // Set before the await so the scan command's can-execute check returns false while the
            // request is running.
            Busy = true;
            try
            {
                var result = await _commandExecutor.OnGetLvCanProgramNumbers(cancellationToken);
                // On failure the error is logged and a failure notification is sent, and
                // CanProgramNumbers keeps its previous list.
                if (result.IsFailure)
                {
                    Log.Error("Failed to get CAN bus program numbers. Reason: " + result.Error);
                    Messenger.Instance.Send(MessageNotificationEventArgs.Failure("get_can_numbers_fail",
                        "Failed to get CAN bus program numbers", result.Error));
                    return;
                }

                CanProgramNumbers = result.Value;
            }
            finally
            {
                // Runs after success, after the early return on failure, and after an exception or
                // cancellation, so Busy never stays true.
                Busy = false;
            }
        }

        public bool Busy
        {
            get => _busy;
            set => SetProperty(ref _busy, value);
        }

        /// <summary>
        /// Gets the instance from ResourceLocator instead of calling the constructor directly.
        /// </summary>
        public static AutoScanControl Create()
        {
            return ResourceLocator.GetInstance<AutoScanControl>();
        }

        /// <summary>
        /// Null until the first successful scan, then holds whatever value the executor returned.
        /// </summary>
        public IEnumerable CanProgramNumbers
        {
            get => _canProgramNumbers;
            set => SetProperty(ref _canProgramNumbers, value);
        }

        public int SelectedProgramNumber
        {
            get => _selectedProgramNumber;
            set => SetProperty(ref _selectedProgramNumber, value);
        }

        public AsyncCommand ScanProgramNumberCommand { get; }
        public AsyncCommand<ushort> SetProgramNumberCommand { get; }
    }
}
