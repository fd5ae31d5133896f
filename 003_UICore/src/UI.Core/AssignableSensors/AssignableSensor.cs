using WPF.Base;

namespace UI.Core.AssignableSensors
{
    /// <summary>
    /// Represents object that can be assigned to flespi and has some properties to configure this.
    /// </summary>
    public class AssignableSensor : Model
    {
        private string _name;
        private string _id;
        private bool _isSelectable;
        private bool _isVisible;

        /// <summary>
        /// Represents assignable object.<br/>
        /// Name is the value used mostly used for displaying and to read value from device. Should be human readable.<br/>
        /// Id is more like a service value that are used for locating device sensor in flespi.
        /// </summary>
        public AssignableSensor(string name, string id, bool isSelectable, bool isVisible)
        {
            // Values go through the property setters, not the fields, so SetProperty also handles
            // the initial values.
            Name = name;
            Id = id;
            IsSelectable = isSelectable;
            IsVisible = isVisible;
        }

        /// <summary>
        /// Name is set to the id itself, because ToString on a string returns the same text. A null
        /// id throws at this point, before any property is assigned.
        /// </summary>
        public AssignableSensor(string id, bool isSelectable, bool isVisible) : this(id.ToString(System.Globalization.CultureInfo.InvariantCulture), id, isSelectable, isVisible) { }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public bool IsSelectable
        {
            get => _isSelectable;
            set => SetProperty(ref _isSelectable, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }
    }
}
