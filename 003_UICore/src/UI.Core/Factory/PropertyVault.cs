/*
 * Keeps one table of dynamic parameter properties keyed by parameter id and builds each property
 * from a UiControl by its lower-cased type name. It links properties in two ways: rule
 * dependencies created in AssignRules, and min/max limits that another parameter supplies. A
 * min/max link waits in a pending dictionary until its source property exists; every
 * GenerateProperty call then attaches whatever has become attachable. Values flow in from device
 * responses, imported configurations or single updates, and flow out as full or changed-only value
 * sets. A shared flag records whether device values were loaded, and ResolveChanges reads it to
 * decide which properties count as changed.
 */
using System;
using System.Collections;
using System.Windows;
using Configuration.Generator.Shared.XmlModels;
using SerialPortWrapper;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Data;
using NLog;
using UI.Core.EventMessenger;
using UI.Core.Factory.DynamicProperties;
using Teltonika.Functional;

namespace UI.Core.Factory
{
	public sealed class PropertyVault
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private static readonly object Lock = new object();
        /// <summary>
        /// Set by UpdateVault and UpdatePropertyVaultWithNewValues and cleared by Clear; while
        /// false, ResolveChanges reports every property, not only the modified ones.
        /// </summary>
        private bool _loadedFromDevice;
        private static PropertyVault _default;

        /// <summary>
        /// Pending min/max updaters keyed by the id of the property that supplies the limit.
        /// Several updaters for the same source are combined into one multicast delegate.
        /// </summary>
        private readonly Dictionary<int, Action<object>> _dependencies;
        private readonly IRuleDependencyCreator _ruleDependencyCreator;
        /// <summary>
        /// Created on first access. Because the constructor is public, other instances can still
        /// exist next to this shared one.
        /// </summary>
        public static PropertyVault Default
        {
            get
            {
                if (_default != null)
                {
                    return _default;
                }

                // The null check is repeated inside the lock because another thread may have
                // created the instance between the first check and taking the lock. Without it,
                // two instances could be built and one would be overwritten.
                lock (Lock)
                {
                    if (_default != null)
                    {
                        return _default;
                    }

                    _default = new PropertyVault();
                }

                return _default;
            }
        }

        /// <summary>
        /// Keys are boxed int parameter ids. The Hashtable indexer returns null for a missing key,
        /// so the lookups below use "is" and "as" tests rather than ContainsKey.
        /// </summary>
        public Hashtable DynamicProperties { get; } = new Hashtable();

        public PropertyVault()
        {
            _dependencies = new Dictionary<int, Action<object>>();
            _ruleDependencyCreator = ResourceLocator.GetInstance<IRuleDependencyCreator>();
        }

        /// <summary>
        /// Only the properties and the loaded flag are reset. Pending dependencies survive until
        /// ClearDependenciesList is called.
        /// </summary>
        public void Clear()
        {
            DynamicProperties.Clear();
            _loadedFromDevice = false;
        }

        public void Add(DynamicPropertyBase property)
        {
            // An id that already holds a property is left unchanged, so the first property added
            // for an id stays.
            if (DynamicProperties[property.Id] is DynamicPropertyBase)
            {
                return;
            }

            DynamicProperties.Add(property.Id, property);
        }

        /// <summary>
        /// Call this after the properties exist. A rule whose target id or dependency id is not in
        /// the table is skipped without error, and nothing retries it later.
        /// </summary>
        public void AssignRules(IEnumerable<PropertyRule> rules)
        {
            if (rules == null)
            {
                return;
            }

            foreach (var rule in rules)
            {
                if (!(DynamicProperties[rule.ParameterId] is DynamicPropertyBase dependentDynamicProperty))
                {
					continue;
                }

                foreach (var ruleDependence in rule.Dependencies)
                {
                    if (!(DynamicProperties[ruleDependence.ParameterId] is DynamicPropertyBase fromDynamicProperty))
                    {
						continue;
                    }

                    // The action is attached to the source property, not the target, so the
                    // dependency list of the source drives the target property.
                    var action = _ruleDependencyCreator.Create(rule.Value, ruleDependence, dependentDynamicProperty);
                    fromDynamicProperty.AddDependency(action);
                }
            }
        }

        public void ClearDependenciesList()
        {
            _dependencies.Clear();
        }

