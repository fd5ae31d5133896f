/*
 * Declares reloading of keys and lookup of a key for a spec id.
 */
using Configuration.Generator.Spec;

namespace Configuration.Generator.Shared.Services
{
    public interface IExtensionsService
    {
        void RefreshKeys();
        IKey CanUse(int specId);
    }
}
