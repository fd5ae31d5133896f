/*
 * Backs an eco-driving calculator panel. The user picks a drive type, transmission and driving
 * mode from option lists and sets vehicle weight and power within ranges taken from the
 * configuration model. Each of these five setters reruns Calculate. While the panel is expanded,
 * Calculate derives a base figure from the weight-to-power ratio and writes scaled acceleration,
 * cornering and braking values into PropertyVault.Default under the three IDs from the model.
 */
using System.Collections.Generic;
using UI.Core.Factory.Controls;
using UI.Core.Factory;
using WPF.Base;

namespace UI.Core.Controls.Calculators
{
    public class Calculator : Model
    {
        /// <summary>
        /// Property IDs that receive the computed values. They are fixed at construction.
        /// </summary>
        private readonly int _accelerationId;
        private readonly int _brakingId;
        private readonly int _corneringId;
        private int _driveType;
        private int _drivingMode;
        private bool _isExpanded;
        private int _transmissionType;
        private int _vehiclePower;
        private int _vehicleWeight;

        public Calculator(Configuration.Generator.Shared.XmlModels.Calculators.EcoDrivingCalculator.CalculatorModel model)
        {
            _accelerationId = model.AccelerationId;
            _brakingId = model.BrakingId;
            _corneringId = model.CorneringId;

            // These setters call Calculate, but it returns at once because IsExpanded is still
            // false during construction.
            VehicleWeight = model.EcoDrivingParameters.WeightParameter.Weight;
            MinWeight = model.EcoDrivingParameters.WeightParameter.MinWeight;
            MaxWeight = model.EcoDrivingParameters.WeightParameter.MaxWeight;
            WeightIncrement = model.EcoDrivingParameters.WeightParameter.WeightIncrement;

            VehiclePower = model.EcoDrivingParameters.PowerParameter.Power;
            MinPower = model.EcoDrivingParameters.PowerParameter.MinPower;
            MaxPower = model.EcoDrivingParameters.PowerParameter.MaxPower;
            PowerIncrement = model.EcoDrivingParameters.PowerParameter.PowerIncrement;

            // Each option's Text, from "0" to "2", equals the case value that Calculate's switches
            // expect for that choice.
            DriveTypes = new List<LabelControl>
            {
                new LabelControl()
                {
                    LocalizationSecondaryKey = "calculator.EgFwd", Text = "0"
                },
                new LabelControl()
                {
                    LocalizationSecondaryKey = "calculator.EgRwd", Text = "1"

                },
                new LabelControl()
                {
                    LocalizationSecondaryKey = "calculator.EgAwd", Text = "2"

                },
            };

            DrivingModes = new List<LabelControl>
            {
                new LabelControl()
                {
                    LocalizationSecondaryKey = "calculator.EgSensitive", Text = "0",
                },
                new LabelControl()
                {
                    LocalizationSecondaryKey = "calculator.EgNormal", Text = "1"
                },
                new LabelControl()
                {
                    LocalizationSecondaryKey = "calculator.EgInsensitive",  Text = "2"
                }
            };

            TransmissionTypes = new List<LabelControl>
            {
                new LabelControl()
                {
                    LocalizationSecondaryKey = "calculator.EgManual", Text = "0"
                },
                new LabelControl()
                {
                    LocalizationSecondaryKey = "calculator.EgAutomatic", Text = "1"
                },
                new LabelControl()
                {
                    LocalizationSecondaryKey = "calculator.EgDualClutch", Text = "2"
                }
            };
        }

        public List<LabelControl> DriveTypes { get; set; }

        public List<LabelControl> DrivingModes { get; set; }

        public List<LabelControl> TransmissionTypes { get; set; }

        /// <summary>
        /// Range limits for the weight and power inputs, copied from the model. This class does not
        /// clamp VehicleWeight or VehiclePower to them.
        /// </summary>
        public int MinWeight { get; set; }

        public int MaxWeight { get; set; }

        public int WeightIncrement { get; set; }

        public int MinPower { get; set; }

        public int MaxPower { get; set; }

        public int PowerIncrement { get; set; }

