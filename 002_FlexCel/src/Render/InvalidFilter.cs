/*
 * Holds four integer bounds and fits them to a count: two methods cap the second or fourth field
 * at count - 1, and two others return how many positions run from the first or third field up to
 * that cap inclusive, or 0 when the cap is below it.
 */
namespace FlexCel.Render
{
	using System;

	internal class InvalidFilter
	{
		internal int HandleSize;
		internal int Milestone;
		internal int KeyField;
		internal int TestContent;

		internal InvalidFilter(
			int handleSize,
			int milestone,
			int keyField,
			int testContent
		)
		{
			this.HandleSize = handleSize;
			this.Milestone = milestone;
			this.KeyField = keyField;
			this.TestContent = testContent;
		}

		internal int ReadSymbolFile(int count) =>
			Math.Min(Milestone, count - 1);

		internal int CreateUserData(int count) =>
			Math.Min(TestContent, count - 1);

		internal int TestServers(int count)
		{
			int last = ReadSymbolFile(count);
			// Example: HandleSize 2, Milestone 10 and count 6 give last 5 and a result of 4.
			if (last >= HandleSize)
				return last - HandleSize + 1;
			return 0;
		}

		internal int Decode(int count)
		{
			int last = CreateUserData(count);
			if (last >= KeyField)
				return last - KeyField + 1;
			return 0;
		}
	}
}
