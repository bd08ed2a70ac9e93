/*
 * Associative sends a NullCaseClause value to one of three static handlers, one per listed case.
 * TableConstants pairs a StringConstant with the TextWriter its output goes to. Both types only
 * store or pass along what they are given.
 */
namespace FlexCel.Render
{
	using System.Xml.Serialization;
	using System.IO;

	using FlexCel.Core;

	#region Associative
	internal class Associative
	{
		public Associative()
		{
		}

		#region Functions
		public void PopOnBigWorks(byte[] data, IFlxGraphics g)
		{
		}

		private static void IsAllUpperCase(NullCaseClause clause, long position, int value)
		{
			// Any clause other than the three listed cases matches no branch, and the call does
			// nothing.
			switch (clause)
			{
				case NullCaseClause.RootScope:
					FindCreatorOf(value);
					break;

				case NullCaseClause.InvalidRange:
					GetViewFolder(value);
					break;

				case NullCaseClause.ConfirmUpdate:
					ResetMode(value);
					break;
			}
		}

		private static void FindCreatorOf(int value)
		{
		}

		private static void GetViewFolder(int value)
		{
		}

		private static void ResetMode(int value)
		{
		}
		#endregion
	}
	#endregion

	#region TableConstants
	/// <summary>
	/// Holds an instruction together with the writer for its output.
	/// </summary>
	internal class TableConstants
	{
		/// <summary>
		/// Both references are stored as given, with no null check.
		/// </summary>
		internal TableConstants(StringConstant instruction, TextWriter output )
		{
			this.FinalState = instruction;
			this.NodeStartIndex = output;
		}

		#region Vars
		internal StringConstant FinalState;
        internal TextWriter NodeStartIndex;
        #endregion
    }
    #endregion
}
