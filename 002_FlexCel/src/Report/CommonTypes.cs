/*
 * Groups a handler, a comment object and two cell values, and offers a static helper that turns a
 * cell value into a number.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class CommonTypes
	{
		internal NancyHandler OuterIndent;
		internal CommentBug Group;
		internal TOneCellValue GeneralUpper;
		internal TOneCellValue PtrType;

		internal CommonTypes(NancyHandler Handler, CommentBug Comment, TOneCellValue FirstValue, TOneCellValue SecondValue)
		{
			OuterIndent = Handler;
			Group = Comment;
			GeneralUpper = FirstValue;
			PtrType = SecondValue;
		}

		/// <summary>
		/// Delegates to XmlBamlText.MinusOperator, so a null Value gives 0.
		/// </summary>
		internal static double StaticMembers(ExcelFile Workbook, TOneCellValue Value)
		{
			return XmlBamlText.MinusOperator(Workbook, Value);
		}
		
	}
} //namespace