        /// <summary>
        /// For example, if properties 20 and 21 both name 5 as MinId, key 5 holds one delegate that
        /// updates both when invoked.
        /// </summary>
        private void AddPendingDependency(int parameterId, Action<object> dependency)
        {
            _dependencies[parameterId] = _dependencies.TryGetValue(parameterId, out var pending) ? pending + dependency : dependency;
        }

        /// <summary>
        /// Object properties get no min/max links and no group name; only the messenger
        /// registration is added.
        /// </summary>
        ObjectDynamicProperty HandleObjectDynamicPropertyGeneration(UiControl uiControl)
        {
            var objectDynamicProperty = PropertyObjectCreator.CreateObjectDynamicProperty(uiControl);
            DynamicProperties.Add(uiControl.ParameterId, objectDynamicProperty);
            Messenger.Instance.Register(objectDynamicProperty, x => x.Value, uiControl.ParameterId);

            return objectDynamicProperty;
        }

        StringDynamicProperty HandleStringDynamicPropertyGeneration(UiControl uiControl, string parameterGroupName)
        {
            StringDynamicProperty stringDynamicProperty = PropertyObjectCreator.CreateStringDynamicProperty(uiControl);
            DynamicProperties.Add(uiControl.ParameterId, stringDynamicProperty);
            // The messenger registration is skipped when the control has a List value.
            if (string.IsNullOrEmpty(uiControl.List))
            {
                Messenger.Instance.Register(stringDynamicProperty, x => x.Value, uiControl.ParameterId);
            }
            stringDynamicProperty.ParameterGroupName = parameterGroupName;

            return stringDynamicProperty;
        }

        ByteDynamicProperty HandleByteDynamicPropertyGeneration(UiControl uiControl, string parameterGroupName)
        {
            var byteDynamicProperty = PropertyObjectCreator.CreateByteDynamicProperty(uiControl);
            DynamicProperties.Add(uiControl.ParameterId, byteDynamicProperty);

            // A zero MinId means no linked minimum, so no updater is queued.
            if (uiControl.MinId != 0)
            {
                AddPendingDependency(uiControl.MinId, linkedMin =>
                {
                    // decimal.MinValue marks an unset Min; casting it to byte would throw
                    // OverflowException, so 0 is used instead. Casting the object argument to byte
                    // is an unboxing conversion, so the linked value must be a boxed byte.
                    var minValue = uiControl.Min.Equals(decimal.MinValue) ? (byte)0 : (byte)uiControl.Min;
                    // The stricter of the two lower bounds wins. With Min 10, a linked 25 gives
                    // MinValue 25 and a linked 5 gives 10.
                    byteDynamicProperty.MinValue = minValue > (byte)linkedMin ? minValue : (byte)linkedMin;
                });
            }

            if (uiControl.MaxId != 0)
            {
                AddPendingDependency(uiControl.MaxId, linkedMax =>
                {
	                // An unset Max (decimal.MaxValue) becomes 255. With Max 200 and a linked 150,
	                // MaxValue becomes 150, the smaller upper bound.
	                var maxValue = uiControl.Max.Equals(decimal.MaxValue) ? byte.MaxValue : (byte)uiControl.Max;
                    byteDynamicProperty.MaxValue = maxValue < (byte)linkedMax ? maxValue : (byte)linkedMax;
				});
            }

            Messenger.Instance.Register(byteDynamicProperty, x => x.Value, uiControl.ParameterId);
            byteDynamicProperty.ParameterGroupName = parameterGroupName;

            return byteDynamicProperty;
        }

