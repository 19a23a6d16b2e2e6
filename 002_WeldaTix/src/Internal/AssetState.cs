using WeldaTix.Internal;
using UnityEngine;
using WeldaTix;

namespace WeldaTix.Internal
{
	//States that this object can act in
	internal enum AssetState
	{
		/// <summary>
		/// Values are numbered from 0 in declaration order, so reordering changes their integer
		/// values.
		/// </summary>
		Downloading = 0,
		WritingFile,
		CheckingFileHash,
		Corrupt,
		Error,
		Complete}
}
