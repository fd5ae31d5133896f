/*
 * Model base that carries an observable list of ControlBase items, created empty in the
 * constructor; replacing the list goes through SetProperty.
 */
using System.Collections.ObjectModel;
using UI.Core.Factory.Controls;

namespace UI.Core.Interfaces
{
    public abstract class ConfigurableModelAbstract : ModelAbstract, IModel
    {
        private ObservableCollection<ControlBase> _controls;

        protected ConfigurableModelAbstract()
        {
            Controls = new ObservableCollection<ControlBase>();
        }

        public ObservableCollection<ControlBase> Controls
        {
            get { return _controls; }
            set { SetProperty(ref _controls, value); }
        }
    }
}
