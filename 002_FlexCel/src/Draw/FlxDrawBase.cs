/*
 * Drawing helpers on System.Drawing: a conversion from a GDI+ Blend into a color blend between two
 * colors, an in-memory 32-bit ARGB bitmap with a Graphics surface that hands out wrappers and
 * finally gives away the image, and an octree color quantizer. The quantizer is fed colors one at
 * a time. Directives then merges the deepest nodes until few enough leaves remain and numbers the
 * leaves into a palette, after which GenTypedArgs maps a color to its palette index.
 */
using System;

using FlexCel.Core;
using System.Collections.Generic;

#pragma warning disable 1591 

namespace FlexCel.Draw
{
    internal static class CallStackItem
    {
 
        /// <summary>
        /// Linear blend per channel, truncated to a byte: with StartColor.R 0, EndColor.R 200 and
        /// Factor 0.5 the red value is 100.
        /// </summary>
        private static TUIColor InterpolateColor(TUIColor StartColor, TUIColor EndColor, double Factor)
        {
            return TUIColor.FromArgb(
                (int)(byte)(StartColor.A + ((EndColor.A - StartColor.A) * Factor)),
                (int)(byte)(StartColor.R + ((EndColor.R - StartColor.R) * Factor)),
                (int)(byte)(StartColor.G + ((EndColor.G - StartColor.G) * Factor)),
                (int)(byte)(StartColor.B + ((EndColor.B - StartColor.B) * Factor)));
        }

        public static TUIColorBlend MissingJson(System.Drawing.Drawing2D.Blend aBlend, TUIColor StartColor, TUIColor EndColor)
        {
            // One stop for each factor, but never fewer than two.
            TUIColorBlend Result= new TUIColorBlend(Math.Max(aBlend.Factors.Length, 2));
            double LastFactor = 0;
            double LastPos = 0;

            for (int i = 0; i < Result.Count; i++)
            {
                // Arrays with a single entry are ignored, and stops past the end of an array keep
                // the value set at the bottom of the loop.
                if (aBlend.Factors.Length > 1 && i < aBlend.Factors.Length) LastFactor = aBlend.Factors[i];
                if (aBlend.Positions.Length > 1 && i < aBlend.Positions.Length) LastPos = aBlend.Positions[i];

                Result[i] = new TUIGradientStop(LastPos, CallStackItem.InterpolateColor(StartColor, EndColor, LastFactor));

                // After the first stop both defaults become 1, so with one or no factors the
                // result is StartColor at 0 and EndColor at 1.
                LastFactor = 1;
                LastPos = 1;
            }

            return Result;
        }


    }



    /// <summary>
    /// A base tool (memory) to draw images or to a bitmap.
    /// </summary>
    /// <remarks>
    /// This tool sends the output to a memory tool, and you can choose any format to get from this memory
    /// into the final image. This way you can save for example to a Jpeg or a Png without
    /// requiring any Gdi function: The memory is not associated to any device or window handle.
    /// </remarks>
    internal class BaseTool : BlackBranchVal
    {
        private System.Drawing.Bitmap FTheImage;
        private System.Drawing.Graphics g;

        internal BaseTool(double Resolution, TUISmoothingMode aSmoothingMode, bool AntiAliasText, TUIInterpolationMode aInterpolationMode, TUIColor BackColor, int Width, int Height)
        {
            FTheImage = GdipBitmapConstructor.CreateBitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb, Resolution, Resolution);

            this.g = System.Drawing.Graphics.FromImage(FTheImage);
            if (!BackColor.IsEmpty)
            {
                using (TUIBrush Brush= TUISolidBrush.Create(BackColor))
                    g.FillRectangle(((IGdipUIBrush)Brush).Handle, 0, 0, Width + 1, Height + 1);
            }
            g.SmoothingMode = (System.Drawing.Drawing2D.SmoothingMode)aSmoothingMode;
            g.InterpolationMode = (System.Drawing.Drawing2D.InterpolationMode)aInterpolationMode;
            if (AntiAliasText) g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            g.PageUnit = System.Drawing.GraphicsUnit.Point;
        }

        internal override EmittedLinkTo EvenPow()
        {
            return new SharpTreeNode(g);
        }


        internal override TUIGraphics ParseBool()
        {
            return new TGdipUIGraphics(g, false);
        }

        internal override TUIImage GetGamma()
        {
            // Ownership of the bitmap moves to the returned image, and the field is cleared so
            // Dispose will not free it; the image can be taken only once.
            TGdipUIImage Result= new TGdipUIImage(FTheImage, true);
            FTheImage = null;
            return Result;
        }

