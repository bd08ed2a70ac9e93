/*
 * Runs every OneLineBlock entry listed for each type in CircularList.Translator over the list,
 * trying the entry's ShapeTool candidates through MoveCaretLeft at each step until one succeeds.
 * Entries for which WrapIntoQuotes(true) holds are stepped with GeoNearAs, SetSave and
 * BuildCreator; all others with AcceptElements, SafeConvert and WithTimeout, the same trio
 * ItemToMapDto uses.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class UnaryPixelOps: FacebookGraph
	{
		internal void Mixins(CircularList PassedModules, BrowserContext Quotes)
		{
			DbImage[] DataTypes = PassedModules.Translator;
			if (DataTypes == null || DataTypes.Length == 0) return;

			for (int i = 0; i < DataTypes.Length; i++)
			{
				ushort[] OType = HalfEven.CleanUp(DataTypes[i]);
				if (OType != null)
				{
					for (int j = 0; j < OType.Length; j++)
					{
						SetContentType Ot = OneLineBlock[OType[j]];
						// WrapIntoQuotes(true) reduces to Codec == 8.
						if (Ot.WrapIntoQuotes(true))
						{
							PassedModules.GeoNearAs();

							while (PassedModules.SetSave())
							{
								for (int n = 0; n < Ot.ChunkIsDirty.Length; n++)
								{
									ShapeTool ObjExpr = Ot.ChunkIsDirty[n];
									// Top-level calls pass depth 0; nested runs in ArrayHelper
									// raise it by one.
									if (ObjExpr != null && ObjExpr.MoveCaretLeft(PassedModules, OneLineBlock, 0, Quotes, Ot.NiCompiler))
									{
										break;
									}
								}

								PassedModules.BuildCreator();
							}
						}
						else
						{
							PassedModules.AcceptElements();

							while (PassedModules.SafeConvert())
							{
								for (int n = 0; n < Ot.ChunkIsDirty.Length; n++)
								{
									ShapeTool ObjExpr = Ot.ChunkIsDirty[n];
									// The first successful candidate ends this step; null slots
									// are skipped.
									if (ObjExpr != null && ObjExpr.MoveCaretLeft(PassedModules, OneLineBlock, 0, Quotes, Ot.NiCompiler))
									{
										break;
									}
								}

								PassedModules.WithTimeout();
							}
						}
					}
				}
			}
		}
	}
}
