using System;
using System.Collections.Generic;


namespace FlexCel.Core
{
    /// <summary>
    /// Orders a collection of TUIGradientStop by its position.
    /// </summary>
	internal class XmlDocLoader: IComparer<TUIGradientStop>
	{
		/// <summary>
		/// Sorts in ascending order of Position.
		/// </summary>
		public int Compare(TUIGradientStop Initializer, TUIGradientStop PrivateSetter)
		{
			return Initializer.Position.CompareTo(PrivateSetter.Position);
		}
		public XmlDocLoader(){}

		public static readonly XmlDocLoader Command1 = new XmlDocLoader();
	}
}
