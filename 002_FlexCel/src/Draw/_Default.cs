using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Draw
{
	/// <summary>
	/// This Histogram is used to reduce the colors of an image to a palette.
	/// </summary>
	/// <remarks>
	/// Every pixel of the image is placed in a tree of cells, 8 children per level, where the child is selected
	/// by one bit of each RGB component. Leaf cells accumulate the sum of the colors that fall in them.
	///
	/// When there are too many leaves, the deepest level that has reducible cells is searched, and the
	/// children of one of its cells are merged into it. The resulting palette is the average color of each leaf.
	/// </remarks>
	internal class _Default
	{
		#region Variabls

		/// <summary>
		/// Bit mask for each tree level, from the most significant bit at level 0 down to bit 0 at
		/// level 7.
		/// </summary>
		private static readonly int[] Entries = {
             128,
             64,
             32,
             16,
             8,
             4,
             2,
             1
         };


		/// <summary>
		/// One cell of the colour tree: a leaf holding colour sums and a pixel count, or an inner
		/// node with 8 children.
		/// </summary>
		protected class ParamTable
		{

			public ParamTable(int IsExecuting, int Unacknowledged, _Default ProfileName)
			{
				// A cell created at the maximum depth is a leaf and counts towards the leaf total;
				// inner cells are pushed onto the reducible list of their level.
				MapCount = IsExecuting == Unacknowledged;
				CanRead = 0;
				BargeWaitTicks = Gen0ItemsCount = EditorOptions = 0;

				if (MapCount)
				{
					ProfileName.StepExpression += 1;
					Streams = null;
					InKeywordRole = null;
				}
				else
				{
					Streams = ProfileName.Optimization[IsExecuting];
					ProfileName.Optimization[IsExecuting] = this;
					InKeywordRole = new ParamTable[8];
				}
			}

			public void TestInc(int FormIndex, int ReceiveCalls, int LineCount, _Default FollowUpDays)
			{
				if (MapCount)
				{
					SingleProperty(FormIndex);
					FollowUpDays.TestWhereB(this);
				}
				else
				{
					// Child index takes the level's bit of red as bit 2, green as bit 1 and blue
					// as bit 0. At level 0 with colour 0xFF8000, red gives 4, green 2 and blue 0,
					// so the index is 6.
					int Shift = 7 - LineCount;
					int TableIdx = (((FormIndex >> 16) & 0xff & Entries[LineCount]) >> Shift - 2) |
						(((FormIndex >> 8) & 0xff & Entries[LineCount]) >> Shift - 1) |
						((FormIndex & 0xff & Entries[LineCount]) >> Shift);

					ParamTable ParamTable = InKeywordRole[TableIdx];
					if (ParamTable == null)
					{
						ParamTable = new ParamTable(LineCount + 1, ReceiveCalls, FollowUpDays);
						InKeywordRole[TableIdx] = ParamTable;
					}

					ParamTable.TestInc(FormIndex, ReceiveCalls, LineCount + 1, FollowUpDays);
				}
			}

			public ParamTable IsParams
			{
				get { return Streams; }
				set { Streams = value; }
			}

			public ParamTable[] IsFamily
			{
				get { return InKeywordRole; }
			}

			/// <summary>
			/// Folds all children into this cell and turns it into a leaf. Returns the children
			/// merged minus one, which is how many leaves the tree lost.
			/// </summary>
			public int VerifyRange()
			{
				BargeWaitTicks = Gen0ItemsCount = EditorOptions = 0;
				int Result = 0;

				for (int ItemIdx = 0; ItemIdx < InKeywordRole.Length; ItemIdx++)
				{
					if (InKeywordRole[ItemIdx] != null)
					{
						BargeWaitTicks += InKeywordRole[ItemIdx].BargeWaitTicks;
						Gen0ItemsCount += InKeywordRole[ItemIdx].Gen0ItemsCount;
						EditorOptions += InKeywordRole[ItemIdx].EditorOptions;
						CanRead += InKeywordRole[ItemIdx].CanRead;

						Result++;
						InKeywordRole[ItemIdx] = null;
					}
				}
				MapCount = true;

				return Result - 1;
			}

			public void AddEventsRange(List<TUIColor> IsForwardRef, ref int Exporter)
			{
				if (MapCount)
				{
					Widget = Exporter++;
					// CanRead is at least 1 here, since every leaf reached this way has received a
					// pixel, either directly or through merged children.
					IsForwardRef.Add(TUIColor.FromArgb((int)(BargeWaitTicks / CanRead), (int)(Gen0ItemsCount / CanRead), (int)(EditorOptions / CanRead)));
				}
				else
				{
					int ItemIdx;
					for (ItemIdx = 0; ItemIdx < 8; ItemIdx++)
					{
						if (InKeywordRole[ItemIdx] != null)
							InKeywordRole[ItemIdx].AddEventsRange(IsForwardRef, ref Exporter);
					}
				}
			}

			/// <summary>
			/// Returns the palette index of the leaf that the colour falls into; the colour must
			/// have been added before, or an internal error is thrown.
			/// </summary>
			public int PutUser(int ClrNamespace, int ReadSymbols)
			{
				int Result = Widget;
				if (!MapCount)
				{
					int Shift = 7 - ReadSymbols;
					int TableIdx = (((ClrNamespace >> 16) & 0xff & Entries[ReadSymbols]) >> Shift - 2) |
						(((ClrNamespace >> 8) & 0xff & Entries[ReadSymbols]) >> Shift - 1) |
						((ClrNamespace & 0xff & Entries[ReadSymbols]) >> Shift);

					if (InKeywordRole[TableIdx] != null)
					{
						Result = InKeywordRole[TableIdx].PutUser(ClrNamespace, ReadSymbols + 1);
					}
					else
					{
						FlxMessages.ThrowException(FlxErr.ErrInternal);
					}
				}

				return Result;
			}

			public void SingleProperty(int ChannelType)
			{
				CanRead++;
				BargeWaitTicks += (ulong)((ChannelType >> 16) & 0xff);
				Gen0ItemsCount += (ulong)((ChannelType >> 8) & 0xff);
				EditorOptions += (ulong)((ChannelType & 0xff));
			}
			#region Variables
			private bool MapCount;

			private uint CanRead;
			private ulong BargeWaitTicks;
			private ulong Gen0ItemsCount;
			private ulong EditorOptions;

			private ParamTable[] InKeywordRole;
			private ParamTable Streams;
			private int Widget;
			#endregion
		}

		#endregion

		/// <summary>
		/// Projector is the maximum tree depth; a depth of at most 8 is needed, since Entries has 8
		/// masks and Buckets holds 9 levels.
		/// </summary>
		public _Default(int Projector)
		{
			Policies = Projector;
			ReturnLabel = 0;
			Buckets = new ParamTable[9];
			SWithMeta = new ParamTable(0, Policies, this);
			Abstract = 0;
			LeftPadding = null;
		}

		/// <summary>
		/// When the same colour repeats, the leaf reached last time is reused instead of walking
		/// the tree again.
		/// </summary>
		public void OnAgeChanged(int ConnectionId)
		{
			if (Abstract == ConnectionId)
			{
				if (LeftPadding == null)
				{
					Abstract = ConnectionId;
					SWithMeta.TestInc(ConnectionId, Policies, 0, this);
				}
				else
				{
					LeftPadding.SingleProperty(ConnectionId);
				}
			}
			else
			{
				Abstract = ConnectionId;
				SWithMeta.TestInc(ConnectionId, Policies, 0, this);
			}
		}



		/// <summary>
		/// Merging at the deepest level first loses the least colour detail. The level found must
		/// have a reducible node, or ParamTable is null here.
		/// </summary>
		public void AssertMotion()
		{
			//Find the deepest level that has reducible nodes.
			int Index = Policies - 1;
			while (Index > 0 && Optimization[Index] == null) Index--;

			//Merge the children of its first node.
			ParamTable ParamTable = Optimization[Index];
			Optimization[Index] = ParamTable.IsParams;
			ReturnLabel -= ParamTable.VerifyRange();

			// The cached leaf may have been merged away, so the next colour has to walk the tree
			// again.
			LeftPadding = null;
		}

		public int StepExpression
		{
			get { return ReturnLabel; }
			set { ReturnLabel = value; }
		}

		protected ParamTable[] Optimization
		{
			get { return Buckets; }
		}

		protected void TestWhereB(ParamTable InnerValidator)
		{
			LeftPadding = InnerValidator;
		}

		/// <summary>
		/// Keeps merging until there are at most ShellVersion leaves, then numbers the leaves in
		/// tree order; that order gives the palette index UndoLast returns.
		/// </summary>
		public List<TUIColor> OpenViewStream(int ShellVersion)
		{
			while (StepExpression > ShellVersion)
				AssertMotion();

			List<TUIColor> Result = new List<TUIColor>(StepExpression);

			int Exporter = 0;
			SWithMeta.AddEventsRange(Result, ref Exporter);

			return Result;
		}

		public int UndoLast(int PaddingBottom)
		{
			return SWithMeta.PutUser(PaddingBottom, 0);
		}

		#region Variables
		private ParamTable SWithMeta;
		private int ReturnLabel; //How many leaves in the tree.
		private ParamTable[] Buckets; //Reducible nodes in each tree level.
		private int Policies;
		private ParamTable LeftPadding;
		private int Abstract = 0;
		#endregion
	}
}
