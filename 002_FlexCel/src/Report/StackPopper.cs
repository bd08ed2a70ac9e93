/*
 * Applies a column setting at column 1 plus the second and fourth offsets, using the mode from
 * Recalculate. Show and hide toggle visibility, autofit marks the column with limits taken from
 * Handlers, and a size sets the width. Width values are multiplied by 256 and rounded, so 10.5
 * becomes 2688.
 */
using System;
namespace FlexCel.Report
{
	internal class StackPopper : Handlers
	{
		internal StackPopper(string MultipleEntry, TOneCellValue MappedId, FlexCel.Core.TRichString[] DetailColumn, FlexCel.Core.ExcelFile DefaultFlags, CSharpAssembly LastError, FileActions OpCounters, FlexCelReport AutoSelect): base(MultipleEntry, MappedId, TValueType.ColumnWidth, DetailColumn, DefaultFlags, LastError, OpCounters, AutoSelect)
		{
		}

        protected override void RunProcess(int CamelCase, int Listeners, int HasOverloads, int SpriteImage, PersonTwo TypeFormat)
		{
			if (TypeFormat.ToolTip != null)
			{
                SimpleList kind = this.Recalculate(CamelCase, Listeners, HasOverloads, SpriteImage);
				switch(kind)
				{
					case SimpleList.ResourceMan:
						TypeFormat.ToolTip.SetColHidden(1 + Listeners + SpriteImage, false);
						break;
					case SimpleList.ToolbarTop:
						TypeFormat.ToolTip.SetColHidden(1 + Listeners + SpriteImage, true);
						break;
					case SimpleList.Refanyval:

						// The merged bounds come from the first run's cell and are then reused by
						// every later run of this node.
						if (this.CachePath == null)
						{
							this.CachePath = TypeFormat.ToolTip.CellMergedBounds(CamelCase + 1, Listeners + 1);
						}
						// Merged cells are autofitted together only when the cached range spans
						// more than one column.
						bool autofitAllMerged = this.CachePath.ColCount > 1;

						double minWidth;
						double maxWidth;
						// A -1 limit from a dont-shrink or dont-grow keyword reaches
						// MarkColForAutofit as -256.
						StopFetcher(CamelCase, Listeners, HasOverloads, SpriteImage, out minWidth, out maxWidth);

						TypeFormat.ToolTip.MarkColForAutofit(
							1 + Listeners + SpriteImage,
							true,
                            AssertName(CamelCase, Listeners, HasOverloads, SpriteImage),
                            ExecuteScalar(CamelCase, Listeners, HasOverloads, SpriteImage),
							(int)Math.Round(minWidth * 256),
							(int)Math.Round(maxWidth * 256),
							autofitAllMerged);

						// Sets Partials only while ObjectTypes still holds its default value.
						if (TypeFormat.EndTimeOfDay != null && TypeFormat.EndTimeOfDay.ObjectTypes == default(EffectHelper))
						{
							TypeFormat.EndTimeOfDay.ObjectTypes = EffectHelper.Partials;
						}
						break;
					default:
						TypeFormat.ToolTip.SetColWidth(1 + Listeners + SpriteImage, (int)Math.Round(BindSetIndex(CamelCase, Listeners, HasOverloads, SpriteImage) * 256));
						break;
				}
			}

			base.RunProcess(CamelCase, Listeners, HasOverloads, SpriteImage, TypeFormat);
		}
    }
}
