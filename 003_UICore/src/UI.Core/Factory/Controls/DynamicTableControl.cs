/*
 * Table control whose DataTable is filled from a table configuration's columns. Each element in a
 * column becomes a control through Generators.GenerateControlByType, falling back to
 * Generators.GenerateControl when that yields null. Empty elements stay null. FillColumnsAndRows
 * then lays out the columns and rows from these per-column arrays.
 */
using System.Data;
using System.Linq;
using Configuration.Generator.Conventions;
using Configuration.Generator.Shared.XmlModels;
using Configuration.Generator.Shared.XmlModels.UiControls;
using UI.Core.Factory.Extensions;

namespace UI.Core.Factory.Controls
{
    public class DynamicTableControl : ControlBase
    {
        public override ControlType ControlType => ControlType.DynamicTable;

        public DataTable Table { get; } = new DataTable();

        public static DynamicTableControl Create(TableControl tableControl)
        {
            var control = new DynamicTableControl();
            var columnItems = tableControl.Columns
                .Select(column => column.UiControls
                    .Select(uiControl => Generators.GenerateControlByType(uiControl, true)
                                         ?? (uiControl is Empty ? null : Generators.GenerateControl(uiControl, true)))
                    .ToArray())
                .ToList();

            control.Table.FillColumnsAndRows(tableControl.Columns, columnItems);
            return control;
        }
    }
}
