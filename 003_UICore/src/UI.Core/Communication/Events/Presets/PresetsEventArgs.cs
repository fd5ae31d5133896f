/*
 * Base event arguments for presets: the preset id, whether it is saved or loaded, and its data as
 * a DataTable.
 */
using System;
using System.Data;
using UI.Core.Helpers.Enums;

namespace UI.Core.Communication.Events.Presets
{
    public abstract class PresetsEventArgs : EventArgs
    {
        public int PresetId { get; set; }

        public PresetNotification Type { get; set; }

        public DataTable PresetData { get; set; }
    }
}
