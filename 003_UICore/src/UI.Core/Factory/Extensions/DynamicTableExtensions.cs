/*
 * Fills a DataTable from table column definitions and their per-column control arrays. Each column
 * gets a translated header and the type of its first non-null control. Then row i collects the
 * i-th control from every column's array.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Configuration.Generator.Shared.XmlModels;
using Teltonika.Wpf.Localization;
using UI.Core.Factory.Controls;

namespace UI.Core.Factory.Extensions
{
    public static class DynamicTableExtensions
    {
        public static void FillColumnsAndRows(this DataTable dataTable, IList<TableControlColumn> columns,
            IList<ControlBase[]> columnItems)
        {
            for (var i = 0; i < columns.Count; i++)
            {
                DataColumn column;
                // A column holding only nulls gets no explicit type, so DataColumn falls back to
                // string.
                if (columnItems[i].All(x => x == null))
                {
                    column = new DataColumn(LanguageDictionary.Current.Translate("label." + columns[i].Name,
                        default(string), columns[i].Name))
                    {
                        AllowDBNull = true
                    };
                }
                else
                {
                    column = new DataColumn(LanguageDictionary.Current.Translate("label." + columns[i].Name,
                        default(string), columns[i].Name), columnItems[i].First(x => x != null).GetType())
                    {
                        AllowDBNull = true
                    };
                }
                
                dataTable.Columns.Add(column);
            }

            // The row count comes from the first column's UiControls. The columns list must
            // therefore be non-empty, and every columnItems array must have at least that many
            // entries.
            for (var i = 0; i < columns[0].UiControls.Count; i++)
            {
                var rowItems = new object[columns.Count];

                for (var j = 0; j < columns.Count; j++)
                {
                    rowItems[j] = columnItems[j][i];
                }

                dataTable.Rows.Add(rowItems);
            }
        }
    }
}
