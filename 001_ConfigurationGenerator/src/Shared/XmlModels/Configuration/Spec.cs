/*
 * Identifies a spec by Id alone. Equals compares only Id and returns false for a null argument,
 * because a null int? never equals Id.
 */
using System;
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels
{
    [XmlRoot(ElementName = "Spec")]
    public sealed class Spec : IEquatable<Spec>
    {
        [XmlAttribute] 
        public int Id { get; set; }

        public Spec()
        {
        }

        public Spec(int id)
        {
            Id = id;
        }

        public bool Equals(Spec other)
        {
            return other?.Id == Id;
        }
    }
}
