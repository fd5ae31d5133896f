using System.Windows;
using WPF.Base;

namespace UI.Core.Factory.Controls
{
    /// <summary>
    /// Menu entry of a view; its visibility and enabling follow the view's dependencies.
    /// </summary>
    public class MenuItem : Model
    {
        private Visibility _visibility;
        private bool _disabled;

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
