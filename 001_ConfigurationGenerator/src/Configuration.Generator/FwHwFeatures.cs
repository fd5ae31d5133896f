/*
 * Stores a set of feature ids as the bits of one 64-bit value, where bit n stands for id n. Single
 * bits are set or tested by shifting 1 left by the id, and GetFeatures lists the set bits in
 * ascending order.
 */
using System.Collections.Generic;

namespace Configuration.Generator
{
    public sealed class FwHwFeatures
    {
        /// <summary>
        /// Valid ids are 0 to 63; C# masks a ulong shift count to six bits, so id 64 would act as
        /// id 0.
        /// </summary>
        private ulong _features;

        public bool IsEmpty => _features == 0;

        public IEnumerable<int> GetFeatures()
        {
            // The copy is taken when enumeration starts, so changes made during the loop do not
            // alter the ids listed; for example, a value of 5 yields 0 and then 2.
            var features = _features;
            for (var id = 0; id < sizeof(ulong) * 8; id++)
            {
                ulong bit = 1UL << id;
                if ((features & bit) == 0)
                {
                    continue;
                }

                yield return id;
            }
        }

        public bool HasFeature(int id)
        {
            ulong mask = 1UL << id;

            return (_features & mask) != 0;
        }

        public void Clear()
        {
            _features = 0;
        }

        public void EnableAll()
        {
            _features = ulong.MaxValue;
        }

        public void Enable(int id)
        {
            _features |= 1UL << id;
        }

        public void Disable(int id)
        {
            _features &= ~(1UL << id);
        }

        public void Set(int id, bool value)
        {
            if (value)
            {
                Enable(id);
                return;
            }

            Disable(id);
        }

        public void Set(ulong features)
        {
            _features = features;
        }
    }
}