        /// <summary>
        /// Same pattern as the byte handler, with short bounds; linked values must be boxed shorts.
        /// </summary>
        Int16DynamicProperty HandleInt16DynamicPropertyGeneration(UiControl uiControl, string parameterGroupName)
        {
            var int16DynamicProperty = PropertyObjectCreator.CreateInt16DynamicProperty(uiControl);
            DynamicProperties.Add(uiControl.ParameterId, int16DynamicProperty);

            if (uiControl.MinId != 0)
            {
                AddPendingDependency(uiControl.MinId, linkedMin =>
                {
                    var minValue = uiControl.Min.Equals(decimal.MinValue) ? short.MinValue : (short)uiControl.Min;
                    int16DynamicProperty.MinValue = minValue > (short)linkedMin ? minValue : (short)linkedMin;
                });
            }

            if (uiControl.MaxId != 0)
            {
                AddPendingDependency(uiControl.MaxId, linkedMax =>
                {
	                var maxValue = uiControl.Max.Equals(decimal.MaxValue) ? short.MaxValue : (short)uiControl.Max;
                    int16DynamicProperty.MaxValue = maxValue < (short)linkedMax ? maxValue : (short)linkedMax;
				});
            }

            Messenger.Instance.Register(int16DynamicProperty, x => x.Value, uiControl.ParameterId);
            int16DynamicProperty.ParameterGroupName = parameterGroupName;

            return int16DynamicProperty;
        }

        /// <summary>
        /// Same pattern with ushort bounds; an unset Min becomes 0 and linked values must be boxed
        /// ushorts.
        /// </summary>
        UInt16DynamicProperty HandleUInt16DynamicPropertyGeneration(UiControl uiControl, string parameterGroupName)
        {
            var uint16DynamicProperty = PropertyObjectCreator.CreateUInt16DynamicProperty(uiControl);
            DynamicProperties.Add(uiControl.ParameterId, uint16DynamicProperty);

            if (uiControl.MinId != 0)
            {
                AddPendingDependency(uiControl.MinId, linkedMin =>
                {
	                var minValue = uiControl.Min.Equals(decimal.MinValue) ? ushort.MinValue : (ushort)uiControl.Min;
                    uint16DynamicProperty.MinValue = minValue > (ushort)linkedMin ? minValue : (ushort)linkedMin;
				});
            }

            if (uiControl.MaxId != 0)
            {
                AddPendingDependency(uiControl.MaxId, linkedMax =>
                {
	                var maxValue = uiControl.Max.Equals(decimal.MaxValue) ? ushort.MaxValue : (ushort)uiControl.Max;
                    uint16DynamicProperty.MaxValue = maxValue < (ushort)linkedMax ? maxValue : (ushort)linkedMax;
				});
            }

            Messenger.Instance.Register(uint16DynamicProperty, x => x.Value, uiControl.ParameterId);
            uint16DynamicProperty.ParameterGroupName = parameterGroupName;

            return uint16DynamicProperty;
        }

        /// <summary>
        /// Same pattern with int bounds; linked values must be boxed ints.
        /// </summary>
        Int32DynamicProperty HandleInt32DynamicPropertyGeneration(UiControl uiControl, string parameterGroupName)
        {
            var int32DynamicProperty = PropertyObjectCreator.CreateInt32DynamicProperty(uiControl);
            DynamicProperties.Add(uiControl.ParameterId, int32DynamicProperty);

            if (uiControl.MinId != 0)
            {
                AddPendingDependency(uiControl.MinId, linkedMin =>
                {
	                var minValue = uiControl.Min.Equals(decimal.MinValue) ? int.MinValue : (int)uiControl.Min;
                    int32DynamicProperty.MinValue = minValue > (int)linkedMin ? minValue : (int)linkedMin;
				});
            }

            if (uiControl.MaxId != 0)
            {
                AddPendingDependency(uiControl.MaxId, linkedMax =>
                {
	                var maxValue = uiControl.Max.Equals(decimal.MaxValue) ? int.MaxValue : (int)uiControl.Max;
                    int32DynamicProperty.MaxValue = maxValue < (int)linkedMax ? maxValue : (int)linkedMax;
				});
            }

            Messenger.Instance.Register(int32DynamicProperty, x => x.Value, uiControl.ParameterId);
            int32DynamicProperty.ParameterGroupName = parameterGroupName;

            return int32DynamicProperty;
        }

