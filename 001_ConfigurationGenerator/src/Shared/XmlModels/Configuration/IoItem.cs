/*
 * Describes one IO element that XmlSerializer reads from and writes to XML. It carries scalar
 * identity attributes, visibility attributes and up to thirteen optional child UiControl elements.
 * Each control setter stamps the control's ParameterId, and for the two level controls also a
 * MinId or MaxId, by calling PropertyIdCalulator.CalculatePropertyId. The call is keyed by IoId or
 * SmsEventId, with a first argument chosen per setting. XmlSerializer reads attributes before
 * child elements, so IoId and SmsEventId are already set when these setters run. Changing either
 * one later does not recompute any control's ids.
 */
using System.Xml.Serialization;
using Configuration.Generator.Enums;
using Configuration.Generator.Shared.XmlModels.UiControls;
using Configuration.Generator.Utilities;

namespace Configuration.Generator.Shared.XmlModels
{
    [XmlRoot]
    public sealed class IoItem : IVisibilityConfiguration
    {
        #region Custom IoItem XmlAttribute's

        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Key for most control ids below. When building an IoItem in code, set this before
        /// assigning any control, or the controls are stamped with the current IoId.
        /// </summary>
        [XmlAttribute]
        public int IoId { get; set; }

        [XmlAttribute]
        public string Units { get; set; }

        /// <summary>
        /// Used by the Phone and Text controls in place of IoId, so it also has to be set before
        /// those two controls are assigned.
        /// </summary>
        [XmlAttribute]
        public int SmsEventId { get; set; }

        #endregion
        #region Custom IoItem elements - UiControls

        [XmlElement(ElementName = "Priority")]
        public UiControl PriorityUiControl
        {
            get => _priorityUiControl;
            set
            {
                // A null control is stored as is and gets no id; every setter below has the same
                // null check.
                if (value != null)
                {
                    // First argument 0 with IoId. CanTypeControl passes the same arguments, so
                    // both controls get the same ParameterId for one IoId.
                    value.ParameterId = PropertyIdCalulator.CalculatePropertyId(0, 0, IoId, 0);
                }

                _priorityUiControl = value;
            }
        }

        [XmlElement(ElementName = "Operand")]
        public UiControl OperandUiControl
        {
            get => _operandUiControl;
            set
            {
                if (value != null)
                {
                    // Uses the control's own Offset as the first argument, as it stands when the
                    // control is assigned. An Offset of 0 is replaced by 1, so for IoId 5 both
                    // Offset 0 and Offset 1 pass (1, 0, 5, 0).
                    value.ParameterId = PropertyIdCalulator.CalculatePropertyId(
                        value.Offset == 0 ? 1 : value.Offset,
                        0,
                        IoId,
                        0);
                }

                _operandUiControl = value;
            }
        }

        [XmlElement(ElementName = "HighLevel")]
        public UiControl HighLevelUiControl
        {
            get => _highLevelUiControl;
            set
            {
                if (value != null)
                {
                    // ParameterId uses first argument 2 and MinId uses 3, which is the argument
                    // LowLevelUiControl uses for its ParameterId. The high value's lower bound
                    // therefore points at the low-level parameter.
                    value.ParameterId = PropertyIdCalulator.CalculatePropertyId(2, 0, IoId, 0);
                    value.MinId = PropertyIdCalulator.CalculatePropertyId(3, 0, IoId, 0);
                }

                _highLevelUiControl = value;
            }
        }

        [XmlElement(ElementName = "LowLevel")]
        public UiControl LowLevelUiControl
        {
            get => _lowLevelUiControl;
            set
            {
                if (value != null)
                {
                    // Mirror of HighLevelUiControl: ParameterId from 3 and MaxId from 2, so the
                    // low value's upper bound points at the high-level parameter. Changing one
                    // first argument means changing both properties.
                    value.ParameterId = PropertyIdCalulator.CalculatePropertyId(3, 0, IoId, 0);
                    value.MaxId = PropertyIdCalulator.CalculatePropertyId(2, 0, IoId, 0);
                }

                _lowLevelUiControl = value;
            }
        }

        [XmlElement(ElementName = "EventOnly")]
        public UiControl EventOnlyUiControl
        {
            get => _eventOnlyUiControl;
            set
            {
                if (value != null)
                {
                    value.ParameterId = PropertyIdCalulator.CalculatePropertyId(4, 0, IoId, 0);
                }

                _eventOnlyUiControl = value;
            }
        }

