using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using FlexCel.Core;

#if (MONOTOUCH || ANDROID || EMBEDDED)
using FlexCel.Drawing;
#elif(WPF)
using System.Windows.Media;
#elif (WINDOWS_UWP)
#else
using System.Drawing.Drawing2D;
using Image = System.Drawing.Image;
#endif

#if MONOTOUCH
using ColorMatrix = FlexCel.Drawing.FlxColorMatrix;
#endif

namespace FlexCel.Render
{
	#region ClassA

internal struct ClassA
{
	public Exceptions BaseUri;
	public Exceptions[] RunAs;


	public static bool operator ==(ClassA left, ClassA right)
	{
		if (left.BaseUri != right.BaseUri) return false;
		if (left.RunAs.Length != right.RunAs.Length) return false;
		for (int i = 0; i < left.RunAs.Length; i++)
		{
			if (left.RunAs[i] != right.RunAs[i]) return false;
		}

		return true;
	}

	public static bool operator !=(ClassA left, ClassA right)
	{
		return !(left == right);
	}

	public override bool Equals(object obj)
	{
		if (!(obj is ClassA)) return false;
		return (ClassA)obj == this;
	}

	public override int GetHashCode()
	{
		object[] hashItems = new object[RunAs.Length];
		System.Array.Copy(RunAs, hashItems, RunAs.Length);
		return AudienceScope.AsGetAsync(this.BaseUri.GetHashCode(), AudienceScope.NDCTest1(hashItems));
	}

}

#endregion

	#region Exceptions

internal struct Exceptions
{
	public string WriteByte;
	public TSVGFillAttribute[] Baseline;

	public static bool operator ==(Exceptions left, Exceptions right)
	{
		if (left.WriteByte != right.WriteByte) return false;
		if (left.Baseline.Length != right.Baseline.Length) return false;
		for (int i = 0; i < left.Baseline.Length; i++)
		{
			if (left.Baseline[i] != right.Baseline[i]) return false;
		}

		return true;
	}

	public static bool operator !=(Exceptions left, Exceptions right)
	{
		return !(left == right);
	}

	public override bool Equals(object obj)
	{
		if (!(obj is Exceptions)) return false;
		return (Exceptions)obj == this;
	}

	public override int GetHashCode()
	{
		object[] hashItems = new object[this.Baseline.Length];
		System.Array.Copy(this.Baseline, hashItems, this.Baseline.Length);
		return AudienceScope.AsGetAsync(WriteByte.GetHashCode(), AudienceScope.NDCTest1(hashItems));
	}

}

#endregion

internal class NormHiLoKey
{
	private readonly string TestEvent;
	private readonly Dictionary<ClassA, int> Question = new Dictionary<ClassA, int>();
	private readonly List<ClassA> ComboMap = new List<ClassA>();

	internal NormHiLoKey(string prefix)
	{
		if (prefix == null) TestEvent = "";
		else TestEvent = prefix;
	}

	public int CancelRoute {get {return ComboMap.Count;}}
	private string WhenPaused(ClassA key)
	{
		int Order;
		if (Question.TryGetValue(key, out Order)) return MakeArc(Order);
		ComboMap.Add(key);

		Question[key] =ComboMap.Count;
		return MakeArc(ComboMap.Count);
	}

	private static Exceptions[] FromBinder(TUIColorBlend blend, bool reverse)
	{
		var Stops = new Exceptions[blend.Count];
		for (int c = 0; c < Stops.Length; c++)
		{
			int Pos = reverse ? Stops.Length - c - 1 : c;
			Stops[Pos] = new Exceptions();
			Stops[Pos].WriteByte = "stop";
			Stops[Pos].Baseline = new TSVGFillAttribute[3];

			double Position = reverse ? 1.0 - blend[c].Position : blend[c].Position;
			Stops[Pos].Baseline[0] = new TSVGFillAttribute(BaseExtension.HashLock, Position);
			Stops[Pos].Baseline[1] = new TSVGFillAttribute(BaseExtension.LoginPrompt,blend[c].Color);
			Stops[Pos].Baseline[2] = new TSVGFillAttribute(BaseExtension.AssetFilenames, blend[c].Color.A / 255.0);
		}

		return Stops;
	}

