/*
 * Builds SVG fill definitions, linear and radial gradients, image patterns and hatch patterns, as
 * nested element keys and gives each distinct key a numbered id. Every builder fills an ObjChain1
 * with an outer element and its children, then TryWriteLock looks it up by value: an identical
 * fill already seen reuses its id, and a new one is appended to UniqueChains. The stored chains
 * can be read back by index, and InternalTcpIp tells how many exist. OpenMaster turns a hatch
 * style into a background rect plus foreground rects or lines.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FlexCel.Render
{
    internal class StagedTask
    {
        /// <summary>
        /// Prefix put before every id; a null prefix becomes empty.
        /// </summary>
        string Tracker;

        /// <summary>
        /// Maps each key to its 1-based number using ObjChain1 value equality, so fills built
        /// separately but with identical contents share one entry.
        /// </summary>
        Dictionary<ObjChain1, int> LockerObj = new Dictionary<ObjChain1, int>();
        /// <summary>
        /// Keys in first-seen order; the key numbered n sits at index n-1.
        /// </summary>
        List<ObjChain1> UniqueChains = new List<ObjChain1>();

        internal StagedTask(string LogOnProvider)
        {
            if (LogOnProvider == null)
                Tracker = string.Empty;
            else
                Tracker = LogOnProvider;
        }

		public int InternalTcpIp
		{
			get
			{
				return UniqueChains.Count;
			}
		}

		string TryWriteLock(ObjChain1 Recover)
		{
			int i;
			// The first new key gets number 1 and id prefix+fill01, a second distinct key gets
			// fill02, and repeating the first returns fill01 again without adding anything.
			if (LockerObj.TryGetValue(Recover, out i))
				return ProcessPost(i);

            UniqueChains.Add(Recover);
            // The number is read after Add, so it equals the new count and is therefore 1-based.
            LockerObj[Recover] = UniqueChains.Count;

            return ProcessPost(UniqueChains.Count);
		}

		/// <summary>
		/// Turns each color-blend entry into a stop element with offset, stop-color and
		/// stop-opacity from alpha/255, e.g. alpha 51 gives 0.2. When Referer is true the order is
		/// reversed and each position mirrored: positions 0, 0.3, 1 become offsets 0, 0.7, 1, still
		/// ascending.
		/// </summary>
		LeafAlias[] TestReIndex(TUIColorBlend PreviousLine, bool Referer)
		{
			LeafAlias[] SlideStop = new LeafAlias[PreviousLine.Count];

			for (int i = 0; i < SlideStop.Length; i++)
			{
				int index = Referer ? SlideStop.Length - i - 1 : i;
				SlideStop[index] = new LeafAlias();
				SlideStop[index].Foldings = "stop";
				SlideStop[index].GssymStream = new Deleted[3];

				double position = Referer ? 1 - PreviousLine[i].Position : PreviousLine[i].Position;
                SlideStop[index].GssymStream[0] = new Deleted(Wrapper.StringObj, position);
                SlideStop[index].GssymStream[1] = new Deleted(Wrapper.ShowEndOfLine, PreviousLine[i].Color);
                SlideStop[index].GssymStream[2] = new Deleted(Wrapper.SslSettings, PreviousLine[i].Color.A/255.0);
            }

			return SlideStop;
		}

		bool GetLightness(double[] SelectedThread)
		{
			// True when the matrix differs from identity 1 0 0 1 0 0; it reads indexes 0 to 5, so
			// the array needs at least six entries.
			return (SelectedThread[0] != 1 || SelectedThread[1] != 0 || SelectedThread[2] != 0 || SelectedThread[3] != 1 || SelectedThread[4] != 0 || SelectedThread[5] != 0);
		}

		string AlertAll(double[] ContentVisible)
		{
			StringBuilder Expr1 = new StringBuilder("matrix(");
			for (int i = 0; i < ContentVisible.Length; i++)
			{
				if (i > 0) Expr1.Append(" ");
				Expr1.Append(FloatParser.DoAsserts(ContentVisible[i]));
			}
			Expr1.Append(")");
			return Expr1.ToString();
		}

		/// <summary>
		/// The linear gradient runs horizontally from the rectangle's left edge to its right edge
		/// at its vertical middle, in user space units; e.g. Top 10 and Bottom 30 give y1 = y2 =
		/// 20.
		/// </summary>
		internal string ExcludeTypes(TUILinearGradientBrush FillText)
		{
			ObjChain1 CacheKey = new ObjChain1();
			CacheKey.OuterJoined = new LeafAlias();
			CacheKey.OuterJoined.Foldings = "linearGradient";

			// The transform is only added for a non-identity transform.
			if (GetLightness(FillText.TransformElements))
			{
				CacheKey.OuterJoined.GssymStream = new Deleted[6];

				double Middle = (FillText.Rectangle.Top + FillText.Rectangle.Bottom) / 2;
				CacheKey.OuterJoined.GssymStream[0] = new Deleted(Wrapper.CopyIdHeader, FillText.Rectangle.Left);
				CacheKey.OuterJoined.GssymStream[1] = new Deleted(Wrapper.EnvVarKey, Middle);
				CacheKey.OuterJoined.GssymStream[2] = new Deleted(Wrapper.PrOnVar, FillText.Rectangle.Right);
				CacheKey.OuterJoined.GssymStream[3] = new Deleted(Wrapper.YyNames, Middle);
                // The transform sits before gradientUnits, so keys with and without a transform
                // differ in length and never compare equal.
                CacheKey.OuterJoined.GssymStream[4] = new Deleted(Wrapper.LineTerminator, AlertAll(FillText.TransformElements));
                CacheKey.OuterJoined.GssymStream[5] = new Deleted(Wrapper.ShowWarnings, "userSpaceOnUse");
            }
			else
			{
				CacheKey.OuterJoined.GssymStream = new Deleted[5];
				double Middle = (FillText.Rectangle.Top + FillText.Rectangle.Bottom) / 2;
				CacheKey.OuterJoined.GssymStream[0] = new Deleted(Wrapper.CopyIdHeader, FillText.Rectangle.Left);
				CacheKey.OuterJoined.GssymStream[1] = new Deleted(Wrapper.EnvVarKey, Middle);
				CacheKey.OuterJoined.GssymStream[2] = new Deleted(Wrapper.PrOnVar, FillText.Rectangle.Right);
				CacheKey.OuterJoined.GssymStream[3] = new Deleted(Wrapper.YyNames, Middle);
				CacheKey.OuterJoined.GssymStream[4] = new Deleted(Wrapper.ShowWarnings, "userSpaceOnUse");
			}
			
			CacheKey.NotInheritable = TestReIndex(FillText.InterpolationColors, false);

			return TryWriteLock(CacheKey);
		}

		/// <summary>
		/// The radial gradient's stops come from TestReIndex with the order reversed and positions
		/// mirrored.
		/// </summary>
		internal string Compute(TUIPathGradientBrush UselessOption1)
		{
            ObjChain1 CacheKey = new ObjChain1();
			CacheKey.OuterJoined = new LeafAlias();
			CacheKey.OuterJoined.Foldings = "radialGradient";

			if (GetLightness(UselessOption1.TransformElements))
			{
                CacheKey.OuterJoined.GssymStream = new Deleted[0];
            }
			else
			{
				CacheKey.OuterJoined.GssymStream = new Deleted[0];
			}
			
			CacheKey.NotInheritable = TestReIndex(UselessOption1.InterpolationColors, true);

			return TryWriteLock(CacheKey);
		}

		#region Gel patterns
		/// <summary>
		/// Texture pattern key: a tile at 0,0 the size of the image in user space, with
		/// patternTransform added at index 5 only for a non-identity transform.
		/// </summary>
		internal string ToGdkRectangle(TUITextureBrush IntProperty3)
		{
			ObjChain1 CacheKey = new ObjChain1();
			CacheKey.OuterJoined = new LeafAlias();
			CacheKey.OuterJoined.Foldings = "pattern";

			if (GetLightness(IntProperty3.TransformElements))
			{
                CacheKey.OuterJoined.GssymStream = new Deleted[6];
                CacheKey.OuterJoined.GssymStream[5] = new Deleted(Wrapper.BannerStyle, AlertAll(IntProperty3.TransformElements));
            }
			else
			{
				CacheKey.OuterJoined.GssymStream = new Deleted[5];
			}

            // These are set after the array is sized, so they fill indexes 0 to 4 in both
            // branches.
            CacheKey.OuterJoined.GssymStream[0] = new Deleted(Wrapper.RequestHeaders, 0);
            CacheKey.OuterJoined.GssymStream[1] = new Deleted(Wrapper.LoopSym, 0);
            CacheKey.OuterJoined.GssymStream[2] = new Deleted(Wrapper.Projections, IntProperty3.Image.Width);
            CacheKey.OuterJoined.GssymStream[3] = new Deleted(Wrapper.Ptable, IntProperty3.Image.Height);
            CacheKey.OuterJoined.GssymStream[4] = new Deleted(Wrapper.Durability, "userSpaceOnUse");

			CacheKey.NotInheritable = new LeafAlias[1];
			CacheKey.NotInheritable[0] = new LeafAlias();

			// The child image element, with the same geometry and href set to this string, is
			// filled in only when TransformCall returns a non-null string.
			string CacheName = FloatParser.TransformCall(IntProperty3.Image, null, -1, false);
			if (CacheName != null)
			{
				CacheKey.NotInheritable[0].Foldings = "image";
                CacheKey.NotInheritable[0].GssymStream = new Deleted[5];
                CacheKey.NotInheritable[0].GssymStream[0] = new Deleted(Wrapper.RequestHeaders, 0);
                CacheKey.NotInheritable[0].GssymStream[1] = new Deleted(Wrapper.LoopSym, 0);
                CacheKey.NotInheritable[0].GssymStream[2] = new Deleted(Wrapper.Projections, IntProperty3.Image.Width);
                CacheKey.NotInheritable[0].GssymStream[3] = new Deleted(Wrapper.Ptable, IntProperty3.Image.Height);
                CacheKey.NotInheritable[0].GssymStream[4] = new Deleted(Wrapper.CurrentStatus, CacheName);
            }

            return TryWriteLock(CacheKey);
		}

		/// <summary>
		/// The children come from OpenMaster, and the pattern's x, y, width and height are copied
		/// from the first four attributes of the first child. That child is always the background
		/// rect at 0,0 sized Size by Size, so the tile matches that square.
		/// </summary>
		internal string SortArray(TUIHatchBrush DisabledMode)
		{
			ObjChain1 CacheKey = new ObjChain1();
			CacheKey.OuterJoined = new LeafAlias();
			CacheKey.OuterJoined.Foldings = "pattern";

			CacheKey.NotInheritable = OpenMaster(DisabledMode.HatchStyle, DisabledMode.ForegroundColor, DisabledMode.BackgroundColor);

			CacheKey.OuterJoined.GssymStream = new Deleted[5];
            CacheKey.OuterJoined.GssymStream[0] = new Deleted(Wrapper.Durability, "userSpaceOnUse");

			LeafAlias Active10 = CacheKey.NotInheritable[0];
			for (int n = 0; n < 4; n++)
			{
				CacheKey.OuterJoined.GssymStream[1 + n] = Active10.GssymStream[n];
			}

			return TryWriteLock(CacheKey);
		}

		void AddMarshalInfo(List<LeafAlias> Created, TUIColor Regular, TUIRectangle IsDefaultValue)
		{
            LeafAlias Created1 = MaxLength(Regular, IsDefaultValue);

			Created.Add(Created1);
		}

		/// <summary>
		/// Builds a rect element with position, size, fill color and fill-opacity from alpha/255.
		/// </summary>
		static LeafAlias MaxLength(TUIColor Value3, TUIRectangle AccessorSecond)
		{
            LeafAlias Mod1 = new LeafAlias();
			Mod1.Foldings = "rect";
			
			Mod1.GssymStream = new Deleted[6];
            Mod1.GssymStream[0] = new Deleted(Wrapper.RequestHeaders, AccessorSecond.X);
            Mod1.GssymStream[1] = new Deleted(Wrapper.LoopSym, AccessorSecond.Y);
            Mod1.GssymStream[2] = new Deleted(Wrapper.Projections, AccessorSecond.Width);
            Mod1.GssymStream[3] = new Deleted(Wrapper.Ptable, AccessorSecond.Height);
            Mod1.GssymStream[4] = new Deleted(Wrapper.ExpiresUtc, Value3);
            Mod1.GssymStream[5] = new Deleted(Wrapper.Event8, Value3.A / 255.0);

			return Mod1;
		}

		void ResolveAsType(List<LeafAlias> ChildNodes, TUIColor MessageCount, int LastChangeDate, int ExtraData, int InnerException, int HandlesClause)
		{
			LeafAlias ChildNode = AddGotoOrigin(MessageCount, LastChangeDate, ExtraData, InnerException, HandlesClause);

			ChildNodes.Add(ChildNode);
		}

		/// <summary>
		/// Builds a line element from integer endpoints converted to double, a fixed stroke width
		/// of 1.5, stroke color and stroke-opacity from alpha/255.
		/// </summary>
		static LeafAlias AddGotoOrigin(TUIColor LChevron, int ValueString, int CreditText, int ILOffset, int MTA2STA)
		{
            LeafAlias Line = new LeafAlias();
			Line.Foldings = "line";

			Line.GssymStream = new Deleted[7];
            Line.GssymStream[0] = new Deleted(Wrapper.CopyIdHeader, (double)ValueString);
            Line.GssymStream[1] = new Deleted(Wrapper.EnvVarKey, (double)CreditText);
            Line.GssymStream[2] = new Deleted(Wrapper.PrOnVar, (double)ILOffset);
            Line.GssymStream[3] = new Deleted(Wrapper.YyNames, (double)MTA2STA);
            Line.GssymStream[4] = new Deleted(Wrapper.SumName, 1.5);
            Line.GssymStream[5] = new Deleted(Wrapper.ResourceXslt, LChevron);
            Line.GssymStream[6] = new Deleted(Wrapper.TheDictionary, LChevron.A / 255.0);

			return Line;
		}
		
		/// <summary>
		/// Returns the hatch tile's elements: shapes in the foreground color for the style, then
		/// the background rect inserted first so it is painted beneath them. Styles with no case,
		/// and the halftone group below, add no shapes and leave only the background at the default
		/// Size 2.
		/// </summary>
		LeafAlias[] OpenMaster(TUIHatchStyle InReceive, TUIColor IsBoundary, TUIColor SelectedNodes)
		{
			List<LeafAlias> Result = new List<LeafAlias>();
			int Size = 2;

			switch (InReceive)
			{
				// One-unit tile with two half-unit squares: i=0 gives (0,0) and i=1 gives
				// (0.5,0.5), a diagonal checkerboard.
				case TUIHatchStyle.Percent50:
					Size = 1;
					for (int i = 0; i < 2; i++)
					{
						AddMarshalInfo(Result, IsBoundary, new TUIRectangle(((i % 2) == 0) ? 0 : 0.5f, (float)i * 0.5f, 0.5, 0.5));
					}
					break;

				case TUIHatchStyle.Percent75:
					Size = 2;
					for (int i = 0; i < 2; i++)
						AddMarshalInfo(Result, IsBoundary, new TUIRectangle(0.5, i, 1.5, 0.5));

					for (int i = 0; i < 2; i++)
					{
						AddMarshalInfo(Result, IsBoundary, new TUIRectangle(0, i + 0.5f, 1, 0.5));
						AddMarshalInfo(Result, IsBoundary, new TUIRectangle(1.5, i + 0.5f, 0.6f, 0.6f));
					}
					break;

				// Squares at (0,0), (1,0.5), (0,1) and (1,1.5) in a 2-unit tile.
				case TUIHatchStyle.Percent25:
					Size = 2;
					for (int i = 0; i < 4; i++)
					{
						AddMarshalInfo(Result, IsBoundary, new TUIRectangle(i % 2, i * 0.5f, 0.5, 0.5));
					}
					break;

				case TUIHatchStyle.DarkHorizontal:
					Size = 4;
					AddMarshalInfo(Result, IsBoundary, new TUIRectangle(0, 0, 5, 2));
					break;

				case TUIHatchStyle.DarkVertical:
					Size = 4;
					AddMarshalInfo(Result, IsBoundary, new TUIRectangle(0, 0, 2, 5));
					break;

				// Three parallel lines of slope 1 whose start x values are 4 apart, equal to the
				// tile size; the Light variant uses the same lines.
				case TUIHatchStyle.DarkUpwardDiagonal:
					Size = 4;
					ResolveAsType(Result, IsBoundary, -4, -4, 8, 8);
					ResolveAsType(Result, IsBoundary, -8, -4, 4, 8);
					ResolveAsType(Result, IsBoundary, 0, -4, 12, 8);
					break;

				// The same spacing with slope -1, y falling from 8 to -4 as x rises.
				case TUIHatchStyle.DarkDownwardDiagonal:
					Size = 4;
					ResolveAsType(Result, IsBoundary, -8, 8, 4, -4);
					ResolveAsType(Result, IsBoundary, -4, 8, 8, -4);
					ResolveAsType(Result, IsBoundary, 0, 8, 12, -4);
					break;

				// 2-unit squares at (0,0) and (2,2) in the 4-unit tile.
				case TUIHatchStyle.SmallCheckerBoard:
					Size = 4;
					for (int i = 0; i < 2; i++)
						AddMarshalInfo(Result, IsBoundary, new TUIRectangle(i % 2 * 2, i * 2, 2, 2));

					break;

				case TUIHatchStyle.Percent70:
					Size = 2;
					for (int i = 0; i < 2; i++)
						AddMarshalInfo(Result, IsBoundary, new TUIRectangle(0.5, i, 1.5, 0.5));

					for (int i = 0; i < 2; i++)
					{
						AddMarshalInfo(Result, IsBoundary, new TUIRectangle(0, i + 0.5f, 1, 0.5));
						AddMarshalInfo(Result, IsBoundary, new TUIRectangle(1.5, i + 0.5f, 0.6f, 0.6f));
					}
					break;

				case TUIHatchStyle.LightHorizontal:
					Size = 4;
					AddMarshalInfo(Result, IsBoundary, new TUIRectangle(0, 0, 5, 1));
					break;

				case TUIHatchStyle.LightVertical:
					Size = 4;
					AddMarshalInfo(Result, IsBoundary, new TUIRectangle(0, 0, 1, 5));
					break;

				case TUIHatchStyle.LightUpwardDiagonal:
					Size = 4;
					ResolveAsType(Result, IsBoundary, -4, -4, 8, 8);
					ResolveAsType(Result, IsBoundary, -8, -4, 4, 8);
					ResolveAsType(Result, IsBoundary, 0, -4, 12, 8);
					break;

				case TUIHatchStyle.LightDownwardDiagonal:
					Size = 4;
					ResolveAsType(Result, IsBoundary, -8, 8, 4, -4);
					ResolveAsType(Result, IsBoundary, -4, 8, 8, -4);
					ResolveAsType(Result, IsBoundary, 0, 8, 12, -4);
					break;

				case TUIHatchStyle.SmallGrid:
					Size = 4;
					AddMarshalInfo(Result, IsBoundary, new TUIRectangle(0, 0, 5, 1));
					AddMarshalInfo(Result, IsBoundary, new TUIRectangle(0, 0, 1, 5));
					break;

				// The three slope-1 lines plus one line of slope -1.
				case TUIHatchStyle.Percent60:
					Size = 4;
					ResolveAsType(Result, IsBoundary, -4, -4, 8, 8);
					ResolveAsType(Result, IsBoundary, -8, -4, 4, 8);
					ResolveAsType(Result, IsBoundary, 0, -4, 12, 8);
					ResolveAsType(Result, IsBoundary, -4, 8, 8, -4);
					break;

				case TUIHatchStyle.Percent10:
					Size = 2;
					for (int i = 0; i < 2; i++)
					{
						AddMarshalInfo(Result, IsBoundary, new TUIRectangle(i % 2, i, 0.5, 0.5));
					}
					break;

				// Half-unit squares at (0,0), (2,1), (0,2) and (2,3) in a 4-unit tile.
				case TUIHatchStyle.Percent05:
					Size = 4;
					for (int i = 0; i < 4; i++)
					{
						AddMarshalInfo(Result, IsBoundary, new TUIRectangle(i % 2 * 2, i, 0.5, 0.5));
					}
					break;

				case TUIHatchStyle.Percent20:
				case TUIHatchStyle.Percent30:
				case TUIHatchStyle.Percent40:
				case TUIHatchStyle.Percent80:
				case TUIHatchStyle.Percent90:
				case TUIHatchStyle.WideDownwardDiagonal:
				case TUIHatchStyle.WideUpwardDiagonal:
				case TUIHatchStyle.NarrowVertical:
				case TUIHatchStyle.NarrowHorizontal:
					{
						//This properties are actually kind of complicated because they are halftones. Not sure we can exactly replicate them.
						//See http://support.microsoft.com/kb/308252/ for a picture of the real thing.
					}
					break;
			}
			// Runs after every case, so every result starts with the background rect; SortArray
			// reads it at index 0.
			Result.Insert(0, MaxLength(SelectedNodes, new FlexCel.Core.TUIRectangle(0, 0, Size, Size)));

			return Result.ToArray();
		}

		#endregion

		/// <summary>
		/// The number has at least two digits: 7 gives prefix+fill07, 123 gives prefix+fill123.
		/// </summary>
		internal string ProcessPost(int IsFolded)
        {
            return Tracker + "fill" + IsFolded.ToString("00");
        }

        /// <summary>
        /// Zero-based, so the key behind id number n is this[n-1].
        /// </summary>
        public ObjChain1 this[int InKeyword]
        {
            get { return UniqueChains[InKeyword]; }
        }
    }
}
