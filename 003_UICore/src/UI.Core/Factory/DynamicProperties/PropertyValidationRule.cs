/*
 * Pairs a match predicate with a replacement function. The setters of DynamicPropertyBase<T> apply
 * the first rule whose predicate is true.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace UI.Core.Factory.DynamicProperties
{
    public class PropertyValidationRule<T>
    {
        public PropertyValidationRule(Predicate<T> predicate, Func<T, T> validValueCallback)
        {
            Predicate = predicate;
            ValidValueCallback = validValueCallback;
        }

        public Predicate<T> Predicate { get; }

        public Func<T, T> ValidValueCallback { get; }
    }
}
