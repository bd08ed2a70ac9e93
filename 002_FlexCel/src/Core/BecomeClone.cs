using System;

using BindingFlags = System.Reflection.BindingFlags;

namespace FlexCel.Core
{
	internal sealed class BecomeClone: System.Attribute
	{
	#region Constructors
	
		/// <summary>
		/// Creates a new instance of this object.
		/// </summary>
		public BecomeClone()
		{
		}
		#endregion
		}
}
