/*
 * Common state of generated controls: the dynamic property a control edits, its validation rule
 * text, and its disabled, read-only and visibility flags, each set through the base Model's
 * SetProperty. Derived classes supply their ControlType. Controls that scan IO, such as
 * CustomIoControl, override AllowIoScan and CustomControlScan; by default no scan is allowed and
 * the scan task is already complete.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Configuration.Generator.Conventions;
using UI.Core.Factory.DynamicProperties;
using WPF.Base;

namespace UI.Core.Factory.Controls
{
    public abstract class ControlBase : Model
    {
        private DynamicPropertyBase _property;
        private string _validationRule;
        private bool _disabled;
        private bool _readOnly;
        private Visibility _visibility;

        public abstract ControlType ControlType { get; }

        public DynamicPropertyBase Property
        {
            get => _property;
            set => SetProperty(ref _property, value);
        }

        public string ValidationRule
        {
            get => _validationRule;
            set => SetProperty(ref _validationRule, value);
        }

        public bool Disabled
        {
            get => _disabled;
            set => SetProperty(ref _disabled, value);
        }

        public bool ReadOnly
        {
            get => _readOnly;
            set => SetProperty(ref _readOnly, value);
        }

        public Visibility Visibility
        {
            get => _visibility;
            set => SetProperty(ref _visibility, value);
        }

        public virtual bool AllowIoScan => false;

        public virtual Task CustomControlScan(CancellationToken cancellationToken) => Task.FromResult(0);
    }
}
