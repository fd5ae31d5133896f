/*
 * Typed dynamic property base that adds nothing to DynamicPropertyBase<T>.
 */
namespace UI.Core.Factory.DynamicProperties
{
    public abstract class GenericDynamicPropertyBase<T> : DynamicPropertyBase<T> {}
}
