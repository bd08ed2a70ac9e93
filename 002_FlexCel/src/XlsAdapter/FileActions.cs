/*
 * Holds an optional chart reference formula and a list of kept XML elements, and passes range,
 * sheet, rename and copy calls on to the formula whenever one is set. When no formula is set,
 * those calls do nothing and RecenterView returns false. GenTypedArg moves both fields into
 * another instance, and SplitName adds one kept element to the list.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class FileActions
	{
		internal TXlsxChartRefFormula i4b374617dd714d5a92368b5fb777c1da;
		public TKeptXmlElementList t90b924b828924844a754c118d9685d62;

		protected FileActions()
		{
		}

		internal abstract FileActions DetokenizeUrl();

		/// <summary>
		/// If this instance has no formula, the target keeps whatever formula it already had. The
		/// kept list is always replaced with the result of GetRootScope on this list.
		/// </summary>
		internal void GenTypedArg(FileActions target)
		{
			if (i4b374617dd714d5a92368b5fb777c1da != null) target.i4b374617dd714d5a92368b5fb777c1da = i4b374617dd714d5a92368b5fb777c1da.SetArguments();
			target.t90b924b828924844a754c118d9685d62 = TKeptXmlElementList.GetRootScope(t90b924b828924844a754c118d9685d62);
		}

		internal void SplitName(TKeptXmlElement encoder)
		{
			// The list is passed by ref, so ForProperty may replace the field itself, for example
			// when it is still null.
			TKeptXmlElementList.ForProperty(ref t90b924b828924844a754c118d9685d62, encoder);
		}

		internal void SetFlag(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
			if (i4b374617dd714d5a92368b5fb777c1da != null) i4b374617dd714d5a92368b5fb777c1da.NotQuery(range, rowCount, colCount, workflow);
		}

		internal void IsModule(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
			if (i4b374617dd714d5a92368b5fb777c1da != null) i4b374617dd714d5a92368b5fb777c1da.GetSpaces(range, rowCount, colCount, workflow);
		}

		internal void ToDescription(string oldName, string newName)
		{
			if (i4b374617dd714d5a92368b5fb777c1da != null) i4b374617dd714d5a92368b5fb777c1da.EndOfLine1(oldName, newName);
		}

		internal void IntValueBasic(TCopyContext workflow)
		{
			if (i4b374617dd714d5a92368b5fb777c1da != null) i4b374617dd714d5a92368b5fb777c1da.TrySettingId(workflow);
		}

		internal void AsyncStepInto()
		{
			if (i4b374617dd714d5a92368b5fb777c1da != null) i4b374617dd714d5a92368b5fb777c1da.AddEntryMethod();
		}

		internal void OnEmit(int sheetIndex, int sheetCount, TCopyContext workflow)
		{
			if (i4b374617dd714d5a92368b5fb777c1da != null) i4b374617dd714d5a92368b5fb777c1da.OnClosed(sheetIndex, sheetCount, workflow);
		}

		/// <summary>
		/// Short-circuits, so AddAwaiter is only called when a formula is present.
		/// </summary>
		internal bool RecenterView()
		{
			if (i4b374617dd714d5a92368b5fb777c1da != null && i4b374617dd714d5a92368b5fb777c1da.AddAwaiter()) return true;

			return false;
		}
	}
}
