/*
 * Holds a DataView along with a row view and a cached key array. NestedLambda2 reports whether a
 * given array matches the cached keys, and Dispose releases the view.
 */
using System;
using System.Data;

namespace FlexCel.Report {
	internal class SparkleDelay: IDisposable
	{
		internal DataView InString;
		internal DataRowView ByteArray;
		internal object[] DefaultEnv;
		internal SparkleDelay(DataView RootElement)
		{
			InString = RootElement;
		}

		internal bool NestedLambda2(object[] MyProperty)
		{
			if (DefaultEnv == null) return false;

			if (MyProperty == null || DefaultEnv.Length != MyProperty.Length)
				return false;

			// A null entry matches only null, and other entries use Equals. So {1, null} matches
			// {1, null} but not {1, 0}.
			for (int i = 0; i < DefaultEnv.Length; i++)
			{
				if (DefaultEnv[i] == null)
				{
					if (MyProperty[i] != null) return false;
				}
				else if (!DefaultEnv[i].Equals(MyProperty[i])) return false;
			}
			return true;
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (InString != null) InString.Dispose();
			InString = null;
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
