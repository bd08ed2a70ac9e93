/*
 * Applies nested lookups named by a list of DataElement records. Both methods first guard the
 * nesting depth. Then, for each record whose After index is within RequiredInput, they try every
 * BlockStatement of that entry in order, stop at the first that reports success, and pass depth +
 * 1 down. ContextFactory also calls RegisterAsync with ZipCode after all records.
 */
using System;
using ExtractNum = System.UIntPtr;
using ExtractSize = System.UIntPtr;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Handles one to many substitutions. This is when a given glyphid is replaced by a list of glyphs.
	/// </summary>
	/// <remarks>
	///  Example: a is replaced with a,b,c where the text is in french or spanish.
	/// </remarks>
	internal class PackageObject: DerivedNew
	{
		#region ApplyBidiAlgorithmSubstitutions

		protected void LogCustomEvent(DataElement[] PropertyChain, ModelBind SizeOfToken, PathSegment Int32Property, int NextLine, int Political, CloudsData MainWindow)
		{
			// Depth 100 still runs and calls down with 101, which throws ErrTooManyNestedObjects.
			if (NextLine > BlockStatement.ProgramStart)
				FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooManyNestedObjects);

			for (int j = 0; j < PropertyChain.Length; j++)
			{
				DataElement Replacement = PropertyChain[j];

				// Records pointing past RequiredInput are skipped silently rather than failing.
				if (Replacement.After < Int32Property.RequiredInput)
				{
					BulkReadResult CurrentSub = Int32Property[Replacement.After];
					for(int ui=0; ui <  CurrentSub.EqualityMask.Length; ui++)
					{
						BlockStatement Element = CurrentSub.EqualityMask[ui];
						// Null entries are skipped, and only the first entry that returns true for
						// a record takes effect.
						if (Element !=null && Element.StoreJob(SizeOfToken, Int32Property, NextLine + 1, MainWindow, CurrentSub.OffPad))
							break;
					}
				}
			}
		}

		protected void ContextFactory(DataElement[] DateTimeN, ModelBind HttpServer, PathSegment NumberUpdated,
			int Drawable, int ZipCode, int[] EventStreamId, int ItemConverter, CloudsData ChildObject)
		{
			if (Drawable > BlockStatement.ProgramStart)
				FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooManyNestedObjects);

			for (int j = 0; j < DateTimeN.Length; j++)
			{
				DataElement Replacement = DateTimeN[j];

				if (Replacement.After < NumberUpdated.RequiredInput)
				{
					BulkReadResult CurrentSub = NumberUpdated[Replacement.After];
					for(int ui=0; ui <  CurrentSub.EqualityMask.Length; ui++)
					{
						BlockStatement Element = CurrentSub.EqualityMask[ui];
						if (Element !=null && Element.SetTimeRange(HttpServer, NumberUpdated, Drawable + 1, EventStreamId, ItemConverter, ChildObject, CurrentSub.OffPad))
							break;
					}
				}
			}
			// Runs even when no record applied anything.
			HttpServer.RegisterAsync(ZipCode);
		}


		#endregion
	}
}
