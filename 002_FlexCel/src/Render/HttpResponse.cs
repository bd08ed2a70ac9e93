/*
 * Turns UI brushes into SVG paint definitions (linearGradient, radialGradient and hatch or texture
 * pattern) and returns an id to refer to each one. Every builder fills a ScriptPack with a top
 * ConstantTable and its child tables in Rotate90CCW. The top table holds an element name and
 * PdbException attributes keyed by RequestOnly. GetLogoutUrl then registers the ScriptPack, so an
 * equal key reuses its id. Stored definitions stay reachable in id order through NoElement and the
 * indexer. A transform attribute is written only when the brush matrix is not the identity.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class HttpResponse
	{
		private readonly string Login1;

		/// <summary>
		/// Maps each registered definition to its 1-based id. DefaultShown keeps the same
		/// definitions in first-seen order.
		/// </summary>
		private readonly Dictionary<ScriptPack, int> QueuesElement = new Dictionary<ScriptPack, int>();

		private readonly List<ScriptPack> DefaultShown = new List<ScriptPack>();

		public int NoElement => DefaultShown.Count;

		public ScriptPack this[int IconForeground] => DefaultShown[IconForeground];

		internal HttpResponse(string RoomId)
		{
			if (RoomId == null)
			{
				Login1 = "";
			}
			else
			{
				Login1 = RoomId;
			}
		}

		/// <summary>
		/// Keys are matched by the dictionary's comparison of ScriptPack values. The first
		/// definition gets id 1, and its slot in DefaultShown is 0.
		/// </summary>
		private string GetLogoutUrl(ScriptPack Pencil)
		{
			if (QueuesElement.TryGetValue(Pencil, out var value))
			{
				return ParseTopLevel(value);
			}
			DefaultShown.Add(Pencil);
			QueuesElement[Pencil] = DefaultShown.Count;
			return ParseTopLevel(DefaultShown.Count);
		}

		/// <summary>
		/// Builds one "stop" child for each blend entry, each with three attributes: position,
		/// colour, and alpha as A/255. When EventType is true, the entries are written in reverse
		/// order and each position is mirrored. For example, positions 0.2 and 0.7 become stops 0.3
		/// and 0.8, still in ascending order.
		/// </summary>
		private ConstantTable[] GetUndoStack(TUIColorBlend SequenceNumber, bool EventType)
		{
			ConstantTable[] array = new ConstantTable[SequenceNumber.Count];
			for (int i = 0; i < array.Length; i++)
			{
				// In reverse mode, entry i goes to slot length-1-i, which keeps the mirrored
				// positions ascending.
				int num = (EventType ? array.Length - i - 1 : i);
				array[num] = default(ConstantTable);
				array[num].IsConvertable = "stop";
				array[num].ElementTrie = new PdbException[3];
				double k = ((!EventType) ? SequenceNumber[i].Position : (1.0 - SequenceNumber[i].Position));
				array[num].ElementTrie[0] = new PdbException(RequestOnly.Preferred, k);
				array[num].ElementTrie[1] = new PdbException(RequestOnly.TheTuple, SequenceNumber[i].Color);
				array[num].ElementTrie[2] = new PdbException(RequestOnly.StringInequal, SequenceNumber[i].Color.A / 255.0);
			}
			return array;
		}

		/// <summary>
		/// Returns false only when the first six entries are 1,0,0,1,0,0, the identity matrix. Any
		/// other value means a transform attribute is needed.
		/// </summary>
		private bool ToBsonValue(double[] ReplaceWith)
		{
			if (ReplaceWith[0] == 1.0 && ReplaceWith[1] == 0.0 && ReplaceWith[2] == 0.0 && ReplaceWith[3] == 1.0 && ReplaceWith[4] == 0.0)
			{
				return ReplaceWith[5] != 0.0;
			}
			return true;
		}

		/// <summary>
		/// Joins the formatted values with single spaces inside "matrix(...)". The entries are
		/// written in array order.
		/// </summary>
		private string TestBsonMinKey(double[] IntoKeyword)
		{
			StringBuilder stringBuilder = new StringBuilder("matrix(");
			for (int i = 0; i < IntoKeyword.Length; i++)
			{
				if (i > 0)
				{
					stringBuilder.Append(" ");
				}
				stringBuilder.Append(Redirectable.CreateTopic(IntoKeyword[i]));
			}
			stringBuilder.Append(")");
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Linear gradient: the axis runs from the rectangle's left edge to its right edge at the
		/// vertical midpoint. The stops are written in forward order.
		/// </summary>
		internal string ColumnDouble(TUILinearGradientBrush CompletedTask)
		{
			ScriptPack pencil = default(ScriptPack);
			pencil.DefaultAccept = default(ConstantTable);
			pencil.DefaultAccept.IsConvertable = "linearGradient";
			if (ToBsonValue(CompletedTask.TransformElements))
			{
				pencil.DefaultAccept.ElementTrie = new PdbException[6];
				// Both endpoints share this y. For example, Top 10 and Bottom 30 give 20.
				double num = (CompletedTask.Rectangle.Top + CompletedTask.Rectangle.Bottom) / 2.0;
				pencil.DefaultAccept.ElementTrie[0] = new PdbException(RequestOnly.SEALED, CompletedTask.Rectangle.Left);
				pencil.DefaultAccept.ElementTrie[1] = new PdbException(RequestOnly.ImageUrl, num);
				pencil.DefaultAccept.ElementTrie[2] = new PdbException(RequestOnly.SuspendResume, CompletedTask.Rectangle.Right);
				pencil.DefaultAccept.ElementTrie[3] = new PdbException(RequestOnly.SelectNone, num);
				pencil.DefaultAccept.ElementTrie[4] = new PdbException(RequestOnly.DecimalFloat, TestBsonMinKey(CompletedTask.TransformElements));
				pencil.DefaultAccept.ElementTrie[5] = new PdbException(RequestOnly.FilterSettings, "userSpaceOnUse");
			}
			else
			{
				// With no transform the array is one slot shorter, and the fixed "userSpaceOnUse"
				// attribute moves to index 4.
				pencil.DefaultAccept.ElementTrie = new PdbException[5];
				double num = (CompletedTask.Rectangle.Top + CompletedTask.Rectangle.Bottom) / 2.0;
				pencil.DefaultAccept.ElementTrie[0] = new PdbException(RequestOnly.SEALED, CompletedTask.Rectangle.Left);
				pencil.DefaultAccept.ElementTrie[1] = new PdbException(RequestOnly.ImageUrl, num);
				pencil.DefaultAccept.ElementTrie[2] = new PdbException(RequestOnly.SuspendResume, CompletedTask.Rectangle.Right);
				pencil.DefaultAccept.ElementTrie[3] = new PdbException(RequestOnly.SelectNone, num);
				pencil.DefaultAccept.ElementTrie[4] = new PdbException(RequestOnly.FilterSettings, "userSpaceOnUse");
			}
			pencil.Rotate90CCW = GetUndoStack(CompletedTask.InterpolationColors, EventType: false);
			return GetLogoutUrl(pencil);
		}

		/// <summary>
		/// Radial gradient: uses the brush centre point and a radius from ArrangeCore. The stops
		/// are written reversed and mirrored, so position 0 of the blend ends up at the outer edge.
		/// </summary>
		internal string SetHtml(TUIPathGradientBrush LifetimeEvent)
		{
			ScriptPack pencil = default(ScriptPack);
			pencil.DefaultAccept = default(ConstantTable);
			pencil.DefaultAccept.IsConvertable = "radialGradient";
			// Slot 4 is filled here, before the shared slots 0 to 3 below. In the identity case
			// the array has only four slots.
			if (ToBsonValue(LifetimeEvent.TransformElements))
			{
				pencil.DefaultAccept.ElementTrie = new PdbException[5];
				pencil.DefaultAccept.ElementTrie[4] = new PdbException(RequestOnly.DecimalFloat, TestBsonMinKey(LifetimeEvent.TransformElements));
			}
			else
			{
				pencil.DefaultAccept.ElementTrie = new PdbException[4];
			}
			pencil.DefaultAccept.ElementTrie[0] = new PdbException(RequestOnly.FilterSettings, "userSpaceOnUse");
			pencil.DefaultAccept.ElementTrie[1] = new PdbException(RequestOnly.StatePaused, LifetimeEvent.CenterPoint.X);
			pencil.DefaultAccept.ElementTrie[2] = new PdbException(RequestOnly.EmSize, LifetimeEvent.CenterPoint.Y);
			double num = ArrangeCore(LifetimeEvent);
			pencil.DefaultAccept.ElementTrie[3] = new PdbException(RequestOnly.BlockBlob, num);
			pencil.Rotate90CCW = GetUndoStack(LifetimeEvent.InterpolationColors, EventType: true);
			return GetLogoutUrl(pencil);
		}

		/// <summary>
		/// Gives the distance from CenterPoint to the farthest corner of the rectangle, so the
		/// circle covers the whole shape. For a rectangle 0,0,4,2 with centre (0,1): 4 and 1 give
		/// √17 ≈ 4.12. With the centre at the middle (2,1) it gives √5 ≈ 2.24.
		/// </summary>
		private static double ArrangeCore(TUIPathGradientBrush TraceEventType)
		{
			TUIRectangle rectangle = TraceEventType.Rectangle;
			TPointF tPointF = new TPointF(rectangle.X + rectangle.Width / 2.0, rectangle.Y + rectangle.Height / 2.0);
			double a = rectangle.Width / 2.0 + Math.Abs(tPointF.X - TraceEventType.CenterPoint.X);
			double a2 = rectangle.Height / 2.0 + Math.Abs(tPointF.Y - TraceEventType.CenterPoint.Y);
			return Math.Sqrt(Math.Pow(a, 2.0) + Math.Pow(a2, 2.0));
		}

		/// <summary>
		/// Texture pattern: the tile is the image's width and height at origin 0,0. Its single
		/// "image" child uses the same box and the string from Redirectable.PushObject.
		/// </summary>
		internal string FindOperator(TUITextureBrush VersionMinor)
		{
			ScriptPack pencil = default(ScriptPack);
			pencil.DefaultAccept = default(ConstantTable);
			pencil.DefaultAccept.IsConvertable = "pattern";
			if (ToBsonValue(VersionMinor.TransformElements))
			{
				pencil.DefaultAccept.ElementTrie = new PdbException[6];
				pencil.DefaultAccept.ElementTrie[5] = new PdbException(RequestOnly.IsMemory, TestBsonMinKey(VersionMinor.TransformElements));
			}
			else
			{
				pencil.DefaultAccept.ElementTrie = new PdbException[5];
			}
			pencil.DefaultAccept.ElementTrie[0] = new PdbException(RequestOnly.SourceUrl, 0.0);
			pencil.DefaultAccept.ElementTrie[1] = new PdbException(RequestOnly.RuleSets, 0.0);
			pencil.DefaultAccept.ElementTrie[2] = new PdbException(RequestOnly.VerMajor, VersionMinor.Image.Width);
			pencil.DefaultAccept.ElementTrie[3] = new PdbException(RequestOnly.LessEqual, VersionMinor.Image.Height);
			pencil.DefaultAccept.ElementTrie[4] = new PdbException(RequestOnly.Nternal, "userSpaceOnUse");
			pencil.Rotate90CCW = new ConstantTable[1];
			pencil.Rotate90CCW[0] = default(ConstantTable);
			// When PushObject returns null, the pattern still has one child, but that child stays
			// a default ConstantTable with no name or attributes.
			string text = Redirectable.PushObject(false, VersionMinor.Image, null, -1L, false);
			if (text != null)
			{
				pencil.Rotate90CCW[0].IsConvertable = "image";
				pencil.Rotate90CCW[0].ElementTrie = new PdbException[5];
				pencil.Rotate90CCW[0].ElementTrie[0] = new PdbException(RequestOnly.SourceUrl, 0.0);
				pencil.Rotate90CCW[0].ElementTrie[1] = new PdbException(RequestOnly.RuleSets, 0.0);
				pencil.Rotate90CCW[0].ElementTrie[2] = new PdbException(RequestOnly.VerMajor, VersionMinor.Image.Width);
				pencil.Rotate90CCW[0].ElementTrie[3] = new PdbException(RequestOnly.LessEqual, VersionMinor.Image.Height);
				pencil.Rotate90CCW[0].ElementTrie[4] = new PdbException(RequestOnly.Whitespace, text);
			}
			return GetLogoutUrl(pencil);
		}

		/// <summary>
		/// Hatch pattern: ReadSections returns the background rect first. That rect's first four
		/// attributes (x, y, width, height) are copied into attributes 1 to 4, so the pattern tile
		/// matches the background square.
		/// </summary>
		internal string IsNotPartial(TUIHatchBrush IsEndOfStream)
		{
			ScriptPack pencil = default(ScriptPack);
			pencil.DefaultAccept = default(ConstantTable);
			pencil.DefaultAccept.IsConvertable = "pattern";
			pencil.Rotate90CCW = ReadSections(IsEndOfStream.HatchStyle, IsEndOfStream.ForegroundColor, IsEndOfStream.BackgroundColor);
			pencil.DefaultAccept.ElementTrie = new PdbException[5];
			pencil.DefaultAccept.ElementTrie[0] = new PdbException(RequestOnly.Nternal, "userSpaceOnUse");
			// This relies on ReadSections inserting the background at index 0, and on HasLineInfo
			// writing the four box attributes first.
			ConstantTable constantTable = pencil.Rotate90CCW[0];
			for (int i = 0; i < 4; i++)
			{
				pencil.DefaultAccept.ElementTrie[1 + i] = constantTable.ElementTrie[i];
			}
			return GetLogoutUrl(pencil);
		}

		private void TryCreate(List<ConstantTable> ThreeSection, TUIColor Keyword, TUIRectangle GrandParent)
		{
			ConstantTable item = HasLineInfo(Keyword, GrandParent);
			ThreeSection.Add(item);
		}

		/// <summary>
		/// Builds a "rect" child: x, y, width and height, then the colour, then its alpha as A/255.
		/// </summary>
		private static ConstantTable HasLineInfo(TUIColor IsStruct, TUIRectangle DataUnitType)
		{
			ConstantTable result = default(ConstantTable);
			result.IsConvertable = "rect";
			result.ElementTrie = new PdbException[6];
			result.ElementTrie[0] = new PdbException(RequestOnly.SourceUrl, DataUnitType.X);
			result.ElementTrie[1] = new PdbException(RequestOnly.RuleSets, DataUnitType.Y);
			result.ElementTrie[2] = new PdbException(RequestOnly.VerMajor, DataUnitType.Width);
			result.ElementTrie[3] = new PdbException(RequestOnly.LessEqual, DataUnitType.Height);
			result.ElementTrie[4] = new PdbException(RequestOnly.OnlyChild, IsStruct);
			result.ElementTrie[5] = new PdbException(RequestOnly.StartsLine, IsStruct.A / 255.0);
			return result;
		}

		/// <summary>
		/// Passes the arguments straight through. FileID becomes ResolveIndexer's MergeLayerDown,
		/// and the following four fill the four coordinate slots.
		/// </summary>
		private void TryHandleCut(List<ConstantTable> MarkerType, TUIColor DocumentLength, double FileID, double Warning, double MinimumLength, double ItemId, double MatchCaseText)
		{
			ConstantTable item = ResolveIndexer(DocumentLength, FileID, Warning, MinimumLength, ItemId, MatchCaseText);
			MarkerType.Add(item);
		}

		/// <summary>
		/// Builds a "line" child. Slots 0 to 3 take the four coordinates, slot 4 takes
		/// MergeLayerDown, and slots 5 and 6 take the colour and its alpha.
		/// </summary>
		private static ConstantTable ResolveIndexer(TUIColor CurrentBlock, double MergeLayerDown, double StatusUrl, double HardwareId, double NoWildcardUri, double IsBoundary)
		{
			ConstantTable result = default(ConstantTable);
			result.IsConvertable = "line";
			result.ElementTrie = new PdbException[7];
			result.ElementTrie[0] = new PdbException(RequestOnly.SEALED, StatusUrl);
			result.ElementTrie[1] = new PdbException(RequestOnly.ImageUrl, HardwareId);
			result.ElementTrie[2] = new PdbException(RequestOnly.SuspendResume, NoWildcardUri);
			result.ElementTrie[3] = new PdbException(RequestOnly.SelectNone, IsBoundary);
			result.ElementTrie[4] = new PdbException(RequestOnly.ReadEvalVar, MergeLayerDown);
			result.ElementTrie[5] = new PdbException(RequestOnly.SignIn, CurrentBlock);
			result.ElementTrie[6] = new PdbException(RequestOnly.JsPath, CurrentBlock.A / 255.0);
			return result;
		}

		/// <summary>
		/// Scales the hatch shapes by 0.8 and flips y against the tile size CneHasValue. Rects and
		/// lines use the foreground colour. Items whose EmptyTypes is neither Alternate nor
		/// FromDate are skipped.
		/// </summary>
		private ConstantTable[] ReadSections(TUIHatchStyle DefaultCursor, TUIColor WriteLineImpl, TUIColor ToStringHelper)
		{
			List<ConstantTable> list = new List<ConstantTable>();
			HtmlConstants jobListener = EnumValues.GetJobListener(DefaultCursor);
			double num = 0.8;
			double num2 = jobListener.CneHasValue * num;
			for (int i = 0; i < jobListener.NewPassword.Length; i++)
			{
				CopyState copyState = jobListener.NewPassword[i];
				switch (copyState.EmptyTypes)
				{
				case FormReader.Alternate:
					// Flipped y is (size - Y - Height) × 0.8. For example, size 10, Y 2 and Height
					// 3 give 4.0, and the tile is 8 wide.
					TryCreate(list, WriteLineImpl, new TUIRectangle(copyState.BaseUriList.X * num, (jobListener.CneHasValue - copyState.BaseUriList.Y - copyState.BaseUriList.Height) * num, copyState.BaseUriList.Width * num, copyState.BaseUriList.Height * num));
					break;
				case FormReader.FromDate:
					// The coordinates come from Left, Top, Width and Height of BaseUriList. The
					// two y values are flipped as size - Top and size - Height.
					TryHandleCut(list, WriteLineImpl, copyState.Referenced * num, copyState.BaseUriList.Left * num, (jobListener.CneHasValue - copyState.BaseUriList.Top) * num, copyState.BaseUriList.Width * num, (jobListener.CneHasValue - copyState.BaseUriList.Height) * num);
					break;
				}
			}
			// The background square is added after the loop but placed at index 0, so it comes
			// before, and is painted beneath, the foreground shapes.
			list.Insert(0, HasLineInfo(ToStringHelper, new TUIRectangle(0.0, 0.0, num2, num2)));
			return list.ToArray();
		}

		internal string ParseTopLevel(int ConstantValue)
		{
			// Same form as the clip ids, with "fill" as the middle text. A prefix of "p" and id 2
			// give "pfill02".
			return Login1 + "fill" + ConstantValue.ToString("00");
		}
	}
}
