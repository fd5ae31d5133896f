/*
 * Control for an LLS parameter that pairs a generated property and its label with the assignable
 * sensors collection from the resource locator. Its localization and tooltip keys are derived from
 * the property id.
 */
using System.Globalization;
using UI.Core.AssignableSensors;
using UI.Core.Localization;

namespace UI.Core.Factory.Controls
{
    using Configuration.Generator.Conventions;
    using Configuration.Generator.Shared.XmlModels;

    public class LlsControl : ControlBase, ILocalizable
    {
        private LabelControl _labelControl;
        private  AssignableSensorsCollection _assignableSensorsCollection;

        public LabelControl LabelControl
        {
            get => _labelControl;
            set => SetProperty(ref _labelControl, value);
        }

        public override ControlType ControlType => ControlType.LLS;
        /// <summary>
        /// Reads Property.Id, so it is valid only after Property has been set, as Create does.
        /// </summary>
        public string PropertyId => Property.Id.ToString(CultureInfo.InvariantCulture);
        public string LocalizationKey => PropertyId;
        public string TooltipLocalizationKey => $"{LocalizationKey}.tooltip";
        public string UnlocalizedValue { get; private set; }
        /// <summary>
        /// This control supplies no format parameters.
        /// </summary>
        public object[] Params => null;
        public string ParameterGroupName { get; set; }

        public AssignableSensorsCollection AssignableSensorsCollection {
            get => _assignableSensorsCollection;
            set => SetProperty(ref _assignableSensorsCollection, value);
        }

        /// <summary>
        /// The label is built from the same UI control, so its key is that control's parameter id.
        /// </summary>
        public static LlsControl Create(UiControl uiControl)
        {
            return new LlsControl
            {
                Property = PropertyVault.Default.GenerateProperty(uiControl),
                LabelControl = LabelControl.Create(uiControl),
                ValidationRule = uiControl.Validate,
                AssignableSensorsCollection = ResourceLocator.GetInstance<AssignableSensorsCollection>()
            };
        }
    }
}
