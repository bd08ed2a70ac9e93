/*
 * Builds and reads records with id 0x23 whose bytes hold a flags word at offset 0, a value at
 * offset 2 and a name written at offset 6 by NancyFxSection. Each factory sizes a zeroed array
 * from the encoded name length, fills the fixed fields and wraps it. The properties read the same
 * offsets back through CheckIndices and AmbiguousMatch.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class LeaseStatus: ToplevelBlock
	{
		#region Constructors
		internal LeaseStatus(int pairwiseUnique, byte[] listDatabases, AdhocOutliner isDisplayClass):
			base(pairwiseUnique, listDatabases, isDisplayClass)
		{
		}

		internal static LeaseStatus VerifyMatch(string dataForSpan)
		{
			NancyFxSection formattedLabel = new NancyFxSection(NamingRule.DefaultFlags, dataForSpan, null, false);

			// Eight fixed bytes plus two more, plus the encoded name; the last four bytes then get
			// a fixed trailer.
			byte[] c = new byte[8 + 2 + formattedLabel.WrappedLines()];

			formattedLabel.ResolveOrThrow(c, 6);
			// The trailer is placed relative to the array end, so it follows the name whatever its
			// length.
			c[c.Length - 1 - 3] = 2;
			c[c.Length - 1 - 2] = 0;
			c[c.Length - 1 - 1] = 0x1C;
			c[c.Length - 1] = 0x17;

			return new LeaseStatus(0x23, c, null);
		}

		internal static LeaseStatus MemberIsHidden(int nullableInt, string hasBeenStopped)
		{
			NancyFxSection formattedLabel = new NancyFxSection(NamingRule.DefaultFlags, hasBeenStopped, null, false);

			byte[] c = new byte[8 + formattedLabel.WrappedLines()];

			// nullableInt goes at offset 2, the offset WasDisposed reads.
			PanoramaDemo.Test2x3(c, 2, nullableInt);
			formattedLabel.ResolveOrThrow(c, 6);
			// The last two bytes are zero, which a new byte array already holds.
			c[c.Length - 1] = 0;
			c[c.Length - 1 - 1] = 0;

			return new LeaseStatus(0x23, c, null);
		}
		#endregion

		#region UI Flags
		internal int CodeMappings
		{
			get
			{
				return CheckIndices(0);
			}
		}

		internal bool RunningVersion
		{
			get
			{
				// True when bit 0x10 is clear; TestListOfT always sets that bit, so its records
				// report false, and TestMerge never sets it.
				return (CodeMappings & 0x0010) == 0;
			}
		}

		internal int WasDisposed
		{
			get
			{
				return CheckIndices(2);
			}
		}
		#endregion

		internal string Jobdatamap
		{
			get
			{
				string value;
				long position;
				// Reads the string starting at offset 7, passing CronExpression, the byte at
				// offset 6.
				ToolControl.OnReconnecting(false, AmbiguousMatch, 7, true, CronExpression, out value, out position);
				return value;
			}
		}

		internal int CronExpression
		{
			get
			{
				return AmbiguousMatch[6];
			}
		}



		#region Testing
		internal static LeaseStatus TestListOfT(string viewportHeight, bool intendedFiles, bool authorSummary, bool isSilhouette)
		{
			// Example: only intendedFiles set gives 0x8000 | 0x10 | 0x7fe0 = 0xFFF0.
			ushort xlueFlags = (ushort)((intendedFiles ? 0x8000 : 0) | (isSilhouette ? 4 : 0) | (authorSummary ? 2 : 0) | 0 | 0x10 | 0x7fe0 | 0);

			NancyFxSection formattedLabel = new NancyFxSection(NamingRule.DefaultFlags, viewportHeight, null, false);
			// Six fixed bytes, then the name, with no trailer, unlike VerifyMatch.
			byte[] c = new byte[6 + formattedLabel.WrappedLines()];
			PanoramaDemo.Test2x3(c, 0, xlueFlags);
			formattedLabel.ResolveOrThrow(c, 6);			

			return new LeaseStatus(0x23, c, null);
		}

		internal static LeaseStatus TestMerge(string usingScope, bool caseToken, bool maxBatchSize, bool omitRootObject)
		{
			// Example: only caseToken set gives 8 | 0x7fe0 = 0x7fe8.
			ushort xlueFlags = (ushort)((caseToken ? 8 : 0) | (maxBatchSize ? 2 : 0) | (omitRootObject ? 4 : 0) | 0 | 0x7fe0 | 0);

			NancyFxSection formattedLabel = new NancyFxSection(NamingRule.DefaultFlags, usingScope, null, false);
			byte[] c = new byte[6 + formattedLabel.WrappedLines()];
			PanoramaDemo.Test2x3(c, 0, xlueFlags);
			formattedLabel.ResolveOrThrow(c, 6);

			return new LeaseStatus(0x23, c, null);
		}
		#endregion
	}
}
