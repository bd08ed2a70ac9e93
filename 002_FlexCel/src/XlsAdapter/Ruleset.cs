using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Ordered list of dependency entries. Positions matter, because operations address entries by
	/// index through TConditionalFormatList.UserActivities.
	/// </summary>
	internal class Ruleset
	{		
		protected List<QueryLetClause> EdgeBehavior;

		internal Ruleset()
		{
			EdgeBehavior = new List<QueryLetClause>();
		}

		/// <summary>
		/// Adds an element at the end of the list.
		/// </summary>
		/// <param name="ErrorElement">The element to add.</param>
		/// <returns>Where the element was inserted.</returns>
		internal int WriteTraceLog(QueryLetClause ErrorElement)
		{
			EdgeBehavior.Add(ErrorElement);
			return EdgeBehavior.Count - 1;
		}

		/// <summary>
		/// Inserts an item in an exact position in the list.
		/// THIS MEMBER IS FOR INTERNAL USE OF FLEXCEL NEVER SET IT, OR CHANGE IT!
		/// </summary>
		/// <param name="TempAsync">Where to insert.</param>
		/// <param name="UseCorrections">To insert.</param>
		internal void AuthCodePrompt(int TempAsync, QueryLetClause UseCorrections)
		{
			EdgeBehavior.Insert(TempAsync, UseCorrections);
		}

		/// <summary>
		/// Replaces an element in the list.
		/// THIS MEMBER IS FOR INTERNAL USE OF FLEXCEL NEVER SET IT, OR CHANGE IT!
		/// </summary>
		/// <param name="BgAlpha">To set.</param>
		/// <param name="SecureCache">Where to set.</param>
		protected void GetRowType(QueryLetClause BgAlpha, int SecureCache)
		{
			EdgeBehavior[SecureCache] = BgAlpha;
		}

		/// <summary>
		/// Elements in the list.
		/// </summary>
		internal QueryLetClause this[int LastStruct]
		{
			get
			{
				return EdgeBehavior[LastStruct];
			}
			set
			{
				GetRowType(value, LastStruct);
			}
		}

		/// <summary>
		/// The ammount of elements.
		/// </summary>
		internal int ImExplicit
		{
			get
			{ 
				return EdgeBehavior.Count;
			}
		}

		internal void PutAll(int DebugClass, int UserTypes)
		{
			for (int i = 0; i < ImExplicit; i++) 
			{ 
				// Every entry is notified first, and only then is the range removed. This way, no
				// entry sees a list that is already partly shortened.
				EdgeBehavior[i].Starting.EventPtr.VisitAnyNode();
				EdgeBehavior[i].NumSizes.BoolBasic();
				EdgeBehavior[i].HasThis.UseValue();
			}
			for (int i = 0; i < UserTypes; i++)
			{
				// Stops early when fewer than UserTypes entries remain past DebugClass.
				if (DebugClass >= ImExplicit) return;
				QueryLetClause Item = this[DebugClass];
				// Removing at the same index each time deletes a contiguous run that starts at
				// DebugClass.
				EdgeBehavior.RemoveAt(DebugClass);
				Item.TestMapUInt16();
			}
		}

		internal int NextLeaf(QueryLetClause AdaptToCommandSubclauses)
		{
			// Searches from the end and compares references, so the last occurrence of the same
			// instance is returned.
			for (int i = ImExplicit - 1; i >= 0; i--)
			{
				if (EdgeBehavior[i] == AdaptToCommandSubclauses) return i;
			}
			return -1;
		}

		internal void TestUtcNow(FlexCel.Core.TXlsCellRange NewProps, int DestSheet, int XmlSpaceToUse, int RtfContent, int AfterDarkFrames, FlexCel.Core.TRangeCopyMode YAxisValuesCustom, FlexCel.Core.TFlxInsertMode DepthRadius, TConditionalFormatList CaptionIsNode)
		{
			// The target range is computed once from the source range before any entry is changed.
			FlexCel.Core.TXlsCellRange DestRange = NewProps.Offset(DestSheet, XmlSpaceToUse);

			// The entry at UserActivities gets the full copy call. Every other entry gets
			// AddRenderer, with the index written into PrefixLength and FindId.
			EdgeBehavior[CaptionIsNode.UserActivities].ReadOffQueue(NewProps, DestSheet, XmlSpaceToUse, RtfContent, AfterDarkFrames, YAxisValuesCustom, DepthRadius, CaptionIsNode);
			for (int i = 0; i < ImExplicit; i++)
			{
				if (i != CaptionIsNode.UserActivities)
				{
					CaptionIsNode.PrefixLength = i;
					CaptionIsNode.FindId = i;
					EdgeBehavior[i].AddRenderer(DestRange, RtfContent, AfterDarkFrames, CaptionIsNode);
				}
			}
		}

		internal void IsTask(FlexCel.Core.TXlsCellRange BlurFormat, int ArrayIndicies, int SmallEps, TConditionalFormatList UseClientMeta)
		{
			EdgeBehavior[UseClientMeta.UserActivities].OutlineType(BlurFormat, ArrayIndicies, SmallEps, UseClientMeta);
			for (int i = 0; i < ImExplicit; i++)
			{
				if (i != UseClientMeta.UserActivities)
				{
					UseClientMeta.PrefixLength = i;
					UseClientMeta.FindId = i;
					// The offsets are negated, so the other entries are adjusted in the opposite
					// direction to the moved entry.
					EdgeBehavior[i].AddRenderer(BlurFormat, -ArrayIndicies, -SmallEps, UseClientMeta);
				}
			}
		}

		internal void GDCTest2(FlexCel.Core.TXlsCellRange ThreadParameter, int DocitStrings, int RtfVerbose, TConditionalFormatList TempPath, bool WashOutGlitch)
		{
			EdgeBehavior[TempPath.UserActivities].NotifyResumed(ThreadParameter, DocitStrings, RtfVerbose, TempPath, WashOutGlitch);
			// The other entries are updated only when the flag is set. The entry at UserActivities
			// is always handled.
			if (WashOutGlitch) 
			{
				for (int i = 0; i < ImExplicit; i++)
				{
					if (i != TempPath.UserActivities)
					{
						TempPath.PrefixLength = i;
						TempPath.FindId = i;
						EdgeBehavior[i].EncryptMessage(ThreadParameter, DocitStrings, RtfVerbose, TempPath);
					}
				}
			}
		}
		internal void EnableLogging(OemSymbol LogDecorator, LogEnabler ActiveStmt)
		{
			for (int i = 0; i < ImExplicit; i++) 
			{
				ActiveStmt.UserAboutMe = EdgeBehavior[i];
				EdgeBehavior[i].MetaWraps2(LogDecorator, ActiveStmt);
			}
		}

		internal void IsDirty(JsonFormatter AlwaysZeroed, LeafFriendFcn StubIndices)
		{
			for (int i = 0; i < ImExplicit; i++) EdgeBehavior[i].NoColoringTest(AlwaysZeroed, StubIndices);
		}

		internal void NullLoggerTest(Ruleset DeltaMethod)
		{
			// Pairs entries by index with the other list, which must hold at least as many entries
			// as this one.
			for (int i = 0; i < ImExplicit; i++) EdgeBehavior[i].SendLocation(DeltaMethod[i]);
		}

		internal void ApplyOutsideRange(int RegimeCode, int CloSub, UnixUtils StompOldAppdb)
		{
			for (int i = ImExplicit - 1; i >= 0; i--)
			{
				// Skips the entries in the half-open range from RegimeCode to RegimeCode + CloSub.
				// For example, 2 and 3 leave indices 2 to 4 untouched.
				if (i < RegimeCode || i >= RegimeCode + CloSub)

				{
					EdgeBehavior[i].NormalIf2(StompOldAppdb);
				}
			}
		}

		internal int CreateSpecs(Guid MonitorIdx)
		{
			for (int i = 0; i < ImExplicit; i++)
			{
				if (EdgeBehavior[i].MaxFlushDelay == MonitorIdx) return i;
			}
			return -1;
		}

		internal void CreateRegex()
		{
			for (int i = 0; i < ImExplicit; i++) EdgeBehavior[i].DefaultResult.AssertNotNull();
		}
	}
}
