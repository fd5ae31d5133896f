/*
 * Observable model holding a name, a group of boolean Show flags, a collection of IoTrackItem
 * entries and values for CanProgramNumbers. Each property that uses SetProperty raises change
 * notification, so bound views follow edits. Localization keys are computed from Name on every
 * read, so Name must be set before those keys are used.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using UI.Core.EventMessenger;
using UI.Core.Interfaces;

namespace UI.Core.Factory.Controls.Models
{
    public class IoModel : ConfigurableModelAbstract
    {
        private string _name;
        private bool _showUnits;
        private bool _showValues;
        private bool _showPriority;
        private bool _showLevels;
        private bool _showEvent;
        private bool _showOperand;
        private bool _showAvaragingConstant;
        private bool _showPhone;
        private bool _showSmsText;
        private bool _showCanType;
        private bool _showDataMask;
        private bool _showCanId;
        private bool _showCanSrc;
        /// <summary>
        /// Starts null and nothing in this class fills it, so readers must handle a null list until
        /// it is assigned.
        /// </summary>
        private List<ushort> _canProgramNumbers;
        private bool _programNumberScanEnabled;
        private bool _showTimeInterval;
        private ushort _selectedProgramNumber;

        public IoModel()
        {
            // The collection is created empty. IoTrackItems has a plain public setter, so
            // replacing the whole collection raises no change notification, while adding or
            // removing items is reported by ObservableCollection itself.
            IoTrackItems = new ObservableCollection<IoTrackItem>();
        }

        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public bool ShowUnits { get => _showUnits; set => SetProperty(ref _showUnits, value); }
        public bool ShowValues { get => _showValues; set => SetProperty(ref _showValues, value); }
        public bool ShowPriority { get => _showPriority; set => SetProperty(ref _showPriority, value); }
        public bool ShowLevels { get => _showLevels; set => SetProperty(ref _showLevels, value); }
        public bool ShowEvent { get => _showEvent; set => SetProperty(ref _showEvent, value); }
        public bool ShowOperand { get => _showOperand; set => SetProperty(ref _showOperand, value); }
        public bool ShowAvaragingConstant { get => _showAvaragingConstant; set => SetProperty(ref _showAvaragingConstant, value); }
        public bool ShowPhone { get => _showPhone; set => SetProperty(ref _showPhone, value); }
        public bool ShowSmsText { get => _showSmsText; set => SetProperty(ref _showSmsText, value); }
        public bool ShowCanType { get => _showCanType; set => SetProperty(ref _showCanType, value); }
        public bool ShowDataMask { get => _showDataMask; set => SetProperty(ref _showDataMask, value); }
        public bool ShowCanId { get => _showCanId; set => SetProperty(ref _showCanId, value); }
        public bool ShowCanSrc { get => _showCanSrc; set => SetProperty(ref _showCanSrc, value); }
        public ObservableCollection<IoTrackItem> IoTrackItems { get; set; }

        public List<ushort> CanProgramNumbers
        {
            get => _canProgramNumbers; set => SetProperty(ref _canProgramNumbers, value);
        }

        public bool ProgramNumberScanEnabled { get => _programNumberScanEnabled; set => SetProperty(ref _programNumberScanEnabled, value); }
        public bool ShowTimeInterval { get => _showTimeInterval; set => SetProperty(ref _showTimeInterval, value); }

        public ushort SelectedProgramNumber { get => _selectedProgramNumber; set => SetProperty(ref _selectedProgramNumber, value); }

        #region ILocalizable

        /// <summary>
        /// Removes spaces and the characters / \ ( ) ! @ # $ % ^ * , . from Name, wraps the result
        /// as menu.{name}ViewModel and lowercases everything. Example: Name "Digital Input 1" gives
        /// menu.digitalinput1viewmodel. Reading this with a null Name throws.
        /// </summary>
        public string LocalizationKey => string.Format(CultureInfo.InvariantCulture, "menu.{0}ViewModel", Name.Replace(" ", "").Replace("/", "").Replace("\\", "").Replace("(", "").Replace(")", "").Replace("!", "").Replace("@", "").Replace("#", "").Replace("$", "").Replace("%", "").Replace("^", "").Replace("*", "").Replace(",", "").Replace(".", "")).ToLowerInvariant();
        /// <summary>
        /// Appends .tooltip to the already lowercased key, e.g.
        /// menu.digitalinput1viewmodel.tooltip.
        /// </summary>
        public string TooltipLocalizationKey => string.Format(CultureInfo.InvariantCulture, "{0}.tooltip", LocalizationKey);

        #endregion ILocalizable

        public string WikiUrl { get; set; }
    }
}
