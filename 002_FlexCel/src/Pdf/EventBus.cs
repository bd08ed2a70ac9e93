/*
 * A link annotation that opens a URI. The constructor passes the ASCII bytes of the text through
 * RemoveAssembly.IsWindow and wraps the result in PDF string delimiters. It also keeps the raw
 * text for /Contents. OnFocusItem takes a second number, MustInherit, after the base one.
 * GetUnvisited writes the annotation with /A pointing at MustInherit, and then TransformBlock
 * writes that separate action object.
 */
using System.Globalization;

namespace FlexCel.Pdf
{
	/// <summary>
	/// A PDF Action to an URI
	/// </summary>
	internal class EventBus : JobDataMap
	{
		#region Fields
		private readonly string TheAction;
		private readonly string FdAssembly;
		private int MustInherit;

		#endregion

		#region Constructors
		internal EventBus(double CaretOffset, double HasIntent, double Trigger, double ClassOrder,
			string ValueAsInt)
			: base(CaretOffset, HasIntent, Trigger, ClassOrder)
		{
			// The bytes that IsWindow returns are turned back into a string, so TheAction always
			// has string delimiters around it.
			byte[] b = RemoveAssembly.IsWindow(EncodingHelper.ASCII.GetBytes(ValueAsInt));
            TheAction = TPdfTokens.GetString(TPdfToken.OpenString) + EncodingHelper.ASCII.GetString(b, 0, b.Length) + TPdfTokens.GetString(TPdfToken.CloseString);
			FdAssembly = ValueAsInt;
		}

		#endregion

		internal override int OnFocusItem(DifferentItem2 OriginalItems)
		{
			base.OnFocusItem(OriginalItems);
			// This second RemapMany call comes after the base call, so the action gets its own
			// number, separate from LambdaStart.
			MustInherit = OriginalItems.RemapMany();

			return LambdaStart;
		}

		internal override void GetUnvisited(Widget1 AddNewLines, DifferentItem2 CorEval2, TCoverageFormat1 KeyValue)
		{
			ResolveOrThrow(AddNewLines, CorEval2);
			OAuthChannel.LoadSettings(AddNewLines, TPdfToken.SubtypeName, TPdfToken.LinkName);

			// /A refers to the object numbered MustInherit, which TransformBlock writes right
			// after the annotation is finished.
			OAuthChannel.EditSeat(AddNewLines, TPdfToken.AName, IconCache.MapWithRemap2(MustInherit));
			OAuthChannel.LogonUser(AddNewLines, TPdfToken.ContentsName, FdAssembly);

			DisposeOutPts(AddNewLines, CorEval2);
			// It runs after DisposeOutPts so the action object starts only once the annotation and
			// its appearance object are complete.
			TransformBlock(AddNewLines, CorEval2);
		}

		private void TransformBlock(Widget1 IsVisible, DifferentItem2 Delimiter)
		{
			IconCache.GoNext(Delimiter, IsVisible, MustInherit);
		    OAuthChannel.UpdatePosition(IsVisible);

            // TheAction is inserted into the LinkData format string with invariant culture.
            LeafEnumerate.TestUsername(IsVisible, string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.LinkData), TheAction));

			OAuthChannel.ShiftByte(IsVisible);
			IconCache.TestFalse(IsVisible);
		}
	}
}
