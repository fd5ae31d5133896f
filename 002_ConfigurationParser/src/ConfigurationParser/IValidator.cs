/*
 * Contract to validate a file path against a Type, and to validate references for a type string.
 */
using System;

namespace ConfigurationParser
{
    public interface IValidator
    {
        void Validate(Type objType, string filePath);

        void ValidateReferences(string type);
    }
}
