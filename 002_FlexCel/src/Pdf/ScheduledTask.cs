/*
 * One non-cell element to tag. CurrentStream and BlogUrlBox are passed to AddContentTag by
 * Contact.FindRoot, and EndPointIndex names the structure type. QueryCommand.OsFlavor maps to
 * Chart, and every other value maps to Figure.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region TableElement
	internal class ScheduledTask
	{
		public readonly int CurrentStream;
		public readonly string BlogUrlBox;
		public readonly QueryCommand IndexRebuild;

		public ScheduledTask(int MsDateUtc, string HasStackTrace, QueryCommand FilePattern)
		{
			CurrentStream = MsDateUtc;
            BlogUrlBox = HasStackTrace;
			IndexRebuild = FilePattern;
		}

		public string EndPointIndex
		{
			get
			{
				return Download(IndexRebuild);
			}
		}

		public static string Download(QueryCommand QueueId)
		{
			switch (QueueId)
			{
				case QueryCommand.OsFlavor:
					return "Chart";
				default:
					return "Figure";
			}
		}
	}
	#endregion
}
