/*
 * Declares an abstract internal base class that adds no members of its own and only passes its
 * constructor arguments to MacNewLine.
 */
using System.Xml.Serialization;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Pdf
{
	#region ToolBox Widgets
	#region ToolBoxWidget
	internal abstract class ToolBoxWidget: MacNewLine
	{
		/// <summary>
		/// Protected, so only derived classes can construct it; CheckSum and AggregateId go
		/// unchanged to the base constructor.
		/// </summary>
		protected ToolBoxWidget(int CheckSum, TPdfToken AggregateId):
            base(CheckSum, AggregateId)
		{
		}
	}
	#endregion ToolBoxWidget
	#endregion ToolBox Widgets
}
