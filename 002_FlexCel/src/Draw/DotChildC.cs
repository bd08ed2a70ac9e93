/*
 * Reduces a set of 0xRRGGBB colors to a limited palette with an octree. ForFolder walks each color
 * down from the root, picking one of eight children per level from one bit of red, green and blue,
 * and adds it to the leaf at the configured depth. Each non-leaf node is also pushed onto a
 * per-level list in Folders. AllColumns pops the deepest such node and merges its children into
 * it. ReadAux reduces until the leaf count fits and then numbers the leaves, and RoundTrip looks
 * up a color's number after that.
 */
namespace FlexCel.Draw
{
	using System.Collections.Generic;
	using FlexCel.Core;

    /// <summary>
    /// Octree color quantizer. Colors are added to the tree, which is then reduced until it holds no more
    /// than the requested number of colors.
    /// </summary>
	internal class DotChildC
	{
		/// <summary>
		/// Bit mask per tree level, highest bit first: level 0 tests bit 7 of each channel, level 1
		/// tests bit 6, and so on.
		/// </summary>
		static readonly int[] AutoShowFrame = new int[]{128,64,32,16,8,4,2,1};

		/// <summary>
		/// Tree node. CharMap counts the colors that reached it, and PixelDepth, ObjectTypes and
		/// DbType sum their red, green and blue bytes; the average is only taken when the palette
		/// is read.
		/// </summary>
		protected class EnumSpec
		{
			private bool ExceptionInfo;
            private uint CharMap;
            private ulong PixelDepth;
            private ulong ObjectTypes;
            private ulong DbType;
			private EnumSpec[] TableCryptoKey;
			/// <summary>
			/// Next node in the same level's reducible list, so each list is a stack headed by
			/// Folders[level].
			/// </summary>
			private EnumSpec Value1;
			private int JustAInt32;

			public EnumSpec(int IsDeleted, int LastException, DotChildC KeyVals) 
			{
				// IsDeleted is the node's level and LastException the tree depth, so only nodes at
				// the full depth start as leaves.
				ExceptionInfo = IsDeleted == LastException;
                PixelDepth = ObjectTypes = DbType = CharMap = 0;

				if (ExceptionInfo)
				{
					// Each new leaf raises the count that ReadAux reduces.
					KeyVals.TextResource++;
					Value1 = null;
					TableCryptoKey = null;
				}
				else
				{
					// A non-leaf node pushes itself onto the front of its level's list, which
					// AllColumns later pops from.
					Value1 = KeyVals.MinimumLength[IsDeleted];
					KeyVals.MinimumLength[IsDeleted] = this;

					TableCryptoKey = new EnumSpec[8]; 
				}
			}

			public void ArrayFields(int MisfireTime, int LastChild, int BirthMonth, DotChildC IsCustom)
			{
			
				if (ExceptionInfo)
				{
                    SyncDown(MisfireTime);
					IsCustom.TestException(this);
				}
				else
				{
					int Actual = 7-BirthMonth;
					// Builds the child index from this level's bit of each channel: red goes to
					// bit 2, green to bit 1 and blue to bit 0. At level 0 the color 0xFF8040 has
					// red bit 1, green bit 1 and blue bit 0, giving 4|2|0 = 6.
					int Found = ((((MisfireTime>>16)&255 & AutoShowFrame[BirthMonth])>>(Actual-2)) |
						(((MisfireTime>>8)&255 & AutoShowFrame[BirthMonth])>>(Actual-1)) |
						(((MisfireTime)&255 & AutoShowFrame[BirthMonth])>>(Actual)));

					EnumSpec Exist = TableCryptoKey[Found];
					if (Exist == null)
					{
						Exist = new EnumSpec(BirthMonth + 1, LastChild, IsCustom);
						TableCryptoKey[Found] = Exist;
					}
				
					Exist.ArrayFields(MisfireTime, LastChild, BirthMonth +1, IsCustom);
				}
			}
            public EnumSpec LockTime
			{
				get{return Value1;}
				set{Value1 = value;}
			}

			public EnumSpec[] OpenCount
			{
				get{return TableCryptoKey;}
			}

			/// <summary>
			/// Merges all children into this node and makes it a leaf, so later colors on this path
			/// stop here. Returns how many leaves the tree lost: merging three leaf children into
			/// this node gives 3 - 1 = 2.
			/// </summary>
			public int ToTypeSystem()
			{
                PixelDepth = ObjectTypes = DbType = 0;
				
				int Good = 0;

                for (int i = 0; i < 8; i++)
                {
                    if (TableCryptoKey[i] != null)
                    {
                        PixelDepth += TableCryptoKey[i].PixelDepth;
                        ObjectTypes += TableCryptoKey[i].ObjectTypes;
                        DbType += TableCryptoKey[i].DbType;
                        CharMap += TableCryptoKey[i].CharMap;

                        Good++;
                        TableCryptoKey[i] = null;
                    }
                }

                ExceptionInfo = true;

                return Good - 1;
			}

