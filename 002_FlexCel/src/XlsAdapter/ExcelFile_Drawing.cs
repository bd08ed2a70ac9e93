using System;
using System.Collections.Generic;
using System.Drawing;
using FlexCel.Core;
using FlexCel.Render;

#if (WPF)
	using System.Windows;
	using PointF = System.Windows.Point;
#else

#endif

namespace FlexCel.XlsAdapter
{
	internal class TreeSet<T> where T : NameStyle, new()
	{
		private List<T> Nodes;
		private int MaxValue;

		public TreeSet(int tlMax)
		{
			MaxValue = tlMax;
			Nodes = new List<T>();
		}

#region Find

		private int BinarySearch(int X)
		{
			int lo = 0;
			int hi = Nodes.Count - 1;

			while (lo <= hi)
			{
				int md = (lo + hi) / 2;
				int cmp = Nodes[md].IsMapReduce;
				if (cmp < X) lo = md + 1;
				else if (cmp > X) hi = md - 1;
				else return md;
			}

			return -(lo + 1);
		}

		/// <summary>
		///   Finds a node and returns it, or null if node is not found. 
		/// </summary>
		/// <param name="search">Number to search in the tree.</param>
		/// <param name="searchResult">If node is found: Position in the internal array of the node. If node is not found: position of the node before it, or -1 if there is none.</param>
		internal T TestMySql50(int search, out int searchResult)
		{
			searchResult = 0;
			if (search < 0 || search > MaxValue)  return null;

			searchResult = BinarySearch(search);
			if (searchResult >= 0) 
				return Nodes[searchResult];

			searchResult = ~searchResult - 1;
			if (searchResult >= 0 && searchResult < Nodes.Count && Nodes[searchResult].IsMapReduce <= search && Nodes[searchResult].GitPath >= search)  
				return Nodes[searchResult];

			return null;
		}
		#endregion        

		#region Add
		/* Important notes:
		 * When inserting, we can only join with node before, as adding after after will result in a possible overlap with next
		 * although it is true that only one of them will be memberNode.
		 * 
		 * Merging:
		 * Because of the joined state, when we remove a member B, we only need to reduce the previous node to the start of B -1, but we
		 * MUST not merge it with any other node, because it would create a bigger chunk, be unable to return B and cause an overlap.
		 */

		/// <summary>
		///   Inserts a node in the tree.
		/// </summary>
		internal void GetThread(T pNode)
		{
			if (pNode.IsMapReduce < 0) pNode.IsMapReduce = 0;
			if (pNode.GitPath > MaxValue) pNode.GitPath = MaxValue;

			//Find insert position
			int idx;
			T memberNode = TestMySql50(pNode.IsMapReduce, out idx);

			if (idx >= 0 && Nodes[idx].GitPath == pNode.IsMapReduce - 1)
			{
				if (Nodes[idx].AddCookie(pNode))
				{
					memberNode = Nodes[idx];
				}
			}

			if (idx >= 1 && Nodes[idx-1].GitPath == pNode.IsMapReduce - 1)
			{
				if (Nodes[idx-1].AddCookie(pNode))
				{
					--idx;
					memberNode = Nodes[idx];
				}
			}

			if (pNode.AddCookie(memberNode))
			{
				memberNode.GitPath = Math.Max(memberNode.GitPath, pNode.GitPath);
				pNode = memberNode;
			}
			else
			{
				if (memberNode != null) CutNode(memberNode, ref idx, pNode.IsMapReduce, pNode.GitPath);

				++idx;
				Nodes.Insert(idx, pNode);
			}

			int i = idx + 1;
			while (i < Nodes.Count)
			{
				if (Nodes[i].GitPath <= pNode.GitPath)
				{
					Nodes.RemoveAt(i);
				}
				else 
				{
					if (Nodes[i].IsMapReduce <= pNode.GitPath + 1)
					{
						if (Nodes[i].AddCookie(pNode))
						{
							pNode.GitPath = Nodes[i].GitPath;
							Nodes.RemoveAt(i);
						}
						else
						{
							Nodes[i].IsMapReduce = pNode.GitPath + 1;
							if (Nodes[i].GitPath < Nodes[i].IsMapReduce) Nodes.RemoveAt(i);
						}
					}
					break;
					
				}
			}
		}
		#endregion