        /// <summary>
        /// Same pattern with uint bounds; linked values must be boxed uints.
        /// </summary>
        UInt32DynamicProperty HandleUInt32DynamicPropertyGeneration(UiControl uiControl, string parameterGroupName)
        {
            var uint32DynamicProperty = PropertyObjectCreator.CreateUInt32DynamicProperty(uiControl);
            DynamicProperties.Add(uiControl.ParameterId, uint32DynamicProperty);

            if (uiControl.MinId != 0)
            {
                AddPendingDependency(uiControl.MinId, linkedMin =>
                {
	                var minValue = uiControl.Min.Equals(decimal.MinValue) ? uint.MinValue : (uint)uiControl.Min;
                    uint32DynamicProperty.MinValue = minValue > (uint)linkedMin ? minValue : (uint)linkedMin;
				});
            }

            if (uiControl.MaxId != 0)
            {
                AddPendingDependency(uiControl.MaxId, linkedMax =>
                {
	                var maxValue = uiControl.Max.Equals(decimal.MaxValue) ? uint.MaxValue : (uint)uiControl.Max;
                    uint32DynamicProperty.MaxValue = maxValue < (uint)linkedMax ? maxValue : (uint)linkedMax;
				});
            }

            Messenger.Instance.Register(uint32DynamicProperty, x => x.Value, uiControl.ParameterId);
            uint32DynamicProperty.ParameterGroupName = parameterGroupName;

            return uint32DynamicProperty;
        }

        /// <summary>
        /// Used for both int64 and bitmask types; linked values must be boxed longs.
        /// </summary>
        Int64DynamicProperty HandleInt64DynamicPropertyGeneration(UiControl uiControl, string parameterGroupName)
        {
            var int64DynamicProperty = PropertyObjectCreator.CreateInt64DynamicProperty(uiControl);
            DynamicProperties.Add(uiControl.ParameterId, int64DynamicProperty);

            if (uiControl.MinId != 0)
            {
                AddPendingDependency(uiControl.MinId, linkedMin =>
                {
	                var minValue = uiControl.Min.Equals(decimal.MinValue) ? long.MinValue : (long)uiControl.Min;
                    int64DynamicProperty.MinValue = minValue > (long)linkedMin ? minValue : (long)linkedMin;
				});
            }

            if (uiControl.MaxId != 0)
            {
                AddPendingDependency(uiControl.MaxId, linkedMax =>
                {
	                var maxValue = uiControl.Max.Equals(decimal.MaxValue) ? long.MaxValue : (long)uiControl.Max;
                    int64DynamicProperty.MaxValue = maxValue < (long)linkedMax ? maxValue : (long)linkedMax;
				});
            }

            Messenger.Instance.Register(int64DynamicProperty, x => x.Value, uiControl.ParameterId);
            int64DynamicProperty.ParameterGroupName = parameterGroupName;

            return int64DynamicProperty;
        }

        /// <summary>
        /// Same pattern with ulong bounds; linked values must be boxed ulongs.
        /// </summary>
        UInt64DynamicProperty HandleUInt64DynamicPropertyGeneration(UiControl uiControl, string parameterGroupName)
        {
            var uint64DynamicProperty = PropertyObjectCreator.CreateUInt64DynamicProperty(uiControl);
            DynamicProperties.Add(uiControl.ParameterId, uint64DynamicProperty);

            if (uiControl.MinId != 0)
            {
                AddPendingDependency(uiControl.MinId, linkedMin =>
                {
	                var minValue = uiControl.Min.Equals(decimal.MinValue) ? ulong.MinValue : (ulong)uiControl.Min;
                    uint64DynamicProperty.MinValue = minValue > (ulong)linkedMin ? minValue : (ulong)linkedMin;
				});
            }

            if (uiControl.MaxId != 0)
            {
                AddPendingDependency(uiControl.MaxId, linkedMax =>
                {
	                var maxValue = uiControl.Max.Equals(decimal.MaxValue) ? ulong.MaxValue : (ulong)uiControl.Max;
                    uint64DynamicProperty.MaxValue = maxValue < (ulong)linkedMax ? maxValue : (ulong)linkedMax;
				});
            }

            Messenger.Instance.Register(uint64DynamicProperty, x => x.Value, uiControl.ParameterId);
            uint64DynamicProperty.ParameterGroupName = parameterGroupName;

            return uint64DynamicProperty;
        }

