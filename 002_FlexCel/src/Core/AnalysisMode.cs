using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace FlexCel.Core
{
	#region AnalysisMode

	/// <summary>
	/// Implements an Octree data structure to hold colors.
	/// </summary>
	internal class AnalysisMode
	{
		///<summary>
		/// Constructor that accepts a dimension.
		///</summary>
		///<param name="Prepend">The dimensions of the tree.</param>
		public AnalysisMode(int Prepend)
		{
			// Leaves sit at depth Prepend. A node created at that depth counts as a leaf.
			this.WriteInt = Prepend;
			this.EmailHash = 0;
			// One list per level holds the nodes that can be reduced, so leaves can be merged from
			// the deepest level first.
			this.IsGeneric = new LoadedAssembly[9];
            this.AllowOverflow = new LoadedAssembly(0, WriteInt, this);
            CompletedDel = 0;
			FolderOpen = null;
		}

		///<summary>
		/// Populates the store with a new value.
		///</summary>
		/// <param name="TotalIndexSize">The new value to add.</param>
        public void PopulateStore(int TotalIndexSize)
        {
			// A color equal to the last one added goes straight into the cached leaf, skipping the
			// walk from the root. If that leaf was merged away, the cache is null and the full
			// walk runs.
			if (CompletedDel ==TotalIndexSize)
			{
				if (FolderOpen == null)
				{
					CompletedDel = TotalIndexSize;
					AllowOverflow.GetOwner(TotalIndexSize, WriteInt, 0, this);
				}
				else
				{
					FolderOpen.SetPadding(TotalIndexSize);
				}
			}
			else
			{
				CompletedDel = TotalIndexSize;
				AllowOverflow.GetOwner(TotalIndexSize, WriteInt, 0, this);
			}
		}

		/// <summary>
		/// Merges the children of one node at the deepest level that has inner nodes, turning that
		/// node into a leaf. Level 0, the root, is the last fallback.
		/// </summary>
		public void DoTiming()
		{
			int level = WriteInt - 1;
			while (level > 0 && IsGeneric[level] == null) level--;

			LoadedAssembly itemToRebalance = IsGeneric[level];
			IsGeneric[level] = itemToRebalance.NamedArguments;

			// Merging n children into their parent removes n-1 leaves.
			EmailHash -= itemToRebalance.RebuildBundles();
			// The cached leaf may have just been merged into its parent.
			FolderOpen = null;
		}

		///<summary>
		/// Gets the number of elements in the Tree.
		///</summary>
		public int EmailHash
        {
            get { return Writing; }
	    	set { Writing = value; }
		}

        ///<summary>
        /// Gets the color store.
        ///</summary>
        protected LoadedAssembly[] WebRootUrl
		{
			get { return IsGeneric; }
		}

		///<summary>
		/// Sets the last leaf that received a color.
		///</summary>
	    protected void DelayedRaise(LoadedAssembly InXmlMode)
        {
			FolderOpen = InXmlMode;
		}

		///<summary>
		/// Gets a list of at most ShowVersion of the most representative colors.
		///</summary>
		///<param name="ShowVersion">The maximum number of colors.</param>
		public System.Collections.Generic.List<TUIColor> DelayNRequests(int ShowVersion)
		{
			while (EmailHash > ShowVersion) DoTiming();

			List<TUIColor> ColorList = new List<TUIColor>(EmailHash);
			int Index = 0;
			this.AllowOverflow.StartedOn(ColorList, ref Index);
			return ColorList;
		}

		///<summary>
		/// Gets the index of the leaf holding a color.
		///</summary>
		public int TestMySql65(int Dynamic)
		{
			return AllowOverflow.AddUsageVector(Dynamic, 0);
		}

        #region PrivateClasses
		/// <summary>
		/// Represents a node of the tree.
		/// </summary>
		protected class LoadedAssembly
		{
			public LoadedAssembly(int LabelIndent, int BinaryData, AnalysisMode Active)
			{
				// A leaf adds itself to the tree's leaf count. An inner node pushes itself onto
				// its level's list so it can be reduced later.
				RealmLabel = (LabelIndent == BinaryData);
				Nodes = Stopwatch = TypeForwarder = 0;
				NoRequest = 0;
				if (RealmLabel)
				{
					Active.EmailHash++;
					Template = null;
					ReturnUrlKey = null;
				}
                else
                {
                    Template = Active.WebRootUrl[LabelIndent];
                    Active.WebRootUrl[LabelIndent] = this;
                    ReturnUrlKey = new LoadedAssembly[8];
                }
			}

			/// <summary>
			/// Sets a Color into the tree
			/// </summary>
			public void GetOwner(int GroupKeyword, int CaretOpacity, int PhysicalPaths, AnalysisMode XOffset)
			{
				if (RealmLabel)
				{
					SetPadding(GroupKeyword);
					XOffset.DelayedRaise(this);
				}
				else
				{
					int lpc = 7 - PhysicalPaths;
					// Takes one bit per channel at this depth: R goes into bit 2, G into bit 1 and
					// B into bit 0. At depth 0, R=0x80, G=0 and B=0x80 give child index 5.
					int index = (((GroupKeyword >> 16) & 0xff & DRightToLeft[PhysicalPaths])>>(lpc-2)) |
						(((GroupKeyword >> 8) & 0xff & DRightToLeft[PhysicalPaths])>>(lpc-1)) |
						(((GroupKeyword >> 0) & 0xff & DRightToLeft[PhysicalPaths])>>lpc);

					LoadedAssembly Node = ReturnUrlKey[index];
					if (Node == null)
					{
						Node = new LoadedAssembly(PhysicalPaths + 1, CaretOpacity, XOffset);
					    ReturnUrlKey[index] = Node;
					}
				    Node.GetOwner(GroupKeyword, CaretOpacity, PhysicalPaths + 1, XOffset);
				}
			}

			///<summary>
			/// Gets/Sets the next node on the same level.
			///</summary>
	        public LoadedAssembly NamedArguments
			{
				get { return Template; }
				set { Template = value; }
			}

			///<summary>
			/// Gets the child for a given node.
			///</summary>
			public LoadedAssembly[] AutoSort
			{
				get { return ReturnUrlKey; }
			}

			public int RebuildBundles()
			{
				// Rebuilds the sums from the children's totals. The children are then dropped and
				// this node becomes a leaf.
				Nodes = Stopwatch = TypeForwarder = 0;
				int ChildCount = 0;
				for (int i = 0; i < 8; i++)
				{
					if (ReturnUrlKey[i] != null)
					{
						Nodes += ReturnUrlKey[i].Nodes;
						Stopwatch += ReturnUrlKey[i].Stopwatch;
						TypeForwarder += ReturnUrlKey[i].TypeForwarder;
						NoRequest += ReturnUrlKey[i].NoRequest;
						ChildCount++;

						ReturnUrlKey[i] = null;
					}
				}

				RealmLabel = true;
				return ChildCount - 1;
			}


			///<summary>
			/// Adds the average color of each leaf to the list.
			///</summary>
			public void StartedOn(System.Collections.Generic.List<TUIColor> UpdateMD5, ref int ContinueKind)
			{
				if (RealmLabel)
				{
					// Stores the leaf's position in the palette, which AddUsageVector returns
					// later.
					InsertMarker = ContinueKind++;
					// The average color is each channel's sum divided by the number of pixels
					// added.
					UpdateMD5.Add(TUIColor.FromArgb(
                        (int)(Nodes / NoRequest),
                        (int)(Stopwatch / NoRequest),
                        (int)(TypeForwarder / NoRequest)));
				}
				else
				{
					for (int i = 0; i < 8; i++)
					{
						if (ReturnUrlKey[i] != null) ReturnUrlKey[i].StartedOn(UpdateMD5, ref ContinueKind);
					}
				}
			}

			///<summary>
			/// Gets the index of the leaf holding a color.
			///</summary>
			public int AddUsageVector(int Strict, int SpaceAsPlus)
			{
				int res = InsertMarker;
				if (!RealmLabel)
				{
					int lpc = 7 - SpaceAsPlus;
					int index = (((Strict >> 16) & 0xff & DRightToLeft[SpaceAsPlus]) >> (lpc - 2)) |
						(((Strict >> 8) & 0xff & DRightToLeft[SpaceAsPlus]) >> (lpc - 1)) |
						(((Strict >> 0) & 0xff & DRightToLeft[SpaceAsPlus]) >> lpc);

					// A missing child means the color was never added, which is an internal error.
					if (ReturnUrlKey[index] != null) res = ReturnUrlKey[index].AddUsageVector(Strict, SpaceAsPlus + 1);
					else
						FlxMessages.ThrowException(FlxErr.ErrInternal);
				}
				return res;
			}

			public void SetPadding(int Breakpoints)
			{
				// Keeps channel sums in ulong so that many pixels can be averaged without
				// overflow.
				NoRequest++;
				Nodes += (ulong)((Breakpoints >> 16) & 0xff);
				Stopwatch += (ulong)((Breakpoints >> 8) & 0xff);
				TypeForwarder += (ulong)((Breakpoints >> 0) & 0xff);
			}

			private bool RealmLabel;
			private uint NoRequest;
			private ulong Nodes, Stopwatch, TypeForwarder;
			private LoadedAssembly[] ReturnUrlKey;

			private LoadedAssembly Template;
			private int InsertMarker;
		}
		#endregion

        #region Fields
		static readonly int[] DRightToLeft = new int[] {0x80, 0x40, 0x20, 0x10, 0x08, 0x04, 0x02, 0x01};

		private readonly LoadedAssembly AllowOverflow;
        private int Writing;
		private LoadedAssembly[] IsGeneric;
        private readonly int WriteInt;
		private LoadedAssembly FolderOpen;

        private int CompletedDel;
        #endregion
    }
    #endregion
}
