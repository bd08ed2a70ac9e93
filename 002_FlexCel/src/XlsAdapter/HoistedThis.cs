/*
 * Keeps four integer slots named i1 to i4, where -1 means unset, plus an optional Int32JsonToken
 * child. AddHorzJoin fills both from an SslSettings source and then calls ShowNodeTree on it.
 * GenCodeUnboxed writes them back to an InputNode between GetCompilation("rangeSet") and
 * RSeqCountWorks. The broadcasting methods pass their arguments to the child and do nothing while
 * it is null.
 */
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	internal class HoistedThis
	{
		private readonly int[] PopupDefault;
		private Int32JsonToken DarkBlue;

		#region Ctor
		public HoistedThis()
		{
			// Every slot starts at -1, so GenCodeUnboxed skips a slot that was never set.
			PopupDefault = new int[4];
			for (int i = 0; i < PopupDefault.Length; i++)
			{
				PopupDefault[i] = -1;
			} 
		} 
		#endregion

		internal void GenCodeUnboxed(InputNode BigInteger)
		{
			//Method start tag is generated in main class for virtual and override
			BigInteger.GetCompilation("rangeSet");
			for (int i = 0; i < PopupDefault.Length; i++)
			{
				if (PopupDefault[i] >= 0)
					BigInteger.NarrowTo("i" + (i + 1).ToString(CultureInfo.InvariantCulture), PopupDefault[i]);
			}

			// Only AddHorzJoin assigns DarkBlue, so an instance built by the constructor alone
			// writes no child.
			if (DarkBlue != null)
				DarkBlue.PageRight(BigInteger);	

			BigInteger.RSeqCountWorks();
		}

		internal static HoistedThis AddHorzJoin(SslSettings ExpirationTime)
		{
			HoistedThis nowIndex = new HoistedThis();
			for (int i = 0; i < nowIndex.PopupDefault.Length; i++)
			{
				// Reads under the same i1 to i4 names that GenCodeUnboxed writes, passing -1, the
				// constructor's unset value, as the second argument.
				nowIndex.PopupDefault[i] = ExpirationTime.ForwardChar1("i" + (i + 1).ToString(CultureInfo.InvariantCulture), -1);
			}

			nowIndex.DarkBlue = new Int32JsonToken();
			nowIndex.DarkBlue.ReadImage(ExpirationTime);

			ExpirationTime.ShowNodeTree();

			return nowIndex;
		}

		#region Broadcasting methods
		internal void SetIsChecked(FlexCel.Core.TXlsCellRange KeyToken, int IsMetaData, int IsBsonMinKey, FileInfoHelper SettingName)
		{
			if (DarkBlue != null)
				DarkBlue.BitNotTest(KeyToken, IsMetaData, IsBsonMinKey, SettingName);	
		}

		internal void AnalyzeMethod(FlexCel.Core.TXlsCellRange IsRetryable, int SnapshotAge, int IntRange, FileInfoHelper OperationType)
		{
			if (DarkBlue != null)
				DarkBlue.GetModel(IsRetryable, SnapshotAge, IntRange, OperationType);	
		}

		internal void PagedQuery(string PreComments, string FontWeight)
		{
			if (DarkBlue != null)
				DarkBlue.MinusKey1(PreComments, FontWeight);	
		} 
		#endregion
	}
}
