/*
 * Base class for controls that carry a LabelControl, which is stored through SetProperty like the
 * other bindable members.
 */
namespace UI.Core.Factory.Controls
{
    public abstract class LabeledControlBase : ControlBase
    {
        private LabelControl _labelControl;

        public LabelControl LabelControl
        {
            get => _labelControl;
            set => SetProperty(ref _labelControl, value);
        }
    }
}
