/*
 * Declares a check of a configuration document's regular expressions against parameter types.
 */
using System.Xml.Linq;

namespace Configuration.Generator.Validation
{
    public interface IConfigurationValidation
    {
        void ValidateRegexByParameterType(XDocument baseDocCopy);
    }
}