		#region Get

		internal T DrawShadow(int p)
		{
			int o1;
			return TestMySql50(p, out o1);
		}

		internal T AddTab(int index)
		{
			return Nodes[index];
		}
		#endregion

		#region clear
		internal void ForOverArray()
		{
			Nodes.Clear();
		}
		#endregion

		#region Delete
		internal void FindConverter(int pos, int offset)
		{
			int end = pos + offset - 1;

			int idx;
			var t = TestMySql50(pos, out idx);
			if (t != null) CutNode(t, ref idx, pos, end);

			int toRemoveCount = 0;
			for (int i = idx + 1; i < Nodes.Count; i++)
			{
				if (Nodes[i].GitPath <= end)
					toRemoveCount++;
				else
				{
					if (Nodes[i].IsMapReduce <= MaxValue) Nodes[i].IsMapReduce -= offset;
					if (Nodes[i].IsMapReduce < pos) Nodes[i].IsMapReduce = pos;
					if (Nodes[i].GitPath < MaxValue - 1) Nodes[i].GitPath -= offset;
				}
			}

			if (toRemoveCount > 0) Nodes.RemoveRange(idx + 1, toRemoveCount);

			if (idx >= 0 && idx + 1 < Nodes.Count && Nodes[idx].GitPath + 1 == Nodes[idx + 1].IsMapReduce)
				if (Nodes[idx].AddCookie(Nodes[idx + 1]))
				{
					Nodes[idx].GitPath = Nodes[idx + 1].GitPath;
					Nodes.RemoveAt(idx + 1);
				}
		}
		#endregion

		#region Increment
		internal void JsonBody(int pos, int offset)
		{
			int idx;
			var t = TestMySql50(pos, out idx);

			if (t != null)
			{
				if (t.IsMapReduce < pos) //if pos == t.start then we can just displace t.
				{
					T newNode = (T) t.IsToken();
					newNode.IsMapReduce = pos;

					Nodes.Insert(idx + 1, newNode);

					t.GitPath = pos - 1;
				}
				else
				{
					--idx;
				}
			}

			for (int i = Nodes.Count - 1; i > idx; --i)
			{
				Nodes[i].IsMapReduce += offset;
				Nodes[i].GitPath += offset;
			}
		}

		#endregion

		internal int DBDatabase
		{
			get { return Nodes.Count; }
		}

		internal void GetNextHi(TreeSet<T> sourceSet)
		{
			for (int i = 0; i < sourceSet.DBDatabase; i++)
			{
				Nodes.Add((T) sourceSet.AddTab(i).IsToken());
			}
		}

		/// <summary>
		///   Adds a node in the range From To, breaking other nodes and applying format whenever needed.
		/// </summary>
		internal void AddEntry(int pFrom, int pTo, Action<T> UpdateProc, Func<int, int, T> NewProc)
		{
			int pos;
			T currentNode = TestMySql50(pFrom, out pos);

			int i = pFrom;
			while (i <= pTo)
			{
				T newNode;
				int end;
				if (currentNode == null)
				{
					if (pos + 1 < DBDatabase)
						end = Math.Min(Nodes[pos+1].IsMapReduce - 1, pTo);
					else
						end = pTo;

					newNode = NewProc(i, end);
				}
				else
				{
					end = Math.Min(currentNode.GitPath, pTo);
					newNode = (T) currentNode.IsToken();
					newNode.IsMapReduce = i;
					newNode.GitPath = end;
				}
				
				if (newNode != null)
				{
					UpdateProc(newNode);
					GetThread(newNode);
					if (pos >= Nodes.Count) pos = Nodes.Count - 1;
					while (pos > 0 && Nodes[pos].IsMapReduce > i) pos--;
					while (pos + 1 < Nodes.Count && Nodes[pos + 1].IsMapReduce <= i) pos++;
				}

				i = end + 1;
				if (pos + 1 < Nodes.Count && i >= Nodes[pos + 1].IsMapReduce)
				{
					pos++;
					currentNode = Nodes[pos];
				}
				else
					currentNode = null;
			}
		}

