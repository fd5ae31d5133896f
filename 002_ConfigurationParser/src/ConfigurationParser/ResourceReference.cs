using System;

namespace ConfigurationParser
{
    /// <summary>
    /// Data class used only for reference checks.
    /// </summary>
    public sealed class ResourceReference : IEquatable<ResourceReference>
    {
        /// <summary>
        /// Config item id or editor name.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Config item type (SPEC, EXP).
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// File reference is pointing to.
        /// </summary>
        public string File { get; set; }
        
        /// <summary>
        /// Creates a new class for referencing
        /// </summary>
        /// <param name="type">Item type e.g. SPEC</param>
        /// <param name="file">File name the item has its entry</param>
        /// <param name="name">Item id or editor name</param>
        public ResourceReference(string type, string file, string name)
        {
            Type = type;
            File = file;
            Name = name;
        }

        /// <summary>
        /// Implementation of the Equatable class.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(ResourceReference other)
        {
            // A null argument is never equal.
            if (other == null) return false;
            // Only Name and Type count, with ordinal string comparison. File is ignored, so the
            // same item referenced from two files counts once in a hashed set.
            return (other.Name, other.Type).Equals((Name, Type));
        }

        /// <summary>
        /// Implementation of interface.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as ResourceReference);
        }

        /// <summary>
        /// Hash code getter.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Uses the same fields as Equals, keeping hashing consistent with equality. Since the
            // setters are public, changing Name or Type after adding the object to a hashed set
            // makes it unfindable there.
            return (Name, Type).GetHashCode();
        }

        /// <summary>
        /// String converison.
        /// </summary>
        /// <returns></returns>
        public override string ToString() => Name;
    }
}
