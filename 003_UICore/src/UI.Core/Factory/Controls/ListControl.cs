/*
 * Builds a list parameter control from a UI control's list configuration, with one generated
 * property per list item on consecutive parameter ids starting at StartId. Create derives the
 * validation rule, length limits, end id and image path from the configuration and then fills
 * Values. It then registers the control's Values with the messenger under StartId, together with a
 * combo box items source converter. Every ILocalizable member is keyed on StartId.
 */
using Configuration.Generator.Conventions;
using Configuration.Generator.Shared.XmlModels;
using System.Globalization;
using Teltonika.Functional;
using UI.Core.Converters;
using UI.Core.EventMessenger;
using UI.Core.Factory.DynamicProperties;
using UI.Core.Helpers.Types;
using UI.Core.Localization;
using UI.Core.Resources;

namespace UI.Core.Factory.Controls
{
    public class ListControl : ListControlBase<DynamicPropertyBase>, ILocalizable
    {
        private int _startId;
        private int _endId;
        private int _maxLength;
        private int _minLength;
        private string _mask;
        private string _default;
        private string _image;

        /// <summary>
        /// The default max length of 160 applies only when the constructor is called directly;
        /// Create passes the configured maximum.
        /// </summary>
        public ListControl(int startId, int maxLength = 160)
        {
            StartId = startId;
            MaxLength = maxLength;
        }

        #region Properties

        public int StartId
        {
            get => _startId;
            set => SetProperty(ref _startId, value);
        }

        public int EndId
        {
            get => _endId;
            set => SetProperty(ref _endId, value);
        }

        public int MaxLength
        {
            get => _maxLength;
            set => SetProperty(ref _maxLength, value);
        }

        public int MinLength
        {
            get => _minLength;
            set => SetProperty(ref _minLength, value);
        }

        public string Mask
        {
            get => _mask;
            set => SetProperty(ref _mask, value);
        }

        public string Default
        {
            get => _default;
            set => SetProperty(ref _default, value);
        }

        public string Image
        {
            get => _image;
            set => SetProperty(ref _image, value);
        }

        public string ParameterGroupName { get; set; }

        public override ControlType ControlType => ControlType.List;

        #endregion

        #region Static Methods

        public static ListControl Create(UiControl uiControl)
        {
            var listControl = uiControl.ListConfiguration.ToResult().OnSuccess(list =>
            {
                // A non-empty mask takes precedence over the Validate rule and is stored as "mask"
                // plus the mask text, so mask "###" gives "mask###". EndId is the id of the last
                // item: StartId 200 with 5 items gives 204. The image path is set only when the
                // resource exists; otherwise it is null.
                var control = new ListControl(list.StartId, list.TextMaxLength)
                {
                    ValidationRule =
                        string.IsNullOrEmpty(list.Mask)
                        ? list.Validate
                        : "mask" + list.Mask,
                    Disabled = uiControl.Disabled,
                    ReadOnly = list.IsReadOnly,
                    EndId = list.StartId + list.NumberOfItems - 1,
                    Default = list.Default,
                    MinLength = list.TextMinLength,
                    Mask = list.Mask,
                    MaxLength = list.TextMaxLength,
                    Image = ResourceValidator.ResourceExists(list.Image) ? "/Brand;component/" + list.Image : null
                };

                // Creates one property per item, with ids running from StartId through EndId.
                for (var id = 0; id < list.NumberOfItems; id++)
                {
                    // The default is converted by the list type on each pass, and a null result
                    // becomes an empty string, so every item starts from the same default text.
                    var hex = (TypeConverter.Convert(list.ListType, list.Default) ?? string.Empty).ToString();

                    var property = PropertyVault.Default.GenerateProperty(id + list.StartId, uiControl, hex);

                    control.Values.Add(property);
                }
                return control;
            });

            // Registration reads listControl.Value, so it depends on the configuration having
            // produced a control.
            Messenger.Instance.Register(listControl.Value, x => x.Values, listControl.Value.StartId, new ComboBoxItemsSourceConverter());

            return listControl.Value;
        }

        #endregion

        #region ILocalizable
        public string PropertyId => StartId.ToString(CultureInfo.InvariantCulture);
        public string LocalizationKey => StartId.ToString(CultureInfo.InvariantCulture);
        public string TooltipLocalizationKey => string.Format(CultureInfo.InvariantCulture, "{0}.tooltip", LocalizationKey);
        /// <summary>
        /// Never set in this class, so it stays null.
        /// </summary>
        public string UnlocalizedValue { get; private set; }
        /// <summary>
        /// The last two entries are the first and last item ids, taken from the current Values
        /// count: StartId 200 with 5 values gives 200 and 204.
        /// </summary>
        public object[] Params => new object[] { MinLength, MaxLength, Default, StartId, StartId + Values.Count - 1 };
        #endregion
    }
}
