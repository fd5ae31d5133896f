namespace Configuration.Generator.Conventions
{
    /// <summary>
    /// Kind of control made for a configuration element; Auto (not set) lets the generator detect it.
    /// Names that differ only in spelling are one kind.
    /// </summary>
    public enum ControlType
    {
        Auto = 0,
        AutoScan,
        AutoScanControl = AutoScan,
        BitMask,
        ButtonModel,
        CalculatorModel,
        ComboBox,
        Combobox = ComboBox,
        CustomIo,
        Double,
        DynamicTable,
        FileTransfer,
        Group,
        GroupBox,
        Integer,
        IoDependency,
        Label,
        List,
        ListMaskedSwitch,
        ListSwitch,
        Lls,
        LLS = Lls,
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
