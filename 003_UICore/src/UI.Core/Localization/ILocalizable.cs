namespace UI.Core.Localization
{
    public interface ILocalizable
    {
        string PropertyId { get; }

        string LocalizationKey { get; }

        string TooltipLocalizationKey { get; }

        string UnlocalizedValue { get; }

        object[] Params { get; }

        string ParameterGroupName { get; set; }
    }
}
