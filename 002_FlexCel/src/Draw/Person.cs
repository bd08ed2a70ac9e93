using System;
using System.Collections.Generic;

using FlexCel.Core;

#if (MONOTOUCH)
#endif


namespace FlexCel.Draw
{
    internal class Person
    {
        #region Variables

        private ArraySeq_char Root;
        private int LeafCount;
        private ArraySeq_char[] ReducibleNodes;
        private int MaxLevel;
        private ArraySeq_char LastLeaf;
        private int LastColor;

        private static readonly int[] File4 ={ 128, 64, 32, 16, 8, 4, 2, 1 };
        protected class ArraySeq_char
        {
            private bool LessOrEqual; //defines if it is a leaf or has children.

            private uint FilinfSize; //how many colors are combined in r,g,b. Used at the end to average the color.
            private ulong IsRunning;
            private ulong AllMappers;
            private ulong PixClose;
            private ArraySeq_char[] RequireSsl; //will be null if this is a leaf.

            //Needed to allow enumeration without having to go down the tree
            private ArraySeq_char CanExecute;
            private int RenamedField;
            #endregion



            #region Constructor
            public ArraySeq_char(int LoadedAssembly, int FidOrder, Person RouteName) //LoadedAssembly is the tree level starting at zero for root. FidOrder the maxLevel of the tree, and RouteName is to tell the result to add a new node this is a child from.
            {
                LessOrEqual = LoadedAssembly == FidOrder;
                IsRunning = AllMappers = PixClose = FilinfSize = 0;

                if (LessOrEqual)
                {
                    RouteName.PostProperty++;
                    CanExecute = null;
                    RequireSsl = null;
                }
                else
                {
                    CanExecute = RouteName.OnSerializing[LoadedAssembly];
                    RouteName.OnSerializing[LoadedAssembly] = this;
                    //cannot initialize children in case there is a node in a lower level, we have to create the node first.
                    RequireSsl = new ArraySeq_char[8];
                }

            }
            #endregion



            #region AddRemove colors

            /// <summary>
            /// Adds one color to the tree.
            /// </summary>
            public void Input4(int Values1, int InitialType, int RetentionDays, Person IsDeferred)
            {
                if (LessOrEqual)
                {
                    OnBeginClose(Values1);
                    IsDeferred.InsertNonce(this);
                    return;
                }

                int Shift = 7 - RetentionDays;
                int Index = ((Values1 >> 16 & 255) & File4[RetentionDays]) >> (Shift - 2) |
                             ((Values1 >> 8 & 255) & File4[RetentionDays]) >> (Shift - 1) |
                             ((Values1 & 255) & File4[RetentionDays]) >> (Shift);

                ArraySeq_char Node = RequireSsl[Index];
                if (Node == null)
                {
                    Node = new ArraySeq_char(RetentionDays + 1, InitialType, IsDeferred);

                    RequireSsl[Index] = Node;
                }


                Node.Input4(Values1, InitialType, RetentionDays + 1, IsDeferred);
            }

           
            public ArraySeq_char MaxForwards
            {
                get
                {
                    return CanExecute;
                }
                set
                {
                    CanExecute = value;
                }
            }

            public ArraySeq_char[] Value4
            {
                get { return RequireSsl; }
            }

            /// <summary>
            /// Merges all the children into this node, which becomes a leaf.
            /// </summary>
            public int TestKeepTemp()
            {
                IsRunning = AllMappers = PixClose = FilinfSize = 0;

                int Children = 0;
                for (int i = 0; i < 8; i++)
                {
                    if (RequireSsl[i] != null)
                    {
                        IsRunning += RequireSsl[i].IsRunning;
                        AllMappers += RequireSsl[i].AllMappers;
                        PixClose += RequireSsl[i].PixClose;
                        FilinfSize += RequireSsl[i].FilinfSize;
                        Children++;
                        RequireSsl[i] = null;
                    }
                }
                LessOrEqual = true;

                return Children - 1; //With this we find how many nodes we are removing from the tree.


            }
            #endregion



