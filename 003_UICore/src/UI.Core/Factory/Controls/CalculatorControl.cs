using Configuration.Generator.Conventions;
using Configuration.Generator.Shared.XmlModels;
using Configuration.Generator.Shared.XmlModels.Calculators.EcoDrivingCalculator;
using UI.Core.Controls.Calculators;

namespace UI.Core.Factory.Controls
{
    public class CalculatorControl : ControlBase
    {
        private CalculatorControl(Calculator calculator)
        {
            Calculator = calculator;
        }

        public override ControlType ControlType => ControlType.CalculatorModel;

        public Calculator Calculator { get; }

        // The calculator is either the element itself (EcoCalculator) or the Calculator element of a plain control.
        public static CalculatorControl Create(UiControl uiControl)
        {
            return new CalculatorControl(new Calculator(uiControl as CalculatorModel ?? uiControl.Calculator));
        }
    }
}
