/*
 * Contract for objects that save their state with Write and restore it with Read.
 */
using UnityEngine.Assertions;

namespace BrataRen.MergeDragons
{
	public interface IBinarySerialization
	{
		void Write(GGBinaryWriter w);
		void Read(GGBinaryReader r);
	}
}
