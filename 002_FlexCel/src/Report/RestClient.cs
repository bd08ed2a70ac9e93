using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// Caches lookup values read from a data source, indexed by their key fields.
	/// </summary>
	internal class RestClient
	{

		private readonly Dictionary<TLookupFieldDefinition, Dictionary<object[], object>> Lookups = new Dictionary<TLookupFieldDefinition, Dictionary<object[], object>>();
		/// <summary>
		/// Object arrays compare by reference by default, so without this comparer a newly built
		/// key array would not find a stored entry.
		/// </summary>
		private static readonly Model11 KeyComparer = new Model11();

		internal bool BinaryFold(TLookupFieldDefinition Fld)
		{
			return Lookups.ContainsKey(Fld);
		}

		internal void ToDoubleWorks(VirtualDataTableState State, TLookupFieldDefinition Fld)
		{
			var d = new Dictionary<object[], object>(KeyComparer);
			State.MoveFirst();
			while (!State.Eof())
			{
				object[] o = new object[Fld.KeyFields.Length];
				for (int i = 0; i < o.Length; i++)
					o[i] = State.GetValue(Fld.KeyFields[i]);

				// When two rows share the same key, the later row's result overwrites the earlier
				// one.
				d[o] = State.GetValue(Fld.ResultField);
				State.CreateJson();
			}

			Lookups.Add(Fld, d);
		}

		internal object FromResultType(TLookupFieldDefinition Fld, object[] Val)
		{
			Dictionary<object[], object> dt = Lookups[Fld];

			object o;
			// A key that is not found returns null instead of throwing.
			if (dt.TryGetValue(Val, out o)) return o;
			return null;
		}


	}
}
