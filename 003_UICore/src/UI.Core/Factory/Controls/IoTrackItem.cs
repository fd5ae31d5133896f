/*
 * Holds the settings for one tracked IO element as a bindable model. Its name and units are
 * labels, its ids and status are plain values, and each remaining setting has its own editor
 * control, such as priority, level bounds, data mask, CAN fields, phone, text and time interval.
 * Every property stores through the inherited SetProperty helper, so replacing a whole control
 * goes through the same path as changing a plain value. No setter reads or changes another
 * property.
 */
using System.Windows;
using WPF.Base;

namespace UI.Core.Factory.Controls
{
    public class IoTrackItem : Model
    {
        private LabelControl _name;

        /// <summary>
        /// The IO id and SMS event id are kept as plain ints, not as editor controls.
        /// </summary>
        private int _ioId;

        private LabelControl _units;

        private int _smsEventId;

        /// <summary>
        /// The StatusAvaliable spelling is used in both the field and the property name, and
        /// bindings must use it exactly.
        /// </summary>
        private bool _statusAvaliable;

        /// <summary>
        /// Typed as object, so it holds whatever the caller assigns, with no conversion.
        /// </summary>
        private object _statusValue;

        private StateSwitchControl _priority;

        private StateSwitchControl _canType;

        private ComboBoxControl _operand;

        /// <summary>
        /// High and low levels are separate numeric editors, and nothing here checks that the low
        /// level stays below the high level.
        /// </summary>
        private DoubleUpDownControl _highLevel;

        private DoubleUpDownControl _lowLevel;

        private BitMaskControl _dataMask;

        private StateSwitchControl _eventOnly;

        /// <summary>
        /// The CAN id is edited as text rather than as a number.
        /// </summary>
        private TextBoxControl _canid;

        private DoubleUpDownControl _averagingConstant;

        private ComboBoxControl _phone;

        private TextBoxControl _text;

        private StateSwitchControl _canSrc;

        private DoubleUpDownControl _timeInterval;

        /// <summary>
        /// Uses the WPF Visibility enum, so a view can bind it directly to an element's Visibility.
        /// </summary>
        private Visibility _visibility;

        /// <summary>
        /// Independent of Visibility; neither setter changes the other.
        /// </summary>
        private bool _disabled;

        /// <summary>
        /// A LabelControl rather than a string, so the name carries localization keys and a default
        /// Text.
        /// </summary>
        public LabelControl Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public int IoId
        {
            get => _ioId;
            set => SetProperty(ref _ioId, value);
        }

        public LabelControl Units
        {
            get => _units;
            set => SetProperty(ref _units, value);
        }

        public int SmsEventId
        {
            get => _smsEventId;
            set => SetProperty(ref _smsEventId, value);
        }

        public bool StatusAvaliable
        {
            get => _statusAvaliable;
            set => SetProperty(ref _statusAvaliable, value);
        }

        public object StatusValue
        {
            get => _statusValue;
            set => SetProperty(ref _statusValue, value);
        }

        public StateSwitchControl Priority
        {
            get => _priority;
            set => SetProperty(ref _priority, value);
        }

        public StateSwitchControl CanType
        {
            get => _canType;
            set => SetProperty(ref _canType, value);
        }

        public ComboBoxControl Operand
        {
            get => _operand;
            set => SetProperty(ref _operand, value);
        }

        public DoubleUpDownControl HighLevel
        {
            get => _highLevel;
            set => SetProperty(ref _highLevel, value);
        }

        public DoubleUpDownControl LowLevel
        {
            get => _lowLevel;
            set => SetProperty(ref _lowLevel, value);
        }

        public BitMaskControl DataMask
        {
            get => _dataMask;
            set => SetProperty(ref _dataMask, value);
        }

        public StateSwitchControl EventOnly
        {
            get => _eventOnly;
            set => SetProperty(ref _eventOnly, value);
        }

        public TextBoxControl CanId
        {
            get => _canid;
            set => SetProperty(ref _canid, value);
        }

        public DoubleUpDownControl AveragingConstant
        {
            get => _averagingConstant;
            set => SetProperty(ref _averagingConstant, value);
        }

        public ComboBoxControl Phone
        {
            get => _phone;
            set => SetProperty(ref _phone, value);
        }

        public TextBoxControl Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        public StateSwitchControl CanSrc
        {
            get => _canSrc;
            set => SetProperty(ref _canSrc, value);
        }

        public DoubleUpDownControl TimeInterval
        {
            get => _timeInterval;
            set => SetProperty(ref _timeInterval, value);
        }

        public Visibility Visibility
        {
            get => _visibility;
            set => SetProperty(ref _visibility, value);
        }
        public bool Disabled
        {
            get => _disabled;
            set => SetProperty(ref _disabled, value);
        }
    }
}
