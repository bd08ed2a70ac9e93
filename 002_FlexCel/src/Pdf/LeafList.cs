/*
 * Pairs a ushort with an int that is stored plus one, so a default instance reports LOGOUT as -1.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct LeafList
	{
		private readonly int GridFS;
		public readonly ushort InField;

		public LeafList(int Counter8, ushort PersonType)
		{
			GridFS = Counter8 + 1;
			InField = PersonType;
		}

		public int LOGOUT
		{
			get
			{
				return GridFS - 1; 
			}
		}
	}
}
