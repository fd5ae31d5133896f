/*
 * View model for one numbered lock entry that ties UI state to dynamic properties. Enabled is kept
 * in step with an enabled dynamic property in both directions. Type and MAC address are exposed as
 * the dynamic properties themselves. The connection, unlock, status, battery and current-action
 * members are plain bindable fields with no logic of their own. Each lock gets its own
 * PasswordModel.
 */
using System.Collections.Generic;
using UI.Core.Factory.DynamicProperties;
using WPF.Base;

namespace UI.Core.Communication.Models
{
    public class TstLock : Model
    {
        public TstLock(int number, DynamicPropertyBase selectedType, IEnumerable<SelectableDynamicPropertyBase<int>> availableTypes, DynamicPropertyBase macAddress, DynamicPropertyBase enabledProperty)
        {
            // The subscription makes later changes to the property flow into Enabled. Enabled is
            // not read from the property here, so it stays false until the property raises a
            // change.
            _enabledProperty = enabledProperty; 
            _enabledProperty.PropertyChanged += EnabledChanged;
            _selectedType = selectedType;
            _macAddress = macAddress;
            Number = number;
            // Number is zero-based, and HumanReadableNumber adds 1 for display, e.g. 0 shows as 1.
            HumanReadableNumber = number + 1;
            AvailableTypes = availableTypes;
            PasswordModel = new PasswordModel();
        }

        public IEnumerable<SelectableDynamicPropertyBase<int>> AvailableTypes { get; }

        public int Number { get; }

        public int HumanReadableNumber { get; }

        private bool _enabled;

        public bool Enabled
        {
            get => _enabled;
            set
            {
                // The bool is written to the dynamic property as 1 or 0 before the local field is
                // updated.
                var val = value ? 1 : 0;
                EnabledProperty.UpdateValue(val);
                SetProperty(ref _enabled, value);
            }
        }

        private DynamicPropertyBase _enabledProperty;

        /// <summary>
        /// The change subscription is attached only to the property given to the constructor.
        /// Assigning a new one here does not subscribe to it.
        /// </summary>
        public DynamicPropertyBase EnabledProperty
        {
            get => _enabledProperty;
            set => SetProperty(ref _enabledProperty, value);
        }

        private DynamicPropertyBase _macAddress;

        public DynamicPropertyBase MacAddress
        {
            get => _macAddress;
            set => SetProperty(ref _macAddress, value);
        }

        private DynamicPropertyBase _selectedType;

        public DynamicPropertyBase SelectedType
        {
            get => _selectedType;
            set => SetProperty(ref _selectedType, value);
        }

        private bool _connected;

        public bool Connected
        {
            get => _connected;
            set => SetProperty(ref _connected, value);
        }

        private bool _unlocked;

        public bool Unlocked
        {
            get => _unlocked;
            set => SetProperty(ref _unlocked, value);
        }

        private TstCurrentAction _tstCurrentAction;

        public TstCurrentAction TstCurrentAction
        {
            get => _tstCurrentAction;
            set => SetProperty(ref _tstCurrentAction, value);
        }

        private PasswordModel _passwordModel;

        public PasswordModel PasswordModel
        {
            get => _passwordModel;
            set => SetProperty(ref _passwordModel, value);
        }

        private bool _passwordChangeIsActive;

        public bool PasswordChangeIsActive
        {
            get => _passwordChangeIsActive;
            set => SetProperty(ref _passwordChangeIsActive, value);
        }

        private TstStatus _lockStatus;

        public TstStatus LockStatus
        {
            get => _lockStatus;
            set => SetProperty(ref _lockStatus, value);
        }

        private int _batteryStatus;

        public int BatteryStatus
        {
            get => _batteryStatus;
            set => SetProperty(ref _batteryStatus,value);
        }

        /// <summary>
        /// The sender must be a DynamicPropertyBase. Its value is cast to byte, and only exactly 1
        /// counts as enabled; any other value, e.g. 2, reads as disabled.
        /// </summary>
        private void EnabledChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Enabled = (byte)((DynamicPropertyBase)sender).GetValue() == 1;
        }
    }
}
