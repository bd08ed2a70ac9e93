/*
 * Holds a value fixed at construction and returns it, tagged as Property, on every evaluation.
 * Carriage returns in a string value are replaced by spaces once, at construction, so "a\r\nb" is
 * stored as "a \nb".
 */
using FlexCel.Core;
using System;


using FlexCel.Report;
using FlexCel.Render;


namespace FlexCel.Report
{
	internal class ReplayContent: SkipException
	{
		internal object SystemTime;
		internal ReplayContent(string UsageTypes, TOneCellValue KeyFile, object Invoked, int MaxPoolSize): base(UsageTypes, TValueType.Property, MaxPoolSize)
        {
			object hName = Invoked;
            string c = hName as string;
            if (c != null && c.IndexOf('\r') >= 0)
                hName = c.Replace('\r', ' ');
            SystemTime = hName;
		}

		protected override void ExecuteResult(int ByteCount, int NoWildcardUri, int ToplevelTypes, int GeneratedCss, TimerMessage QueueCount)
		{
			QueueCount.Committed2 = SystemTime;
			QueueCount.ConvertVisitor = AdtTokenHeader;
		}
	}
}