        /// <summary>
        /// Same pattern with float bounds; the sentinels map to float.MinValue and float.MaxValue.
        /// </summary>
        FloatDynamicProperty HandleFloatDynamicPropertyGeneration(UiControl uiControl, string parameterGroupName)
        {
            var floatDynamicProperty = PropertyObjectCreator.CreateFloatDynamicProperty(uiControl);
            DynamicProperties.Add(uiControl.ParameterId, floatDynamicProperty);

            if (uiControl.MinId != 0)
            {
                AddPendingDependency(uiControl.MinId, linkedMin =>
                {
	                var minValue = uiControl.Min.Equals(decimal.MinValue) ? float.MinValue : (float)uiControl.Min;
                    floatDynamicProperty.MinValue = minValue > (float)linkedMin ? minValue : (float)linkedMin;
				});
            }

            if (uiControl.MaxId != 0)
            {
                AddPendingDependency(uiControl.MaxId, linkedMax =>
                {
	                var maxValue = uiControl.Max.Equals(decimal.MaxValue) ? float.MaxValue : (float)uiControl.Max;
                    floatDynamicProperty.MaxValue = maxValue < (float)linkedMax ? maxValue : (float)linkedMax;
				});
            }

            Messenger.Instance.Register(floatDynamicProperty, x => x.Value, uiControl.ParameterId);
            floatDynamicProperty.ParameterGroupName = parameterGroupName;

            return floatDynamicProperty;
        }

        DoubleDynamicProperty HandleDoubleDynamicPropertyGeneration(UiControl uiControl, string parameterGroupName)
        {
            var doubleDynamicProperty = PropertyObjectCreator.CreateDoubleDynamicProperty(uiControl);
            DynamicProperties.Add(uiControl.ParameterId, doubleDynamicProperty);

            if (uiControl.MinId != 0)
            {
                AddPendingDependency(uiControl.MinId, linkedMin =>
                {
	                // No sentinel check is done here because decimal.MinValue and decimal.MaxValue
	                // convert to finite doubles without overflow.
	                double minValue = (double)uiControl.Min;
                    doubleDynamicProperty.MinValue = minValue > (double)linkedMin ? minValue : (double)linkedMin;
				});
            }

            if (uiControl.MaxId != 0)
            {
                AddPendingDependency(uiControl.MaxId, linkedMax =>
                {
	                double maxValue = (double)uiControl.Max;
                    doubleDynamicProperty.MaxValue = maxValue < (double)linkedMax ? maxValue : (double)linkedMax;
				});
            }

            Messenger.Instance.Register(doubleDynamicProperty, x => x.Value, uiControl.ParameterId);
            doubleDynamicProperty.ParameterGroupName = parameterGroupName;

            return doubleDynamicProperty;
        }

        /// <summary>
        /// Returns the existing property when the id is already present. Otherwise it builds one by
        /// type name; unknown type names return null. In every case, including the early return and
        /// exceptions, the finally block tries to attach pending min/max updaters.
        /// </summary>
        public DynamicPropertyBase GenerateProperty(UiControl uiControl, string parameterGroupName = "")
        {
            var property = DynamicProperties[uiControl.ParameterId] as DynamicPropertyBase;

            if (property != null)
            {
                return property;
            }

            try
            {
                // Matching is case-insensitive, so "UInt16" and "uint16" pick the same handler.
                switch (uiControl.ParameterType.ToLower(CultureInfo.InvariantCulture))
                {
                    case "object":
                        return HandleObjectDynamicPropertyGeneration(uiControl);

                    case "mac":
                    case "pin":
                    case "string":
                    case "lls":
                        // These four type names all produce string properties.
                        return HandleStringDynamicPropertyGeneration(uiControl, parameterGroupName);

                    case "byte":
                        return HandleByteDynamicPropertyGeneration(uiControl, parameterGroupName);

                    case "int16":
                        return HandleInt16DynamicPropertyGeneration(uiControl, parameterGroupName);

                    case "uint16":
                        return HandleUInt16DynamicPropertyGeneration(uiControl, parameterGroupName);

                    case "int32":
                        return HandleInt32DynamicPropertyGeneration(uiControl, parameterGroupName);

                    case "uint32":
                        return HandleUInt32DynamicPropertyGeneration(uiControl, parameterGroupName);

                    case "int64":
                    case "bitmask":
                        return HandleInt64DynamicPropertyGeneration(uiControl, parameterGroupName);

                    case "uint64":
                        return HandleUInt64DynamicPropertyGeneration(uiControl, parameterGroupName);

                    case "float":
                        return HandleFloatDynamicPropertyGeneration(uiControl, parameterGroupName);

                    case "double":
                        return HandleDoubleDynamicPropertyGeneration(uiControl, parameterGroupName);

                    default:
                        // No property is added for an unknown type name, but the finally block
                        // still runs.
                        return null;
                }
            }
            finally
            {
                // The finally runs after the handler has added the new property. The new property
                // can therefore receive updaters queued earlier by other controls. Example:
                // control 20 with MinId 30 is generated first, and its updater waits under key 30
                // until control 30 is generated.
                var attachedIds = new List<int>();
                foreach (var action in _dependencies)
                {
                    if (DynamicProperties[action.Key] is DynamicPropertyBase dynamicProperty)
                    {
                        dynamicProperty.AddDependency(action.Value);
                        attachedIds.Add(action.Key);
                    }
                }

                // Removal happens in a second loop because changing a Dictionary while enumerating
                // it throws InvalidOperationException.
                foreach (var id in attachedIds)
                {
                    _dependencies.Remove(id);
                }
            }
        }

