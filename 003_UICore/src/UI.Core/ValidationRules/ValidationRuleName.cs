/*
 * Carries the rule-name string as a dependency property, defaulting to empty, so it can be a
 * binding target and read by ValidationRuleSelector.
 */
using System.Windows;

namespace UI.Core.ValidationRules
{
    public class ValidationRuleName : DependencyObject
    {
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(ValidationRuleName), new UIPropertyMetadata(string.Empty));

        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }
    }
}
