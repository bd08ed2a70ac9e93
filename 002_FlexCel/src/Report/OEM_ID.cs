/*
 * Holds a DataView together with a current row view and a stored array of values, and tells
 * whether a given array matches the stored one element by element. Dispose releases the view.
 */
using System;

namespace FlexCel.Report
{
	internal class OEM_ID : IDisposable
	{
		#region Methods
		internal OEM_ID(System.Data.DataView view)
		{
			Trigger = view;
		}

		internal bool RotateImage(object[] values)
		{

			// There is no match while no values are stored, when the caller passes null, or when
			// the two arrays differ in length. Two empty arrays do match.
			if (ForceLogLevel == null)
				return false;
			if ((values == null) || (ForceLogLevel.Length != values.Length))
				return false;
			for (int i = 0; i < ForceLogLevel.Length; i++)
			{
				if (ForceLogLevel[i] == null)
				{
					if (values[i] != null)
						return false;
				}
				else
				{
					// This uses the stored element's Equals, so the types must agree: a boxed int
					// 1 does not equal a boxed long 1.
					if (!ForceLogLevel[i].Equals(values[i]))
						return false;
				}
			}
				
			return true;
		}

		#endregion

		#region Fields
		internal System.Data.DataView Trigger;
		internal System.Data.DataRowView Grocery;
		internal object[] ForceLogLevel;
	
		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// The field is cleared after disposal, so a second Dispose call does nothing. Grocery
			// and ForceLogLevel are left as they are.
			if (Trigger != null) Trigger.Dispose();
			Trigger = null;
			GC.SuppressFinalize(this);
		}

		#endregion

	}
}
