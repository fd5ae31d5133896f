/*
 * Names the two kinds of family add-on, spec and exp.
 */
namespace Configuration.Generator
{
    public enum FamilyAddOnType
    {
        Spec,
        Exp
    }
}
