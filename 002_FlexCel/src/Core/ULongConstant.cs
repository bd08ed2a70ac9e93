/*
 * Holds a byte array, two strings and a transform list. The constructor either keeps the given
 * array and list or clones them, depending on its last flag. SendCommand always makes a copy that
 * clones both.
 */
namespace FlexCel.Core
{
	internal class ULongConstant
	{
		internal readonly byte[] Numerator;
		internal readonly string BehaviorIds;
		internal readonly string TagCache;
		internal readonly TBlipTransformList Intersect;

		public ULongConstant(byte[] IsSparse, string CustomKeys, string UniqueID, TBlipTransformList ShortName, bool OpenMethods)
		{
			BehaviorIds = CustomKeys;
			TagCache = UniqueID;

			if (IsSparse != null)
			{
				// Cloning a byte array copies every byte, so later changes to the caller's array
				// do not reach this instance.
				if (OpenMethods) Numerator = (byte[])IsSparse.Clone();
				else Numerator = IsSparse;
			}
			else
			{
				Numerator = null;
			}
			Intersect = null;
			if (ShortName != null)
			{
				if (OpenMethods) Intersect = ShortName.Clone();
				else Intersect = ShortName;
			}
		}

		internal ULongConstant SendCommand()
		{
			// Strings are immutable, so only the array and list need cloning.
			return new ULongConstant(Numerator, BehaviorIds, TagCache, Intersect, true);
		}

		/// <summary>
		/// The deep copy, under the name the drawing's picture options copy the background effects by.
		/// </summary>
		internal ULongConstant MethodCalls()
		{
			return SendCommand();
		}
	}
}