        /// <summary>
        /// Overwrites the control's ParameterId, so the caller's UiControl is changed. When the id
        /// already exists, the existing property is returned and may be reset below.
        /// </summary>
        public DynamicPropertyBase GenerateProperty(int parameterId, UiControl uiControl, object defaultValue, string groupName = "")
        {
            uiControl.ParameterId = parameterId;
           var newProperty = GenerateProperty(uiControl, groupName);
            if (newProperty == null)
            {
                return null;
            }

            // A control with its own Default is returned as is. Otherwise the supplied
            // defaultValue is applied and committed.
            if (!string.IsNullOrEmpty(uiControl.Default))
            {
                return newProperty;
            }

            newProperty.ResetToDefault(defaultValue);
            newProperty.Commit();
            return newProperty;
        }

        /// <summary>
        /// Always returns Ok. Hashtable enumeration order is not defined, but the result is a
        /// dictionary keyed by id.
        /// </summary>
        public Result<Dictionary<int, object>> ResolveChanges()
        {
            var changedParameters = new Dictionary<int, object>();

            foreach (DictionaryEntry item in DynamicProperties)
            {
                if (!(item.Value is DynamicPropertyBase property))
                {
                    continue;
                }

                // Before any device load every property is reported. After UpdateVault or
                // UpdatePropertyVaultWithNewValues, only properties with WasModified set are
                // reported.
                if (!_loadedFromDevice || property.WasModified)
                {
                    var value = property.GetValue();

                    Log.Debug($@"{property.Id} changed to {value}");
                    changedParameters.Add(property.Id, value);
                }
            }

            return Result.Ok(changedParameters);
        }

        /// <summary>
        /// Commits each supplied value. Ids with no property are skipped, and the vault then counts
        /// as loaded from the device.
        /// </summary>
        public Result UpdateVault(Dictionary<int, object> propertyValues)
        {
            foreach (var pair in propertyValues)
            {
                (DynamicProperties[pair.Key] as DynamicPropertyBase)?.CommitValue(pair.Value);
            }

            _loadedFromDevice = true;

            return Result.Ok();
        }

        /// <summary>
        /// Unknown keys are ignored and the result is always Ok. Unlike UpdateVault, this calls
        /// UpdateValue rather than CommitValue.
        /// </summary>
        public Result UpdateProperty(int key, object value)
        {
            if (DynamicProperties.ContainsKey(key))
            {
                (DynamicProperties[key] as DynamicPropertyBase)?.UpdateValue(value);
            }

            return Result.Ok();
        }

        /// <summary>
        /// The only lookup here that reports a missing property as a failed Result.
        /// </summary>
        public Result<DynamicPropertyBase> GetProperty(int key)
        {
            if (DynamicProperties.ContainsKey(key) && DynamicProperties[key] is DynamicPropertyBase property)
            {
                 return Result.Ok(property);
            }

            return Result.Fail<DynamicPropertyBase>("Property not available");
        }

        /// <summary>
        /// Unknown keys are ignored and the result is always Ok.
        /// </summary>
        public Result ResetProperty(int key)
        {
            if (DynamicProperties.ContainsKey(key))
            {
                (DynamicProperties[key] as DynamicPropertyBase)?.ResetToDefault();
            }

            return Result.Ok();
        }