	private static bool GetByIndex(double[] matrix)
	{
		return matrix[0] != 1 || matrix[1] != 0 || matrix[2] != 0 ||
			matrix[3] != 1 || matrix[4] != 0 || matrix[5] != 0;
	}

	private static string WriteMaxKey(double[] matrix)
	{
		var Sb = new StringBuilder("matrix(");
		for (int i = 0; i < matrix.Length; i++)
		{
			if (i > 0) Sb.Append(' ');
			Sb.Append(EnumValues.CreateEventB(matrix[i]));
		}

		Sb.Append(')');
		return Sb.ToString();
	}

	internal string TestDivRem(TUILinearGradientBrush brush)
	{
		var Key = new ClassA();

		Key.BaseUri = new Exceptions();
		Key.BaseUri.WriteByte = "linearGradient";

		if (GetByIndex(brush.TransformElements))
		{
			Key.BaseUri.Baseline = new TSVGFillAttribute[6];
			double midY = (brush.Rectangle.Top + brush.Rectangle.Bottom) / 2f;
			Key.BaseUri.Baseline[0] = new TSVGFillAttribute(BaseExtension.BlockSucc, brush.Rectangle.Left);
			Key.BaseUri.Baseline[1] = new TSVGFillAttribute(BaseExtension.FirstQpcValue, midY);
			Key.BaseUri.Baseline[2] = new TSVGFillAttribute(BaseExtension.InnerDisp, brush.Rectangle.Right);
			Key.BaseUri.Baseline[3] = new TSVGFillAttribute(BaseExtension.UserGuid, midY);
			Key.BaseUri.Baseline[4] = new TSVGFillAttribute(BaseExtension.ConsumerKeyBox, WriteMaxKey(brush.TransformElements));
			Key.BaseUri.Baseline[5] = new TSVGFillAttribute(BaseExtension.SkillNotFound, "userSpaceOnUse");
		}
		else
		{
			Key.BaseUri.Baseline = new TSVGFillAttribute[5];
			double midY = (brush.Rectangle.Top + brush.Rectangle.Bottom) / 2f;
			Key.BaseUri.Baseline[0] = new TSVGFillAttribute(BaseExtension.BlockSucc, brush.Rectangle.Left);
			Key.BaseUri.Baseline[1] = new TSVGFillAttribute(BaseExtension.FirstQpcValue, midY);
			Key.BaseUri.Baseline[2] = new TSVGFillAttribute(BaseExtension.InnerDisp, brush.Rectangle.Right);
			Key.BaseUri.Baseline[3] = new TSVGFillAttribute(BaseExtension.UserGuid, midY);
			Key.BaseUri.Baseline[4] = new TSVGFillAttribute(BaseExtension.SkillNotFound, "userSpaceOnUse");
		}

		Key.RunAs = FromBinder(brush.InterpolationColors, false);

		return WhenPaused(Key);
	}

	internal string ParseImpl(TUIPathGradientBrush brush)
	{
		var Key = new ClassA();

		Key.BaseUri = new Exceptions();
		Key.BaseUri.WriteByte = "radialGradient";

		if (GetByIndex(brush.TransformElements))
		{
			Key.BaseUri.Baseline = new TSVGFillAttribute[5];
			Key.BaseUri.Baseline[4] = new TSVGFillAttribute(BaseExtension.ConsumerKeyBox, WriteMaxKey(brush.TransformElements));
		}
		else
		{
			Key.BaseUri.Baseline = new TSVGFillAttribute[4];
		}

		Key.BaseUri.Baseline[0] = new TSVGFillAttribute(BaseExtension.SkillNotFound, "userSpaceOnUse");
		Key.BaseUri.Baseline[1] = new TSVGFillAttribute(BaseExtension.InXmlMode, brush.CenterPoint.X);
		Key.BaseUri.Baseline[2] = new TSVGFillAttribute(BaseExtension.CommandTexts, brush.CenterPoint.Y);
		double Radius = GetMetadata(brush);

		Key.BaseUri.Baseline[3] = new TSVGFillAttribute(BaseExtension.YubicoBox, Radius);

		Key.RunAs = FromBinder(brush.InterpolationColors, true);

		return WhenPaused(Key);
	}

