/*
 * Caches lookup tables built from report data so that each lookup definition is scanned only once.
 * AddBorder reads every row of a data state into a dictionary from key-field values to the
 * result-field value. UseAlias then answers lookups from that dictionary. BuildFrom tells whether
 * a definition is already cached, and should be checked before AddBorder, because adding the same
 * definition twice throws. Keys are compared with TObjectArrayComparer, which compares the arrays
 * element by element after converting each value with TExcelTypes.ConvertToAllowedObject.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class TObjectArrayComparer : IEqualityComparer<object[]>
	{
		#region IEqualityComparer<object[]> Members

		public bool Equals(object[] x, object[] y)
		{
			if (x == y) return true;

			if (x == null) return false;
			if (x.Length != y.Length) return false;

			for (int i = 0; i < x.Length; i++)
			{
				// Each element is converted before comparing, so values of different runtime types
				// that convert to the same allowed object count as equal. This call resolves to
				// the static object.Equals.
				if (!Equals(TExcelTypes.ConvertToAllowedObject(x[i], true), TExcelTypes.ConvertToAllowedObject(y[i], true)))
				{
					return false;
				}
			}
			return true;
		}

		public int GetHashCode(object[] obj)
		{
			// The hash is taken from the converted array as a whole, passed to
			// Executor.TestMapField.
			return Executor.TestMapField(new object[] {TExcelTypes.ConvertToAllowedObject(obj, true)});
		}

		#endregion
	}

	internal class EmptyExpr
	{
		private readonly Dictionary<TLookupFieldDefinition, Dictionary<object[], object>> Lookups = new Dictionary<TLookupFieldDefinition, Dictionary<object[], object>>();
		private static readonly TObjectArrayComparer KeyComparer = new TObjectArrayComparer();

		internal bool BuildFrom(TLookupFieldDefinition lookupDefinition)
		{
			return Lookups.ContainsKey(lookupDefinition);
		}

		internal void AddBorder(VirtualDataTableState data, TLookupFieldDefinition lookupDefinition)
		{
			var newDict = new Dictionary<object[], object>(KeyComparer);
			data.MoveFirst();
			while (!data.Eof())
			{
				var vals = new object[lookupDefinition.KeyFields.Length];
				for (int i = 0; i < vals.Length; i++)
				{
					vals[i] = data.GetValue(lookupDefinition.KeyFields[i]);
				}
				// If two rows have the same key, the later row's result overwrites the earlier
				// one.
				newDict[vals] = data.GetValue(lookupDefinition.ResultField);
				// ChannelGetter is the only call in the loop that moves the state, so the loop
				// ends only once it brings Eof to true.
				data.ChannelGetter();
			}
			Lookups.Add(lookupDefinition, newDict);
		}

		internal object UseAlias(TLookupFieldDefinition lookupDefinition, object[] keys)
		{
			object ret;
			// A key that is not found gives null. A definition that was never added throws instead
			// of returning null.
			return Lookups[lookupDefinition].TryGetValue(keys, out ret) ? ret : null;
		}

	
	}
}
