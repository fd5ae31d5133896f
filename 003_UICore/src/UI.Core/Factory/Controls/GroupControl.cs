/*
 * Holds an oriented container of child controls with no header. Controls and Orientation go
 * through SetProperty, so replacing the collection after construction, as the generator's object
 * initializer does, notifies bound views. The localization properties are read-only and nothing in
 * this class sets them.
 */
using System.Collections.ObjectModel;
using Configuration.Generator.Conventions;
using Configuration.Generator.Enums;
using UI.Core.Localization;

namespace UI.Core.Factory.Controls
{
    public class GroupControl : ControlBase, ILocalizable
    {
        private ObservableCollection<ControlBase> _controls;
        private Orientation _orientation;

        public GroupControl(Orientation orientation)
        {
            Orientation = orientation;
            Controls = new ObservableCollection<ControlBase>();
        }

        public ObservableCollection<ControlBase> Controls
        {
            get => _controls;
            set => SetProperty(ref _controls, value);
        }

        public Orientation Orientation
        {
            get => _orientation;
            set => SetProperty(ref _orientation, value);
        }

        public override ControlType ControlType => ControlType.Group;

        public string PropertyId { get; }
        public string LocalizationKey { get; }
        public string TooltipLocalizationKey { get; }
        public string UnlocalizedValue { get; }
        public object[] Params { get; }
        public string ParameterGroupName { get; set; }
    }
}
