using UnityEngine;
using WeldaTix.Internal;

namespace WeldaTix
{
    /// <summary> The default metagame version selector. If there is no selector explicitly defined, this will be used.</summary>
    internal class DefaultConfigSelector
    {
        /// <summary> Default configuration function. Returns first element in the array, null if the array is empty.</summary>
        public static MetagameVersion SelectFirst(MetagameVersion[] versions)
        {
            // An empty array yields null; the caller handles that as having no version.
            if (versions.Length == 0)
            {
                return null;
            }
            return versions[0];
        }
    }
}
