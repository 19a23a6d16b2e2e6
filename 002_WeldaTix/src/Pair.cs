namespace WeldaTix
{
    /// <summary>
    /// Two values kept together, e.g. a manifest file name and its local asset.
    /// </summary>
    internal class Pair<K, V>
    {
        public K first;
        public V second;

        public Pair(K first, V second)
        {
            this.first = first;
            this.second = second;
        }
    }
}
