/*
 * A list of InvalidFilter objects that forwards each call to every non-null element and can append
 * copies of its elements to another instance.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class SomeEndpoints<K, T> where K : TypeSchema where T : InvalidFilter<K>
	{
		private readonly List<T> Starting;

		internal SomeEndpoints()
		{
			Starting = new List<T>();
		}

		/// <summary>
		/// Returns the list itself, not a copy, so callers can change its contents.
		/// </summary>
		internal List<T> WindowSettings
        {
            get
            {
				return Starting;
            }
        }

		internal void Geographic(TXlsCellRange ControlPoints, int NameList, int SummaryEvents, YamlParseUtil Uppercase)
		{
			for (int i = 0; i < WindowSettings.Count; i++)
			{
				T val = WindowSettings[i];
				if(val != null)val.GetPdbFileName(ControlPoints, NameList, SummaryEvents, Uppercase);
			}
		}

		internal void CheckVersion(TXlsCellRange FastModInsert, int Information, int BookMeeting, YamlParseUtil ArchiveEvery)
		{
			for (int i = 0; i < WindowSettings.Count; i++)
			{
				T val = WindowSettings[i];
				if (val != null) val.SetFieldProps(FastModInsert, Information, BookMeeting, ArchiveEvery);
			}
		}

		internal void MergeApiFile(string Mapped1, string NormalizedUri)
		{
			for (int i = 0; i < WindowSettings.Count; i++)
			{
				T val = WindowSettings[i];
				if (val != null) val.PrintFloat(Mapped1, NormalizedUri);
			}
		}

		/// <summary>
		/// Appends to the target without clearing it. Null elements stay null in place, so the
		/// appended part keeps this list's positions, unlike RunCodeGen, which drops null children.
		/// </summary>
		internal virtual void MarkType(SomeEndpoints<K, T> JoinKeyword, YamlParseUtil SqlServer)
		{
			for (int i = 0; i < Starting.Count; i++)
			{
				JoinKeyword.Starting.Add(Starting[i] == null ? default(T) : (T)Starting[i].RunCodeGen(SqlServer));
			}
		}

		internal void TestNor(int EndCount, int GrocerySynonym, BsonElement SaveAll)
		{
			for (int i = 0; i < WindowSettings.Count; i++)
			{
				T val = WindowSettings[i];
				if (val != null) val.DummyEvent(EndCount, GrocerySynonym, SaveAll);
			}
		}

	}

}
