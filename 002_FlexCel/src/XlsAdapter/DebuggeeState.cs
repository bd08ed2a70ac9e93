/*
 * Keeps an ordered list of ParameterBase records, which can be binary-searched once sorted.
 * Overwriting a non-null entry or removing a record calls RestoreAsync on the old record.
 * FillPolygonal calls RestoreAsync on every non-null entry. AddOnce, InternalUpdate and UpdateUser
 * walk the list to forward calls, sum results, or append converted copies of another instance's
 * records.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class DebuggeeState
	{
		protected List<ParameterBase> StateMap;
		protected bool sorted;
	
		internal DebuggeeState()
		{
			sorted = false;
			StateMap = new List<ParameterBase>();
		}

		internal void FillPolygonal()
		{
            for (int i = 0; i < CommitFirst; i++)
            {
				if (this[i] != null) this[i].RestoreAsync();
			}
		}

		internal void JoinKeywordFor(ParameterBase record)
		{
			StateMap.Add(record);
			sorted = false;
		}

		internal void RemoveDotSlash(int index, ParameterBase record)
		{
			StateMap.Insert(index, record);
		}

		protected void ParseMember(ParameterBase value, int index)
		{
			if (StateMap[index] != null) StateMap[index].RestoreAsync();
			StateMap[index] = value;
			sorted = false;
		}

		internal ParameterBase this[int index]
		{
			get
			{
				// A negative index reads the first entry instead of throwing. The setter has no
				// such clamp.
				if (index < 0) index = 0;
				return StateMap[index];
			}
			set
			{
				ParseMember(value, index);
            }
		}

		internal void ToNumber(int item1, int item2)
		{
			ParameterBase tmp = StateMap[item1];
			StateMap[item1] = StateMap[item2];
			StateMap[item2] = tmp;
			sorted = false;
		}

		internal int CommitFirst { get { return StateMap.Count; } }

		internal void TypeListEquals()
		{
			// Uses the default comparer of ParameterBase. List.Sort throws
			// InvalidOperationException when no default comparison exists.
			StateMap.Sort();
			sorted = true;
		}

        internal bool Absolute(ParameterBase record, ref int index)
        {
            if (!sorted) TypeListEquals();
			// Example: with records ordered a, c and a search for b, BinarySearch returns ~1, that
			// is -2. So found is false and index becomes 1, the slot that keeps the order.
			index = StateMap.BinarySearch(0, StateMap.Count, record, null);
			bool found = index >= 0;
			if (index < 0) index = ~index;
			return found;
		}

		internal void AddOnce(VBDemo transformGuidsCalc, TcpServiceType forceTransforms, HelloJob processor)
		{
			for (int i = 0; i < CommitFirst; i++)
			{
				if (StateMap[i] != null) StateMap[i].PutBlockList(transformGuidsCalc, forceTransforms, processor);
			}
		}

		internal void UpdateUser(int oldSheet, int oldOtherSheet, DebuggeeState source, MapReader destMap, RuntimeVersion idMapping, Birthdate externDescription)
		{
            if (source == null) return;
            // When the source shares this very list, RemapMany is called with ErrInternal before
            // any entry is appended.
            if (source.StateMap == StateMap) TiltBehavior.RemapMany(XlsErr.ErrInternal);
			for (int i = 0; i < source.CommitFirst; i++) 
			{
				JoinKeywordFor(ParameterBase.ParentChain(source[i], oldSheet, oldOtherSheet, destMap, idMapping, externDescription));
			}
		}

		internal long InternalUpdate()
		{
			long Ret = 0;
            for (int i = 0; i < CommitFirst; i++) 
			{
				// Null entries are skipped, as in the other loops.
				if (StateMap[i] != null) Ret += StateMap[i].SetCultureInfo();
			}
			return Ret;
		}

		internal void SetupContent(int snippetVersion)
		{
			ParameterBase ret = StateMap[snippetVersion];
			StateMap.RemoveAt(snippetVersion);
			ret.RestoreAsync();
		}

		internal void DrawPolygonal(ParameterBase record)
		{
			StateMap.Remove(record);
			// RestoreAsync runs whether or not Remove found the record, since its result is not
			// checked.
			record.RestoreAsync();
		}

		internal int GetUserString(ParameterBase record)
		{
			return StateMap.IndexOf(record);
		}

	}
}
