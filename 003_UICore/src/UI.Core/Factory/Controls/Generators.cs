/*
 * Turns parsed UI configuration descriptions into view-model controls, recursing into nested
 * groups, tab pages and tables. GenerateControls first tries GenerateControlByType, which picks a
 * control from the description's runtime class name. Only when that gives null does it fall back
 * to GenerateControl. GenerateControl first classifies the description with DetectControlType's
 * property rules. Both paths register each built control with the shared visibility dependence
 * service. GroupBox, Group and Tab descriptions call back into GenerateControls or
 * GenerateTabItems, so a whole tree is built by one top-level call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Configuration.Generator;
using Configuration.Generator.Conventions;
using Configuration.Generator.Shared.XmlModels;
using UI.Core.Controls.Dependencies;

namespace UI.Core.Factory.Controls
{
    /// <summary>
    /// Helper class that converts UI configuration descriptions to UI controls.
    /// </summary>
    public static class Generators
    {
        /// <summary>
        /// Both services are resolved once, when the static class is first used, so ResourceLocator
        /// must already have them registered by then.
        /// </summary>
        private static readonly IVisibilityDependence VisibilityDependence = ResourceLocator.GetInstance<IVisibilityDependence>();
        private static readonly IConfigurationProvider ConfigurationProvider = ResourceLocator.GetInstance<IConfigurationProvider>();

        /// <summary>
        /// Generates the specialized controls for the given UI description.
        /// </summary>
        /// <param name="uiControls">Description to parse.</param>
        public static ObservableCollection<ControlBase> GenerateControls(ICollection<UiControl> uiControls,
            Func<ShowDialogArgs, string>? showDialog = null)
        {
            // Capacity matches the input count; descriptions that produce no control are simply
            // left out, so the result can be shorter than the input.
            var controls = new List<ControlBase>(uiControls.Count); ;
            foreach (var uiControl in uiControls)
            {
                ControlBase? control;
                // Class-name dispatch wins; a description whose class matches a case never reaches
                // the property-based detection. This branch registers visibility itself, because
                // GenerateControlByType does not.
                if ((control = GenerateControlByType(uiControl, showDialog: showDialog)) != null)
                {
                    VisibilityDependence.OnControl(uiControl, control);
                    controls.Add(control);
                }
                else if ((control = GenerateControl(uiControl, showDialog: showDialog)) != null)
                {
                    controls.Add(control);
                }
            }

            return new ObservableCollection<ControlBase>(controls);
        }

        /// <summary>
        /// Generates the specialized tab items for the given UI description.
        /// </summary>
        /// <param name="uiControls">Description to parse.</param>
        public static ObservableCollection<TabItem> GenerateTabItems(ICollection<UiControl> uiControls)
        {
            var tabControls = new ObservableCollection<TabItem>();
            foreach (var tab in uiControls)
            {
                // Each tab description goes through GenerateControl, so it is classified by
                // DetectControlType. Only results that are GroupBoxControl become tabs; anything
                // else is silently dropped. The group's children become the tab content.
                if (GenerateControl(tab) is GroupBoxControl control)
                {
                    // The TabItem reuses the group's Controls collection as its Content, so both
                    // refer to the same collection.
                    tabControls.Add(new TabItem()
                    {
                        Content = control.Controls,
                        Header = control.Header,
                        Orientation = control.Orientation,
                        WikiUrl = control.WikiUrl
                    });
                }
            }

            return tabControls;
        }


        /// <summary>
        /// Generates the specialized control for the given UI description.
        /// </summary>
        /// <param name="uiControl">Description to parse.</param>
        /// <param name="isTableControl">Determines whether the specified configuration is inside a table control.</param>
        /// <param name="showDialog">Callback for requesting a dialog.</param>
        /// <returns>The created control if the description is meaningful; otherwise, null.</returns>
        public static ControlBase? GenerateControl(UiControl uiControl, bool isTableControl = false,
            Func<ShowDialogArgs, string>? showDialog = null)
        {
            ControlBase? control = null;
            // A detected type with no case below, such as Series, leaves control null.
            var type = DetectControlType(uiControl);
            switch (type)
            {
                case ControlType.GroupBox:
                {
                    // Here the header is GroupName, while the class-name path prefers Label and
                    // only falls back to GroupName.
                    control = new GroupBoxControl(uiControl, uiControl.GroupName)
                    {
                        Controls = GenerateControls(uiControl.NestedControls, showDialog: showDialog)
                    };
                    break;
                }

                case ControlType.Tab:
                {
                    // GenerateTabItems takes no dialog callback, so descriptions under a tab are
                    // built with showDialog left null.
                    control = new TabControl(uiControl.WikiUrl)
                    {
                        TabItems = GenerateTabItems(uiControl.NestedControls)
                    };
                    break;
                }

                case ControlType.String:
                case ControlType.Mac:
                case ControlType.Pin:
                {
                    control = TextBoxControl.Create(uiControl);
                    break;
                }

                // Empty group name passed to the label factory.
                case ControlType.TabLabel:
                {
                    control = LabelControl.Create(uiControl, "");
                    break;
                }

                case ControlType.ListSwitch:
                {
                    control = StateSwitchControl.Create(uiControl, isTableControl);
                    break;
                }

                case ControlType.ListMaskedSwitch:
                {
                    control = StateSwitchMaskedControl.Create(uiControl, isTableControl);
                    break;
                }

                case ControlType.Integer:
                {
                    control = IntegerUpDownControl.Create(uiControl, "");
                    break;
                }

                case ControlType.UInteger:
                {
                    control = UIntegerUpDownControl.Create(uiControl);
                    break;
                }

                case ControlType.Long:
                {
                    control = LongUpDownControl.Create(uiControl);
                    break;
                }

                case ControlType.Double:
                {
                    control = DoubleUpDownControl.Create(uiControl, "");
                    break;
                }

                case ControlType.List:
                {
                    control = ListControl.Create(uiControl);
                    break;
                }

                case ControlType.Lls:
                {
                    control = LlsControl.Create(uiControl);
                    break;
                }

                case ControlType.Combobox:
                {
                    control = ComboBoxControl.Create(uiControl);
                    break;
                }

                case ControlType.BitMask:
                {
                    control = BitMaskControl.Create(uiControl);
                    break;
                }

                case ControlType.DynamicTable:
                {
                    // Built from the nested table description, not the outer control;
                    // DetectControlType returns DynamicTable whenever NestedTable is set.
                    control = DynamicTableControl.Create(uiControl.NestedTable);
                    break;
                }

                case ControlType.MaskedUInt32:
                {
                    control = TextBoxMaskedControl.Create(uiControl);
                    break;
                }

                case ControlType.TableLabel:
                {
                    control = new TableLabelControl(uiControl);
                    break;
                }

                case ControlType.Group:
                {
                    control = new GroupControl(uiControl.Orientation)
                    {
                        Controls = GenerateControls(uiControl.NestedControls, showDialog)
                    };
                    break;
                }

                case ControlType.FileTransfer:
                {
                    control = FileTransferControl.Create(uiControl, showDialog);
                    break;
                }

                case ControlType.PrioritySwitch:
                {
                    control = PrioritySwitchControlFactory.Create(uiControl);
                    break;
                }

                case ControlType.CustomIo:
                {
                    // Gets the shared configuration provider resolved at type initialization.
                    control = new CustomIoControl(uiControl, ConfigurationProvider);
                    break;
                }

                case ControlType.CalculatorModel:
                {
                    control = CalculatorControl.Create(uiControl);
                    break;
                }
                
                case ControlType.ButtonModel:
                {
                    control = ButtonControl.Create(uiControl);
                    break;
                }
                
                case ControlType.RangeSlider:
                {
                    control = RangeSliderControl.Create(uiControl);
                    break;
                }

                case ControlType.AutoScan:
                {
                    control = AutoScanControl.Create();
                    break;
                }

            }

            // Registers the result with the visibility service in every case, including when no
            // case matched and control is null.
            VisibilityDependence.OnControl(uiControl, control);
            return control;
        }

        /// <summary>
        /// Generates the specialized control for the given UI description.
        /// </summary>
        /// <param name="uiControl">Description to parse.</param>
        /// <param name="isTableControl">Determines whether the specified configuration is inside a table control.</param>
        /// <param name="showDialog">Callback for requesting a dialog.</param>
        /// <returns>The created control if the description is meaningful; otherwise, null.</returns>
        public static ControlBase? GenerateControlByType(UiControl uiControl, bool isTableControl = false, Func<ShowDialogArgs, string>? showDialog = null)
        {
            // Classifies by the description's runtime class name, not by its properties.
            ControlBase? control = null;
            // The match is exact and case-sensitive on the concrete type name, so a subclass with
            // a different name falls to the default and returns null.
            switch (uiControl.GetType().Name)
            {
                case "GroupBox":
                {
                    // Label takes priority as header; GroupName is used only when Label is null.
                    control = new GroupBoxControl(uiControl, uiControl.Label ?? uiControl.GroupName)
                    {
                        Controls = GenerateControls(uiControl.NestedControls, showDialog)
                    };
                    break;
                }

                case "Collection":
                {
                    // Same mask rule as DetectControlType: an empty or null Mask gives a plain
                    // state switch, any other mask the masked variant.
                    control = string.IsNullOrEmpty(uiControl.CollectionConfiguration.Mask)
                        ? StateSwitchControl.Create(uiControl, isTableControl)
                        : StateSwitchMaskedControl.Create(uiControl, isTableControl);
                    break;
                }

                case "CustomIoTable":
                {
                    control = new CustomIoControl(uiControl, ConfigurationProvider);
                    break;
                }

                case "FileTransfer":
                {
                    control = FileTransferControl.Create(uiControl, showDialog);
                    break;
                }

                case "Group":
                {
                    control = new GroupControl(uiControl.Orientation)
                    {
                        Controls = GenerateControls(uiControl.NestedControls, showDialog)
                    };
                    break;
                }

                case "TableLabel":
                {
                    control = new TableLabelControl(uiControl);
                    break;
                }

                case "TextBoxMasked":
                {
                    control = TextBoxMaskedControl.Create(uiControl);
                    break;
                }

                case "BitMask":
                {
                    control = BitMaskControl.Create(uiControl);
                    break;
                }

                case "DropDownList":
                {
                    control = ComboBoxControl.Create(uiControl);
                    break;
                }

                case "List":
                {
                    control = ListControl.Create(uiControl);
                    break;
                }

                case "Lls":
                {
                    control = LlsControl.Create(uiControl);
                    break;
                }

                case "NumberInput":
                {
                    // ParameterType is compared ignoring case. "double", "int64" and "uint32" pick
                    // their matching editors; any other value, including null, gives the integer
                    // editor.
                    if (string.Equals(uiControl.ParameterType, "double", StringComparison.OrdinalIgnoreCase))
                    {
                        control = DoubleUpDownControl.Create(uiControl, "");
                    }
                    else if (string.Equals(uiControl.ParameterType, "int64", StringComparison.OrdinalIgnoreCase))
                    {
                        control = LongUpDownControl.Create(uiControl);
                    }
                    else if (string.Equals(uiControl.ParameterType, "uint32", StringComparison.OrdinalIgnoreCase))
                    {
                        control = UIntegerUpDownControl.Create(uiControl);
                    }
                    else
                    {
                        control = IntegerUpDownControl.Create(uiControl, "");
                    }

                    break;
                }

                case "Mac":
                case "Pin":
                case "TextBox":
                {
                    control = TextBoxControl.Create(uiControl);
                    break;
                }

                case "TabGroup":
                {
                    control = new TabControl(uiControl.WikiUrl)
                    {
                        TabItems = GenerateTabItems(uiControl.NestedControls)
                    };
                    break;
                }

                case "PrioritySwitch":
                {
                    control = PrioritySwitchControlFactory.Create(uiControl);
                    break;
                }

                case "TableControl":
                {
                    // The "as" cast gives null when the instance is not the XML TableControl type,
                    // and that null is what the table factory receives.
                    control = DynamicTableControl.Create(uiControl as Configuration.Generator.Shared.XmlModels.TableControl);
                    break;
                }

                case "CalculatorModel":
                {
                    control = CalculatorControl.Create(uiControl as Configuration.Generator.Shared.XmlModels.Calculators.EcoDrivingCalculator.CalculatorModel);
                    break;
                }
                
                case "ButtonModel":
                {
                    control = ButtonControl.Create(uiControl);
                    break;
                }
                
                case "RangeSliderModel":
                {
                    control = RangeSliderControl.Create(uiControl as Configuration.Generator.Shared.XmlModels.RangeSlider.RangeSliderModel);
                    break;
                }

                case "AutoScan":
                {
                    control = AutoScanControl.Create();
                    break;
                }
            }

            // No visibility registration here; GenerateControls does it for non-null results.
            return control;
        }

        /// <summary>
        /// Determines to what control type the specified UI description is similar to.
        /// </summary>
        /// <param name="uiControl">Description to analyze.</param>
        /// <returns>Detected control type.</returns>
        public static ControlType DetectControlType(UiControl uiControl)
        {
            // Rules are checked in order and the first match wins. A nested table overrides even
            // an explicit ControlType, and an explicit non-Auto ControlType overrides every
            // inferred rule below.
            if (uiControl.NestedTable != null)
            {
                return ControlType.DynamicTable;
            }

            if (uiControl.ControlType != ControlType.Auto)
            {
                return uiControl.ControlType;
            }

            if (!string.IsNullOrEmpty(uiControl.List))
            {
                return ControlType.List;
            }

            if (!string.IsNullOrEmpty(uiControl.Series))
            {
                return ControlType.Series;
            }

            // A non-empty GroupName makes the description a group box, ahead of any collection or
            // parameter-type rule.
            if (!string.IsNullOrEmpty(uiControl.GroupName))
            {
                return ControlType.GroupBox;
            }

            // Collection rules need both a collection name and a configuration; the Mask decides
            // between plain and masked switches. Without a configuration, both checks fail and
            // parameter-type rules apply.
            if (!string.IsNullOrEmpty(uiControl.Collection)
                && uiControl.CollectionConfiguration != null
                && string.IsNullOrEmpty(uiControl.CollectionConfiguration.Mask))
            {
                return ControlType.ListSwitch;
            }

            if (!string.IsNullOrEmpty(uiControl.Collection)
                && uiControl.CollectionConfiguration != null
                && !string.IsNullOrEmpty(uiControl.CollectionConfiguration.Mask))
            {
                return ControlType.ListMaskedSwitch;
            }

            // Explicit text types are checked before the Min/Max rule, so "string", "mac", "pin"
            // and "lls" win even when a range is set.
            if (string.Equals(uiControl.ParameterType, "string", StringComparison.OrdinalIgnoreCase))
            {
                return ControlType.String;
            }

            if (string.Equals(uiControl.ParameterType, "mac", StringComparison.OrdinalIgnoreCase))
            {
                return ControlType.Mac;
            }

            if (string.Equals(uiControl.ParameterType, "pin", StringComparison.OrdinalIgnoreCase))
            {
                return ControlType.Pin;
            }

            if (string.Equals(uiControl.ParameterType, "lls", StringComparison.OrdinalIgnoreCase))
            {
                return ControlType.Lls;
            }

            // A zero range with zero ids counts as text. For example, Min 0, Max 0, MinId 0 and
            // MaxId 0 give String even when ParameterType is "int".
            if ((uiControl.Min.Equals(uiControl.Max)) && (uiControl.Min.Equals(0) && uiControl.MinId == 0 &&
                                                          uiControl.MaxId == 0))
            {
                return ControlType.String;
            }

            // "double" gives Double only when Min and Max differ. With Min 5 and Max 5 this check
            // fails, no later rule matches, and the result is Integer.
            if (!(uiControl.Min.Equals(uiControl.Max)) &&
                string.Equals(uiControl.ParameterType, "double", StringComparison.OrdinalIgnoreCase))
            {
                return ControlType.Double;
            }

            if (string.Equals(uiControl.ParameterType, "bitmask", StringComparison.OrdinalIgnoreCase))
            {
                return ControlType.BitMask;
            }

            if (string.Equals(uiControl.ParameterType, "int64", StringComparison.OrdinalIgnoreCase))
            {
                return ControlType.Long;
            }

            if (string.Equals(uiControl.ParameterType, "uint32", StringComparison.OrdinalIgnoreCase))
            {
                // AutoScan is matched on ParameterType, ignoring case, and only after all the
                // earlier rules have failed.
                return ControlType.UInteger;
            }if (string.Equals(uiControl.ParameterType, "AutoScan", StringComparison.OrdinalIgnoreCase))
            {
                return ControlType.AutoScan;
            }

            // Anything not matched above, including a null or unknown ParameterType, becomes an
            // integer editor.
            return ControlType.Integer;
        }
    }
}
