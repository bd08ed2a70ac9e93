/*
 * GDI+ drawing support and palette reduction. UnsafeCode caches one FontCollection per font data
 * key under a lock, and QueryCriteria turns a GDI+ Blend into gradient stops by interpolating
 * between two colors. ObjChain3 owns a 32-bit ARGB bitmap and the Graphics drawing on it, and can
 * hand the bitmap over as an image. CV_ptrtype builds a color tree with eight children per node:
 * SaveToMemory adds colors, IsNotHidden merges nodes until the leaf count fits and lists averaged
 * colors, and Locate then maps a color to its index.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

using System.Collections.Generic;
using System.Security.Permissions;
using FlexCel.Core;
using System.Drawing.Printing;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Draw
{
    /// <summary>
	/// This is the only class that should use unsafe code.
	/// </summary>
	internal static class UnsafeCode
	{
        [System.Security.SecurityCritical]
        public static FontCollection GetNextInAEL(byte[] Foreground)
		{
			lock (StartOffsets)
			{
                TriggerEchoJob Job;

                if (AccessToken.TryGetValue(Foreground, out Job)) return Job.EventPosition;

				Job = new TriggerEchoJob(Foreground);
                AccessToken.Add(Foreground, Job);
				return Job.EventPosition;
			}
		}

        private static readonly Dictionary<byte[], TriggerEchoJob> AccessToken = new Dictionary<byte[], TriggerEchoJob>(new ReadProcessor());
        private static readonly object StartOffsets = new object();
    }

    internal static class QueryCriteria
    {

        /// <summary>
        /// Per-channel linear interpolation: LineHeight 0 yields the first color and 1 the second;
        /// from (0,0,0) to (200,100,50) at 0.5 gives (100,50,25).
        /// </summary>
        private static TUIColor CheckCharacter(TUIColor BeginRegexType, TUIColor GuidId, double LineHeight)
		{
			return TUIColor.FromArgb((byte)(BeginRegexType.R + (GuidId.R - BeginRegexType.R)*LineHeight),
				(byte)(BeginRegexType.G + (GuidId.G - BeginRegexType.G)*LineHeight),
				(byte)(BeginRegexType.B + (GuidId.B - BeginRegexType.B)*LineHeight));
		}

		/// <summary>
		/// Builds one stop per blend factor, at least two. Factor and position come from Supplier
		/// only when that array has more than one entry; otherwise the first stop uses 0 and later
		/// stops use 1, so a single-factor blend becomes Highlight at 0 to ParseUseMaster at 1. A
		/// Positions array shorter than Factors leaves the extra stops at position 1.
		/// </summary>
		static public TUIColorBlend SomeMethod(Blend Supplier, TUIColor Highlight, TUIColor ParseUseMaster)
		{
			TUIColorBlend Result = new TUIColorBlend(Math.Max(Supplier.Factors.Length, 2));
			double Factor = 0;
			double Position = 0;
			for (int i = 0; i < Result.Count; i++)
			{
				if (Supplier.Factors.Length > 1 && i < Supplier.Factors.Length) Factor = Supplier.Factors[i];
				if (Supplier.Positions.Length > 1 && i < Supplier.Positions.Length) Position = Supplier.Positions[i];
				Result[i] = new TUIGradientStop(Position, CheckCharacter(Highlight, ParseUseMaster, Factor));
				Factor = 1;
				Position = 1;
			}

			return Result;
		}
	}

    internal class ObjChain3 : TypeManager
    {
        private Bitmap Continuous;
        private Graphics DaysOfWeek;

        internal ObjChain3(double CompletionText, TUISmoothingMode HasBeenStopped, bool Iterators, TUIInterpolationMode FileID, TUIColor Conferences, int IsNewSlot, int AttemptedValue)
            : base()
        {
            // IsNewSlot and AttemptedValue serve as width and height here and in the fill below;
            // CompletionText is passed for both of the last two arguments.
            Continuous = GdipBitmapConstructor.CreateBitmap(IsNewSlot, AttemptedValue, PixelFormat.Format32bppArgb, CompletionText, CompletionText);
            DaysOfWeek = Graphics.FromImage(Continuous);
            // An empty color leaves the new bitmap as created; the fill runs before PageUnit
            // changes, so its size is in the Graphics default units.
            if (!Conferences.IsEmpty)
            {
                using (TUIBrush NativeBrush = TUISolidBrush.Create(Conferences))
                {
                    DaysOfWeek.FillRectangle(((IGdipUIBrush)NativeBrush).Handle, 0, 0, IsNewSlot + 1, AttemptedValue + 1); //+1 To include bottom right corner.
                }
            }

			DaysOfWeek.SmoothingMode = (SmoothingMode)HasBeenStopped;
			DaysOfWeek.InterpolationMode = (InterpolationMode)FileID;
			if (Iterators) DaysOfWeek.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

			// From here on, coordinates given to this Graphics are in points.
			DaysOfWeek.PageUnit = GraphicsUnit.Point;
		}

		internal override FlexCel.Core.SimpleProperty TestBsonNull()
		{
			return new SubModule2(DaysOfWeek);
		}

		internal override TUIGraphics ChangeLinePart()
		{
            // Each call wraps the same Graphics, which ObjChain3 still disposes in its own
            // Dispose.
            return new TGdipUIGraphics(DaysOfWeek, false);
        }

		/// <summary>
		/// Hands the bitmap to the returned image and clears the field so Dispose leaves it alone;
		/// a second call passes null.
		/// </summary>
		internal override TUIImage Requires()
		{
			var ret = new TGdipUIImage(Continuous, true);
			Continuous = null;
			return ret;
		}

		internal override TUISmoothingMode BuildNumber 
		{
			get
			{
				return (TUISmoothingMode)DaysOfWeek.SmoothingMode;
			}
			set
			{
				DaysOfWeek.SmoothingMode = (SmoothingMode)value;
			}
		}

		protected override void Dispose(bool CanThrow)
		{
			if (CanThrow)
			{
				Continuous?.Dispose();
				Continuous = null;
				DaysOfWeek?.Dispose();
				DaysOfWeek = null;
			}
			base.Dispose(CanThrow);
		}
	}

    /// <summary>
    /// Color tree with one level per bit: a node at level k chooses one of eight children from bit
    /// 7-k of red, green and blue, and MultiStream is the leaf level.
    /// </summary>
    internal class CV_ptrtype
	{
		#region Inner Classes
		/// <summary>
		/// Leaves accumulate a pixel count and channel sums; inner nodes hold eight child slots and
		/// are chained per level for merging.
		/// </summary>
		protected class NodeEvent
		{
			/// <summary>
			/// True for leaves, including inner nodes after HiWord merges their children.
			/// </summary>
			private bool Pushr4;
			/// <summary>
			/// Number of colors added to this leaf; ExactBinding, DwSubBuild and MdHasSecurity hold
			/// the red, green and blue sums.
			/// </summary>
			private uint BaseCommitRev;
			private ulong ExactBinding;
			private ulong DwSubBuild;
			private ulong MdHasSecurity;
			private NodeEvent[] InheritedMaps;
			/// <summary>
			/// Next node at the same level in that level's merge list.
			/// </summary>
			private NodeEvent Refire;
			/// <summary>
			/// Palette index assigned by WriteOutImages.
			/// </summary>
			private int DefaultCharset;

			/// <summary>
			/// Nodes created at the leaf level raise the leaf total; others go to the front of
			/// their level's merge list.
			/// </summary>
			public NodeEvent(int MasterColumn, int LastException, CV_ptrtype Servers)
			{
				Pushr4 = MasterColumn == LastException;
				ExactBinding = DwSubBuild = MdHasSecurity = 0;
				BaseCommitRev = 0;

				if (Pushr4)
				{
					Servers.EllipseOffset++;
					Refire= null;
					InheritedMaps = null;
				}
				else
				{
					Refire = Servers.IsCool[MasterColumn];
					Servers.IsCool[MasterColumn] = this;
					InheritedMaps = new NodeEvent[CV_ptrtype.Thrown.Length];
				}
			}

			/// <summary>
			/// Adds one color: a leaf takes it into its sums and becomes the cached last leaf,
			/// while an inner node descends to the matching child, creating it if needed.
			/// </summary>
			public void TypeResult(int ProxyFormat, int AsRegex, int NestedStruct, CV_ptrtype SessionState)
			{
				if (Pushr4)
				{
					SelectToken(ProxyFormat);
					SessionState.HasDefinition(this);
				}
				else
				{
					int ShiftLen = CV_ptrtype.Thrown.Length - 1 - NestedStruct;

					// The child index takes this level's bit from red as bit 2, green as bit 1 and
					// blue as bit 0; at level 0, red 0xFF, green 0x00 and blue 0x80 give 4 | 0 | 1
					// = 5.
					int Index =
						(ProxyFormat  >> 16 & 255 & Thrown[NestedStruct]) >> ShiftLen - 2 |
						(ProxyFormat  >> 8  & 255 & Thrown[NestedStruct]) >> ShiftLen - 1 |
						(ProxyFormat        & 255 & Thrown[NestedStruct]) >> ShiftLen;

					NodeEvent Node = InheritedMaps[Index];
					if (Node == null)
					{
						Node = new NodeEvent(NestedStruct + 1, AsRegex, SessionState);
						InheritedMaps[Index] = Node;
					}
					Node.TypeResult(ProxyFormat, AsRegex, NestedStruct + 1, SessionState);
				}
			}

			public NodeEvent RequestCodec
			{
				get
				{
					return Refire;
				}
				set
				{
					Refire = value;
				}
			}

			public NodeEvent[] Weights
			{
				get
				{
					return InheritedMaps;
				}
			}

			/// <summary>
			/// Merges all children into this node, which becomes a leaf, detaches them, and returns
			/// the net drop in leaves: children removed minus this new leaf.
			/// </summary>
			public int HiWord()
			{
				ExactBinding = DwSubBuild = MdHasSecurity = 0;

				int ChildCount = 0;
				for (int i = 0; i < Thrown.Length; i++)
				{
					if (InheritedMaps[i] != null)
					{
						ExactBinding += InheritedMaps[i].ExactBinding;
						DwSubBuild += InheritedMaps[i].DwSubBuild;
						MdHasSecurity += InheritedMaps[i].MdHasSecurity;
						BaseCommitRev += InheritedMaps[i].BaseCommitRev;

						ChildCount++;
						InheritedMaps[i] = null;
					}
				}


				Pushr4 = true;

				return ChildCount - 1;
			}

            /// <summary>
            /// Visits child slots depth-first in index order, so palette order follows the tree;
            /// each leaf takes the next index and its average color.
            /// </summary>
            public void WriteOutImages(List<TUIColor> OnceProperties, ref int LivePreview)
            {
                if (Pushr4)
                {
                    DefaultCharset = LivePreview++; // Generate the final palette entry
                    OnceProperties.Add(TUIColor.FromArgb((int)(ExactBinding / BaseCommitRev), (int)(DwSubBuild / BaseCommitRev), (int)(MdHasSecurity / BaseCommitRev)));

                }
                else
                {
                    for (int i = 0; i < Thrown.Length; i++)
                    {
                        if (InheritedMaps[i] != null)
                        {
                            InheritedMaps[i].WriteOutImages(OnceProperties, ref LivePreview);
                        }

                    }
                }
            }

            /// <summary>
            /// Walks down with the same index rule to a leaf and returns that leaf's palette index;
            /// a missing child raises an internal error.
            /// </summary>
            public int VerifyState(int NewLineType, int AppInfo)
            {
                int ValueOffset = DefaultCharset;
                if (!Pushr4)
                {
                    int ShiftLen = Thrown.Length - 1 - AppInfo;
                    int Index =
                        (NewLineType >> 16 & 255 & Thrown[AppInfo]) >> ShiftLen - 2 |
                        (NewLineType >> 8 & 255 & Thrown[AppInfo]) >> ShiftLen - 1 |
                        (NewLineType & 255 & Thrown[AppInfo]) >> ShiftLen;

                    if (InheritedMaps[Index] != null) ValueOffset = InheritedMaps[Index].VerifyState(NewLineType, AppInfo + 1);
                    else FlxMessages.ThrowException(FlxErr.ErrInternal);
                }
                return ValueOffset;
            }

            public void SelectToken(int CleanShutdown)
            {
                BaseCommitRev++;
                ExactBinding += (ulong)(CleanShutdown >> 16 & 255);
                DwSubBuild += (ulong)(CleanShutdown >> 8 & 255);
                MdHasSecurity += (ulong)(CleanShutdown & 255);
            }
        }
		#endregion
        ////this is the definition for the array offsets, used for quick shifting and or operations
        private static readonly int[] Thrown = 
		{
			0x80, // Binary for 128
			0x40, // Binary for 64
			0x20, // Binary for 32
			0x10, // Binary for 16
			0x8, // Binary for 8
			0x4, // Binary for 4
			0x2, // Binary for 2
			0x1, // Binary for 1
		};

		/// <summary>
		/// Root node, at level 0.
		/// </summary>
		private NodeEvent SuspensionHost;
		/// <summary>
		/// Current leaf count, exposed as EllipseOffset.
		/// </summary>
		private int FnDo16;
		/// <summary>
		/// Head of the merge list for each level.
		/// </summary>
		private NodeEvent[] ControlCTrap;
		private int MultiStream;
		/// <summary>
		/// Leaf that took the last added color, so a repeat of that color skips the walk from the
		/// root.
		/// </summary>
		private NodeEvent IDENTIFIER;
		/// <summary>
		/// Last color passed to SaveToMemory.
		/// </summary>
		private int GreenLevels;

		public CV_ptrtype(int InMemory)
		{
			MultiStream = InMemory;
			FnDo16 = 0;
			ControlCTrap = new NodeEvent[Thrown.Length + 1];
			SuspensionHost = new NodeEvent(0, MultiStream, this);
			GreenLevels = 0;
			IDENTIFIER = null;
		}

		/// <summary>
		/// A repeat of the previous color goes straight to the cached leaf; any other color, or a
		/// repeat after BuildTag cleared the cache, walks from the root. The initial 0 has no
		/// cached leaf, so a first color 0 is still inserted.
		/// </summary>
		public void SaveToMemory(int ValueDouble)
		{
			if (GreenLevels != ValueDouble)
			{
				GreenLevels = ValueDouble;
				SuspensionHost.TypeResult(ValueDouble, MultiStream, 0, this);
			}
			else
			{
				if (IDENTIFIER == null)
				{
					GreenLevels = ValueDouble;
					SuspensionHost.TypeResult(ValueDouble, MultiStream, 0, this);
				}
				else
				{
					IDENTIFIER.SelectToken(ValueDouble);
				}
			}

		}

		/// <summary>
		/// Merges the head node of the deepest level below the leaves that has candidates. The
		/// cached leaf is cleared because it may have just been detached.
		/// </summary>
		public void BuildTag()
		{
			int ReducibleLevel = MultiStream - 1;
			while (ReducibleLevel > 0 && ControlCTrap[ReducibleLevel] == null) ReducibleLevel--;

			NodeEvent CurrentRuleSet = ControlCTrap[ReducibleLevel];

			ControlCTrap[ReducibleLevel] = CurrentRuleSet.RequestCodec;

			FnDo16 -= CurrentRuleSet.HiWord();

            IDENTIFIER = null;
		}

		public int EllipseOffset
		{
			get
			{
				return FnDo16;
			}
			set
			{
				FnDo16 = value;
			}
		}

		protected NodeEvent[] IsCool
		{
			get
			{
				return ControlCTrap;
			}
		}

		protected void HasDefinition(NodeEvent CurrentRuleSet)
		{
			IDENTIFIER = CurrentRuleSet;
		}

		/// <summary>
		/// Merges until at most Chosen leaves remain, then assigns indexes and returns the average
		/// colors; Locate relies on the indexes set here.
		/// </summary>
		public List<TUIColor> IsNotHidden(int Chosen)
		{
			while (EllipseOffset > Chosen) BuildTag();
			List<TUIColor> OnceProperties = new List<TUIColor>(EllipseOffset);

			int LivePreview = 0;
            SuspensionHost.WriteOutImages(OnceProperties, ref LivePreview);

            return OnceProperties; //Needed for gif, which needs the palette sorted this way.

		}

		/// <summary>
		/// Palette index for a color, valid once IsNotHidden has run.
		/// </summary>
		public int Locate(int Longitude)
		{
			return SuspensionHost.VerifyState(Longitude, 0);
		}
	}
}
