using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text; 
using FlexCel.Core;
using FlexCel.Pdf;

using TPen = System.Object;
using TBrush = System.Object;

namespace FlexCel.Draw
{
	#region Tree
	
	/// <summary>
	/// Color tree used to reduce the colors of an image to a palette.
	/// </summary>
	internal class WriteEvents
	{
		protected class OAuthReporting
		{
			private bool IsLeaf;
				
			private uint Count;
			private ulong StepDown4, ClrName2, Mapns;
            private OAuthReporting[] Pushr4;
			private OAuthReporting Mobile;
			private int TestType;

			/// <summary>
			/// Creates a node of the tree.
			/// </summary>
			/// <param name="Channels">Level of this node.</param>
			/// <param name="Stylizer">Level at which the nodes are leaves.</param>
			/// <param name="TimeSeconds">Tree that owns this node.</param>
			public OAuthReporting(int Channels, int Stylizer, WriteEvents TimeSeconds)
			{

				// A node at the leaf depth counts as one new palette color, and leaves are never
				// chained into the per-level reduction lists.
				IsLeaf = Channels == Stylizer;
				StepDown4 = ClrName2 = Mapns = 0;
				Count = 0;
				if (IsLeaf) 
				{
					TimeSeconds.LocalVarToken++;

					Mobile = null;
					Pushr4 = null;
					return;
				}

				//Chain in this state.
				Mobile = TimeSeconds.OnDeserialized[Channels];
				// Pushes this node on the front of the list for its level, so the most recently
				// created interior node at a level is the first one reduced.
				TimeSeconds.OnDeserialized[Channels] = this;

				// Eight children, one for each combination of the red, green and blue bits at the
				// next level.
				Pushr4 = new OAuthReporting[8];
			}

			/// <summary>
			/// Adds a color to the tree. Missing nodes are created.
			/// </summary>
			public void ThenOutputIs(int Schema, int SmallInteger, int TheImage, WriteEvents Surname)
			{
				if (IsLeaf)
				{
					//Leaf node, the color is added here.
					BadCodec(Schema);
					// Remembers the last leaf that got a color, so a repeat of the same color can
					// be added straight to it.
					Surname.CanSerialize(this);
					return;
				}
				// The child index takes one bit from each channel at this level: red gives 4,
				// green 2 and blue 1. At level 0 the mask is 0x80, so red 0xFF, green 0x00 and
				// blue 0x80 give index 4 + 0 + 1 = 5.
				int RightShift = 7 - TheImage;
				int k = (((Schema >> 16) & 0xFF & (changing[TheImage]))) >> RightShift << 2 |
					((Schema >> 8) & 0xFF & (changing[TheImage]))  >> RightShift << 1 |
					(Schema & 0xFF & (changing[TheImage]))  >> (RightShift);

				OAuthReporting ret = Pushr4[k];
				if (ret == null) 
				{
					ret = new OAuthReporting(TheImage + 1, SmallInteger, Surname);
					Pushr4[k] = ret;
				}

				ret.ThenOutputIs(Schema, SmallInteger, TheImage + 1, Surname);

			}

			public OAuthReporting Ordered
			{
				get {return Mobile;}
				set {Mobile = value;}
			}

			public OAuthReporting[] IsResuming
			{
				get
				{
					return Pushr4;
				}
			}

			/// <summary>
			/// Merges all children into this node, turns it into a leaf and drops the children.
			/// Returns how many colors were removed: merging 3 children into one leaf removes 2.
			/// </summary>
			public int SerializeUTC()
			{
				// The sums are restarted from the children only, so any color added to this node
				// earlier is discarded. Count is not reset.
				StepDown4 = ClrName2 = Mapns = 0;
				int occupied = 0;
				for (int l = 0; l < 8; l++)
				{
					if (Pushr4[l] != null) 
					{
						StepDown4 += Pushr4[l].StepDown4;
						ClrName2 += Pushr4[l].ClrName2;
						Mapns += Pushr4[l].Mapns;
						Count += Pushr4[l].Count;
						occupied++;
						Pushr4[l] = null;
					}
				}
				IsLeaf = true;
				return occupied - 1;
			}

			public void StatusMessage3(List<TUIColor> IsBuiltIn, ref int Queries)
			{
				if (IsLeaf)
				{
					// Numbers the leaves in traversal order, so each leaf's number is its index in
					// the palette list.
					TestType = Queries++;

					// The palette color is the average of all colors merged into this leaf. Count
					// is never zero here, because a leaf only exists after a color was added to
					// it.
					IsBuiltIn.Add(TUIColor.FromArgb((int)(StepDown4 / Count), (int)(ClrName2 / Count), (int)(Mapns / Count)));
					return;
				}

				for (int l = 0; l < 8; l++)
				{
					if (Pushr4[l] != null) 
					{
						Pushr4[l].StatusMessage3(IsBuiltIn, ref Queries);
					}
				}
			}
			 