        internal override TUISmoothingMode CorType
        {
            get { return (TUISmoothingMode)g.SmoothingMode; }
            set { g.SmoothingMode = (System.Drawing.Drawing2D.SmoothingMode)value; }
        }

        /// <summary>
        /// Managed resources are freed only when Disposing is true, and both fields are nulled so a
        /// second call does nothing here.
        /// </summary>
        protected override void Dispose(bool Disposing)
        {
            if (Disposing)
            {
                if (FTheImage != null)
                    ((IDisposable)(FTheImage)).Dispose();
                FTheImage = null;

                if (g != null)
                    g.Dispose();
                g = null;
            }

            base.Dispose(Disposing);
        }
    }





    /// <summary>
    /// A node of the Octrees is really a quantize slot.
    /// </summary>
    internal class ForwardedModel
    {
        /// <summary>
        /// Leaves hold a pixel count and channel sums; inner nodes hold up to eight children and
        /// sit on a linked list of reducible nodes for their level.
        /// </summary>
        protected class TreeNode
        {
            bool IsLeaf;

            //Node data for leafs.
            uint PixelCount;
            ulong RedSum, GreenSum, BlueSum;

            TreeNode[] Children;
            TreeNode NextNode;

            int PaletteIndex;

            public TreeNode(int Level, int MaxLevel, ForwardedModel Tree)
            {
                // Only nodes at MaxLevel start as leaves and raise the tree's leaf count; the
                // others are pushed onto the front of the list for their level.
                IsLeaf = Level == MaxLevel;
                RedSum = GreenSum = BlueSum = 0;
                PixelCount = 0;

                if (IsLeaf)
                {
                    Tree.CodeValue1++;
                    NextNode = null;
                    Children = null;
                    return;
                }


                //Add this node to the list of reducible nodes at its level
                NextNode = Tree.AsLocalTime[Level];
                Tree.AsLocalTime[Level] = this;
                Children = new TreeNode[8];
            }


            /// <summary>
            /// Walks down one level per call, choosing the child from one bit of each channel, and
            /// counts the color on the leaf it reaches, which becomes the tree's last node.
            /// </summary>
            public void AddColor(int Color, int MaxLevel, int Level, ForwardedModel Tree)
            {
                if (IsLeaf)
                {
                    Increment(Color);
                    Tree.OverrideMethod(this);
                    return;
                }

                int Shift = 7 - Level;
                // The child index takes bit Mask[Level] of red, green and blue as bits 2, 1 and 0:
                // at level 0, color 0xFF8000 gives red 1, green 1 and blue 0, so the index is 6.
                int ChildIndex = (((Color >> 16) & 0xFF) & Mask[Level]) >> Shift << 2 |
                                 (((Color >> 8) & 0xFF) & Mask[Level]) >> Shift << 1 |
                                 (((Color) & 0xFF) & Mask[Level]) >> (Shift);

                TreeNode Result = Children[ChildIndex];

                if (Result == null)
                {
                    Result = new TreeNode(Level + 1, MaxLevel, Tree);
                    Children[ChildIndex] = Result;
                }
                Result.AddColor(Color, MaxLevel, Level + 1, Tree);
            }

            public TreeNode NextReducible
            {
                get { return NextNode; }
                set { NextNode = value; }
            }

            public TreeNode[] ChildNodes
            {
                get { return Children; }
            }

            /// <summary>
            /// Folds all children's sums and counts into this node, drops the children and turns
            /// the node into a leaf. It returns the child count minus one, which is the net fall in
            /// leaves, so 3 children lower the count by 2.
            /// </summary>
            public int Reduce()
            {
                RedSum = GreenSum = BlueSum = 0;
                int Result = 0;
                for (int i = 0; i < 8; i++)
                {
                    TreeNode t = Children[i];
                    if (t != null)
                    {
                        RedSum += t.RedSum;
                        GreenSum += t.GreenSum;
                        BlueSum += t.BlueSum;
                        PixelCount += t.PixelCount;
                        Result++;
                        Children[i] = null;
                    }
                }

                IsLeaf = true;
                return Result - 1;
            }

            public void FillPalette(List<TUIColor> Palette, ref int Index)
            {
                if (IsLeaf)
                {
                    // Leaves get consecutive indices in depth-first order, and their color is the
                    // average of the summed channels.
                    PaletteIndex = Index++;
                    Palette.Add(TUIColor.FromArgb((int)(RedSum / PixelCount), (int)(GreenSum/PixelCount), (int)(BlueSum/PixelCount)));
                }
                else
                {
                    for (int i = 0; i < 8; i++)
                    {
                        TreeNode t = Children[i];
                        if (t != null)
                            t.FillPalette(Palette, ref Index);
                    }
                }
            }

            /// <summary>
            /// Follows the same bit path as AddColor until it reaches a leaf. It needs FillPalette
            /// to have set the indices, and a color whose path ends at a missing child raises
            /// ErrInternal.
            /// </summary>
            public int GetPaletteIndex(int Color, int Level)
            {
                int Result = PaletteIndex;
                if (!IsLeaf)
                {
                    int Shift = 7 - Level;
                    int ChildIndex = (((Color >> 16) & 0xFF) & Mask[Level]) >> Shift << 2 |
                                     (((Color >> 8) & 0xFF) & Mask[Level]) >> Shift << 1 |
                                     (((Color) & 0xFF) & Mask[Level]) >> (Shift);


                    if (Children[ChildIndex] != null) Result = Children[ChildIndex].GetPaletteIndex(Color, Level + 1);
                    else FlxMessages.ThrowException(FlxErr.ErrInternal);
                }

                return Result;
            }

            public void Increment(int Color)
            {
                PixelCount++;
                RedSum += (ulong)((Color >> 16) & 0xFF);
                GreenSum += (ulong)((Color >> 8) & 0xFF);
                BlueSum += (ulong)((Color) & 0xFF);
            }

        }

        private TreeNode FRoot;

        private int FLeafCount;
        TreeNode[] FReducibleNodes;

        int FMaxLevel;
        TreeNode FLastNode;
        int FLastColor;

        public ForwardedModel(int MaxLevel)
        {
            FMaxLevel = MaxLevel;
            FLeafCount = 0;

            // One reducible list per level; the root is created here, so the list for level 0
            // holds it unless MaxLevel is 0.
            FReducibleNodes = new TreeNode[9];
            FRoot = new TreeNode(0, FMaxLevel, this);
            FLastColor = 0;
            FLastNode = null;
        }

        private static readonly int[] Mask = { 0x80, 0x40, 0x20, 0x10, 0x8, 0x4, 0x2, 0x1 };

        public void GetNewEnum(int Color)
        {
            // A repeat of the previous color skips the walk and increments the cached leaf. The
            // cache starts as color 0 with no leaf, so the first 0 still walks the tree.
            if (FLastColor == Color)
            {
                //Adding the same color again: count it on the last leaf if there is one.
                if (FLastNode == null)
                {
                    FLastColor = Color;
                    FRoot.AddColor(Color, FMaxLevel, 0, this);
                }
                else
                {
                    FLastNode.Increment(Color);
                }
            }
            else
            {
                FLastColor = Color;
                FRoot.AddColor(Color, FMaxLevel, 0, this);
            }
        }

        public void GetDisplayName()
        {
            //Find the lowest reducible color
            int Level;
            // Searches from the deepest non-leaf level upward and stops at 0 if no deeper list has
            // nodes, so the root is reduced last.
            for (Level = FMaxLevel - 1; Level > 0 && FReducibleNodes[Level] == null; Level--)
            {}

            //Take any color from this level
            TreeNode t = FReducibleNodes[Level];

            //Remove it from the list.
            FReducibleNodes[Level] = t.NextReducible;

            //Reduce it
            FLeafCount -= t.Reduce();

            // The cached leaf may have been merged into its parent, so the next repeated color
            // must walk the tree again.
            FLastNode = null;
        }

        public int CodeValue1
        {
            get { return FLeafCount; }
            set { FLeafCount = value; }
        }

        protected TreeNode[] AsLocalTime
        {
            get { return FReducibleNodes; }
        }

        protected void OverrideMethod(TreeNode Node)
        {
            FLastNode = Node;
        }

        /// <summary>
        /// Merges nodes until at most MaxColors leaves remain, then builds the palette; this must
        /// run before GenTypedArgs.
        /// </summary>
        public List<TUIColor> Directives(int MaxColors)
        {
            while (CodeValue1 > MaxColors)
                GetDisplayName();

            List<TUIColor> h = new List<TUIColor>(CodeValue1);
            int Index = 0;
            FRoot.FillPalette(h, ref Index);
            return h;
        }

        public int GenTypedArgs(int Color)
        {
            return FRoot.GetPaletteIndex(Color, 0);
        }
    }
}
#pragma warning restore 1591 