            #region Read Colors
            /// <summary>
            /// Adds the averaged color of every leaf to the list and numbers the leaves.
            /// </summary>
            public void ReadDouble(List<TUIColor> ViewLocator, ref int OtherId)
            {

                //DFS on all the elements.
                if (LessOrEqual)
                {
                    RenamedField = OtherId++;
                    ViewLocator.Add(TUIColor.FromArgb((int)(IsRunning / FilinfSize), (int)(AllMappers / FilinfSize), (int)(PixClose / FilinfSize)));
                }
                else
                {
                    for (int i = 0; i < 8; i++)
                    {
                        if (RequireSsl[i] != null)
                        {
                            RequireSsl[i].ReadDouble(ViewLocator, ref OtherId);
                        }
                    }
                }
            }

            public int CreateManager(int ElseBlock, int NumberReturned)
            {
                int Ret = RenamedField; //If this is the leaf node, it will not go thru the if below but this will be a valid result.
                if (!LessOrEqual)
                {

                    int Shift = 7 - NumberReturned;
                    int Index = ((ElseBlock >> 16 & 255) & File4[NumberReturned]) >> (Shift - 2) |
                                  ((ElseBlock >> 8 & 255) & File4[NumberReturned]) >> (Shift - 1) |
                                  ((ElseBlock & 255) & File4[NumberReturned]) >> (Shift);

                    if (RequireSsl[Index] != null)
                    {
                        Ret = RequireSsl[Index].CreateManager(ElseBlock, NumberReturned + 1);
                    }
                    else
                    {
                        FlxMessages.ThrowException(FlxErr.ErrInternal);
                    }
                }
                return Ret;

            }
            #endregion

            public void OnBeginClose(int IsWildcard)
            {
                FilinfSize++;
                IsRunning += (uint)(IsWildcard >> 16 & 255);
                AllMappers += (uint)(IsWildcard >> 8 & 255);
                PixClose += (uint)(IsWildcard & 255);
            }

        }

        public Person(int Properties)
        {
            MaxLevel = Properties;
            LeafCount = 0;
            ReducibleNodes = new ArraySeq_char[9];
            Root = new ArraySeq_char(0, MaxLevel, this);
            LastColor = 0;
            LastLeaf = null;
        }

        public void EndCreate(int CommitStamp)
        {
            if (LastColor == CommitStamp && LastLeaf != null)
            {
                LastLeaf.OnBeginClose(CommitStamp);
                return;
            }

            LastColor = CommitStamp;
            Root.Input4(CommitStamp, MaxLevel, 0, this);
        }

        public void GetBlockList()
        {
            int Level = MaxLevel - 1;
            while (Level > 0 && ReducibleNodes[Level] == null) Level--;

            ArraySeq_char Node = ReducibleNodes[Level];
            ReducibleNodes[Level] = Node.MaxForwards;
            LeafCount -= Node.TestKeepTemp();
            LastLeaf = null;
        }

        public int PostProperty
        {
            get { return LeafCount; }
            set { LeafCount = value; }
        }

        protected ArraySeq_char[] OnSerializing
        {
            get { return ReducibleNodes; }
        }

        protected void InsertNonce(ArraySeq_char SchemaSet)
        {
            LastLeaf = SchemaSet;
        }

        public List<TUIColor> Uninitialize(int LastMessage)
        {
            while (PostProperty > LastMessage)
            {
                GetBlockList();
            }

            List<TUIColor> Result = new List<TUIColor>(PostProperty);
            int Index = 0;
            Root.ReadDouble(Result, ref Index);
            return Result;
        }

        public int AsXmlDocument(int MetaWriteRole)
        {
            return Root.CreateManager(MetaWriteRole, 0);
        }

    }
}
