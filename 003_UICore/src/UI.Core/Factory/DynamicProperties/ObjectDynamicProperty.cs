/*
 * Dynamic property holding an untyped object value.
 */
namespace UI.Core.Factory.DynamicProperties
{
    public class ObjectDynamicProperty : DynamicPropertyBase<object> { }
}
