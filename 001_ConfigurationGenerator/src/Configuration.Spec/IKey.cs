/*
 * Declares a key that carries the spec id it belongs to.
 */
namespace Configuration.Generator.Spec
{
    public interface IKey
    {
        int SpecId { get; }
    }
}
