using FlexCel.Core;

using System.Runtime.CompilerServices;
using System.Xml.XPath;

namespace FlexCel.Render
{
	/// <summary>
	/// Identifies the LableInfo related with a data point, so it can be associated when rendering, selecting or hit testing.
	/// </summary>
	internal struct CastTask
	{
		internal TUIRectangle LabelRect;
		internal bool isEmpty;
		internal bool leaveOpen;

		public CastTask(TUIRectangle LabelRect, bool isOpen, bool leaveOpen)

		{
			this.LabelRect = LabelRect;
			this.isEmpty = isOpen;

			this.leaveOpen = leaveOpen;
		}

		/// <summary>
		/// Both flags start false.
		/// </summary>
		public CastTask(TUIRectangle labelRect):this(labelRect, false, false)
		{}
	}
}
