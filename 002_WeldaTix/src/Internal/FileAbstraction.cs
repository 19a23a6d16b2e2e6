using System.Collections;

namespace WeldaTix.Internal
{
    /// <summary>
    /// A file being read from disk, the package or a URL. Polled with IsDone, or yielded: MoveNext
    /// stays true while the file is loading. bytes is null until the read is done, and after a
    /// failed read.
    /// </summary>
    internal abstract class FileAbstraction : IEnumerator
    {
        public abstract bool IsDone();

        protected abstract byte[] GetBytes();

        public byte[] bytes
        {
            get { return IsDone() ? GetBytes() : null; }
        }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {
            throw new System.NotSupportedException();
        }
    }
}
