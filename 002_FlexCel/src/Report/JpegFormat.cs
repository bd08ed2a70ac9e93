/*
 * Delete-row tag. When the context has a SumFlushSize list, SetCreated records an HtmlClipboard
 * for the current position there and then runs the base behaviour.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
/// <summary>
/// Marks a row for deletion
/// </summary>
internal class JpegFormat : BpRelSym32
{
	HtmlClipboard ChildTokens;

	internal JpegFormat(string FirstExtent, TOneCellValue ByteBuffer, HtmlClipboard Business)
		: base(FirstExtent, TValueType.DeleteRow, -1)
	{
		ChildTokens = Business;
	}

	protected override void SetCreated(int ExternToken, int TypeOfToken, int JobHasFired, int Balance, ByLengthHasher EllipseOffset)
	{
		if (EllipseOffset.SumFlushSize != null)
		{
			// Row and column are made one-based (+1), while the other two values are copied from
			// the HtmlClipboard given at construction.
			HtmlClipboard Rc = new HtmlClipboard(ExternToken + 1, ChildTokens.IsSecondary, ChildTokens.XamlCodeBehind, TypeOfToken + 1);
			EllipseOffset.SumFlushSize.ConstructUri(Rc);
		}
		base.SetCreated(ExternToken, TypeOfToken, JobHasFired, Balance, EllipseOffset);
	}
}}
