/*
 * Shared string constants naming the dynamic library, its common model type and member names;
 * PropertyFormat turns ("A", 1) into "A_1" and FieldFormat into "_A_1".
 */
namespace UI.Core
{
    public static class Vars
    {
        public const string AssemblyFullName = "Jalterex.Dynamic, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null";

        public const string DynamicLibraryOutputFormat = "Jalterex.Dynamic.{0}.{1}.{2}.dll";

        public const string DynamicLibraryName = "Jalterex.Dynamic";

        public const string DynamicLibraryFileName = DynamicLibraryName + ".dll";

        public const string CommonModelName = "CommonModel";

        /// <summary>
        /// Spelled out literally, so it must stay in step with DynamicLibraryName and
        /// CommonModelName.
        /// </summary>
        public const string CommonModelFullName = "Jalterex.Dynamic.CommonModel";

        public const string FieldName = "property";

        public const string PropertyName = "Property";

        public const string PropertyFormat = "{0}_{1}";

        public const string FieldFormat = "_{0}_{1}";
    }
}
