/*
 * Checks that regex validation is used only on string parameters by scanning every element of the
 * document.
 */
using System.Xml.Linq;
using Configuration.Generator.Exceptions;

namespace Configuration.Generator.Validation
{
    public class ConfigurationValidation : IConfigurationValidation
    {
        public void ValidateRegexByParameterType(XDocument baseDocCopy)
        {
            var elements = baseDocCopy.Descendants();
            foreach (var element in elements)
            {
                var parameterType = (string)element.Attribute("ParameterType");
                var elementValidate = (string)element.Attribute("Validate");

                // Both comparisons ignore case, and elements without a ParameterType attribute
                // pass. ParameterType Int with a Validate value containing Regex throws, while
                // STRING passes. The first offending element stops the scan and is passed into the
                // exception.
                if (parameterType != null &&
                    !parameterType.ToLowerInvariant().Equals("string") &&
                    elementValidate != null &&
                    elementValidate.ToLowerInvariant().Contains("regex"))
                {
                    throw new InvalidConfigurationException("Regex validation can be used only on parameters of String type.", element);
                }
            }
        }
    }
}
