using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Draw
{
#if MONOTOUCH
    [global::Foundation.Preserve(AllMembers = true)]
#endif
	internal class PollInterval
    {
        private int LeafCount;
        private XshdRule Root;
        private XshdRule[] ReducibleNodes;
        private int MaxDepth;
        private int LastColor;
        private XshdRule LastNode;
        private static readonly int[] LevelMasks = new int [] { 128, 64, 32, 16, 8, 4, 2, 1 };

        public PollInterval(int maxDepth)
        {
            MaxDepth = maxDepth;
            LeafCount = 0;
            ReducibleNodes = new XshdRule  [9];

            Root = new XshdRule (0, MaxDepth, this);
            LastColor = 0;
            LastNode = null;
        }

        public void GetByte(int color)
        {
            if (LastColor  != color)
            {
                LastColor  = color;
                Root.ResetMode(color, MaxDepth, 0, this);
            }
            else
            {
                if (LastNode  == null) Root.ResetMode(color, MaxDepth, 0, this); //Case 1: same color than last time, and no last time node for this.
                else LastNode.InternalLog(color);
            }
        }

        public void SetupWatchers()
        {
            int level;
            for (level = MaxDepth - 1; level > 0 && ReducibleNodes[level]  == null; level--){};
            XshdRule P = ReducibleNodes[level];
            ReducibleNodes[level] = P.IsConnected ;
            LeafCount -= P.PrimitiveType();
            LastNode = null;
        }

        public int WriteLog
        {
            get {return LeafCount;}
            set { LeafCount = value;}
        }

        protected XshdRule [] RequiresSSL
        {
            get {return ReducibleNodes;}
        }

        protected void Intercept(XshdRule node)
        {
            LastNode = node;
        }


        public List<TUIColor> CreateWorkItem(int maxColors)
        {
            while (WriteLog > maxColors)
            {
                SetupWatchers();
            }

            List<TUIColor> Result = new List<TUIColor>(WriteLog);
            int cur = 0;
            Root.SetIsRootClass(Result, ref cur);
            return Result;
        }

        public int BeginExecute(int color)
        {
            return Root.HeaderKeyPress(color, 0);
        }

        #if MONOTOUCH
	        [Preserve(AllMembers = true)]
        #endif
        protected class XshdRule
        {
	
            private bool IsLeaf;
            private uint PixelCount;
            private ulong RedSum;
            private ulong GreenSum;
            private ulong BlueSum;

            private XshdRule [] Children;
            private XshdRule NextReducible;
            private int PaletteIndex;

            public XshdRule(int level, int maxDepth, PollInterval owner)
            {
                IsLeaf = (level == maxDepth);
                BlueSum = GreenSum = RedSum = 0;
                PixelCount = 0;

                if (IsLeaf)
                {
                    owner.WriteLog++;
                    NextReducible = null;
                    Children = null;
                }
                else
                {
                    NextReducible = owner.RequiresSSL [level];
                    owner.RequiresSSL [level] = this;
                    Children = new XshdRule [8];
                }
            }

            public void ResetMode(int color, int maxDepth, int level, PollInterval owner)
            {
                if (IsLeaf)
                {
                    InternalLog(color);
                    owner.Intercept(this);
                    return;
                }

                int shift = 7 - level;
                int pos = (((((int)color >> 16) & 0xFF) & LevelMasks[level]) >> shift - 2) | (((((int)color >> 8) & 0xFF) & LevelMasks[level]) >> shift - 1) | ((( color & 0xFF) & LevelMasks[level]) >> shift);
                XshdRule  Pi = Children[pos];
                if (Pi  == null) 
                {
                    Pi = new XshdRule (level + 1, maxDepth, owner);
                    Children[pos] = Pi;
                }
                Pi.ResetMode(color, maxDepth, level + 1, owner);
            }

            public XshdRule  IsConnected
            {
                get {return NextReducible;}
                set {NextReducible = value;}
            }

            public XshdRule [] Address1
            {
                get {return Children;}
            }
            public int PrimitiveType()
            {
                int Result = 0;
	
                BlueSum = GreenSum = RedSum = 0;
                PixelCount  = 0;

                for (int i = 0; i < 8; i++)
                {
                    if (Children[i] != null)
                    {
                        RedSum  += Children[i].RedSum ;
                        GreenSum += Children[i].GreenSum ;
                        BlueSum += Children[i].BlueSum ;
                        PixelCount   += Children[i].PixelCount ;
                        Result ++;
                        Children[i] = null;
                    }
                }

                IsLeaf = true;

                return Result - 1;
            }

            public void SetIsRootClass(List<TUIColor> palette, ref int index)
            {
                if (IsLeaf)
                {
                    PaletteIndex  = index++;
                    palette.Add(TUIColor.FromArgb((int)(RedSum  / PixelCount) , (int)(GreenSum / PixelCount) , (int)(BlueSum / PixelCount) ));
                }
                else
                {
                    for (int i = 0; i < 8; i++)
                    {
                        if (Children[i] != null) Children[i].SetIsRootClass(palette, ref index);
                    }
                }
            }

            public int HeaderKeyPress(int color, int level)
            {
                int Result = PaletteIndex ;
                if (IsLeaf)
                {
                    return Result;
                }
                else
                {
                    int shift = 7 - level;
                    int pos = (((((int)color >> 16) & 0xFF) & LevelMasks[level]) >> shift - 2) | (((((int)color >> 8) & 0xFF) & LevelMasks[level]) >> shift - 1) | ((( color & 0xFF) & LevelMasks[level]) >> shift);
                    if (Children[pos] != null) return Children[pos].HeaderKeyPress(color, level + 1);
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                }
                return Result;
            }

            public void InternalLog(int color)
            {
                PixelCount++;
                RedSum += (uint)((color >> 16) & 0xFF);
                GreenSum += (uint)((color >> 8) & 0xFF);
                BlueSum += (uint)(color & 0xFF);
            }
        }
    }
}
