/*
 * Groups small render helpers: a SendMailJob returning one rectangle scaled once at construction,
 * a struct of flags with jagged point arrays that reports whether any array holds a point, and a
 * class pairing a TraceConfig with an int.
 */
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	internal class TimedLock: SendMailJob
	{
		private readonly TUIRectangle ExpectedJson;

		public TimedLock(TUIRectangle AddDebugProt, double KnownInstanceFields)
		{
			// A factor of exactly 1 reuses the rectangle; otherwise only width and height scale,
			// so 10x4 at 1.5 becomes 15x6 with X and Y unchanged.
			if (KnownInstanceFields == 1) ExpectedJson = AddDebugProt;
			else ExpectedJson = new TUIRectangle(AddDebugProt.X, AddDebugProt.Y, AddDebugProt.Width * KnownInstanceFields, AddDebugProt.Height * KnownInstanceFields);
		}

		/// <summary>
		/// Ignores all arguments and returns the rectangle fixed at construction.
		/// </summary>
		public TUIRectangle Without(TXlsCellRange PublicSuiteScripts, TUIRectangle LazyResult, TClientAnchor LineSignature)
		{
			return ExpectedJson;
		}

		public void XmlOnly(int TestLevel, int RemainingDurability, BsonTypeMapper AnyChanges, CorTokenType ExplicitEntryPoint, ref TUIRectangle CSourcePath, ref TUIRectangle DocsFilter)
		{
		}
	}

	internal struct FileSystemFile
	{
		internal bool[] FunctionTypes;
		internal bool Option;
		internal bool PtSubject;
		internal TPointF[][] BreakTargets;

		internal FileSystemFile(bool ElementOrder, bool Mode)
		{
			Option = ElementOrder;
			PtSubject = Mode;
			BreakTargets = null;
			FunctionTypes = null;
		}

		internal bool HasFlag()
		{
			// True only when some inner array exists and holds a point; a null outer array, or
			// null and empty entries alone, give false.
			if (BreakTargets == null) return false;

			for(int i = 0; i < BreakTargets.Length; i++)
			{
				if (BreakTargets[i] != null && BreakTargets[i].Length > 0) return true;
			}

			return false;
		}


	}

	internal class LogHost
	{
		internal TraceConfig Lookup95;
		internal int AllPluginTypes;

		internal LogHost(TraceConfig BaseIterator, int OriginalPosition)
		{
			Lookup95 = BaseIterator;
			AllPluginTypes = OriginalPosition;
		}

	}

}
