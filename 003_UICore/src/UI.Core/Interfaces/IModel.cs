namespace UI.Core.Interfaces
{
    public interface IModel
    {
    }
}
