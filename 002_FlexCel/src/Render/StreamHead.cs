/*
 * Holds a set of image rendering settings, with the colour starting as TUIColor.Empty; Clone
 * copies every field into a new instance.
 */
using System;

using FlexCel.Core;

namespace FlexCel.Render
{
	internal class StreamHead : ICloneable
	{
		#region Variables
		internal double IsLocked;
		internal TUISmoothingMode MethodSymbols;
		internal TUIInterpolationMode UserUpdated;
		internal bool Images;
		internal TImageNaming NoGrip;
		internal TUIColor Session;
		internal bool ThunkFields;

		internal StreamHead()
		{
            Session = TUIColor.Empty;
		}
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Any field added to the class must also be copied here, or clones silently get its
		/// default value.
		/// </summary>
		public object Clone()
		{
            return new StreamHead()
			{
				IsLocked = IsLocked,
				MethodSymbols = MethodSymbols,
				UserUpdated = UserUpdated,
				Images = Images,
				NoGrip = NoGrip,
				Session = Session,
				ThunkFields = ThunkFields
			};
		}

		#endregion
	}
}