			/// <summary>
			/// Walks depth first, children in index order 0 to 7, and gives each leaf the next
			/// palette number, so a leaf's number is its position in IncludeOutput.
			/// </summary>
			public void TryFindParent(List<TUIColor> IncludeOutput, ref int Queues)
			{
				if (ExceptionInfo)
				{
					JustAInt32 = Queues++;
                    // Averages each channel over the color count; a leaf with a red sum of 300
                    // over 2 colors gives red 150.
                    IncludeOutput.Add(TUIColor.FromArgb((int)(PixelDepth / CharMap), (int)(ObjectTypes / CharMap), (int)(DbType / CharMap)));
					return;
				}
				else
				{
                    for (int i = 0; i < 8; i++)
                    {
                        if (TableCryptoKey[i] != null)
                        {
                            TableCryptoKey[i].TryFindParent(IncludeOutput, ref Queues);
                        }
                    }
				}
			}

			/// <summary>
			/// Follows the same child indices as ArrayFields down to a leaf and returns that leaf's
			/// number; a color whose path was never built raises an internal error.
			/// </summary>
			public int NoValue(int AtLineStart, int Capabilities)
			{						
				int Value = JustAInt32;

				if (!ExceptionInfo)
				{
					int Actual = 7-Capabilities;
					int Found = ((((AtLineStart>>16)&255 & AutoShowFrame[Capabilities])>>(Actual-2)) |
						(((AtLineStart>>8)&255 & AutoShowFrame[Capabilities])>>(Actual-1)) |
						(((AtLineStart)&255 & AutoShowFrame[Capabilities])>>(Actual)));

					if (TableCryptoKey[Found] != null)
					{
						Value = TableCryptoKey[Found].NoValue(AtLineStart, Capabilities + 1);
					}
					else
					{
						FlxMessages.ThrowException(FlxErr.ErrInternal);
					}
				}

				return Value;
			}

            /// <summary>
            /// Adds one color: the count grows by one and each channel byte is added to its sum;
            /// bits above 23 are ignored.
            /// </summary>
            public void SyncDown(int CanvasSize)
            {
                ++CharMap;
                PixelDepth += (ulong)((CanvasSize>>16) & 255);
                ObjectTypes += (ulong)((CanvasSize>>8) & 255);
                DbType += (ulong)((CanvasSize) & 255);
            }
		} 
		
		private EnumSpec Consecutive; //the top level that doesn't have color.
		private int CurrentPos;
        private EnumSpec[] Folders; //reducible nodes for each level
		/// <summary>
		/// Tree depth; nodes at this level are leaves, and AllColumns searches from one level above
		/// it.
		/// </summary>
		private int IdProperties;

        private EnumSpec Escaped; //last leaf reached, reused when the same color comes again
		private int IdMemberMap;  //we don't need to traverse the tree if it is the same color.

		public DotChildC(int HasValues)
		{
			IdProperties = HasValues;
		
			CurrentPos = 0;
			// Folders must exist before the root is built, because a non-leaf root adds itself to
			// Folders[0] in its constructor.
			Folders = new EnumSpec[9];
            Consecutive = new EnumSpec(0, IdProperties, this);
			IdMemberMap = 0;
            Escaped = null;
		}

		public void ForFolder(int ServerInstance)
		{
            // A repeat of the previous color goes straight to the cached leaf; the null check also
            // covers the first call, when IdMemberMap is still 0.
            if (IdMemberMap == ServerInstance && Escaped != null)
            {
                Escaped.SyncDown(ServerInstance);
                return;
            }

            IdMemberMap = ServerInstance;

            Consecutive.ArrayFields(ServerInstance, IdProperties, 0, this);
		}

		public void AllColumns()
		{
			int Level = IdProperties - 1; //deepest level
			// Finds the deepest level that still has an unmerged non-leaf node; level 0 is not
			// tested and is the last resort.
			while(Level > 0 && Folders[Level] == null)
				Level--;

			EnumSpec Actual = Folders[Level]; 

			// Pops the node before merging, so it is never merged twice.
			Folders[Level] = Actual.LockTime; 

			CurrentPos -= Actual.ToTypeSystem();
            // The cached leaf may have been one of the merged children, so the shortcut in
            // ForFolder stays off until the next full walk.
            Escaped = null;
		}

		public int TextResource
		{
			get
			{
				return CurrentPos;
			}
			set 
			{
				CurrentPos = value;
			}
		} 		

		protected EnumSpec[] MinimumLength
		{
			get
			{
				return Folders;
			}
		} 		

		protected void TestException(EnumSpec Invoker)
		{
            Escaped = Invoker;
		}

		public List<TUIColor> ReadAux(int Configure)
		{                      
			// Merges one node at a time until there are at most Configure leaves, for example 256.
			while (TextResource > Configure)
				AllColumns();
			
            List<TUIColor> Result = new List<TUIColor>(TextResource);	
			int Argb = 0;
			Consecutive.TryFindParent(Result, ref Argb); //gather the palette.
			return Result;
		}

        /// <summary>Returns the palette index for a color.</summary>
		public int RoundTrip(int SchemaSet)
		{
			// Starts at the root at level 0. The numbers only mean something after ReadAux has
			// run, and the color must have been added with ForFolder.
			return Consecutive.NoValue(SchemaSet,0);
		}
	}
}
