/*
 * Replaces occurrences of one text inside another, either all of them or only the nth. Arguments
 * are read last to first: the optional instance number comes before the new text, the old text and
 * the text searched.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class FromString : CSDemo
	{
		#region Constructors
		internal FromString(int ExpandedIcon, OAuthProvider ExecutingJobs, TrampolineSym OuterSelector) : base(ExpandedIcon, ExecutingJobs, OuterSelector)
		{
		}
		#endregion

		#region Overrides
		internal override object TryGetType(ChangePassword DelayStatus, DoubleOps FeatureArgs, MisfireHandler Initialized, TEvalState Topics, CodeTimer ByteValue)
		{
			int Nth = 0;
			if (OldParameter > 3)
			{
				object RValue = DelayStatus.Reshow(FeatureArgs, Topics, ByteValue);
				if (RValue is TFlxFormulaErrorValue) return RValue;
				TFlxFormulaErrorValue ret;
				if (!NotFound.GetSomeList(RValue, out Nth, out ret)) return ret;

				// Instance numbers start at 1; zero or negative gives #VALUE!.
				if (Nth <= 0) return TFlxFormulaErrorValue.ErrValue;
			}


			object newText = DelayStatus.Reshow(FeatureArgs, Topics, ByteValue);
			if (newText is TFlxFormulaErrorValue) return newText;
			string sNewText = LogWriter.RemoveHandlers(newText);

			object oldText = DelayStatus.Reshow(FeatureArgs, Topics, ByteValue);
			if (oldText is TFlxFormulaErrorValue) return oldText;
			string sOldText = LogWriter.RemoveHandlers(oldText);

			object searchText = DelayStatus.Reshow(FeatureArgs, Topics, ByteValue);
			if (searchText is TFlxFormulaErrorValue) return searchText;
			string sSearchText = LogWriter.RemoveHandlers(searchText);

			// An empty old text would match everywhere, so the text is returned unchanged.
			if (sOldText.Length == 0) return sSearchText;
			// Without an instance number every occurrence is replaced, using ordinal matching.
			if (OldParameter <= 3) return sSearchText.Replace(sOldText, sNewText);

			int newIndex = -1;
			// Each pass searches from one past the previous match, and if fewer than Nth matches
			// exist the text is returned as is. Example: "a-b-c", old "-", new "+", Nth 2 finds
			// index 1 then 3 and gives "a-b+c".
			for (int i = 0; i < Nth; i++)
			{
				newIndex = sSearchText.IndexOf(sOldText, newIndex + 1, StringComparison.Ordinal);
				if (newIndex < 0) return sSearchText;
			}
			
			if (newIndex >= 0) return sSearchText.Substring(0, newIndex) + sNewText + sSearchText.Substring(newIndex + sOldText.Length);
			return sSearchText;
		}
		#endregion
	}
}
