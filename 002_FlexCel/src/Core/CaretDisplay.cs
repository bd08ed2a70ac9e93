using System;

namespace FlexCel.Core

{
	/// <summary>
	/// Defines a property of an enum. If this property applies, the serializer will consider this first only
	/// property that applies. If none do, it will use the last one, so it is a good idea to have a default with
	/// no conditions last.
	/// The property name affects the way FlexCel will store the value of the enum. An empty string
	/// means "do not store, assume the default of the parent element".
	/// </summary>
	internal sealed class CaretDisplay : System.Attribute
	{
		private readonly int num;


		/// <summary>
		/// Just marks a set of enums as default.
		/// </summary>
		public CaretDisplay()
		{
			// With no argument the value is 1.
			num=1;
		}


        /// <summary>
        /// Defines a property of an Enum.
        /// </summary>
		public CaretDisplay(int aNum)
		{
			num=aNum;
		}

        /// <summary>
        /// Gets the property
        /// </summary>
		public int Methodk
		{
			get
			{
				return num;
			}
		}
	}
}
