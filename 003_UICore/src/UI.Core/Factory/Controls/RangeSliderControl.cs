/*
 * A three-thumb range slider bound to three parameters in the property vault, each slider id
 * naming one parameter. When the user moves a thumb, the value setter stores the value and writes
 * it to the vault. When the vault changes, dependency callbacks registered in the constructor set
 * the backing fields directly and raise the change notice. The constructor requires all three ids
 * to exist in the vault, and it checks the range and the slider order by absolute value.
 */
using System;
using Configuration.Generator.Shared.XmlModels.RangeSlider;
using Teltonika.Functional;
using UI.Core.Factory.DynamicProperties;
using Configuration.Generator.Conventions;
using Configuration.Generator.Shared.XmlModels;
using UI.Core.Helpers.Enums.RangeSlider;

namespace UI.Core.Factory.Controls
{
    public class RangeSliderControl : ControlBase
    {
        private int _firstSliderValue;
        private int _secondSliderValue;
        private int _thirdSliderValue;

        #region Properties
        /// <summary>
        /// Default units, replaced only when the model gives a non-empty string.
        /// </summary>
        public string Units { get; set; } = "dBm";
        public int FirstSliderValue
        {
            get => _firstSliderValue;
            set
            {
                // Each setter stores the value first, then writes it to the vault under the
                // matching slider id.
                SetProperty(ref _firstSliderValue, value);
                UpdateParameter(SliderNumber.First, value);
            }
        }

        public int SecondSliderValue
        {
            get => _secondSliderValue;
            set
            {
                SetProperty(ref _secondSliderValue, value);
                UpdateParameter(SliderNumber.Second, value);
            }
        }
        public int ThirdSliderValue
        {
            get => _thirdSliderValue;
            set
            {
                SetProperty(ref _thirdSliderValue, value);
                UpdateParameter(SliderNumber.Third, value);
            }
        }
        public int MaxValue { get;  set; }
        public int MinValue { get;  set; }
        public int FirstSliderId { get; set; }
        public int SecondSliderId { get;  set; }
        public int ThirdSliderId { get; set; }
        public bool Invert { get; set; }
        public override ControlType ControlType => ControlType.RangeSlider;
        #endregion


        /// <summary>
        /// Uses the UI control's Slider model.
        /// </summary>
        public static RangeSliderControl Create(UiControl uiControl)
        {
            return new RangeSliderControl(uiControl.Slider);
        }

        public static RangeSliderControl Create(RangeSliderModel rangeSlider)
        {
            return new RangeSliderControl(rangeSlider);
        }


        public RangeSliderControl(RangeSliderModel rangeSlider)
        {
            MaxValue = rangeSlider.MaxValue;
            MinValue = rangeSlider.MinValue;
            FirstSliderId = rangeSlider.FirstSliderId;
            SecondSliderId = rangeSlider.SecondSliderId;
            ThirdSliderId = rangeSlider.ThirdSliderId;
            Invert = rangeSlider.Invert;

            if (!string.IsNullOrEmpty(rangeSlider.Units))
            {
                Units = rangeSlider.Units;
            }

            // A missing id throws ArgumentOutOfRangeException naming that id property, before any
            // later slider is looked up.
            var firstSlider = PropertyVault.Default.GetProperty(FirstSliderId);
            if (firstSlider.IsFailure)
            {
                throw new ArgumentOutOfRangeException(nameof(FirstSliderId));
            }

            // The callback sets the field and raises the notice without going through the setter,
            // so a value coming from the vault is not written back to it. The value is cast to
            // int, so the parameter must hold an int.
            firstSlider.Value.AddDependency(x =>
            {
                _firstSliderValue = (int) x;
                OnPropertyChanged(nameof(FirstSliderValue));
            });

            var secondSlider = PropertyVault.Default.GetProperty(SecondSliderId);
            if (secondSlider.IsFailure)
            {
                throw new ArgumentOutOfRangeException(nameof(SecondSliderId));
            }

            secondSlider.Value.AddDependency(x =>
            {
                _secondSliderValue = (int) x;
                OnPropertyChanged(nameof(SecondSliderValue));
            });

            var thirdSlider = PropertyVault.Default.GetProperty(ThirdSliderId);
            if (thirdSlider.IsFailure)
            {
                throw new ArgumentOutOfRangeException(nameof(ThirdSliderId));
            }

            thirdSlider.Value.AddDependency(x =>
            {
                _thirdSliderValue = (int) x;
                OnPropertyChanged(nameof(ThirdSliderValue));
            });

            // The comparison uses absolute values: MinValue 10 with MaxValue 100 passes, while
            // equal magnitudes such as -100 and 100 throw.
            if (Math.Abs(MinValue) >= Math.Abs(MaxValue)) { throw new ArgumentOutOfRangeException(MinValue.ToString(), "MinValue value should be greater then MaxValue"); }
            // Slider values are read from the backing fields and must satisfy |first| ≤ |second| ≤
            // |third|, so 20, 50, 80 passes and 60, 50, 80 throws. The fields hold 0 until a
            // callback has run.
            if (Math.Abs(FirstSliderValue) > Math.Abs(SecondSliderValue)) { throw new ArgumentOutOfRangeException(FirstSliderId.ToString(), "First Slider value shouldn't be greater than second");}
            if (Math.Abs(SecondSliderValue) > Math.Abs(ThirdSliderValue)) { throw new ArgumentOutOfRangeException(SecondSliderId.ToString(), "Second Slider value shouldn't be greater than third");}
        }

        #region Methods
        /// <summary>
        /// Maps a slider to its parameter id and writes the value; any other SliderNumber writes
        /// nothing.
        /// </summary>
        private void UpdateParameter(SliderNumber number, int value)
        {
            switch (number)
            {
                case SliderNumber.First:
                    PropertyVault.Default.UpdateProperty(FirstSliderId, value);
                    break;
                case SliderNumber.Second:
                    PropertyVault.Default.UpdateProperty(SecondSliderId, value);
                    break;
                case SliderNumber.Third:
                    PropertyVault.Default.UpdateProperty(ThirdSliderId, value);
                    break;
            }
        }
        #endregion
    }
}
