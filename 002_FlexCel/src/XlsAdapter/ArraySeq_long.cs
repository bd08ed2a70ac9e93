/*
 * Groups a cell range, an object, an extension value and a list of items, and builds a new
 * instance from them with the range shifted by a row and column amount.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class ArraySeq_long
	{
		
		public TXlsCellRange DestWithList;

		public BaseObject EpochId;

		public OneExtension RecoveryAction;
		
		public readonly List<ObjectData> Delegation = new List<ObjectData>();

		/// <summary>
		/// Leaves this instance untouched. For DestWithList with Top 5, Left 2, IsDefined 3 and
		/// SourceVersion 1, Offset receives 8 and 3. List items, EpochId and RecoveryAction go
		/// through TestQueryNotIn, GetCodeBlocks and OneExtension.ToNumber; RecoveryAction goes
		/// through even when null.
		/// </summary>
		public ArraySeq_long DefineValue(int IsDefined, int SourceVersion)
		{
			var duplicationParent = new ArraySeq_long();
			if (DestWithList != null)
				duplicationParent.DestWithList = DestWithList.Offset(DestWithList.Top + IsDefined, DestWithList.Left + SourceVersion);

			for (int i = 0; i < Delegation.Count; i++)
				duplicationParent.Delegation.Add(Delegation[i].TestQueryNotIn());

			if (EpochId != null)
				duplicationParent.EpochId = EpochId.GetCodeBlocks();

			duplicationParent.RecoveryAction = OneExtension.ToNumber(RecoveryAction);
			return duplicationParent;
		}
	}
}
