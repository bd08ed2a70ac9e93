/*
 * Keeps an ordered list of SC_ACTION_TYPE items and passes each call on to every item in turn.
 * Null slots are allowed: the forwarding loops skip them, and copying keeps them as nulls so
 * positions stay aligned between source and copy.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class BrowserFixture<K, T> where K: TableItem where T: SC_ACTION_TYPE<K>
	{
		#region Variables
		private List<T> ActualMailSent;
		#endregion

		#region Public Methods
		internal BrowserFixture()
		{
			ActualMailSent = new List<T>();
		}
		internal List<T> IsForwarder
		{
			get
			{
				return ActualMailSent;
			}
		}

		internal void RebuildCache(TXlsCellRange ModuleCompiled, int ImageSize, int OnOverflow, Employee ItemConverter)
		{
			for (int i = 0; i < IsForwarder.Count; i++)
			{
			    T Entry = IsForwarder[i];
				if (Entry != null) Entry.AddOrOverwrite(ModuleCompiled, ImageSize, OnOverflow, ItemConverter);
			}
		}

		internal void TestDateTime(TXlsCellRange BearerToken, int SchemaProvider, int MatchCaseText, Employee Mapped1)
		{
			for (int i = 0; i < IsForwarder.Count; i++)
			{
			    T Entry = IsForwarder[i];
				if (Entry != null) Entry.PutExpires(BearerToken, SchemaProvider, MatchCaseText, Mapped1);
			}
		}

		/// <summary>
		/// Appends deep copies to the target's existing list without clearing it first, so on a
		/// non-empty target the old entries stay ahead of the new ones.
		/// </summary>
		internal virtual void PrepareCommand(BrowserFixture<K, T> CounterHelp, Employee IsPartialPart)
		{
			for (int i = 0; i < ActualMailSent.Count; i++)
			{
				T Entry = ActualMailSent[i];
				CounterHelp.ActualMailSent.Add(Entry == null ? default(T) : (T)Entry.ReadMethodBody(IsPartialPart));
			}
		}

		internal void TestVarType(int IsDisplayClass, int LogsDir, ExitProcessor ParentControl)
		{
			for (int i = 0; i < IsForwarder.Count; i++)
			{
			    T Entry = IsForwarder[i];
				if (Entry != null) Entry.GetDbProvider(IsDisplayClass, LogsDir, ParentControl);
			}
		}
		#endregion
	}

}
