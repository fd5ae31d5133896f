/*
 * Wizard view codes; Home is 0, so it is the default view.
 */
namespace UI.Core.Conventions
{
    public enum ConfiguratorWizardViews
    {
        Home = 0,
        Offline = 1,
        OfflineGroup = 2,
    }
}
