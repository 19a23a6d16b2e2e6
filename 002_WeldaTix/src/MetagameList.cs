using WeldaTix.Internal;
using System;
using UnityEngine;
using System.Collections.Generic;

namespace WeldaTix
{
    /// <summary>
    /// Corresponds to a list property in a Metagame entity
    /// </summary>
    public class MetagameList : Internal.MetagameProperty
    {
        /// <summary>
        /// Starts as an empty list, so a default-constructed list has Length 0 and any index is out
        /// of range.
        /// </summary>
        internal List<Internal.MetagameProperty> value = new List<Internal.MetagameProperty>();

        public MetagameList() { }

        internal MetagameList(List<Internal.MetagameProperty> value)
        {
            this.value = value;
        }

        internal override PropertyType GetPropertyType()
        {
            return PropertyType.Array;
        }

        /// <summary>
        /// Allows indexing into the array
        /// </summary>
        /// <returns>The property at the provided index</returns>
        public WeldaTix.Internal.MetagameProperty this[int i]
        {
            get
            {
                // Indexes without a bounds check, so an out-of-range index throws.
                return value[i];
            }
        }


        /// <summary>
        /// Returns an enumerator of Metagame properties in the list.
        /// </summary>
        public IEnumerator<WeldaTix.Internal.MetagameProperty> GetEnumerator() {
            return value.GetEnumerator();
        }

        /// <summary>
        /// The number of (immediate) properties in the list
        /// </summary>
        public int Length
        {
            get { return value.Count; }
        }
    }
}
