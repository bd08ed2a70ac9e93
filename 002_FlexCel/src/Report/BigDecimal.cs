/*
 * Builds in-memory lookup tables and answers key lookups from them. For each lookup definition,
 * DeleteTaskTest reads every row of a data state once, stores the key-field values as an array key
 * and the result field as the value, and files that table under the definition. Test2x0 then finds
 * a result by definition and key array, and AttackOnValue tells whether a definition's table was
 * already built. SectionSym compares key arrays by content, so a freshly built argument array can
 * match a stored key.
 */
using System.Data;
using System.Collections.Generic;
using FlexCel.Core;
using System.ComponentModel.Design;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Collections;

namespace FlexCel.Report
{
	internal class BigDecimal
	{
		/// <summary>
		/// One table per definition; each table maps key-field value arrays to the result-field
		/// value.
		/// </summary>
		private readonly Dictionary<TLookupFieldDefinition, Dictionary<object[], object>> Lookups = new Dictionary<TLookupFieldDefinition, Dictionary<object[], object>>();
		/// <summary>
		/// A single shared comparer, used by every table built here.
		/// </summary>
		private static readonly SectionSym Value = new SectionSym();

		#region Methods
		internal bool AttackOnValue(TLookupFieldDefinition Def)
		{
			return Lookups.ContainsKey(Def);
		}

		internal void DeleteTaskTest(VirtualDataTableState IsState, TLookupFieldDefinition IsDef)
		{
			// The content comparer lets keys match by value instead of by array reference.
			Dictionary<object[], object> Values = new Dictionary<object[], object>(Value);

			IsState.MoveFirst();
			// The loop ends only once Eof reports true, so InvokeCommand must move the state
			// forward on each pass.
			while (!IsState.Eof())
			{
				// One slot per key field, in KeyFields order; two key fields give a two-element
				// key.
				object[] pkValues = new object[IsDef.KeyFields.Length];
				for (int i = 0; i < pkValues.Length; i++)
				{
					pkValues[i] = IsState.GetValue(IsDef.KeyFields[i]);
				}

				// The indexer overwrites, so if two rows share a key the later row's result wins.
				Values[pkValues] = IsState.GetValue(IsDef.ResultField);

				IsState.InvokeCommand();
			}

			// Dictionary.Add throws if this definition already has a table; AttackOnValue lets
			// callers check first.
			Lookups.Add(IsDef, Values);
		}

		internal object Test2x0(TLookupFieldDefinition IsDef, object[] IsArgs)
		{
			// The indexer throws if no table was built for IsDef; a key with no match gives null
			// instead.
			if (Lookups[IsDef].TryGetValue(IsArgs, out object Ret)) return Ret;
			return null;
		}
		#endregion
	}

	/// <summary>
	/// Compares key arrays element by element, after each value goes through
	/// TExcelTypes.ConvertToAllowedObject.
	/// </summary>
	internal class SectionSym : IEqualityComparer<object[]>
	{
		#region IEqualityComparer<object[]> Members
		public bool Equals(object[] IsReadOnlyGroupHeader000, object[] IsReadOnlyGroupHeader001)
		{
			// The same reference, or both null, counts as equal.
			if (IsReadOnlyGroupHeader000 == IsReadOnlyGroupHeader001) return true;
			if (IsReadOnlyGroupHeader000 == null) return false;
			if (IsReadOnlyGroupHeader000.Length != IsReadOnlyGroupHeader001.Length) return false;

			for (int i = 0; i < IsReadOnlyGroupHeader000.Length; i++)
			{
				// Converted values are compared with object.Equals, so values that convert to
				// equal objects count as the same key.
				if (!Equals(TExcelTypes.ConvertToAllowedObject(IsReadOnlyGroupHeader000[i], true), TExcelTypes.ConvertToAllowedObject(IsReadOnlyGroupHeader001[i], true))) return false;
			}

			return true;
		}

		public int GetHashCode(object[] IsInitialData)
		{
			return CastType.VariadicArgs2(TExcelTypes.ConvertToAllowedObject(IsInitialData, true));
		}
		#endregion
	}
}
