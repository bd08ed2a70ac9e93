/*
 * Caches lookup tables. WhenPaused reads every row of a data source into a dictionary that maps
 * the key-field values to the result field, one dictionary per lookup definition. ProcessQueue
 * reports whether a definition is already loaded, and NotifyPaused returns the cached value or
 * null. Unbound only exposes the four values given to its constructor.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable 1591

namespace FlexCel.Report
{
#region Classes
	internal class Unbound
	{
		public Unbound(string ConstructorMap, string ContentToShow, string[] Levels, string[] Venues)
		{
			this.Tparams = ConstructorMap;
			this.CDataName = ContentToShow;
			this.OrderTotal = Levels;
			this.BodyExpression = Venues;
		}

		private string Tparams;
		private string CDataName;
		private string[] OrderTotal;
		private string[] BodyExpression;

		public string[] MaxRedirects
		{
			get{return OrderTotal;}
		}

		public string[] FunctionToken
		{
			get{return BodyExpression;}
		}

		public string CssRule
		{
			get{return Tparams;}
		}

		public string GetMethod
		{
			get{ return CDataName;}
		}
	}

	[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "As in java version.")]
	internal class FooCommand
	{
		/// <summary>
		/// Static comparer shared by all instances and handed to every table dictionary for its
		/// object[] keys.
		/// </summary>
		private static CaseInputModel TypedByRef = new CaseInputModel();
		private Dictionary<TLookupFieldDefinition, Dictionary<Object[], Object>> UserCallback = new Dictionary<TLookupFieldDefinition, Dictionary<object[], object>>();

		internal bool ProcessQueue(TLookupFieldDefinition Touched)
		{
			return UserCallback.ContainsKey(Touched);
		}

		internal void WhenPaused(VirtualDataTableState RequiredArity, TLookupFieldDefinition ComboBox)
		{
			Dictionary<Object[], Object> array = new Dictionary<object[], object>(TypedByRef);
			RequiredArity.MoveFirst();
			while(!RequiredArity.Eof())
			{
				Object[] keys = new Object[ComboBox.KeyFields.Length];
				for (int j = 0; j < keys.Length; j++)
				{
					keys[j] = RequiredArity.GetValue(ComboBox.KeyFields[j]);
				}
				// A later row with equal keys overwrites the earlier one, so the last row wins.
				array[keys] = RequiredArity.GetValue(ComboBox.ResultField);
				RequiredArity.FindBigWord1();
			}
			// Add throws if this definition was already loaded, so ProcessQueue should be checked
			// first.
			UserCallback.Add(ComboBox, array);
		}

		internal Object NotifyPaused(TLookupFieldDefinition SaveAll, Object[] TokenNotFound)
		{
			Object ret;
			// The indexer throws KeyNotFoundException if WhenPaused never loaded this definition.
			// Only a missing key array yields null.
			if (UserCallback[SaveAll].TryGetValue(TokenNotFound, out ret))
				return ret;
			else
				return null;
		}

	}
#endregion
}
#pragma warning restore 1591
