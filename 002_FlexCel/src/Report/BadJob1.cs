/*
 * Carries the shifts handed to each step's DeleteStreams: per axis, an offset added to relative
 * addresses, a threshold, and an extra shift added when the offset address lies past that
 * threshold.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Stores the row and column offsets used when deleting ranges. 
	/// </summary>
	internal class BadJob1
	{
		internal int SomeLocalTime;
		internal int EventDeleted;
		internal int LowLink;
		internal int OldNode;
		internal int DynamicResult;
		internal int NamesBuilder;

		internal BadJob1(int argsomeLocalTime, int argEventDeleted, int arglowLink, int argOldNode, int argdynamicResult, int argnamesBuilder)
		{
			SomeLocalTime = argsomeLocalTime;
			EventDeleted = argEventDeleted;
			LowLink = arglowLink;
			OldNode = argOldNode;
			DynamicResult = argdynamicResult;
			NamesBuilder = argnamesBuilder;
		}
	}
}
