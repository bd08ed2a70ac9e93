/*
 * Declares an internal enumeration of six named values used by the rendering code.
 */
using System.Xml.Serialization;
using System.Drawing.Drawing2D;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Render
{
	internal enum ColdObservable 
	{Namespace, Accepted,  OperatorType, SplitSeparator, UsFill, Allocation}
}
