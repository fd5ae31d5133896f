namespace Configuration.Generator.Conventions
{
    /// <summary>
    /// Kind of control made for a configuration element; Auto (not set) lets the generator detect it.
    /// </summary>
    public enum ControlType
    {
        Auto = 0,
        AutoScan,
        AutoScanControl,
        BitMask,
        ButtonModel,
        CalculatorModel,
        ComboBox,
        Combobox,
        CustomIo,
        Double,
        DynamicTable,
        FileTransfer,
        Group,
        GroupBox,
        Integer,
        IoDependency,
        LLS,
        Label,
        List,
        ListMaskedSwitch,
        ListSwitch,
        Lls,
        Long,
        LongUpDown,
        Mac,
        MaskedUInt32,
        NUmericUpDown,
        Pin,
        PrioritySwitch,
        RangeSlider,
        Series,
        StateSwitch,
        StateSwitchMask,
        String,
        Tab,
        TabLabel,
        TabPanel,
        TableLabel,
        TextBox,
        TextBoxMask,
        UInteger
    }
}
