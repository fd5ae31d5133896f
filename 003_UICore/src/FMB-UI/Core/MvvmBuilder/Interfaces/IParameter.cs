namespace UI.Core.MvvmBuilder.Interfaces
{
    public interface IParameter
    {
        object Value { get; set; }
    }
}
