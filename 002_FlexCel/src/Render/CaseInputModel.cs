/*
 * Declares a three-member enum with default values zero, one and two.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Design;

using FlexCel.Report;

namespace FlexCel.Render
{
	#region  Enums
	internal enum CaseInputModel { Compatibles, Authentication, CorThread };
	#endregion
}