	private static double GetMetadata(TUIPathGradientBrush brush)
	{
		TUIRectangle Rect = brush.Rectangle;

		var c = new TPointF(Rect.X + Rect.Width /2, Rect.Y + Rect.Height /2);

		double A = Rect.Width / 2 + Math.Abs(c.X - brush.CenterPoint.X);
		double B = Rect.Height / 2 + Math.Abs(c.Y - brush.CenterPoint.Y);
		double Radius = Math.Sqrt(Math.Pow(A, 2) + Math.Pow(B, 2));

		return Radius;
	}

	internal string NoPrefix(TUITextureBrush brush)
	{
		var Key = new ClassA();

		Key.BaseUri = new Exceptions();
		Key.BaseUri.WriteByte = "pattern";

		if (GetByIndex(brush.TransformElements))
		{
			Key.BaseUri.Baseline = new TSVGFillAttribute[6];
			Key.BaseUri.Baseline[5] = new TSVGFillAttribute(BaseExtension.ShowFullPaths, WriteMaxKey(brush.TransformElements));
		}
		else Key.BaseUri.Baseline = new TSVGFillAttribute[5];
		Key.BaseUri.Baseline[0] = new TSVGFillAttribute(BaseExtension.BaseUriList, 0);
		Key.BaseUri.Baseline[1] = new TSVGFillAttribute(BaseExtension.ListenPrefixes, 0);
		Key.BaseUri.Baseline[2] = new TSVGFillAttribute(BaseExtension.Selection, brush.Image.Width);
		Key.BaseUri.Baseline[3] = new TSVGFillAttribute(BaseExtension.Extensions, brush.Image.Height);
		Key.BaseUri.Baseline[4] = new TSVGFillAttribute(BaseExtension.TestMethod, "userSpaceOnUse");

		Key.RunAs = new Exceptions[1];
		Key.RunAs[0] = new Exceptions();
		string ImageData = EnumValues.GetProjection(false, brush.Image, null, -1L, false);
		if (ImageData != null)
		{
			Key.RunAs[0].WriteByte = "image";
			Key.RunAs[0].Baseline = new TSVGFillAttribute[5];
			Key.RunAs[0].Baseline[0] = new TSVGFillAttribute(BaseExtension.BaseUriList, 0);
			Key.RunAs[0].Baseline[1] = new TSVGFillAttribute(BaseExtension.ListenPrefixes, 0);
			Key.RunAs[0].Baseline[2] = new TSVGFillAttribute(BaseExtension.Selection, brush.Image.Width);
			Key.RunAs[0].Baseline[3] = new TSVGFillAttribute(BaseExtension.Extensions, brush.Image.Height);
			Key.RunAs[0].Baseline[4] = new TSVGFillAttribute(BaseExtension.ResultExpr, ImageData);

		}

		return WhenPaused(Key);
	}

	internal string DoEscapeTest(TUIHatchBrush brush)
	{
		var Key = new ClassA();

		Key.BaseUri = new Exceptions();
		Key.BaseUri.WriteByte = "pattern";

		Key.RunAs = ValidatePath(brush.HatchStyle, brush.ForegroundColor, brush.BackgroundColor);
		Key.BaseUri.Baseline = new TSVGFillAttribute[5];
		Key.BaseUri.Baseline[0] = new TSVGFillAttribute(BaseExtension.TestMethod, "userSpaceOnUse");

		Exceptions Background = Key.RunAs[0];

		for (int i = 0; i < 4; i++)
		{
			Key.BaseUri.Baseline[1 + i] = Background.Baseline[i];
		}

		return WhenPaused(Key);
	}

