/*
 * Provides an IKey that carries only a spec id; the other members keep their defaults, so the
 * strings are null and IsValid is false.
 */
namespace Configuration.Generator.Spec
{
    public class SimpleKey : IKey
    {
        public string Description { get; }
        public bool IsValid { get; }
        public string KeyString { get; }
        public string Name { get; }
        public int SpecId { get; }

        public SimpleKey(int specId)
        {
            SpecId = specId;
        }
    }
}
