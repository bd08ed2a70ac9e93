/*
 * Declares an internal enum of three members with implicit values 0, 1 and 2, so reordering them
 * changes their numbers.
 */
using System.Drawing.Drawing2D;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Render;



#pragma warning disable 1591
namespace FlexCel.Report
{
	#region FindResultWithComments
	internal enum CheckedExpr
    {
        CharSetNotSpec, PrivateField, ColumnDecProp1, 
    }
	#endregion


}
