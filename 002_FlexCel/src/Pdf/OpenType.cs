/*
 * Pairs a ushort with a BuilderBase, which is either built from an int or passed in ready-made.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
	{
	internal struct OpenType
		{
		public ushort PathNotFound;
		public BuilderBase IsRemote;

		public OpenType(ushort MapPathsToWeb, int MovementType)
		{
			PathNotFound = MapPathsToWeb;
			IsRemote = new BuilderBase(MovementType);
		}

		public OpenType(ushort ViewportWidth, BuilderBase OnSerializing)
		{
			PathNotFound = ViewportWidth;
			IsRemote = OnSerializing;
		}
		}
	}