	private static void MustBeRethrown(List<Exceptions> list, TUIColor color, TUIRectangle rect)
	{
		Exceptions Bg = ToBson(color, rect);
		list.Add(Bg);
	}

	private static Exceptions ToBson(TUIColor color, TUIRectangle rect)
	{
		var Bg = new Exceptions();
		Bg.WriteByte = "rect";
		Bg.Baseline = new TSVGFillAttribute[6];
		Bg.Baseline[0] = new TSVGFillAttribute(BaseExtension.BaseUriList, rect.X);
		Bg.Baseline[1] = new TSVGFillAttribute(BaseExtension.ListenPrefixes, rect.Y);
		Bg.Baseline[2] = new TSVGFillAttribute(BaseExtension.Selection, rect.Width);
		Bg.Baseline[3] = new TSVGFillAttribute(BaseExtension.Extensions, rect.Height);
		Bg.Baseline[4] = new TSVGFillAttribute(BaseExtension.PosixSemantics, color);
		Bg.Baseline[5] = new TSVGFillAttribute(BaseExtension.Log4netLogger, color.A / 255.0);
		return Bg;
	}

	private static void WrapMessage(List<Exceptions> list, TUIColor color, double lineWidth, double x1, double y1, double x2, double y2)
	{
		Exceptions Bg = RudeAbort(color, lineWidth, x1, y1, x2, y2);
		list.Add(Bg);
	}

	private static Exceptions RudeAbort(TUIColor color, double lineWidth, double x1, double y1, double x2, double y2)
	{
		var Bg = new Exceptions();
		Bg.WriteByte = "line";
		Bg.Baseline = new TSVGFillAttribute[7];
		Bg.Baseline[0] = new TSVGFillAttribute(BaseExtension.BlockSucc, x1);
		Bg.Baseline[1] = new TSVGFillAttribute(BaseExtension.FirstQpcValue, y1);
		Bg.Baseline[2] = new TSVGFillAttribute(BaseExtension.InnerDisp, x2);
		Bg.Baseline[3] = new TSVGFillAttribute(BaseExtension.UserGuid, y2);
		Bg.Baseline[4] = new TSVGFillAttribute(BaseExtension.DynamicType, lineWidth);
		Bg.Baseline[5] = new TSVGFillAttribute(BaseExtension.Chain2, color);
		Bg.Baseline[6] = new TSVGFillAttribute(BaseExtension.BundlePath, color.A / 255.0);
		return Bg;
	}

	private static Exceptions[] ValidatePath(TUIHatchStyle style, TUIColor foreColor, TUIColor backColor)
	{
		var Result = new List<Exceptions>();

		TUIHatchDef hd = TUIHatchFactory.GetHatch(style);
		double Scale = 0.8;
		double Size = hd.MatrixSize * Scale;

		for (int i = 0; i < hd.Command.Length; i++)
		{
			TUIHatchCommand hc = hd.Command[i];
			switch (hc.Action)
			{
				case TUIHatchAction.Rectangle:
					MustBeRethrown(Result, foreColor, new TUIRectangle(hc.Rect.X * Scale, (hd.MatrixSize - hc.Rect.Y - hc.Rect.Height) * Scale, hc.Rect.Width * Scale, hc.Rect.Height * Scale));
					break;

				case TUIHatchAction.Line:
					WrapMessage(Result, foreColor, hc.LineWidth * Scale, hc.Rect.Left * Scale, (hd.MatrixSize - hc.Rect.Top) * Scale, hc.Rect.Width * Scale, (hd.MatrixSize - hc.Rect.Height) * Scale);
					break;
			}
		}

		Result.Insert(0, ToBson(backColor, new TUIRectangle(0, 0, Size, Size)));
		return Result.ToArray();
	}


	internal string MakeArc(int index)
	{
		return TestEvent + "fill" + index.ToString("00");
	}

	public ClassA this[int index] {get{return ComboMap[index];}}
}
}
