namespace Configuration.Generator.Spec
{
    public interface IKey
    {
        string KeyString { get; }
        string Name { get; }
        int SpecId { get; }
        string Description { get; }
        bool IsValid { get; }
    }
}
