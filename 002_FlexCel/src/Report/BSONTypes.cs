/*
 * Small holder types for report state: a struct pairing a counter with an object list, a settings
 * class with fixed defaults, a class holding three integers set once in its constructor, and an
 * item that starts with both indexes at -1 and owns a fresh settings instance.
 */
using FlexCel.Core;
using System.Drawing.Drawing2D;

namespace FlexCel.Report
{
	#region AotAttribute
	internal struct AsyncTagger
	{
		internal int OBJECT;
		internal TExcelObjectList LogicAnd;

		/// <summary>
		/// The argument is not used: the counter always starts at 0 and the list is built with
		/// true.
		/// </summary>
		internal AsyncTagger(int Values3)
		{
			OBJECT = 0;
			LogicAnd = new TExcelObjectList(true);
		}
	
		internal long[] TextBoxLoaded()
		{
			return LogicAnd.EmitSetResult(OBJECT);
		}
	}
	#endregion

	#region BsonDocument
	internal class BSONTypes
	{
		internal FuncUtil ReplayedOtp;
		internal double IdleWatch;

		internal int PromptNow;
		internal bool TheValue;

		internal TAutofitMerged UserAction;

		internal BSONTypes()
		{
			ReplayedOtp = FuncUtil.InlineVar;
			IdleWatch = 1;

			TheValue = true;
			UserAction = TAutofitMerged.OnLastCell;
		}
	}
    #endregion

    #region BucketInfo
	internal class TFChunkDb
	{
		internal int CryptoConfig;
		internal int RevealImage;
		internal int Entries;

		internal TFChunkDb(int EnableSsl, int IsStartTag, int CanRedo)
		{
			CryptoConfig = EnableSsl;
			RevealImage = IsStartTag;
			Entries = CanRedo;
		}
	}
    #endregion

    #region WorkItemSequenceItem
	internal class WorkItem
	{
		internal int PointerHover;
		internal int XriScheme;
		internal BSONTypes IsSingleLine;

		internal WorkItem()
		{
			PointerHover = -1;
			XriScheme = -1;
			IsSingleLine = new BSONTypes();
		}
	}
    #endregion
}