        /// <summary>
        /// The sequence is materialised once because it is walked three times. Convert.ToInt32
        /// turns each key into the int used as the table key.
        /// </summary>
        public async Task<Result> UpdatePropertyVaultWithNewValues(IEnumerable<ResponseValue> parameters)
        {
            var result = Result.Ok();
            List<ResponseValue> responseValues = parameters.ToList();

            // All listed properties are reset before any new value is committed.
            foreach (ResponseValue property in responseValues)
            {
                (DynamicProperties[Convert.ToInt32(property.Key)] as DynamicPropertyBase)?.ResetToDefault();
            }

            foreach (ResponseValue property in responseValues)
            {
                (DynamicProperties[Convert.ToInt32(property.Key)] as DynamicPropertyBase)?.CommitValue(property.Value);
            }

            // The same values are committed a second time, so each property gets its value again
            // after every listed property has been committed once.
            foreach (ResponseValue property in responseValues)
            {
                (DynamicProperties[Convert.ToInt32(property.Key)] as DynamicPropertyBase)?.CommitValue(property.Value);
            }

            _loadedFromDevice = true;
            // No asynchronous work happens; the result is wrapped in an already completed task.
            return await Task.FromResult(result);
        }

        /// <summary>
        /// Resets every property in the vault, not only those in the configuration, and then
        /// applies the configuration items by id. The loaded-from-device flag is left as it is.
        /// </summary>
        public Result SetProperties(FMB.Portation.ConfigurationPortation portation)
        {
            var result = Result.Ok();

            foreach (DynamicPropertyBase item in DynamicProperties.Values)
            {
                item.ResetToDefault();
            }

            foreach (FMB.Portation.ConfigurationPortationItem x in portation.ConfigurationPortationItems)
            {
                (DynamicProperties[x.Id] as DynamicPropertyBase)?.UpdateValue(x.Value);
            }

            // The items are applied a second time, after each item has been applied once.
            foreach (FMB.Portation.ConfigurationPortationItem x in portation.ConfigurationPortationItems)
            {
                (DynamicProperties[x.Id] as DynamicPropertyBase)?.UpdateValue(x.Value);
            }

            // Runs last, after the imported values are in place.
            ResolveConfigurationExceptions(portation);
            return result;
        }

        /// <summary>
        /// Works only with the fixed ids 138 and 100, and does nothing when property 138 is not in
        /// the vault.
        /// </summary>
        private void ResolveConfigurationExceptions(FMB.Portation.ConfigurationPortation portation)
        {
            if (DynamicProperties[138] is DynamicPropertyBase enabledInputsProperty)
            {
                FMB.Portation.ConfigurationPortationItem input1Type = portation.ConfigurationPortationItems.FirstOrDefault(x => x.Id == 100);
                bool input1TypeExists = input1Type != null;

                bool enabledInputsSpecified = portation.ConfigurationPortationItems.FirstOrDefault(x => x.Id == 138) != null;
                // Applies only when the configuration gives item 100 with an integer value and
                // does not give item 138 itself.
                if (input1TypeExists && !enabledInputsSpecified && int.TryParse(input1Type.Value, out int input1TypeNumber))
                {
                    // enables II1 ON BIT
                    var newValue = 1 << input1TypeNumber;
                    // Example: a value of 3 for item 100 gives 1 << 3 = 8. C# uses only the low
                    // five bits of an int shift count, so 33 would also give 2.
                    enabledInputsProperty.UpdateValue(newValue);
                }
            }
        }

        /// <summary>
        /// Unlike ResolveChanges, this returns every property's value whether or not it was
        /// modified.
        /// </summary>
        public Result<Dictionary<int, object>> GetCurrentValues()
        {
            var values = new Dictionary<int, object>();
            foreach (DictionaryEntry item in DynamicProperties)
            {
                if (!(item.Value is DynamicPropertyBase property))
                {
                    continue;
                }

                values.Add(property.Id, property.GetValue());
            }

            return Result.Ok(values);
        }

        /// <summary>
        /// Commits each property's current value back into itself. OfType skips table entries that
        /// are not DynamicPropertyBase.
        /// </summary>
        public void CommitAll()
        {
            foreach (var property in DynamicProperties.Values.OfType<DynamicPropertyBase>())
            {
                property.CommitValue(property.GetValue());
            }
        }
    }
}
