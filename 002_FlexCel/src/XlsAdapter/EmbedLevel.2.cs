/*
 * A generic list of VenuePage items that tracks two flags: Mappers says the list is in comparer
 * order, and ThumbMaxSize says it has changed. Every add, insert, indexed set and removal sets
 * ThumbMaxSize. Only WriteLeb128 clears Mappers, and CreateCommands sets it after sorting.
 * OnScriptError, CheckTarget and ResetTimer pass their arguments to each item in index order.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class EmbedLevel<T> where T: VenuePage
	{
		protected List<T> LastReadCount;

		/// <summary>
		/// Comparer that CreateCommands passes to List.Sort; when it is null, Sort falls back to
		/// the default comparer for T.
		/// </summary>
		protected IComparer<T> Tolerance;
		/// <summary>
		/// True only after CreateCommands sorts; appending with WriteLeb128 sets it back to false.
		/// </summary>
		protected bool Mappers;

		/// <summary>
		/// Change marker set by every mutating method; nothing in this class resets it.
		/// </summary>
		protected bool ThumbMaxSize = false;

		internal EmbedLevel()
		{
			Mappers = false;
			LastReadCount = new List<T>();
		}

		internal void WriteLeb128(T ShouldReset)
		{
			LastReadCount.Add(ShouldReset);
			Mappers = false;
			ThumbMaxSize = true;
		}

		internal void GetDocuments(int CanShutdown, T IsMasterResult)
		{
			LastReadCount.Insert(CanShutdown, IsMasterResult);
			ThumbMaxSize = true;
		}

		protected void CreateMetaInfo(T NextChar, int CurrentIndent)
		{
			LastReadCount[CurrentIndent] = NextChar;
			ThumbMaxSize = true;
		}

		internal T this[int MethodToken]
		{
			get { return LastReadCount[MethodToken]; }
			// The setter goes through CreateMetaInfo, so indexed assignment also marks the list as
			// changed.
			set { CreateMetaInfo(value, MethodToken); }
		}

		internal int ScopeVariables
		{
			get {return LastReadCount.Count; }
		}

		internal void OnScriptError(FlexCel.Core.TXlsCellRange LineTerminator, int SubMissing, int ClientMode, HorzJoinRec CultureName, bool ErrorMessages)
		{
			for (int i = 0; i < ScopeVariables; i++)
			{
				this[i].IsDirty(LineTerminator, SubMissing, ClientMode, CultureName, ErrorMessages);
			}
		}

		internal void CheckTarget(FlexCel.Core.TXlsCellRange IsoDateLocal, int IdProperty, int Renderer, HorzJoinRec CalendarBase)
		{
			for (int i = 0; i < ScopeVariables; i++)
			{
				this[i].TryInsertData(IsoDateLocal, IdProperty, Renderer, CalendarBase);
			}
		}

		internal void ResetTimer(string RangeStop, string SpaRoom4)
		{
			for (int i = 0; i < ScopeVariables; i++)
			{
				this[i].UnZipCatalog(RangeStop, SpaRoom4);
			}
		}

		internal void CreateCommands()
		{
			LastReadCount.Sort(Tolerance);
			Mappers = true;
			ThumbMaxSize = true;
		}

		internal void ResetTitle(int LocationImage)
		{
			LastReadCount.RemoveAt(LocationImage);
			ThumbMaxSize = true;
		}

		/// <summary>
		/// Removing by value marks the list as changed when an item is removed, like removal by index.
		/// </summary>
		internal void GetTimeSpan(T CurrentHeader)
		{
			if (LastReadCount.Remove(CurrentHeader)) ThumbMaxSize = true;
		}



	}
}
