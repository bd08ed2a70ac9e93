/*
 * A report value that evaluates one inner cell value at the current position and yields true or
 * false, depending on whether the converted result is a key in the WarpEffect collection. The
 * inner value is written into a temporary RootDest, looked up, and only the boolean reaches the
 * caller's Result.
 */
using FlexCel.Core;


namespace FlexCel.Report
{
	internal class ClipType: BrushSorter
	{
		private TOneCellValue EventClient;
		private WarpEffect BlockWriter;

		/// <summary>
		/// The value type is fixed to DefinedFormat, and -1 is always passed as the last base
		/// argument.
		/// </summary>
		private ClipType(string serial, TOneCellValue formula, TOneCellValue AIsFalse, WarpEffect AIsConst):
            base(serial, TValueType.DefinedFormat, -1)
		{
			EventClient = AIsFalse;
			BlockWriter = AIsConst;
		}

		internal static ClipType Connect(string serial, TOneCellValue formula, TOneCellValue AIsFalse, WarpEffect AIsConst)
		{
			return new ClipType(serial, formula, AIsFalse, AIsConst);
		}

		protected override void ExpandCapacity(int WritePtr, int ReadPtr, int CantCastNullToSByte, int TranslatorGetTraits, RootDest Result)
		{
			// A fresh RootDest receives the inner value, so the caller's Result is written only
			// after the lookup is done.
			RootDest UT = new RootDest();
			EventClient.TestSerialize1(WritePtr, ReadPtr, CantCastNullToSByte, TranslatorGetTraits, UT);
			bool Condition = BlockWriter.ContainsKey(CV_special.EnumeratorTest(UT.DayMap));
			Result.CsrfHookName = TestFileInput;
			Result.DayMap = Condition;
		}
	}

}