		internal void IsBetween(int pFrom, int pTo)
		{
			int idx;
			T t = TestMySql50(pFrom, out idx);
			
			if (t != null) CutNode(t, ref idx, pFrom, pTo);

			idx++;
			int toRemoveCount = 0;
			for (int i = idx; i < Nodes.Count; i++)
				if (Nodes[i].GitPath <= pTo)
					toRemoveCount++;
				else
					break;

			if (toRemoveCount > 0) Nodes.RemoveRange(idx, toRemoveCount);
			if (idx >= Nodes.Count) return;

			t = Nodes[idx];
			if (t.IsMapReduce < pTo + 1) t.IsMapReduce = pTo + 1;
		}

		private void CutNode(T t, ref int idx, int pos, int end)
		{
			if (t.IsMapReduce < pos)
			{
				if (t.GitPath > end)
				{
					T newNode = (T)t.IsToken();
					newNode.IsMapReduce = end + 1;
					Nodes.Insert(idx + 1, newNode);
				}
				t.GitPath = pos - 1;
			}
			else
			{
				if (t.GitPath > end)
					t.IsMapReduce = end + 1;
				else
					Nodes.RemoveAt(idx);

				idx--;
			}
		}

		internal void FindFieldProps(int source, int dest)
		{
			T sourceNode = DrawShadow(source);
			if (dest >= 0 && dest <= MaxValue)
			{
				if (sourceNode == null)
				{
					IsBetween(dest, dest);
				}
				else
				{
					T newNode = (T)sourceNode.IsToken();
					newNode.IsMapReduce = dest;
					newNode.GitPath = dest;
					GetThread(newNode);
				}
			}
			IsBetween(source, source);
		}

		internal void LoadLayout(int source, int dest)
		{
			T sourceNode = DrawShadow(source);
			if (dest >= 0 && dest <= MaxValue)
			{
				if (sourceNode != null)
				{
					T newNode = (T)sourceNode.IsToken();
					newNode.IsMapReduce = dest;
					newNode.GitPath = dest;
					GetThread(newNode);
				}
				else
				{
					IsBetween(dest, dest);
				}
			}
		}
	}

	internal struct JoinType
	{
		const int HighMask = 0x00003FFF;
		const int LowMask = 0x0000FFFF;

		#region Creation
		uint Position;

		public JoinType(int high, int low, ExplainPlan record)
		{
			Position = (((uint)high & (uint)HighMask) << 16) | ((uint)low & (uint)LowMask);
			Record = record;
		}
		#endregion

		#region properties

		public int MojeIme 
		{ 
			get { return (int) (Position >> 16) & HighMask;}
		}

		public int Information
		{
			get { return (int) (Position & LowMask); } 
		}

		public RuntimeOS HmacLength
		{
			get { return Record as RuntimeOS;}
		}

		public Reporting ExampleText 
		{
			get { return (Reporting) Record;}
		}

		private TLineDescents AsOperationItem 
		{
			get { return (TLineDescents) Record;}
		}

		public SimpleSegment HasNestedTypes
		{
			get { return Record as SimpleSegment; }
		}

		public bool ViewResolver 
		{
			get { return Record is TLineDescents; }
		}

		public bool UsingToken
		{
			get { return Record is DualConverter; }
		}

		public bool NoMatches
		{
			get { return Record is TableJoin; }
		}
		#endregion


		public static JoinType ErrorDebugging = new JoinType(0, 0, null);

		#region Transformations
		internal JoinType KeySet(Birthdate p)
		{
			return new JoinType { Position = Position, Record = (ExplainPlan)EffectData.UpdateName(Record, p) };
		}

		internal JoinType WithState(Birthdate p, int SourceKosak)
		{
			return new JoinType(SourceKosak, Information, (ExplainPlan) EffectData.UpdateName(Record, p));
		}

		internal JoinType TakeSnapshot(Birthdate p, int sqlSourceSeq, int debugLoading)
		{
			return new JoinType(sqlSourceSeq, debugLoading, (ExplainPlan) EffectData.UpdateName(Record, p));
		}
		#endregion

		#region new arguments
		internal static JoinType AddMember(int newSqlSeq, int destinationDataTop)
		{
			return new JoinType(newSqlSeq, destinationDataTop, DualConverter.HorzPadding);
		}

		internal JoinType GenerateETag(int p)
		{
			return new JoinType(MojeIme, p, Record);
		}

