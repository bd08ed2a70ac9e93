/*
 * Holds the values passed to its constructor: two colors, a QueuedHandler, hatch and dash styles,
 * line cap and join, two doubles and a double array. Every field except Cres2 is readonly, so it
 * is set only here.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ValidateResult
	{
		internal readonly TUIColor LabelOutput;
		internal readonly QueuedHandler UnitPrice;
		internal readonly TUIHatchStyle BindingMap;
		internal readonly TUIColor MappingStore;
		internal readonly double Dependencies;
		internal readonly TUIDashStyle RootNamespaces;
		internal readonly TLineCap Conversions;
		internal readonly TLineJoin FormBoundary;
		internal readonly double MatchLength;
		internal double[] Cres2;

		internal ValidateResult(TUIColor PositionTagger, QueuedHandler Medium, TUIHatchStyle MultiMedia,
			TUIColor IsDictionary, double UndoStack, TUIDashStyle OldState, TLineCap KeysAsStrings, TLineJoin DateTime3, double Runner, double[] NewLineChars)
		{
			this.LabelOutput = PositionTagger;
			this.BindingMap = MultiMedia;
			this.MappingStore = IsDictionary;
			this.Dependencies = UndoStack;
			this.UnitPrice = Medium;
			this.RootNamespaces = OldState;
			this.Conversions = KeysAsStrings;
			this.FormBoundary = DateTime3;
			this.MatchLength = Runner;

			// Clone gives this object its own copy, so later changes to the caller's array don't
			// reach it. A null array throws here.
			this.Cres2= (double[])NewLineChars.Clone();
		}
	}
}
