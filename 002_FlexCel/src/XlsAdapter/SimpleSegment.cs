/*
 * Keeps a list of items sorted by start, each covering the inclusive index span
 * JsonType..ObjectCache within 0..Types, and edits it as a sparse map. IsUsingLine binary-searches
 * for the span that covers an index. CreatePoints inserts a span, splitting or trimming the spans
 * it overlaps and merging neighbours when TryMoveNext returns true. Clearing, deleting, inserting
 * and rewriting a range all cut spans through OnGetCompleted, which also adjusts the caller's
 * position.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;



namespace FlexCel.XlsAdapter
{
	internal class SimpleSegment<T> where T:MapObservable, new()
	{
		private readonly List<T> OnKeywordRole;
		private readonly int Types;

		public SimpleSegment(int IsHoisted)
		{
			this.Types = IsHoisted;
			this.OnKeywordRole = new List<T>();
		}

		/// <summary>
		/// Binary search on JsonType that returns the index of a span starting at FooBar, else
		/// -(insertion point + 1); starts 2, 8, 15 with key 10 return -3.
		/// </summary>
		private int ToInt32LE(int FooBar)
		{
			int min = 0;
			int max = this.OnKeywordRole.Count - 1;

			while (min <= max)
			{
				int mid = ((min + max) / 2);
				int cmp = this.OnKeywordRole[mid].JsonType;

				if (cmp < FooBar)
				{
					min = mid + 1;
				}
				else if (cmp > FooBar)
				{
					max = mid - 1;
				}
				else
				{
					return mid; // key found
				}
			}
			return -(min + 1);  // key not found.
		}

		/// <summary>
		/// On a miss, Sharing becomes the index before the insertion point (possibly -1), and that
		/// span is returned only if it still reaches IndexCount; out-of-range indexes give null.
		/// </summary>
		internal T IsUsingLine(int IndexCount, out int Sharing)
		{
			Sharing = 0;

			if (IndexCount < 0 || IndexCount > Types) return null;

			Sharing = ToInt32LE(IndexCount);
			if (Sharing >= 0)
			{
				return OnKeywordRole[Sharing];
			}
			else
			{
				Sharing = ~Sharing - 1; //The element just before it

				if (Sharing >= 0 && Sharing < OnKeywordRole.Count && OnKeywordRole[Sharing].JsonType <= IndexCount && OnKeywordRole[Sharing].ObjectCache >= IndexCount)
				{
					return OnKeywordRole[Sharing];
				}

				return null; //No element overlaps
			}
		}

		internal void CreatePoints(T PrimaryColor)
		{
			if (PrimaryColor.JsonType < 0) PrimaryColor.JsonType = 0;
			if (PrimaryColor.ObjectCache > Types) PrimaryColor.ObjectCache = Types;


			int i;
			T ob = IsUsingLine(PrimaryColor.JsonType, out i);
			// A covering span ends at or after JsonType, so this only takes a preceding span that
			// ends just before the new one and that TryMoveNext accepts.
			if (i >= 0 && OnKeywordRole[i].ObjectCache == PrimaryColor.JsonType - 1 && OnKeywordRole[i].TryMoveNext(PrimaryColor))
			{
				ob = OnKeywordRole[i];
			}
			if (i >= 1 && OnKeywordRole[i-1].ObjectCache == PrimaryColor.JsonType - 1 && OnKeywordRole[i-1].TryMoveNext(PrimaryColor))
			{
				i--;
				ob = OnKeywordRole[i];
			}

			// Otherwise the covering span is cut around the new range and the new span goes right
			// after it.
			if (PrimaryColor.TryMoveNext(ob))
			{
				ob.ObjectCache = Math.Max(ob.ObjectCache, PrimaryColor.ObjectCache);
				PrimaryColor = ob;
			}
			else
			{
				if (ob != null) OnGetCompleted(ob, ref i, PrimaryColor.JsonType, PrimaryColor.ObjectCache);
				i++;
				OnKeywordRole.Insert(i, PrimaryColor);
			}

			// For later spans, drop those that end inside the new end, stop past a gap, merge an
			// adjacent one that TryMoveNext accepts, or trim an overlapping one to start after the
			// end.
			int j = i + 1;
			while (j < OnKeywordRole.Count)
			{
				if (OnKeywordRole[j].ObjectCache <= PrimaryColor.ObjectCache)
				{
					OnKeywordRole.RemoveAt(j);
				}
				else
				{
					if (OnKeywordRole[j].JsonType > PrimaryColor.ObjectCache + 1)
					{
						break;
					}

					if (OnKeywordRole[j].TryMoveNext(PrimaryColor))
					{
						PrimaryColor.ObjectCache = OnKeywordRole[j].ObjectCache;
						OnKeywordRole.RemoveAt(j);
						break;
					}
					else
					{
						OnKeywordRole[j].JsonType = PrimaryColor.ObjectCache + 1;
						if (OnKeywordRole[j].ObjectCache >= OnKeywordRole[j].JsonType)
						{
							break;
						}
						OnKeywordRole.RemoveAt(j);
						break;
					}
				}
			}


		}

		internal T LeaseIdHeader(int YieldToken)
		{
			int i;
			return IsUsingLine(YieldToken, out i);
		}

		internal T ParameterTest(int ClassOrder)
		{
			return OnKeywordRole[ClassOrder];
		}

		internal void AsDecimal()
		{
			OnKeywordRole.Clear();
		}

		/// <summary>
		/// Deletes CurrentTokens indexes from SubCategory: SubCategory 5 with CurrentTokens 2 gives
		/// lastCol 6, and a later span 8..12 becomes 6..10.
		/// </summary>
		internal void RemoveBuffer2(int SubCategory, int CurrentTokens)
		{
			int lastCol = SubCategory + CurrentTokens - 1;
			int i;
			T ob = IsUsingLine(SubCategory, out i);
			if (ob != null)
			{
				OnGetCompleted(ob, ref i, SubCategory, lastCol);
			}

			int del = 0;
			for (int j = i + 1; j < OnKeywordRole.Count; j++)
			{
				if (OnKeywordRole[j].ObjectCache <= lastCol)
				{
					del++;
				}
				else
				{
					// Ends at Types-1 or beyond stay put, and starts are clamped so none move
					// before SubCategory.
					if (OnKeywordRole[j].JsonType <= Types) OnKeywordRole[j].JsonType -= CurrentTokens;
					if (OnKeywordRole[j].JsonType < SubCategory) OnKeywordRole[j].JsonType = SubCategory;
					if (OnKeywordRole[j].ObjectCache < Types- 1) OnKeywordRole[j].ObjectCache -= CurrentTokens;
				}
			}
			if (del > 0) OnKeywordRole.RemoveRange(i + 1, del);

			if (i >= 0 && i + 1 < OnKeywordRole.Count && OnKeywordRole[i].ObjectCache + 1 == OnKeywordRole[i + 1].JsonType)
			{
				if (OnKeywordRole[i].TryMoveNext(OnKeywordRole[i + 1]))
				{
					OnKeywordRole[i].ObjectCache = OnKeywordRole[i + 1].ObjectCache;
					OnKeywordRole.RemoveAt(i + 1);
				}
			}
		}

		/// <summary>
		/// Opens Values3 indexes at IndexFilePath: span 2..10 with 3 inserted at 5 is split into
		/// 2..4 and a piece shifted to start at 8, and later spans shift by Values3.
		/// </summary>
		internal void TestSize(int IndexFilePath, int Values3)
		{
			int i;
			T ob = IsUsingLine(IndexFilePath, out i);
			if (ob != null)
			{
				if (ob.JsonType < IndexFilePath)
				{
					T newO = (T)ob.CreateNullable();
					newO.JsonType = IndexFilePath;
					OnKeywordRole.Insert(i+1, newO);
					ob.ObjectCache = IndexFilePath - 1;
				}
				else
				{
					i--;
				}
			}
			for(int j = OnKeywordRole.Count - 1; j > i; j--)
			{
				OnKeywordRole[j].JsonType += Values3;
				OnKeywordRole[j].ObjectCache += Values3;
			}
			
		}

		internal int AllowsAmount
		{
			get
			{
				return OnKeywordRole.Count;
			}
		}

		internal void GetAction(SimpleSegment<T> HasSymbols)
		{
			for (int i = 0; i < HasSymbols.AllowsAmount; i++)
			{
				OnKeywordRole.Add((T)HasSymbols.ParameterTest(i).CreateNullable());
			}
		}

		/// <summary>
		/// Rewrites TypeLoadHelper..DataTypeId piece by piece: gaps get InReceive items and
		/// existing spans get clipped copies; each non-null piece goes through TabIndex and then
		/// CreatePoints.
		/// </summary>
		internal void BuildKey(int TypeLoadHelper, int DataTypeId, Action<T> TabIndex, Func<int, int, T> InReceive)
		{
			int i;
			T ob = IsUsingLine(TypeLoadHelper, out i);

			int j = TypeLoadHelper;
			while (j <= DataTypeId)
			{
				int max;
				T newO;

				if (ob == null)
				{
					if (i + 1 < AllowsAmount)
					{
						max = Math.Min(OnKeywordRole[i + 1].JsonType - 1, DataTypeId);
					}
					else
					{
						max = DataTypeId;
					}
					newO = InReceive(j, max);
				}
				else
				{
					max = Math.Min(ob.ObjectCache, DataTypeId);

					newO = (T)ob.CreateNullable();
					newO.JsonType = j;
					newO.ObjectCache = max;
				}

				if (newO != null)
				{
					TabIndex(newO);

					CreatePoints(newO);

					// CreatePoints may merge or remove spans, so re-find the span at or before j.
					if (i >= OnKeywordRole.Count) i = OnKeywordRole.Count - 1;
					while (i > 0 && OnKeywordRole[i].JsonType > j)
					{
						i--;
					} 
					while (i + 1 < OnKeywordRole.Count && OnKeywordRole[i + 1].JsonType <= j)
					{
						i++;
					}
				}

				j = max + 1;
				if (i + 1 < OnKeywordRole.Count && j >= OnKeywordRole[i + 1].JsonType)
				{
					i++;
					ob = OnKeywordRole[i];
				}
				else
				{
					ob = null;
				}
			}
		}

		/// <summary>
		/// Clears ReadMore..IsPartialOnly and moves the start of the next span past IsPartialOnly.
		/// </summary>
		internal void IsTestMethod(int ReadMore, int IsPartialOnly)
		{
			int i;
			T ob = IsUsingLine(ReadMore, out i);
			if (ob != null)
			{
				OnGetCompleted(ob, ref i, ReadMore, IsPartialOnly);
			}

			i++;
			int del = 0;
			for (int j = i; j < OnKeywordRole.Count; j++)
			{
				if (OnKeywordRole[j].ObjectCache > IsPartialOnly)
				{
					break;
				}
				del++;
			}
			if (del > 0) OnKeywordRole.RemoveRange(i, del);
			if (i >= OnKeywordRole.Count) return;

			ob = OnKeywordRole[i];
			if (ob.JsonType < IsPartialOnly + 1) ob.JsonType = IsPartialOnly + 1;

		}

		/// <summary>
		/// Cuts OAuthConsumers..Schedules out of one span: 2..10 cut 4..6 becomes 2..3 plus a new
		/// piece starting at 7 placed after it. A span that starts inside the range is trimmed or
		/// removed, and NextMarker drops by one so that NextMarker+1 still comes before what
		/// follows.
		/// </summary>
		private void OnGetCompleted(T ArchiveEvery, ref int NextMarker, int OAuthConsumers, int Schedules)
		{
			if (ArchiveEvery.JsonType < OAuthConsumers)
			{
				if (ArchiveEvery.ObjectCache > Schedules)
				{
					T a = (T)ArchiveEvery.CreateNullable();
					a.JsonType = Schedules + 1;
					OnKeywordRole.Insert(NextMarker + 1, a);
				}
				ArchiveEvery.ObjectCache = OAuthConsumers - 1;
			}
			else
			{
				if (ArchiveEvery.ObjectCache > Schedules)
				{
					ArchiveEvery.JsonType = Schedules + 1;
				}
				else
				{
					OnKeywordRole.RemoveAt(NextMarker);
				}
				NextMarker--;
			}

		}

		/// <summary>
		/// Moves index RedirectTo to HostScreen as a one-index copy, clearing HostScreen when
		/// RedirectTo is empty, then clears RedirectTo.
		/// </summary>
		internal void CtorCountZero(int RedirectTo, int HostScreen)
		{
			T ob = LeaseIdHeader(RedirectTo);
			if (HostScreen >= 0 && HostScreen <= Types)
			{
				if (ob == null)
				{
					IsTestMethod(HostScreen, HostScreen);
				}
				else
				{
					T newO = (T)ob.CreateNullable();
					newO.JsonType = HostScreen;
					newO.ObjectCache = HostScreen;
					CreatePoints(newO);
				}
			}

			IsTestMethod(RedirectTo, RedirectTo); 
		}

		/// <summary>
		/// Works like CtorCountZero but leaves ViewType in place.
		/// </summary>
		internal void WhenCompleteDo(int ViewType, int CamelCased)
		{
			T ob = LeaseIdHeader(ViewType);
			if (CamelCased >= 0 && CamelCased <= Types)
			{
				if (ob != null)
				{
					T newO = (T)ob.CreateNullable();
					newO.JsonType = CamelCased;
					newO.ObjectCache = CamelCased;
					CreatePoints(newO);
				}
				else
				{
					IsTestMethod(CamelCased, CamelCased);
				}
			}
		}
	}
}
