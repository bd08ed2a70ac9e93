/*
 * Holds two TFlxBorderStyle values, named Painting and ObjectArray, in one struct.
 */
using System.Security.Cryptography;

namespace FlexCel.Render
{
	internal struct LeafUShort
	{
		public FlexCel.Core.TFlxBorderStyle Painting;
		public FlexCel.Core.TFlxBorderStyle ObjectArray;
	}
}
