/*
 * Builds a callback taking an object from a rule value, a RuleDependence and the rule's dynamic
 * property.
 */
using System;
using Configuration.Generator.Shared.XmlModels;
using UI.Core.Factory.DynamicProperties;

namespace UI.Core.Factory
{
    public interface IRuleDependencyCreator
    {
        Action<object> Create(string ruleValue, RuleDependence dependence, DynamicPropertyBase ruleProperty);
    }
}