        [XmlElement(ElementName = "AveragingConstant")]
        public UiControl AveragingConstantUiControl
        {
            get => _averagingConstantUiControl;
            set
            {
                if (value != null)
                {
                    value.ParameterId = PropertyIdCalulator.CalculatePropertyId(5, 0, IoId, 0);
                }

                _averagingConstantUiControl = value;
            }
        }

        [XmlElement(ElementName = "Phone")]
        public UiControl PhoneUiControl
        {
            get => _phoneUiControl;
            set
            {
                if (value != null)
                {
                    // Keyed by SmsEventId minus 1000, so SmsEventId 1250 passes 250 as the third
                    // argument; a SmsEventId below 1000 passes a negative value.
                    value.ParameterId = PropertyIdCalulator.CalculatePropertyId(0, 0, SmsEventId - 1000, 0);
                }

                _phoneUiControl = value;
            }
        }

        [XmlElement(ElementName = "Text")]
        public UiControl TextUiControl
        {
            get => _textUiControl;
            set
            {
                if (value != null)
                {
                    // Keyed by SmsEventId unchanged, so the Phone and Text controls pass third
                    // arguments exactly 1000 apart.
                    value.ParameterId = PropertyIdCalulator.CalculatePropertyId(0, 0, SmsEventId, 0);
                }

                _textUiControl = value;
            }
        }

        [XmlElement(ElementName = "CanType")]
        public UiControl CanTypeControl
        {
            get => _canTypeUiControl;
            set
            {
                if (value != null)
                {
                    // The CAN controls reuse first arguments 0 to 3 with IoId, the same as
                    // Priority, Operand at offset 0 or 1, HighLevel and LowLevel. An item with
                    // both sets therefore gets matching ParameterIds.
                    value.ParameterId = PropertyIdCalulator.CalculatePropertyId(0, 0, IoId, 0);
                }

                _canTypeUiControl = value;
            }
        }

        [XmlElement(ElementName = "DataMask")]
        public UiControl DataMaskControl
        {
            get => _dataMaskUiControl;
            set
            {
                if (value != null)
                {
                    value.ParameterId = PropertyIdCalulator.CalculatePropertyId(1, 0, IoId, 0);
                }

                _dataMaskUiControl = value;
            }
        }

        [XmlElement(ElementName = "CanId")]
        public UiControl CanIdControl
        {
            get => _canIdUiControl;
            set
            {
                if (value != null)
                {
                    value.ParameterId = PropertyIdCalulator.CalculatePropertyId(2, 0, IoId, 0);
                }

                _canIdUiControl = value;
            }
        }

        [XmlElement(ElementName = "CanSrc")]
        public UiControl CanSrcControl
        {
            get => _canSrcUiControl;
            set
            {
                if (value != null)
                {
                    value.ParameterId = PropertyIdCalulator.CalculatePropertyId(3, 0, IoId, 0);
                }

                _canSrcUiControl = value;
            }
        }

        [XmlElement(ElementName = "TimeInterval")]
        public UiControl TimeIntervalControl
        {
            get => _timeIntervalUiControl;
            set
            {
                if (value != null)
                {
                    // First argument 6 is used by no other setter here.
                    value.ParameterId = PropertyIdCalulator.CalculatePropertyId(6, 0, IoId, 0);
                }

                _timeIntervalUiControl = value;
            }
        }
        #endregion
        #region Visibility attributes

        /// <summary>
        /// Visibility and enable rules are kept as raw attribute values; this class never parses
        /// them.
        /// </summary>
        [XmlAttribute]
        public int VisibilityDependOnId { get; set; }

        [XmlAttribute]
        public string VisibilityDependOnValues { get; set; }

        [XmlAttribute]
        public string InvisibilityDependOnValues { get; set; }
        [XmlAttribute]
        public string EnableOnValues { get; set; }
        [XmlAttribute]
        public string DisableOnValues { get; set; }
        #endregion
        [XmlAttribute]
        public string CustomIoItemName { get; set; }

        [XmlAttribute]
        public bool CodecExtended { get; set; }

        [XmlAttribute]
        public string VisibilityDependOn { get; set; }

        #region Backing fields

        private UiControl _priorityUiControl;
        private UiControl _operandUiControl;
        private UiControl _highLevelUiControl;
        private UiControl _lowLevelUiControl;
        private UiControl _eventOnlyUiControl;
        private UiControl _averagingConstantUiControl;
        private UiControl _phoneUiControl;
        private UiControl _textUiControl;
        private UiControl _canTypeUiControl;
        private UiControl _dataMaskUiControl;
        private UiControl _canIdUiControl;
        private UiControl _canSrcUiControl;
        private UiControl _timeIntervalUiControl;
        #endregion
    }
}
