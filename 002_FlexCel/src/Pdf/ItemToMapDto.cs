/*
 * For each type in EventMinute.SupportedTypes that HalfEven.CleanUp resolves to an index list,
 * runs each listed OneLineBlock entry over the list: AcceptElements starts a pass, SafeConvert
 * decides whether to continue, the entry's ShapeTool candidates are tried through BinaryToHex
 * until one succeeds, and WithTimeout moves to the next step.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ItemToMapDto: FacebookGraph
	{
		internal void WeakSubscribe(CircularList EventMinute, int[] IsSynthetic, int Relatives, BrowserContext IsUnicodeClass)
		{
			DbImage[] DataTypes = EventMinute.SupportedTypes;
			if (DataTypes == null || DataTypes.Length == 0) return;
			for (int i = 0; i < DataTypes.Length; i++)
			{
				ushort[] OType = HalfEven.CleanUp(DataTypes[i]);
				if (OType != null)
				{
					for (int j = 0; j < OType.Length; j++)
					{
						EventMinute.AcceptElements();

						while (EventMinute.SafeConvert())
						{
							SetContentType Ot = OneLineBlock[OType[j]];
							for (int n = 0; n < Ot.ChunkIsDirty.Length; n++)
							{
								ShapeTool ObjExpr = Ot.ChunkIsDirty[n];
								// Null slots are skipped, and the top-level call passes depth 0.
								if (ObjExpr != null && ObjExpr.BinaryToHex(EventMinute, OneLineBlock, 0, IsSynthetic, Relatives, IsUnicodeClass, Ot.NiCompiler))
								{
									break;
								}
							}
							EventMinute.WithTimeout();
						}
					}
				}
			}
		}
	}
}