        public int TransmissionType
        {
            get => _transmissionType;
            set
            {
                SetProperty(ref _transmissionType, value);
                // Calculate runs after every assignment, whether or not the value changed.
                Calculate();
            }
        }

        public int DrivingMode
        {
            get => _drivingMode;
            set
            {
                SetProperty(ref _drivingMode, value);
                Calculate();
            }
        }

        public int DriveType
        {
            get => _driveType;
            set
            {
                SetProperty(ref _driveType, value);
                Calculate();
            }
        }

        public int VehiclePower
        {
            get => _vehiclePower;
            set
            {
                SetProperty(ref _vehiclePower, value);
                Calculate();
            }
        }

        public int VehicleWeight
        {
            get => _vehicleWeight;
            set
            {
                SetProperty(ref _vehicleWeight, value);
                Calculate();
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            // Expanding the panel does not call Calculate, so nothing is written until one of the
            // five inputs changes while it is expanded.
            set => SetProperty(ref _isExpanded, value);
        }

        void Calculate()
        {
            // While the panel is collapsed, input changes are stored but no values are written
            // out.
            if (!IsExpanded)
                return;

            double driveTypeFactor;
            switch (DriveType)
            {
                case 0:
                    driveTypeFactor = 1;
                    break;
                case 1:
                    driveTypeFactor = 0.9;
                    break;
                case 2:
                    driveTypeFactor = 0.85;
                    break;
                default:
                    // A drive or transmission value outside 0 to 2 gives a factor of 0. That
                    // zeroes the divisor, which makes mphPerSec 0.
                    driveTypeFactor = 0;
                    break;
            }
            double transmissionTypeFactor;
            switch (TransmissionType)
            {
                case 0:
                    transmissionTypeFactor = 1;
                    break;
                case 1:
                    transmissionTypeFactor = 1.1;
                    break;
                case 2:
                    transmissionTypeFactor = 0.925;
                    break;
                default:
                    transmissionTypeFactor = 0;
                    break;
            }

            double vehicleWeight = VehicleWeight * 2.2046; // kg to lbs
            double vehiclePower = VehiclePower * 1.341; // kW to hp
            // Worked example with 1500 kg, 100 kW, drive type 0 and transmission 0: 3306.9 / 134.1
            // is about 24.66, and times 0.9 that is about 22.19. Raised to the power 3/4, this
            // gives about 10.22.
            double divisor = vehicleWeight / vehiclePower * driveTypeFactor * transmissionTypeFactor * 0.9;
            double mphPerSec = System.Math.Pow(divisor, 3.0 / 4.0);
            // Continuing the example: 27.78 / 10.22 is about 2.717, which rounds to 2.72; times
            // 0.8 that is 2.176, which rounds to 2.2.
            double mphPerSecStandard = System.Math.Round(System.Math.Round(27.77777777777778 / mphPerSec, 2) * 0.8, 1);

            // Each mode scales the same base by its own multipliers. In mode 1, the example's 2.2
            // gives acceleration 2.42, cornering about 3.08 and braking 2.64. A mode outside 0 to
            // 2 writes nothing.
            switch (DrivingMode)
            {
                case 0:
                    // sensitive
                    PropertyVault.Default.UpdateProperty(_accelerationId, 0.9 * mphPerSecStandard);
                    PropertyVault.Default.UpdateProperty(_corneringId, 1.2 * mphPerSecStandard);
                    PropertyVault.Default.UpdateProperty(_brakingId, 1 * mphPerSecStandard);
                    break;
                case 1:
                    // normal
                    PropertyVault.Default.UpdateProperty(_accelerationId, 1.1 * mphPerSecStandard);
                    PropertyVault.Default.UpdateProperty(_corneringId, 1.4 * mphPerSecStandard);
                    PropertyVault.Default.UpdateProperty(_brakingId, 1.2 * mphPerSecStandard);
                    break;
                case 2:
                    // insensitive
                    PropertyVault.Default.UpdateProperty(_accelerationId, 1.3 * mphPerSecStandard);
                    PropertyVault.Default.UpdateProperty(_corneringId, 1.8 * mphPerSecStandard);
                    PropertyVault.Default.UpdateProperty(_brakingId, 1.4 * mphPerSecStandard);
                    break;
            }
        }
    }
}
