/*
 * Int-keyed map of UpdateResult whose indexer returns null for a missing key; Dispose only
 * suppresses finalization and does not dispose the stored results.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region FireOpt
	internal class PortSetting : Dictionary<int, UpdateResult>, IDisposable
	{
		public UpdateResult this[int Code] 
		{
			get
			{
				UpdateResult aField;
				if (!TryGetValue(Code, out aField)) return null;
				return aField;
			}
			set
			{
				base[Code] = value;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}

		#endregion
	}
	#endregion
}