		internal JoinType TestOneClause(int p)
		{
			return new JoinType(p, Information, Record);
		}

		internal JoinType ToEnumerable(int add)
		{
			return new JoinType(MojeIme + add, Information, Record);
		}
		#endregion

		#region Main sheet functions
		internal void CopyFrom(VBDemo rws, TcpServiceType s, int origin, int parentSegments)
		{
			IteratorStorey.ReplyStatus(origin);
			IteratorStorey.CanBuildFrom(MojeIme);
			rws.MatchMethod((ushort)Record.LetKeyword, (ushort)Record.ParseArguments());
			rws.AreEqual((ushort)origin + ((uint)(ushort)MojeIme << 16));
			if (parentSegments == 1) rws.CheckSetupPage(s.PrintDouble(Information));
			else if (parentSegments == -1) rws.CheckSetupPage(0);

			Record.Decrypt(rws, s, origin);
		}

		internal bool GetQueryObject(int i)
		{
			return i <= HighMask && MojeIme <= 255;
		}

		internal void ReadTimestamp(BSONTypes ws, int y, ActionManager rrir, bool updated, int objTableOrView)
		{
			if (!GetQueryObject(y)) 
				return;

			if (Record.AddBefore() == 6)
			{
				((RuntimeOS)Record).RawUrl(ws, y, MojeIme, Information, rrir);
			}
			else
			{
				ws.PopToken(Record.AddBefore());
				ws.CommitChanges((ushort) y);
				if (updated)
					ws.PopToken((byte) MojeIme);
				if (objTableOrView == 1)
					ws.CommitChanges(rrir.ReplaceImpl(Information));
				Record.GetVisualChild(ws, y, rrir);
			}
		}

		internal bool DrawHistogram(JoinType rootMultReference, int versionSqlSeq)
		{
			if (rootMultReference.MojeIme != MojeIme + 1) return false;
			if (rootMultReference.MojeIme > versionSqlSeq) return false;
			return NoMatches && rootMultReference.NoMatches || UsingToken && rootMultReference.UsingToken;
		}

		internal void PatchAsync(VBDemo sws, TcpServiceType s, int sheet, int formla)
		{
			AsOperationItem.DoDecompile(sws, s, sheet, MojeIme, Information, formla);
		}

		internal void FindOperator(VBDemo sws, TcpServiceType s)
		{
			AsOperationItem.ParseJSONArray(sws, Information, s);
		}

		internal void CheckXMLState(VBDemo sws, TcpServiceType s)
		{
			AsOperationItem.GetMappers(sws, MojeIme, Information, s);
		}

		public bool Metrics
		{
			get { return Position == 0 && Record == null; }
		}

		ExplainPlan Record;

		internal void FindCycles(FlexCel.Core.TXlsCellRange origin, int rgbColor, int xErrorValue, int verticalAnchor, Birthdate p)
		{
			Record.DuplicateToken(origin, rgbColor, xErrorValue, verticalAnchor, p);
		}

		internal void GetBindings()
		{
			Record.TryGetProvider();
		}

		internal int TestEditAlpha2()
		{
			return Record.IgnoreRequest();
		}

		internal int AssignAliases()
		{
			return Record.ParseArguments();
		}

		internal bool Streams
		{
			get { return Record.WriteSymbols; }
		}
		#endregion

		public bool ToolbarOrder
		{
			get { return Record != null; }
		}

		public bool RotateCW
		{
			get { return Record == null; }
		}

		internal object GetMax(ATransientSet recs, ref FlexCel.Core.DbReference cv)
		{
			return AsOperationItem.DoKeyPress(recs, ref cv);
		}

		internal void MainTeardown(Controller1 CD, int sName, MockBuilder sqlType, bool outConfig)
		{
			AsOperationItem.UnwrapPing(CD, sName, sqlType, outConfig);
		}

		internal int EditableTail()
		{
			return AsOperationItem.CreateExpando();
		}
		
		internal int BeforeRender()
		{
			return AsOperationItem.GetUsingList();
		}

		internal int SetSortMode()
		{
			return AsOperationItem.WrapComment();
		}
	}

	internal class Direction : List<FixedBufferPtr>
	{
		public Direction()
		{
		}		
	}

