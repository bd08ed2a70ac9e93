/*
 * Describes a gradient fill as a PDF shading pattern: an axial shading when ClrEvent is Loads, a
 * radial one otherwise. The constructor turns the colour stops into a function and shares it
 * through a sorted list passed in by the caller, so equal functions are stored once. VerifyString
 * writes the pattern object with its shading inline. ReportError and GetAllModules produce
 * content-stream text that selects the pattern, and CompareTo lets equal gradients be found.
 */
using System;
using System.Globalization;
using System.Text;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class InsertMarker: NameMatcher, IComparable
	{
		private readonly LeafMethod ClrEvent;
		private readonly APersistentSet PreMaster;
		/// <summary>
		/// Rectangle filled by GetAllModules; for radial shading, its corner farthest from the
		/// centre sets the outer radius.
		/// </summary>
		private readonly TUIRectangle HandlePadding;
		/// <summary>
		/// Axial start and end points, taken as Left, Top and Right, Bottom.
		/// </summary>
		private readonly TUIRectangle IdParent;
		/// <summary>
		/// Centre of a radial shading.
		/// </summary>
		private readonly TPointF WasDoubleClick;
		/// <summary>
		/// Pattern Matrix value, written as given.
		/// </summary>
		private readonly string HandlerAMock;


		public InsertMarker(int LParToken, LeafMethod IsDefinition, TUIColorBlend Performers, TUIRectangle IndexHint, TPointF IsLoaded, TUIRectangle IpAddress, string StringB, List<APersistentSet> Fulltrack)
			:base(LParToken, TPdfToken.GradientPrefix)
		{
			this.ClrEvent = IsDefinition;
			this.PreMaster = DefineCtor(Performers, Fulltrack);
			this.WasDoubleClick = IsLoaded;
			this.HandlePadding = IndexHint;
			this.IdParent = IpAddress;
			this.HandlerAMock = StringB;
		}

		/// <summary>
		/// Looks up the built function in the shared list with BinarySearch. A new function is
		/// inserted at ~i, which keeps the list sorted; if an equal one already exists, that one is
		/// reused instead. The list must already be sorted by the same CompareTo.
		/// </summary>
		private APersistentSet DefineCtor(TUIColorBlend ReturnLabel, List<APersistentSet> Drawable)
		{
			APersistentSet Result = ReadInt32(ReturnLabel, Drawable);
			int i = Drawable.BinarySearch(0, Drawable.Count, Result, null);
			if (i < 0) Drawable.Insert(~i, Result);
			else Result = Drawable[i];
			return Result;
		}

		/// <summary>
		/// One stop gives a constant colour, and two stops interpolate from the second stop's
		/// colour to the first. Evenly spaced stops become a Resource built from 8-bit colour
		/// bytes, one RGB triple per stop. Any other spacing becomes a Topics function with one
		/// interpolation per segment.
		/// </summary>
		private APersistentSet ReadInt32(TUIColorBlend ViewModelType, List<APersistentSet> ExcludedDates)
		{
			if (ViewModelType.Count == 1) return new Binary(new double[] {0, 1}, null, LogData(ViewModelType,0), LogData(ViewModelType,0), 1);
			if (ViewModelType.Count == 2) return new Binary(new double[] {0, 1}, null, LogData(ViewModelType,1), LogData(ViewModelType,0), 1);
			if (ApplyBindings(ViewModelType)) return new Resource(new double[] {0, 1}, new double[] {0, 1, 0, 1, 0, 1}, GetValid(ViewModelType), 8, new int[]{ViewModelType.Count});
			return new Topics(new double[] {0, 1}, null, BuildDialog(ViewModelType,ExcludedDates), GetPathForNode(ViewModelType), OfType(ViewModelType));
		}


		/// <summary>
		/// Builds one interpolation per segment in reverse order, reusing shared ones. With three
		/// stops, element 0 runs from stop 2 to stop 1 and element 1 from stop 1 to stop 0,
		/// matching the mirrored bounds from GetPathForNode.
		/// </summary>
		private APersistentSet[] BuildDialog(TUIColorBlend FieldSelection, List<APersistentSet> PropertyMapped)
		{
			int Seg = FieldSelection.Count - 1;

			APersistentSet[] Result = new APersistentSet[Seg];
			for (int j = 1; j <= Seg; j++)
			{
				APersistentSet f = new Binary(new double[] { 0, 1 }, null, LogData(FieldSelection, j), LogData(FieldSelection, j - 1), 1);
				int i = PropertyMapped.BinarySearch(0, PropertyMapped.Count, f, null);
				if (i < 0) PropertyMapped.Insert(~i, f);
				else f = PropertyMapped[i];
				Result[Seg - j] = f;
			}

			return Result;
		}

		/// <summary>
		/// Returns the interior stop positions mirrored as 1 - position and taken in reverse, so
		/// they ascend. Positions 0, 0.2, 0.7 and 1 give 0.3 and 0.8.
		/// </summary>
		static  double[] GetPathForNode(TUIColorBlend FrameworkName)
		{
			double[] Result = new double[FrameworkName.Count - 2];

			for (int j = FrameworkName.Count - 2; j > 0; j--)
			{
				Result[Result.Length - j] = 1 - FrameworkName[j].Position;
			}

			return Result;
		}

		/// <summary>
		/// Returns 0 1 for each segment, so every segment function gets its full input range; three
		/// stops give 0 1 0 1.
		/// </summary>
		private double[] OfType(TUIColorBlend Stylizer)
		{
			int Seg = Stylizer.Count - 1;

			double[] Result = new double[2 * Seg];
			for (int j = 1; j < Result.Length; j += 2)
			{
				Result[j] = 1;
			}
			return Result;
		}

		/// <summary>
		/// True when every gap between neighbouring stops equals the first gap within ForUpdate's
		/// tolerance; two or fewer stops count as even. Positions 0, 0.5, 1 pass, and 0, 0.3, 1
		/// fail.
		/// </summary>
		static private bool ApplyBindings(TUIColorBlend Prepend)
		{
			int Seg = Prepend.Count;
			if (Seg <= 2) return true;

			double LastEpoch = Prepend[1].Position - Prepend[0].Position;
			for (int j = 2; j < Seg; j++)
			{
				double NextGuidFailure = Prepend[j].Position - Prepend[j - 1].Position;

				if (!ForUpdate(LastEpoch, NextGuidFailure)) return false;
			}

			return true;
		}

		/// <summary>
		/// Packs stop colours as R, G, B bytes from the last stop to the first, the same reversed
		/// order the other function kinds use.
		/// </summary>
		static private byte[] GetValid(TUIColorBlend EpochPosition)
		{
			int Seg = EpochPosition.Count;
			byte[] Result = new byte[Seg * 3];

			int k = 0;
			for (int j = 0; j < Seg; j++)
			{
				TUIColor Ra = EpochPosition[Seg - j - 1].Color;

				Result[k] = Ra.R; k++;
				Result[k] = Ra.G; k++;
				Result[k] = Ra.B; k++;
			}

			return Result;
		}

		/// <summary>
		/// Scales a stop's colour to 0..1 per channel; red 255 becomes 1.0.
		/// </summary>
		static private double[] LogData(TUIColorBlend TextProvider, int SourceFile)
		{
			TUIGradientStop gs1 = TextProvider[SourceFile];
			TUIColor c1 = gs1.Color;
			return new double[] { c1.R / 255.0, c1.G / 255.0, c1.B / 255.0 };
		}

		/// <summary>
		/// Two gaps count as equal when they differ by less than 0.0005.
		/// </summary>
		static private bool ForUpdate(double GuidNull, double ExecuteId)
		{
			return Math.Abs(GuidNull - ExecuteId) < 0.0005;
		}

		/// <summary>
		/// Axial Coords: the start point is IdParent's Left, Top and the end point is its Right,
		/// Bottom.
		/// </summary>
		private string Forward()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(PersonModel.SessionEnded(TPdfToken.OpenArray));

			sb.Append(DtoType.GetNextNode(IdParent.Left));
			sb.Append(" ");
			sb.Append(DtoType.GetNextNode(IdParent.Top));
			sb.Append(" ");
			sb.Append(DtoType.GetNextNode(IdParent.Right));
			sb.Append(" ");
			sb.Append(DtoType.GetNextNode(IdParent.Bottom));

			sb.Append(PersonModel.SessionEnded(TPdfToken.CloseArray));

			return sb.ToString();
		}

		/// <summary>
		/// Radial Coords: both circles share the centre, the first with radius 0 and the second
		/// reaching the rectangle corner farthest from the centre. For centre 10,10 in a rectangle
		/// of 0..100 by 0..50, the corner is 100,50 and the radius is the square root of 9700,
		/// about 98.49.
		/// </summary>
		private string Test1x0x0()
		{
			StringBuilder sb = new StringBuilder();
			double x1 = this.WasDoubleClick.X;
			double y1 = this.WasDoubleClick.Y;

			TPointF p2 = this.HandlePadding.Location;
			// On each axis, the rectangle edge farther from the centre is chosen.
			if (Math.Abs(WasDoubleClick.X - HandlePadding.X) < Math.Abs(WasDoubleClick.X - HandlePadding.Right)) p2.X = HandlePadding.Right;
			if (Math.Abs(WasDoubleClick.Y - HandlePadding.Y) < Math.Abs(WasDoubleClick.Y - HandlePadding.Bottom)) p2.Y = HandlePadding.Bottom;

			double r2 = Math.Sqrt(Math.Pow(p2.X - WasDoubleClick.X, 2) + Math.Pow(p2.Y - WasDoubleClick.Y, 2));

			sb.Append(PersonModel.SessionEnded(TPdfToken.OpenArray));

			sb.Append(DtoType.GetNextNode(x1));
			sb.Append(" ");
			sb.Append(DtoType.GetNextNode(y1));
			sb.Append(" ");
			sb.Append(DtoType.GetNextNode(0));
			sb.Append(" ");

			sb.Append(DtoType.GetNextNode(x1));
			sb.Append(" ");
			sb.Append(DtoType.GetNextNode(y1));
			sb.Append(" ");
			sb.Append(DtoType.GetNextNode(r2));
			sb.Append(" ");

			sb.Append(PersonModel.SessionEnded(TPdfToken.CloseArray));

			return sb.ToString();
		}

		/// <summary>
		/// Writes the Shading entry as an inline dictionary. Extend true true carries the end
		/// colours past both ends, and Function refers to the shared function by the number
		/// PreMaster.OnClickDock returns.
		/// </summary>
		private void FindMaster(SampleEnum SecurePassword, PpidGeneration HasGet)
		{
			QueryOperator.Ruleset(SecurePassword, PersonModel.SessionEnded(TPdfToken.ShadingName));
			WriterWorkItem.RotateRight(SecurePassword);

			if (this.ClrEvent == LeafMethod.Loads)
				WriterWorkItem.IsEqual(SecurePassword, TPdfToken.ShadingTypeName, "2");
			else
				WriterWorkItem.IsEqual(SecurePassword, TPdfToken.ShadingTypeName, "3");

			WriterWorkItem.IsEqual(SecurePassword, TPdfToken.ColorSpaceName, PersonModel.SessionEnded(TPdfToken.DeviceRGBName));
			WriterWorkItem.IsEqual(SecurePassword, TPdfToken.ExtendName, PersonModel.SessionEnded(TPdfToken.OpenArray) + "true true" + PersonModel.SessionEnded(TPdfToken.CloseArray));
			if (this.ClrEvent == LeafMethod.Loads)
				WriterWorkItem.IsEqual(SecurePassword, TPdfToken.CoordsName, this.Forward());
			else
				WriterWorkItem.IsEqual(SecurePassword, TPdfToken.CoordsName, this.Test1x0x0());
			WriterWorkItem.IsEqual(SecurePassword, TPdfToken.FunctionName, IndexOptions.TestGeoNear(PreMaster.OnClickDock(SecurePassword, HasGet)));

			WriterWorkItem.CreateProfile(SecurePassword);
		}

		/// <summary>
		/// Writes the pattern as its own object numbered NodeProvider: a shading pattern
		/// (PatternType 2) with the stored Matrix and the shading inside it.
		/// </summary>
		public void VerifyString(SampleEnum RowKey, PpidGeneration WhiteSpaceText)
		{
			WhiteSpaceText.JsonInputIs(NodeProvider, RowKey);
			IndexOptions.GetClientRule(RowKey, NodeProvider);
			
			WriterWorkItem.RotateRight(RowKey);

			WriterWorkItem.IsEqual(RowKey, TPdfToken.TypeName, PersonModel.SessionEnded(TPdfToken.PatternName));
			WriterWorkItem.IsEqual(RowKey, TPdfToken.PatternTypeName, "2");
			WriterWorkItem.IsEqual(RowKey, TPdfToken.MatrixName, this.HandlerAMock);

			FindMaster(RowKey, WhiteSpaceText);

			WriterWorkItem.CreateProfile(RowKey);
			IndexOptions.BeginDocument(RowKey);
		}

		/// <summary>
		/// Writes content-stream operators that select the Pattern colour space and set this
		/// gradient's name as the fill colour.
		/// </summary>
		public void ReportError(SampleEnum MultiMedia)
		{
			QueryOperator.Ruleset(MultiMedia, PersonModel.SessionEnded(TPdfToken.PatternName) + " " + PersonModel.SessionEnded(TPdfToken.Commandcs) + " " + PersonModel.SessionEnded(TPdfToken.GradientPrefix) + NoCode.ToString(CultureInfo.InvariantCulture) + " " + PersonModel.SessionEnded(TPdfToken.Commandscn));
		}


		/// <summary>
		/// Builds the same selection text followed by a rectangle of HandlePadding and a fill,
		/// returned as one string.
		/// </summary>
		internal string GetAllModules()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(PersonModel.SessionEnded(TPdfToken.PatternName)); sb.Append(" ");
			sb.Append(PersonModel.SessionEnded(TPdfToken.Commandcs)); sb.Append(" ");
			sb.Append(PersonModel.SessionEnded(TPdfToken.GradientPrefix)); sb.Append(Convert.ToString(this.NoCode, CultureInfo.InvariantCulture)); sb.Append(" ");
			sb.Append(PersonModel.SessionEnded(TPdfToken.Commandscn)); sb.Append(" ");

			sb.Append(DtoType.FromExpression(this.HandlePadding, false)); sb.Append(" ");
			sb.Append(PersonModel.SessionEnded(TPdfToken.CommandRectangle)); sb.Append(" ");
			sb.Append(PersonModel.SessionEnded(TPdfToken.CommandFillPath));

			return sb.ToString();

		}

		/// <summary>
		/// Orders gradients by kind, then both rectangles, then the centre (only for the
		/// StreamingData kind), then the function and the matrix text. A value that is not an
		/// InsertMarker sorts after this one.
		/// </summary>
		public int CompareTo(object WriteRole)
		{
			InsertMarker i = WriteRole as InsertMarker;
			if (i == null) return -1;

			int r = ClrEvent.CompareTo(i.ClrEvent);
			if (r != 0) return r;

			r = LogsFor(HandlePadding, i.HandlePadding);
			if (r != 0) return r;

			r = LogsFor(IdParent, i.IdParent);
			if (r != 0) return r;

			if (ClrEvent == LeafMethod.StreamingData)
			{
				r = WasDoubleClick.X.CompareTo(i.WasDoubleClick.X);
				if (r != 0) return r;

				r = WasDoubleClick.Y.CompareTo(i.WasDoubleClick.Y);
				if (r != 0) return r;
			}

			r = PreMaster.CompareTo(i.PreMaster);
			if (r != 0) return r;

			r = string.Compare(HandlerAMock, i.HandlerAMock, StringComparison.Ordinal);
			if (r != 0) return r;

			return 0;
		}

		/// <summary>
		/// Compares rectangles edge by edge: Left, Top, Right, then Bottom.
		/// </summary>
		private static int LogsFor(TUIRectangle Domain, TUIRectangle MetricsLevel)
		{
			int r;
			r = Domain.Left.CompareTo(MetricsLevel.Left);
			if (r != 0) return r;

			r = Domain.Top.CompareTo(MetricsLevel.Top);
			if (r != 0) return r;

			r = Domain.Right.CompareTo(MetricsLevel.Right);
			if (r != 0) return r;

			r = Domain.Bottom.CompareTo(MetricsLevel.Bottom);
			if (r != 0) return r;

			return 0;
		}
	}
}
