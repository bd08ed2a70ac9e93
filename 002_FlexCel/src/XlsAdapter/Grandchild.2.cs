/*
 * Wraps a list of shapes of type T with two flags: Brightness records that the list was sorted,
 * and Cancel records that it changed. Every mutation sets Cancel. GenerateDigest also clears
 * Brightness, and AsHtml sets it after sorting with EventPtr. The rest of the methods pass range
 * and rename notifications to each item in index order.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Grandchild <T> where T: SparkleShare
	{
		protected List<T> StatsPeriod;
		protected IComparer<T> EventPtr;

		protected bool Brightness;

		#region Tracing
        protected bool Cancel;
		#endregion

		internal Grandchild()
		{
			Brightness = false;
			StatsPeriod = new List<T>();
		}

		internal void GenerateDigest(T SelectColumns)
		{
			StatsPeriod.Add(SelectColumns);
			
			Brightness = false;
			Cancel = true;
		}

		/// <summary>
		/// Insert and replace leave Brightness as it was, unlike GenerateDigest.
		/// </summary>
		internal void FakeContacts(int ByStream, T EncodedName)
		{
			StatsPeriod.Insert(ByStream, EncodedName);
			Cancel = true;
		}

		protected void Rotl32(T CurrentPage, int IListProperty)
		{
			StatsPeriod[IListProperty] = CurrentPage; 
			Cancel = true;
		}

		internal T this[int AssemblyId] 
		{
			get 
			{
				return StatsPeriod[AssemblyId];
			}
			set 
			{
				Rotl32(value, AssemblyId);
			}
		}

		internal int Integer
		{
			get
			{
				return StatsPeriod.Count;
			}
		}

        internal void GetIsComplete(TXlsCellRange ImageLoader, int DoubleN, int CommitStampEnd, ClientMap Probability, bool EffectData)
		{
			for (var i = 0; i < Integer; i++)
			{
                this[i].PagingStep(ImageLoader, DoubleN, CommitStampEnd, Probability, EffectData);
			}
		}

        internal void DeleteText(TXlsCellRange IsInDesignTool, int Concierge, int BlogDate, ClientMap LoginLinkText)
		{
			for (var i = 0; i < Integer; i++)
			{
                this[i].LastOrDefault(IsInDesignTool, Concierge, BlogDate, LoginLinkText);
            }
		}

		internal void TryPutRecord(string Conneg, string Favorited)
		{
			for (var i = 0; i < Integer; i++)
			{
				this[i].NoGrouping(Conneg, Favorited);
			}
		}

		internal void AsHtml()
		{
			// EventPtr is not assigned in this class; when it is null, List.Sort uses the default
			// comparer for T.
			StatsPeriod.Sort(EventPtr);

			Brightness = true;
			Cancel = true;
		}

		internal void GetContainer(int HttpOnly)
		{
			StatsPeriod.RemoveAt(HttpOnly);
			Cancel = true;
		}

		internal void AsComplete(T SupportedTypes)
		{
			// Removes by equality and, like the other changes, sets the changed flag.
			if (StatsPeriod.Remove(SupportedTypes)) Cancel = true;
		}
	}
}
