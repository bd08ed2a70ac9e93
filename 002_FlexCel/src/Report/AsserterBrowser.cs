/*
 * Reads each row of a data table into a dictionary that maps key-field values to a result-field
 * value, then answers lookups from it. LookupValues keeps one dictionary per lookup definition.
 * BuildUri checks whether a definition is already loaded, Present loads it, and SetSlaveOk reads
 * from it, so Present must run for a definition before SetSlaveOk. Keys are matched with
 * EmitContext, which compares converted cell values instead of array references.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class Input1
	{
		#region Privates
		private readonly Dictionary<TLookupFieldDefinition, Dictionary<object[], object>> LookupValues = new Dictionary<TLookupFieldDefinition, Dictionary<object[], object>>();
	
		private static readonly EmitContext KeyComparer = new EmitContext();

		#endregion

		internal bool BuildUri(TLookupFieldDefinition definition)
		{
			return LookupValues.ContainsKey(definition);
		}

		internal void Present(VirtualDataTableState table, TLookupFieldDefinition definition)
		{
			var values = new Dictionary<object[], object>(KeyComparer);
			table.MoveFirst();
			while (!table.Eof())
			{
				// A new array is built for each row because the array itself is stored as the
				// dictionary key.
				object[] key = new object[definition.KeyFields.Length];

				for (int i = 0; i < key.Length; i++)
				{
					key[i] = table.GetValue(definition.KeyFields[i]);
				}

				// If a later row has an equal key, its result overwrites the earlier one.
				values[key] = table.GetValue(definition.ResultField);
				// The loop ends only when Eof turns true, and this call is the only step inside
				// the loop that can change the row.
				table.SaveToMemento();
			}

			// Add throws if this definition was already loaded, so callers check BuildUri first.
			LookupValues.Add(definition, values);
		}

		internal object SetSlaveOk(TLookupFieldDefinition definition, object[] keys)
		{
			object Result;
			// The indexer throws KeyNotFoundException if Present never ran for this definition.
			var values = LookupValues[definition];
			if (values.TryGetValue(keys, out Result))
				return Result;

			// A missing key and a stored null result both come back as null.
			return null;
		}
	}

	internal class EmitContext : IEqualityComparer<object[]>
	{
		public bool Equals(object[] x, object[] y)
		{
			if (object.ReferenceEquals(x, y)) return true;

			if (x == null) return false;
			if (x.Length != y.Length) return false;

			for (int i = 0; i < x.Length; i++)
			{
				// Both elements go through ConvertToAllowedObject, so raw values of different
				// types can match when they convert to equal objects.
				var valueX = FlexCel.Core.TExcelTypes.ConvertToAllowedObject(x[i], true);
				var valueY = FlexCel.Core.TExcelTypes.ConvertToAllowedObject(y[i], true);

				if (!object.Equals(valueX, valueY)) return false;
			}
			return true;
		}

		public int GetHashCode(object[] keys)
		{
			return FlexCel.Core.HashCombiner.ValidateFloat(new object[] {FlexCel.Core.TExcelTypes.ConvertToAllowedObject(keys, true)});
		}
	}
}
