/*
 * Names the first, second or third slider of a range slider.
 */
namespace UI.Core.Helpers.Enums.RangeSlider
{
    public enum SliderNumber
    {
        First,
        Second,
        Third
    }
}
