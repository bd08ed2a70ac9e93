/*
 * A pattern of ushort values with a result value, AliasRole. GetNextElement checks the items that
 * follow a start position against LoopWhile.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct MethodImpl
	{
		#region Variables
		public ushort AliasRole;
		public ushort[] LoopWhile;
		#endregion

		#region Constructor
		public MethodImpl(ushort[] WebsiteUrl, ushort CurrentHeader)
		{
			AliasRole = CurrentHeader;
			LoopWhile = WebsiteUrl;
		}
		#endregion


		#region Methods

		internal bool GetNextElement(ZoomTool Parser, int CustomPart, NewLineFinder PropertyIndex, ushort Rich, out int PeopleList)
		{
			PeopleList = 0;
			// This quick end check uses the last position the pattern could reach if no items are
			// skipped.
			if (Parser.IsValidType(CustomPart + LoopWhile.Length - 1))
				return false;

			int i = 0; int j = CustomPart - 1;

			while (i < LoopWhile.Length)
			{
				++j;
				if (Parser.IsValidType(j))
					return false;
				ushort TokenValue = Parser.WriteDateTime(j);

				// Items that GetIndent flags are skipped and do not use up a pattern slot.
				if (PropertyIndex.GetIndent(TokenValue, Rich)) continue;
				if (LoopWhile[i] != TokenValue) return false;

				i++;
			}
			// Example: CustomPart 1, a two-value pattern and no skips make j end at 2, so the
			// count is 2 - 1 + 2 = 3, which is the item before CustomPart plus the two matched
			// items.
			PeopleList = j - CustomPart + 2;
			return true;
		}

		#endregion
	}
}
