/*
 * Concrete preset event arguments. The factory methods fix the notification type, so callers pick
 * Save or Load by method name instead of passing the enum.
 */
using System.Data;
using UI.Core.Helpers.Enums;

namespace UI.Core.Communication.Events.Presets
{
    public class PresetsMessageEventArgs : PresetsEventArgs
    {
        public PresetsMessageEventArgs(PresetNotification type, int presetId, DataTable presetData)
        {
            PresetId = presetId;
            PresetData = presetData;
            Type = type;
        }

        /// <summary>
        /// Type is Save. The DataTable reference is stored as given.
        /// </summary>
        public static PresetsMessageEventArgs SavePreset(int presetId, DataTable presetData)
        {
            return new PresetsMessageEventArgs(PresetNotification.Save, presetId, presetData);
        }
        
        /// <summary>
        /// Type is Load. As with SavePreset, the table is stored by reference.
        /// </summary>
        public static PresetsMessageEventArgs LoadPreset(int presetId,DataTable presetData)
        {
            return new PresetsMessageEventArgs(PresetNotification.Load, presetId, presetData);
        }
    }
}
