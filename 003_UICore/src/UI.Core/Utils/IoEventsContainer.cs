/*
 * Holds an optional callback that IoGenerator passes to each IO row's priority switch.
 */
using Configuration.Generator.Shared.XmlModels;
using System;
using UI.Core.Factory.Controls;

namespace UI.Core.Utils
{
    public class IoEventsContainer
    {
        public Action<Object, IoItem, IoTrackItem> OnItemMouseUpPredicate { get; set; }
    }
}
