using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Only for pdf
	/// </summary>
	internal sealed class NullExpression : Dictionary<UInt32, Int32>
	{
		public NullExpression()
		{
		}
	}
}
