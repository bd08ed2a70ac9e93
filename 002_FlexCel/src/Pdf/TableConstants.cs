/*
 * Immutable value holding a byte array and six doubles. The short constructor sets every double to
 * zero, and two properties return sums of pairs of the doubles.
 */
namespace FlexCel.Pdf
{
	internal struct TableConstants
	{
		public readonly byte[] FakeControl;
		public readonly double CurrentList;
		public readonly double TheFiles;
		public readonly double OldAliases;
		public readonly double CntUsage;
		public readonly double MinWorkingSet;
		public readonly double StartWord;

		public TableConstants(byte[] data)
		{
			this.FakeControl = data;
			CurrentList = 0.0;
			TheFiles = 0.0;
			OldAliases = 0.0;
			CntUsage = 0.0;
			MinWorkingSet = 0.0;
			StartWord = 0.0;
		}

		public TableConstants(byte[] data, double currentList, double theFiles, double oldAliases, double cntUsage, double minWorkingSet, double startWord)
		{
			this.FakeControl = data;
			CurrentList = currentList;
			TheFiles = theFiles;
			OldAliases = oldAliases;
			CntUsage = cntUsage;
			MinWorkingSet = minWorkingSet;
			StartWord = startWord;
		}

		/// <summary>
		/// For example, OldAliases 2 and CntUsage 3 give 5.
		/// </summary>
		public double StateUrl
		{
			get
			{
				return OldAliases + CntUsage;
			}
		}

		/// <summary>
		/// For example, MinWorkingSet 1.5 and StartWord 0.5 give 2.
		/// </summary>
		public double DropDatabase
		{
			get
			{
				return MinWorkingSet + StartWord;
			}
		}
	}
}
