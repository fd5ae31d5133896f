namespace UI.Core.MvvmBuilder.Interfaces
{
    public interface IParameter
    {
    }
}