	internal class BsonToken<T> : SectionSym where T : EffectData
	{
		protected bool Sorted;

		protected List<T> FList;

		internal BsonToken()
		{
			Sorted = true;
			FList = new List<T>();
		}

		internal void Redirect(T item)
		{
			FList.Add(item);
			LoadSchemaSet(item, HasYield - 1);
			if (Sorted) Sorted = false;
		}

		internal void LiteralTest(int index, T item)
		{
			FList.Insert(index, item);
			LoadSchemaSet(item, index);
		}

		protected void CreateVim(T item, int index)
		{
			if (FList[index] != null)
				TestQuartz640(FList[index], index);

			FList[index] = item;
			Sorted = false;
			if (item != null)
				LoadSchemaSet(item, index);
		}

		internal T this[int index]
		{
			get { return FList[index]; }
			set { CreateVim(value, index); }
		}

		internal virtual void BuildScript(int index)
		{
			TestQuartz640(FList[index], index);
			FList.RemoveAt(index);
		}
 
		internal virtual void LoadSchemaSet(T item, int index)
		{}

		internal virtual void TestQuartz640(T item, int index)
		{}

		internal int HasYield
		{
			get { return FList.Count; }
		}

		public virtual void ReadBinary()
		{
			for (int i = HasYield - 1; i >= 0; i--)
				TestQuartz640(FList[i], i);
			FList.Clear();
		}

		internal virtual void FindAll()
		{
			FList.Sort();
			Sorted = true;
		}

		internal void ParseSnippet()
		{
			if (!Sorted) FindAll();
		}

		internal bool ResetValues(T item, ref int index)
		{
			if (!Sorted) FindAll();

			index = FList.BinarySearch(0, FList.Count, item, null);
			bool Result = index >= 0;
			if (index < 0) index = ~index;
			return Result;
		}

		/// <summary>
		/// Clones item. If not overriden it is just a clone with reference copy. Use with caution.
		/// </summary>
		protected virtual T ZipFill(T item, Birthdate phase)
		{
			return (T)EffectData.UpdateName(item, phase);
		}

		internal virtual void OnMoveCaret(BsonToken<T> times, Birthdate phase)
		{
			if (times != null && times.FList == FList) TiltBehavior.RemapMany(XlsErr.ErrInternal);
			if (times != null)
			{
				FList.Capacity += times.HasYield;
				Sorted = false;
				for (int i = 0; i < times.HasYield; i++)
				{
					T Item = ZipFill(times[i], phase);
					FList.Add(Item);
					LoadSchemaSet(Item, HasYield - 1);
				}
			}
		}

		internal virtual long BuildLogger
		{
			get
			{
				int Result = 0;
				for (int i = HasYield - 1; i >= 0; i--)
				{
					T item = FList[i];
					if (item != null)
						Result += item.IgnoreRequest();
				}
				return Result;
			}
		}

		internal virtual long SmtpPassword
		{
			get
			{
				int Result = 0;
				for (int i = HasYield - 1; i >= 0; i--)
				{
					T item = FList[i];
					if (item != null)
					   Result += item.ParseArguments();
				}
				return Result;
			}
		}

		public virtual void GetHistory(VBDemo Sheet1, TcpServiceType s, int counter)
		{
			int FC = FList.Count;
			for (int i = 0; i < FC; i++)
			{
				T item = FList[i];
				if (item != null) item.Decrypt(Sheet1, s, counter);
			}
		}

		public virtual void GetIndentLevel(BSONTypes w, int y, ActionManager rwu)
		{
			int FC = FList.Count;
			for (int i = 0; i < FC; i++)
			{
				T item = FList[i];
				if (item != null) item.GetVisualChild(w, y, rwu);
			}
		}
	}

	internal class MiniWeb
	{
		Dictionary<ulong, TcpConnection> Items;
		internal MiniWeb()
		{
			Items = new Dictionary<ulong, TcpConnection>();
		}

		internal bool LoadBindings(ulong key, out TcpConnection value)
		{
			return Items.TryGetValue(key, out value);
		}

		internal void PrintString(TcpConnection style)
		{
			if (Items.ContainsKey(style.ScopedCode)) return;
			Items.Add(style.ScopedCode, style);
		}
	}

}
