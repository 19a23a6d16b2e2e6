/*
 * Immutable description of one metagame version, holding a name, an id and a revision number,
 * built only inside this assembly.
 */
namespace WeldaTix
{
    public class MetagameVersion
    {
        public readonly string name;
        public readonly string id;
        public readonly long revision;
        internal MetagameVersion ( string name, string id, long revision )
        {
            this.name = name;
            this.id = id;
            this.revision = revision;
        }
    }
}
