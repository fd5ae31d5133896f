using Configuration.Generator.Shared.XmlModels;
using UI.Core.Factory.Controls;

namespace UI.Core.Controls.Dependencies
{
    /// <summary>
    /// One entry point per element kind; each receives the same visibility configuration.
    /// </summary>
    public interface IVisibilityDependence
    {
        /// <summary>
        /// Handles <seealso cref="MenuItem"/>
        /// </summary>
        void OnMenuItem(IVisibilityConfiguration configuration, MenuItem menuItem);

        /// <summary>
        /// Handles <seealso cref="ControlBase"/>
        /// </summary>
        void OnControl(IVisibilityConfiguration configuration, ControlBase control);

        /// <summary>
        /// Handles <seealso cref="IoTrackItem"/>
        /// </summary>
        void OnIoElement(IVisibilityConfiguration configuration, IoTrackItem control);
    }
}
