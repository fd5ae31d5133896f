/*
 * Adds no members; only constrains the configuration to ViewConfigurationBase and the model to
 * ConfigurableModelAbstract.
 */
using Configuration.Generator.Shared.XmlModels;

namespace UI.Core.Interfaces
{
    public abstract class ConfigurableViewModelAbstract<TConfiguration, TModel> : ViewModelAbstract<TModel>
        where TConfiguration : ViewConfigurationBase
        where TModel : ConfigurableModelAbstract
    {
    }
}
