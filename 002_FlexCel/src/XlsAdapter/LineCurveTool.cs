/*
 * NullableMapper reads and writes a consolidation element. InvalidateAll reads the autoPage flag,
 * the pages value and each rangeSet child. AutoMap writes them back with a count of the range
 * sets. Its three range methods forward to every stored range set. LineCurveTool gathers fixed
 * limits, storage names and file constants; Uptime and BoundType choose their limit by whether
 * FlxConsts.TabControl1 is v97_2003.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics;

namespace FlexCel.XlsAdapter
{
	internal class NullableMapper
	{
		private string OneCryptoKey; //can be null
		private readonly List<SpeakHelper> InnerContext;

		private bool UncheckedFunc;

		public NullableMapper()
		{
			InnerContext = new List<SpeakHelper>();
		}

		internal void AutoMap(DummyTypes GrandParent)
		{
			GrandParent.GetRandom("consolidation");
				GrandParent.GetSymbolName("autoPage", UncheckedFunc);
				// A null or empty value skips the pages call, so a read without a pages element
				// writes none back.
				if (!string.IsNullOrEmpty(OneCryptoKey))
				{
					GrandParent.HidesByName(OneCryptoKey);
				}

                // rangeSets is written only when at least one set exists. The inner RunCommand
                // balances the rangeSets GetRandom, and the final one balances consolidation.
                if (InnerContext.Count > 0)
                {
                    GrandParent.GetRandom("rangeSets");
                    GrandParent.HandleRequests("count", InnerContext.Count);
                    foreach (SpeakHelper ps in InnerContext)
                    {
                        ps.GetChild(GrandParent);
					}

					GrandParent.RunCommand();
				}

			GrandParent.RunCommand();
		}

		internal void InvalidateAll(OpenIdButton SecondOne)
		{
			// autoPage is read before the children and falls back to false when it is absent.
			UncheckedFunc = SecondOne.DoShowTasks("autoPage", false);

			if (SecondOne.LogPath) { SecondOne.GetValue(); return; }
			string key = SecondOne.CreateIndex(); if (!SecondOne.GetValue()) return; while (!SecondOne.JoinStrings(key))
			{
				switch (SecondOne.IsUnicode())
				{
					case "pages":
						// Stores whatever CheckEof returns for the pages child.
						OneCryptoKey = SecondOne.CheckEof();
						break;
					case "rangeSets":
						ToEnumerable(SecondOne);
						break;
					default:
						SecondOne.CheckEof();
						break;
				}
			}
		}

		private void ToEnumerable(OpenIdButton IsEmptyElement)
		{
			if (IsEmptyElement.LogPath) { IsEmptyElement.GetValue(); return; }
			string key = IsEmptyElement.CreateIndex(); if (!IsEmptyElement.GetValue()) return; while (!IsEmptyElement.JoinStrings(key))
			{
				switch (IsEmptyElement.IsUnicode())
				{
					case "rangeSet":
						// Each rangeSet is parsed by SpeakHelper.NoEvents3 and appended in
						// document order, the same order AutoMap writes them in.
						InnerContext.Add(SpeakHelper.NoEvents3(IsEmptyElement));
						break;
					default:
						IsEmptyElement.CheckEof();
						break;
				}
			}
		}
		internal void IsCongruent(TXlsCellRange UnderlyingList, int OverflowAction, int Subtotal, MessageSender CustomerÆøå)
		{
			foreach (var item in InnerContext)
			{
				item.HandleEsc(UnderlyingList, OverflowAction, Subtotal, CustomerÆøå);
			}
		}
		internal void ClearLocation(TXlsCellRange HasBeenSeeked, int AnimalProperty, int DBUserName, MessageSender EndCount)
		{
			foreach (var item in InnerContext)
			{
				item.Unlock(HasBeenSeeked, AnimalProperty, DBUserName, EndCount);
			}
		}

		internal void ForProperty(string BigInteger, string ILOffset)
		{
			foreach (var item in InnerContext)
			{
				item.GetLeaseStatus(BigInteger, ILOffset);
			}
		}		

	}

    /// <summary>
    /// Shared constants and limits used when reading and writing files.
    /// </summary>
    internal static class LineCurveTool
    {
        public const int Transfer = 4;
        public const int NlogAssembly = int.MaxValue;
        public const int TimesTriggered = 4;
        public const int PQRSTermType = 65535;
        public const int NonScheduled = 4000;
        public const int PERCENT = 4112;
        public const int VarianceRole = 65534;
        public const int INDENT = 8223;
        internal const int Mapped2 = 8220;

        internal static readonly string MyTolerance = "\u0000Root Entry\u0000" + "_VBA_PROJECT_CUR";
        internal static readonly string[] Eclass = { "_VBA_PROJECT_CUR", "_VBA_PROJECT" };
        internal static readonly string[] PipelineKey = { IsAtEnd, DebuggerHidden };

        internal const string HostServer = "Workbook";
        internal const string PreMaster = "Book";
        internal const string DebuggerHidden = "\u0005DocumentSummaryInformation";
        internal const string IsAtEnd = "\u0005SummaryInformation";
        internal const string SampleCount = "PROJECT";
        internal static readonly string[] BasicTagger = { "User Names", "Revision Log" };

        internal const int JobtypeField = 1;
        internal const int TheCookieValue = 56;
        internal const int CurComment = 1023;
        internal const int MaxJsonLength = 1023;
        internal const int CorBreakpoints = 164;
        internal const int GroupColumns = 382;

        /// <summary>
        /// Gives Transfer (4) under v97_2003 and NlogAssembly (int.MaxValue) for any other version.
        /// </summary>
        public static int Uptime => FlxConsts.TabControl1 == TExcelVersion.v97_2003? Transfer: NlogAssembly;

        public static int CssClass => FlxConsts.MaxRowHeight;

        /// <summary>
        /// Gives NonScheduled (4000) under v97_2003 and PQRSTermType (65535) otherwise.
        /// </summary>
        public static int BoundType => FlxConsts.TabControl1 == TExcelVersion.v97_2003? NonScheduled: PQRSTermType;

        internal const string TheHttpWriter = "VelvetSweatshop";
        internal const int Indexers = 14;
    }
}