			/// <summary>
			/// Walks the same path that was used when the color was added. A color that was never
			/// added finds a missing child and raises an internal error.
			/// </summary>
			public int TestSerialize1(int WaitQueueSize, int FixedInstances)
			{
				int CurrentToken = TestType;
				if (!IsLeaf)
				{
					int RightShift = 7 - FixedInstances;
					int k = (((WaitQueueSize >> 16) & 0xFF & (changing[FixedInstances]))) >> RightShift << 2 |
						((WaitQueueSize >> 8) & 0xFF & (changing[FixedInstances]))  >> RightShift << 1 |
						(WaitQueueSize & 0xFF & (changing[FixedInstances]))  >> (RightShift);
					OAuthReporting ret = Pushr4[k];
					if (ret != null)
					{
						CurrentToken = ret.TestSerialize1(WaitQueueSize, FixedInstances + 1);
					}
					else
					{
                        FlxMessages.ThrowException(FlxErr.ErrInternal);
					}
				}
				return CurrentToken;
			}

			public void BadCodec(int Statement)
			{
				Count++;
				StepDown4 += (ulong)((Statement >> 16) & 0xFF);
				ClrName2 += (ulong)((Statement >> 8) & 0xFF);
				Mapns += (ulong)((Statement & 0xFF));
			}
		}

        private OAuthReporting InlineKeyword;
        int YubicoBox;
        private OAuthReporting[] Branch;

        private int NeverVertical;
        OAuthReporting AnalyzedMethod;
        int FunctionTypes;
		
		/// <summary>
		/// Bit masks for levels 0 to 7, from the most significant bit down. The depth given to the
		/// tree must not go past 8.
		/// </summary>
		private static readonly int[] changing = {0x80, 0x40, 0x20, 0x10, 0x08, 0x04, 0x02, 0x01};
        /// <summary>
		/// Creates a new color tree with the given depth.
		/// </summary>
		public WriteEvents(int BlobStorage)
		{
			NeverVertical = BlobStorage;
			YubicoBox = 0;
			// One list head per level. Only the entries below the leaf depth are used.
			Branch = new OAuthReporting[9];

			InlineKeyword = new OAuthReporting(0, NeverVertical, this);
			FunctionTypes = 0;
			AnalyzedMethod = null;
		}

		public void FindTable(int ExitToken)
		{
			// Consecutive pixels often share a color, so a repeat can go straight to the cached
			// leaf without walking down the tree.
			if (FunctionTypes == ExitToken) //Likely to happen because we are comparing continuous colors.
			{
				// The cache is cleared when a reduction happens, so the color then has to walk the
				// tree again.
				if (AnalyzedMethod == null)
				{
					FunctionTypes = ExitToken;
					InlineKeyword.ThenOutputIs(ExitToken, NeverVertical, 0,this);
					return;
				}

				AnalyzedMethod.BadCodec(ExitToken);
				return;
			}

			//update new color
			FunctionTypes = ExitToken;
			InlineKeyword.ThenOutputIs(ExitToken, NeverVertical, 0, this);
		}

        public void GetPort()
		{
			//Reduce a node from the deepest level that has one.
			int Rishlist2 = NeverVertical - 1;
			// Picks the deepest level that still has interior nodes, so the finest detail is
			// merged first. Level 0 is used when nothing deeper is left.
			while (Rishlist2 > 0 && Branch[Rishlist2] == null) 
				Rishlist2--;

			OAuthReporting tree = Branch[Rishlist2];
			Branch[Rishlist2] = tree.Ordered;

			YubicoBox -= tree.SerializeUTC();
			// The cached leaf may have been merged away, so it must not be reused.
			AnalyzedMethod = null;
		}

		/// <summary>
		/// Gets or sets the color count.
		/// </summary>
		public int LocalVarToken
		{
			get {return YubicoBox;}
			set {YubicoBox = value;}
		}

		/// <summary>
		/// Returns a list of colors to use as color palette
		/// </summary>
		/// <param name="FontSize">Maximum number of colors in the palette.</param>
        public List<TUIColor> SetSortMode(int FontSize)
		{
			//Cut the tree down to the needed number of colors.
			while (LocalVarToken > FontSize)
			{
				GetPort();
			}

			//build the list.
			List<TUIColor> res = new List<TUIColor>(LocalVarToken);
			int CurrentMode = 0;
			InlineKeyword.StatusMessage3(res, ref CurrentMode);
			return res;
		}

		public int Cancel2(int CheckedToken)
		{
			return InlineKeyword.TestSerialize1(CheckedToken, 0);
		}

		protected OAuthReporting[] OnDeserialized
		{
			get {return Branch;}
		}

		protected void CanSerialize(OAuthReporting ShowRoot)
		{
			AnalyzedMethod = ShowRoot;
		}

	}
	#endregion




}
