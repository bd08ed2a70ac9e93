using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Globalization;
using FlexCel.Core;

#pragma warning disable 1591 //Missing XML comment for publicly visible type, we are ok here, since this interface is implemented as public on other classes
namespace FlexCel.Render
{
	/// <summary>
	/// Creates a Scalable Vector Graphics (SVG) document from the calls to IFileScanJob.
	/// SVG corresponds to the Xml well-formed document type (not XML itself) defined in:
	/// http://www.w3.org/TR/SVG11. 
	/// </summary>
	class BsonObjectId: FileScanJob
	{
		internal const string Paths = "http://www.w3.org/1999/xlink";
		private const string Snapshot = "http://www.w3.org/2000/svg";

		private TUIRectangle TextConvert = TUIRectangle.Empty;
		private TUIBrush VariableRefB = null;
		private TUIBrush ToTest = null;
		private TUIPen TheFiles = null;
		private XmlWriter ItemChanged;
		private Stack<SyntaxError> Integer = new Stack<SyntaxError>();
		private TUISize ClassProps;
		private bool MissCount = false;
		private int NodeSize = 0;
		private ParentPrivate ETXBUFFER;
		private RogueUser Versions;
		private bool BoolObjNull = false;
		private double[] InitFixture;

		/// <summary>
		/// Starts an SVG document.
		/// </summary>
		/// <param name="writer">The System.Xml.XmlWriter where the document will be written.</param>
		/// <param name="GUID">A String representing an Id to be Assigned to the elements in the clippath. Make it unique to avoid 
		/// invalid ids (could happen if the file is included multiple times on a HTML page, or if the file has been already opened).
		/// If not provided first control id GUID will be used.</param>
		/// <param name="IHyperlinkScanner">Set to true to  add target="_new" to all links on the SVG page.</param>
		internal BsonObjectId(XmlWriter writer, string GUID, bool IHyperlinkScanner)
		{
			ItemChanged = writer;
			ETXBUFFER = new ParentPrivate(GUID);
			Versions = new RogueUser(GUID);
			BoolObjNull = IHyperlinkScanner;
		}

		/// <summary>
		/// Called when we start scanning the object.
		/// </summary>
		public void ExistingEvent()
		{
			VariableRefB = TUISolidBrush.Create(Colors.Black);
			ToTest = TUISolidBrush.Create(Colors.White);
			TheFiles = TUIPen.Create(Colors.Black);

			NodeSize = 0;
			// Identity matrix in SVG order {a, b, c, d, e, f}. The first InstallService pushes it
			// with level 0, so the outermost restore returns here.
			InitFixture = new double[] {1, 0, 0, 1, 0, 0};
			// Saves the base state so a later StaticMembers has something to pop.
			InstallService();
		}

		/// <summary>
		/// Called at the end of the scanning.
		/// </summary>
		public void GetFileSystem()
		{
			if (VariableRefB != null) VariableRefB.Dispose();
			VariableRefB = null;

			if (ToTest != null) ToTest.Dispose();
			ToTest = null;

			if (TheFiles != null) TheFiles.Dispose();
			TheFiles = null;
		}

		/// <summary>
		/// Writes the begining of the SVG element.
		/// </summary>
		/// <param name="Title">SVG Title element.</param>
		/// <param name="Description">SVG Description element.</param>
		/// <param name="BackgroundSize">Size of the image</param>
		/// <param name="IHeaders">Additional attributes to be added to the root svg node. If the same attribute exists on the result 
		/// svg, it will be replaced.</param>
		public void TraceFailTest(string Title, string Description, TUISize BackgroundSize, IEnumerable<TSVGAttribute> IHeaders)
		{
			ClassProps = BackgroundSize;

			// The namespace URI is given again as a literal here rather than through the
			// constants.
			ItemChanged.WriteStartElement("svg", "http://www.w3.org/2000/svg");
			ItemChanged.WriteAttributeString("xmlns", "xlink", null, "http://www.w3.org/1999/xlink");
			if (!HasHeader(IHeaders, "version")) ItemChanged.WriteAttributeString("version", "1.1");
			// The viewBox matches the width and height in pt, so one user unit equals one point.
			if (!HasHeader(IHeaders, "viewBox")) ItemChanged.WriteAttributeString("viewBox", "0 0 " + IsIgnored(BackgroundSize.Width) + " " + IsIgnored(BackgroundSize.Height));
			if (!HasHeader(IHeaders, "width")) ItemChanged.WriteAttributeString("width", IsIgnored(BackgroundSize.Width) + "pt");
			if (!HasHeader(IHeaders, "height")) ItemChanged.WriteAttributeString("height", IsIgnored(BackgroundSize.Height) + "pt");
			if (IHeaders != null)
			{
				foreach (TSVGAttribute att in IHeaders)
				{
					// Extra attributes are written after the defaults. On a name clash the
					// default is skipped, so the extra attribute replaces it.
					ItemChanged.WriteAttributeString(att.Name, att.Namespace, att.Value);
				}
			}
			if (!String.IsNullOrEmpty(Title))
			{
				ItemChanged.WriteElementString("title", Title);
			}
			if (!String.IsNullOrEmpty(Description))
			{
				ItemChanged.WriteElementString("desc", Description);
			}
		}

		/// <summary>
		/// Ends an SVG element.
		/// </summary>
		public void ColumnBytes()
		{
			// Closes every remaining open g before the root element, so the defs land as a direct
			// child of svg.
			EnsureStarted(NodeSize);

			// Defs are written last; references to url(#id) resolve forward, and already written
			// content can stream out first.
			if (ETXBUFFER.ClientApp > 0 || Versions.ConsumerId > 0) //we do not want to put this on the beginning of the document to improve streaming.
			{
				ItemChanged.WriteStartElement("defs");
				FromJson();
				InsertAsLeft();
				ItemChanged.WriteEndElement();
			}

			ItemChanged.WriteEndElement();
		}

		private static bool HasHeader(IEnumerable<TSVGAttribute> headers, string name)
		{
			if (headers == null) return false;
			foreach (TSVGAttribute att in headers)
			{
				if (att.Name == name && string.IsNullOrEmpty(att.Namespace)) return true;
			}
			return false;
		}

		private void EnsureStarted(int IsAtSafePoint)
		{
			for (int i = 0; i < IsAtSafePoint; i++)
			{
				ItemChanged.WriteEndElement();
			}
			// Keeps NodeSize equal to the number of g elements still open.
			NodeSize -= IsAtSafePoint;
		}


		/// <summary>
		/// Gets an array of doubles that represents the current transformation matrix. This value is needed when adding things 
		/// to a pattern.
		/// </summary>
		public double[] AddIndexer()
		{
			// Returns a copy so callers cannot change the live matrix.
			return (double[])InitFixture.Clone();
		}

		/// <summary>
		/// Returns a rectangle that represents the clip applied to the SVG.
		/// <para>This includes all the operations done on the parent levels, but the clip applied on the current one</para>
		/// </summary>
		public TUIRectangle NoInlining
		{
			get
			{
				return TextConvert;
			}
		}

		private void GetLineEnd(double LastKey, double AppDomains)
		{
			// Prepends a translation to the affine matrix {a, b, c, d, e, f}: the offset is mapped
			// through the current linear part before it is added to e and f.
			InitFixture[4] += LastKey * InitFixture[0] + AppDomains * InitFixture[2];
			InitFixture[5] += LastKey * InitFixture[1] + AppDomains * InitFixture[3];
		}

		private void GetObjectsSize(double UnexpectedType, double ILRanges)
		{
			for (int i = 0; i < 2; i++)
			{
				double t1 = InitFixture[i] * UnexpectedType + InitFixture[2 + i] * ILRanges;
				// Multiplies the linear part by the rotation [c s; -s c]. t1 holds the new value
				// of InitFixture[i] so the old one is still available when computing the [2+i]
				// entry.
				InitFixture[2 + i] = -InitFixture[i] * ILRanges + InitFixture[2 + i] * UnexpectedType;
				InitFixture[i] = t1;
			}
		}

		/// <summary>
		/// Adds a rotate transformation to the current coordinates
		/// </summary>
		/// <param name="X">X coordinate where the rotation applies.</param>
		/// <param name="Y">Y coordinate where the rotation applies.</param>
		/// <param name="Angle">Angle of the transformation</param>
		public void UnsafeError(double IsComplex, double FnMode, double ImageLoader)
		{
			ItemChanged.WriteStartElement("g");
			NodeSize++;
			// SVG's rotate is the opposite direction of Angle, so the angle is negated here, and
			// the matrix below uses the same negated angle.
			ItemChanged.WriteAttributeString("transform", "translate(" + IsIgnored(IsComplex) + "," + IsIgnored(FnMode) + ") rotate(" + IsIgnored(-ImageLoader) + ") translate(" + IsIgnored(-IsComplex) + "," + IsIgnored(-FnMode) + ")");

			double ACorLambdas = -ImageLoader * Math.PI / 180;
			double ObjectsLoaded = Math.Cos(ACorLambdas);
			double IsInitialized = Math.Sin(ACorLambdas);
			// Translate, rotate, then translate back: this mirrors the order of the transform
			// attribute written above, so the tracked matrix matches what the SVG viewer applies.
			GetLineEnd(IsComplex, FnMode);
			GetObjectsSize(ObjectsLoaded, IsInitialized);
			GetLineEnd(-IsComplex, -FnMode);
		}

		/// <summary>
		/// Adds a scale(+translate) transformation to the current coordinates
		/// </summary>
		/// <param name="X">X coordinate where the scale applies.</param>
		/// <param name="Y">Y coordinate where the scale applies.</param>
		/// <param name="ScaleX">Horizontal scale</param>
		/// <param name="ScaleY">Vertical scale</param>
		public void NumberCast(double RouteIndex, double RowKey, double LogOnMode, double IsUnreachable)
		{
			ItemChanged.WriteStartElement("g");
			NodeSize++;
			ItemChanged.WriteAttributeString("transform", "translate(" + IsIgnored(RouteIndex) + "," + IsIgnored(RowKey) + ") scale(" + IsIgnored(LogOnMode) + "," + IsIgnored(IsUnreachable) + ") translate(" + IsIgnored(-RouteIndex) + "," + IsIgnored(-RowKey) + ")");

			GetLineEnd(RouteIndex, RowKey);
			OverrideMethod(LogOnMode, IsUnreachable);
			GetLineEnd(-RouteIndex, -RowKey);
		}


		/// <summary>
		/// Adds a scale transformation to the current coordinate system
		/// </summary>
		/// <param name="ScaleX">Horizontal scale</param>
		/// <param name="ScaleY">Vertical scale</param>
		public void GetUsers(double BTreeMatches, double CheckSum)
		{
			ItemChanged.WriteStartElement("g");
			NodeSize++;
			ItemChanged.WriteAttributeString("transform", "scale(" + IsIgnored(BTreeMatches) + "," + IsIgnored(CheckSum) + ")");

			OverrideMethod(BTreeMatches, CheckSum);
		}

		private void OverrideMethod(double DateTime1, double Fragment)
		{
			InitFixture[0] *= DateTime1; 
			InitFixture[1] *= DateTime1; 
			InitFixture[2] *= Fragment; 
			InitFixture[3] *= Fragment;
		}

		/// <summary>
		/// Converts a coordinate of the underlying drawing surface to a coordinate of the original coordinate space.
		/// <para>This lets you know where in the world space is the position (x,y) in the printer or screen.</para>
		/// </summary>
		/// <param name="X">X coordinate where the transform will be applied.</param>
		/// <param name="Y">Y coordinate where the transform will be applied.</param>
		/// <returns>A point with the coordinates transformed.</returns>
		public TPointF EnsureEditable(TPointF CanBeSet)
		{
			return ReadUndefined(CanBeSet, InitFixture);
		}


		/// <summary>
		/// Converts a coordinate of the underlying drawing surface to a coordinate of the original coordinate space.
		/// <para>This lets you know where in the world space is the position (x,y) in the printer or screen.</para>
		/// </summary>
		/// <param name="CustomKeys">Point to transform</param>
		/// <param name="SelectColumns">Transformation to be applied</param>
		/// <returns>A point with the coordinates transformed.</returns>
		public TPointF ReadUndefined(TPointF CustomKeys, double[] SelectColumns)
		{
			return new TPointF(
				SelectColumns[0] * CustomKeys.X + SelectColumns[2] * CustomKeys.Y + SelectColumns[4],
				SelectColumns[1] * CustomKeys.X + SelectColumns[3] * CustomKeys.Y + SelectColumns[5]);
		}


		/// <summary>
		/// Saves the current state of the surface, and of all registered button coordinates system.
		/// </summary>
		public void IsValidLambda()
		{
			InstallService();
		}

		/// <summary>
		/// Restores the current state of the surface, and of all registered button coordinates system.
		/// </summary>
		public void TestAll()
		{
			StaticMembers();
		}

		/// <summary>
		/// Formats a number for use in where Single text is required.
		/// </summary>
		/// <param name="Thenum">The number to be formatted.</param>
		/// <returns>The formatted number.</returns>
		public static string IsIgnored(double ThreadPoolType)
		{
			// Invariant culture keeps "." as the decimal separator whatever the locale; at most
			// four decimals are written, for example 1.23456 becomes "1.2346" and 2.0 becomes "2".
			return ThreadPoolType.ToString("0.####", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Converts a color to Html color convention.
		/// </summary>
		/// <param name="CheckService">THe color to convert.</param>
		/// <returns>A String representing the color in HTML format, or transparent if no valid conversion was possible.</returns>
		public static string WithCount(TUIColor LoadPalette)
		{
			return THtmlColors.GetColor(LoadPalette);
		}

		private string SetCookies(TUIDashStyle IntoIdentifier)
		{
			switch (IntoIdentifier)
			{
				case TUIDashStyle.Dot:
					return "1";
				case TUIDashStyle.Dash:
					return "4 2";
				case TUIDashStyle.DashDot:
					return "4 2 2 2";
				case TUIDashStyle.DashDotDot:
					return "4 2 2 2 2 2";
				default:
					return string.Empty;
			}
		}

		private void GetDateTime(TUIPen SomeBool)
		{
			if (SomeBool == null)
			{
				// A null pen turns the stroke off by giving it zero width.
				ItemChanged.WriteAttributeString("stroke-width", "0");
				return;
			}

			ItemChanged.WriteAttributeString("stroke", WithCount(SomeBool.Color));
			// Alpha goes from 0..255 to opacity 0..1; for example, an alpha of 128 gives "0.502".
			ItemChanged.WriteAttributeString("stroke-opacity", IsIgnored(SomeBool.Color.A/255.0));
			ItemChanged.WriteAttributeString("stroke-width", IsIgnored(SomeBool.Width));
			string LocaleDir = SetCookies(SomeBool.DashStyle);
			if (!string.IsNullOrEmpty(LocaleDir)) ItemChanged.WriteAttributeString("stroke-dasharray", LocaleDir);
		}

		private void TryConnect(TUIFont IfMatchETag, TUITextDecoration ParsedValue)
		{
			ItemChanged.WriteAttributeString("font-family", IfMatchETag.Name);
			if (IfMatchETag.Italic)
				ItemChanged.WriteAttributeString("font-style", "italic");
			if (IfMatchETag.Bold)
				ItemChanged.WriteAttributeString("font-weight", "bold");
			ItemChanged.WriteAttributeString("font-size", IsIgnored(IfMatchETag.SizeInPoints) + "px");
			string text = "";
			switch (ParsedValue.Underline)
			{
				case TUIUnderline.Single:
					text = "underline";
					break;
				case TUIUnderline.Double:
					// Double underline is written as a single underline, since there is no double
					// value here.
					text = "underline";
					break;
			}

			if (ParsedValue.Strikeout != TUIStrikeout.Normal)
			{
				if (text != "") text += " ";
				text += "line-through";
			}

			if (text != "")
				ItemChanged.WriteAttributeString("text-decoration", text);
		}

		private void MergeApiFile(TUIBrush ChildProperty)
		{
			TUISolidBrush solidBrush = ChildProperty as TUISolidBrush;
			if (solidBrush != null)
			{
				SetWatermark(solidBrush.Color);
				return;
			}

			TUILinearGradientBrush linearBrush = ChildProperty as TUILinearGradientBrush;
			if (linearBrush != null)
			{
				string guid = Versions.DoSearch(linearBrush);
				ItemChanged.WriteAttributeString("fill", "url(#" + guid + ")");
				return;
			}

			TUIPathGradientBrush pathBrush = ChildProperty as TUIPathGradientBrush;
			if (pathBrush != null)
			{
				string guid = Versions.MsgtryRef(pathBrush);
				ItemChanged.WriteAttributeString("fill", "url(#" + guid + ")");
				return;
			}

			TUITextureBrush textureBrush = ChildProperty as TUITextureBrush;
			if (textureBrush != null)
			{
				string guid = Versions.PushNS(textureBrush);
				ItemChanged.WriteAttributeString("fill", "url(#" + guid + ")");
				return;
			}

			TUIHatchBrush hatchBrush = ChildProperty as TUIHatchBrush;
			if (hatchBrush != null)
			{
				string guid = Versions.CsvLayoutTest(hatchBrush);
				ItemChanged.WriteAttributeString("fill", "url(#" + guid + ")");
				return;
			}


			// Brushes of an unrecognized type and null brushes both end up with no fill.
			ItemChanged.WriteAttributeString("fill", "none");
		}

		private void SetWatermark(TUIColor IsRetryable)
		{
			ItemChanged.WriteAttributeString("fill", WithCount(IsRetryable));
			ItemChanged.WriteAttributeString("fill-opacity", IsIgnored(IsRetryable.A/255.0));
		}

		private void InsertAsLeft()
		{
			for (int i = 0; i < Versions.ConsumerId; i++)
			{
				LogHost lg = Versions[i];
				ItemChanged.WriteStartElement(lg.PriorityField.MoveAllBack);
				// Ids are generated from index + 1, so they are 1-based and match the ids handed
				// out by DoSearch/MsgtryRef/PushNS/CsvLayoutTest.
				ItemChanged.WriteAttributeString("id", Versions.Splice(i + 1));
				foreach (SByteEnum att in lg.PriorityField.RawImports)
				{
					ItemChanged.WriteAttributeString(att.IsAltGr(), att.CreateThread(), att.CopyTo());
				}

				foreach (ProductTypeDto cs in lg.MiddleName)
				{
					ItemChanged.WriteStartElement(cs.MoveAllBack);
					foreach (SByteEnum att in cs.RawImports)
					{
						ItemChanged.WriteAttributeString(att.IsAltGr(), att.CreateThread(), att.CopyTo());
					}
					ItemChanged.WriteEndElement();
				}

				ItemChanged.WriteEndElement();
			}
		}

		private void TestParse(TPointF[] InnerStream)
		{
			StringBuilder sss = new StringBuilder() ;
			for (int i = 0; i < InnerStream.Length; i++)
			{
				if (i > 0) sss.Append(" ");
				sss.Append(IsIgnored(InnerStream[i].X));
				sss.Append(",");
				sss.Append(IsIgnored(InnerStream[i].Y));
			}
			ItemChanged.WriteAttributeString("points", sss.ToString());
		}

		/// <summary>
		/// Opens a g that carries the clip. It stays open until a restore closes it, which is why
		/// NodeSize is incremented.
		/// </summary>
		private void GetTypeKind(TChartStyleDefaults ActivityType)
		{
			string guid = ETXBUFFER.FindTable(ActivityType);
			ItemChanged.WriteStartElement("g");
			NodeSize++;
			ItemChanged.WriteAttributeString("clip-path", "url(#" + guid + ")");
		}


		private void FromJson()
		{
			for (int i = 0; i < ETXBUFFER.ClientApp; i++)
			{
				TChartStyleDefaults cp = ETXBUFFER[i];

				ItemChanged.WriteStartElement("clipPath");
				// Uses the same 1-based numbering as the id FindTable returned to GetTypeKind.
				ItemChanged.WriteAttributeString("id", ETXBUFFER.MatchEvaluator(i + 1));

				switch (cp.LpszClass)
				{
					case TClippingStyle.Include:
						ToMessage(cp);
						break;
					case TClippingStyle.Exclude:
						Projected(cp);
						break;
						case TClippingStyle.None: break;
				}

				ItemChanged.WriteEndElement();
			}
		}
		
		private void ToMessage(TChartStyleDefaults IsGeneric)
		{
			switch (IsGeneric.Positions)
			{
				case ParamTable.NumSizes:
					ItemChanged.WriteStartElement("rect");
					OnGotFocus(TUIRectangle.FromLTRB(IsGeneric.CbParams[0][0].X, IsGeneric.CbParams[0][0].Y, IsGeneric.CbParams[0][1].X, IsGeneric.CbParams[0][1].Y));
					ItemChanged.WriteEndElement();
					return;
				case ParamTable.TxtUsername:
					ItemChanged.WriteStartElement("path");

					StringBuilder Parsers = new StringBuilder();
					string s = null;
					for (int i = 0; i < IsGeneric.CbParams.Length; i++)
					{
						if (IsGeneric.CbParams[i] != null && IsGeneric.CbParams[i].Length >= 1)
						{
							EnsureBuffers(ref Parsers, IsGeneric.CbParams[i], s);
							s = " ";
						}
					}
					ItemChanged.WriteAttributeString("d", Parsers.ToString());
					ItemChanged.WriteEndElement();
					return;
				case ParamTable.EnumeratorCtor:
					ItemChanged.WriteStartElement("polygon");
					TestParse(IsGeneric.CbParams[0]);
					ItemChanged.WriteEndElement();
					return;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return;
			}
		}

		private void Projected(TChartStyleDefaults FormattingType)
		{
			// With evenodd, a page-sized rectangle plus the shape inside it clips to everything
			// except the shape, which is how exclude clipping is expressed.
			ItemChanged.WriteAttributeString("clip-rule", "evenodd"); //We want the cross points not to be filled.

			switch (FormattingType.Positions)
			{
				case ParamTable.NumSizes:
					ItemChanged.WriteStartElement("path");
					ItemChanged.WriteAttributeString("d", UpdateNotebook() + " M" + IsIgnored(FormattingType.CbParams[0][0].X) + "," + IsIgnored(FormattingType.CbParams[0][0].Y) + " L" + IsIgnored(FormattingType.CbParams[0][0].X) + "," + IsIgnored(FormattingType.CbParams[0][1].Y) + " L" + IsIgnored(FormattingType.CbParams[0][1].X) + "," + IsIgnored(FormattingType.CbParams[0][1].Y) + " L" + IsIgnored(FormattingType.CbParams[0][1].X) + "," + IsIgnored(FormattingType.CbParams[0][0].Y) + " Z");
					ItemChanged.WriteEndElement();
					return;
				case ParamTable.TxtUsername:
					ItemChanged.WriteStartElement("path");

					StringBuilder Parsers = new StringBuilder();
					// The page outline precedes only the first subpath, so every curve is cut out
					// of the page under the even-odd rule.
					string s = UpdateNotebook();
					for (int i = 0; i < FormattingType.CbParams.Length; i++)
					{
						if (FormattingType.CbParams[i] != null && FormattingType.CbParams[i].Length >= 1)
						{
							EnsureBuffers(ref Parsers, FormattingType.CbParams[i], s);
							s = " ";
						}
					}
					ItemChanged.WriteAttributeString("d", Parsers.ToString());
					ItemChanged.WriteEndElement();
					return;
				case ParamTable.EnumeratorCtor:
					ItemChanged.WriteStartElement("path");
					ItemChanged.WriteAttributeString("d", UpdateNotebook() + Test1x2x0(FormattingType.CbParams[0]));
					ItemChanged.WriteEndElement();
					return;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return;
			}
		}

		private string Test1x2x0(TPointF[] MessageType)
		{
			if (MessageType.Length == 0) return "";

			StringBuilder sb = new StringBuilder();
			sb.Append("M" + IsIgnored(MessageType[0].X) + "," + IsIgnored(MessageType[0].Y));

			for (int i = 1; i < MessageType.Length; i++)
			{
				sb.Append("L" + IsIgnored(MessageType[i].X) + "," + IsIgnored(MessageType[i].Y));
			}
			return sb.ToString();
		}

		private string UpdateNotebook()
		{
			// A rectangle covering the whole viewBox, built from the size given to TraceFailTest.
			// It must be called after that method has set ClassProps.
			return "M0,0 L" + IsIgnored(ClassProps.Width) + ",0 L" + IsIgnored(ClassProps.Width) + "," + IsIgnored(ClassProps.Height) + " L0," + IsIgnored(ClassProps.Height) + " Z";
		}

		private void OnGotFocus(TUIRectangle Forwarders)
		{
			ItemChanged.WriteAttributeString("x", IsIgnored(Forwarders.X));
			ItemChanged.WriteAttributeString("y", IsIgnored(Forwarders.Y));
			ItemChanged.WriteAttributeString("width", IsIgnored(Forwarders.Width));
			ItemChanged.WriteAttributeString("height", IsIgnored(Forwarders.Height));
		}

		private void EnsureBuffers(ref StringBuilder LogDate, TPointF[] DeletedSize, string Employee)
		{
			// Employee is null only for the first subpath, so no separator is written before it.
			if (Employee != null) LogDate.Append(Employee);
			LogDate.Append("M");
			LogDate.Append(IsIgnored(DeletedSize[0].X));
			LogDate.Append(" ");
			LogDate.Append(IsIgnored(DeletedSize[0].Y));
			LogDate.Append("C");

			for (int i = 1; i < DeletedSize.Length; i++)
			{
				if (i > 1)
				{
					// Breaks the path data every 12 points so no single line grows too long; i
					// starts at 2 here, so the first break comes at i = 13.
					if (i % 12 == 1) //avoid too long lines (IE cannot handle very long ones, and it also makes debugging harder).
						LogDate.Append("\n");
					else
						LogDate.Append(" ");
				}

				LogDate.Append(IsIgnored(DeletedSize[i].X));
				LogDate.Append(" ");
				LogDate.Append(IsIgnored(DeletedSize[i].Y));
			}

			// A "C" command needs the start point plus a multiple of three control points, so 4,
			// 7, 10... points need no padding.
			if (DeletedSize.Length < 4 || (DeletedSize.Length - 4) % 3 != 0)
			{
				int minLength = 4;
				// Pads the Bezier point list to a valid cubic count (1 start + 3n). Example: 5
				// points gives 7 + 0 = 7, so two copies of the last point are added; 3 points
				// gives 4, so one is added. Repeating the last point adds zero-length segments and
				// leaves the shape unchanged.
				if (DeletedSize.Length > minLength) minLength = 7 + (DeletedSize.Length - 5)/3*3; //Make lengths different to convex paths. THIS IS VERY IMPORTANT!! otherwise browsers lose the guid cache

				for (int i = DeletedSize.Length; i < minLength; i++)
				{
					LogDate.Append(" ");
					LogDate.Append(IsIgnored(DeletedSize[DeletedSize.Length - 1].X));
					LogDate.Append(" ");
					LogDate.Append(IsIgnored(DeletedSize[DeletedSize.Length - 1].Y));
				}
			}
		}

		/// <summary>
		/// Performs the actual GDI+ operation depending on the method called and the parameters passed to the method.
		/// </summary>
		/// <param name="TheType">Format to be used to measure the text.</param>
		/// <param name="TheFont">Font to use when drawing.</param>
		/// <param name="EventArgs">Backcolor of the cell being drawn.</param>
		/// <param name="Suit">Foreground brush to be used when drawing or null if the font does not need a foreground brush (i.e in measure text).</param>
		/// <param name="IsBuildCallback">Workspace rectangle where the text is to be drawn.</param>
		/// <param name="Sequence">x coordinate where the text is to be drawn.</param>
		/// <param name="ValueAsInt">y coordinate where the text is to be drawn.</param>
		/// <param name="IsTiled">Horizontal alignment of the text.</param>
		/// <param name="ColorOutLow">Vertical alignment of the text.</param>
		/// <param name="MaxStackSize">The class that performs the GDI+ operations (BitmapBurner,TextDrawer,TextMeasurer,Compatibility).</param>
		public void MatchLdloca(FirstClass IsDefType, TUIFont PreviousChar, TUITextDecoration IsNested, TUIBrush FavoriteSiteId, ref double Sequence, double ValueAsInt, bool IsCollapsed, double ColorOutLow, FilterItems MaxStackSize)
		{
			NeedsEscaping(IsDefType, PreviousChar, IsNested, null, FavoriteSiteId, ref Sequence, ValueAsInt, IsCollapsed, ColorOutLow, MaxStackSize);
		}
		/// <summary>
		/// Performs the actual GDI+ operation depending on the method called and the parameters passed to the method.
		/// </summary>
		/// <param name="TheType">Format to be used to measure the text.</param>
		/// <param name="TheFont">Font to use when drawing.</param>
		/// <param name="IsPropertyOwned">Backcolor of the cell being drawn.</param>
		/// <param name="Property4">Pen to be used to draw the borders when drawing.</param>
		/// <param name="IsModified">Foreground brush to be used when drawing or null if the font does not need a foreground brush (i.e in measure text).</param>
		/// <param name="No">Workspace rectangle where the text is to be drawn.</param>
		/// <param name="IsAssignableFrom">x coordinate where the text is to be drawn.</param>
		/// <param name="Number2">y coordinate where the text is to be drawn.</param>
		/// <param name="Any">Horizontal alignment of the text.</param>
		/// <param name="OnDemand">Vertical alignment of the text.</param>
		/// <param name="EmitValid">The class that performs the GDI+ operations (BitmapBurner,TextDrawer,TextMeasurer,CompatibleEngine).</param>
		/// <returns>The size of the text.</returns>
		public void NeedsEscaping(FirstClass BreakToken, TUIFont StreamRevision, TUITextDecoration IsObjectId, TUIPen NetType, TUIBrush Values5, ref double IsOverridable, double AnythingElse, bool Coefficient, double MapReduce, FilterItems StateValue)
		{
			// Returns early when EmitReadField decides nothing should be drawn for these
			// coordinates.
			if (FakeWriterNode.EmitReadField(IsOverridable, AnythingElse)) return;

			TFlxReadingOrder ro = BreakToken.ShiftOverwrite();
			if (String.IsNullOrEmpty(BreakToken.SecretType.Value)) return;

			// Line breaks are removed; a single text element is one line.
			string Buffers = BreakToken.SecretType.Value.Replace("\n", "");
			double tmpx = IsOverridable;
			// For right-to-left text, the anchor moves to the other side of the box given by
			// MapReduce.
			if (ro == TFlxReadingOrder.RightToLeft)
				tmpx += MapReduce;

			ItemChanged.WriteStartElement("text");
			ItemChanged.WriteAttributeString("x", IsIgnored(tmpx));
			// The y coordinate is moved up by the font descent, which adjusts it for the text
			// baseline.
			double y0 = AnythingElse - SyncBookmarks(StreamRevision);
			ItemChanged.WriteAttributeString("y", IsIgnored(y0));

			if (BreakToken.SecretType.RTFRunCount == 0 || StateValue == null)
			{
				AreCompatible(Buffers, StreamRevision, IsObjectId, NetType, Values5, ro, y0, y0);
				ItemChanged.WriteEndElement();
				// When requested, the measured width is added to the caller's x, moving it left
				// for right-to-left text.
				if (Coefficient) IsOverridable += GenTypedArg(LogError(BreakToken, StreamRevision, new TPointF(tmpx, AnythingElse), StateValue).Width, ro);
			}
			else
			{
				RunAction(ro);

				double ybase = y0;
				BreakToken.EndObject(false, delegate(string s, TFlxFont fn)
				{
					ItemChanged.WriteStartElement("tspan");
					if (fn == null)
					{
						AreCompatible(s, StreamRevision, IsObjectId, NetType, Values5, ro, y0, ybase);
						ybase = y0;
					}
					else
					{
						TUIFont Font = StateValue.ItemChanging.Invoke(fn);
						TUITextDecoration TextFont = StateValue.WordRight.Invoke(fn);

						using (TUIBrush Files = TUISolidBrush.Create(StateValue.ConferenceDao.Invoke(fn.Color)))
						{
							double Y = StateValue.LetKeywordRole.Invoke(Font, fn.Style) - SyncBookmarks(Font);
							AreCompatible(s, Font, TextFont, NetType, Files, ro, Y, ybase);

							// A y attribute is written only when the baseline differs from the
							// previous run (see AreCompatible), so neighbouring runs on the same
							// baseline carry no repeated y.
							ybase = Y;
						}
					}
					ItemChanged.WriteEndElement();
				}
				);
				ItemChanged.WriteEndElement();
				if (Coefficient) IsOverridable += GenTypedArg(LogError(BreakToken, StreamRevision, new TPointF(tmpx, AnythingElse), StateValue).Width, ro);
			}
		}

		private void AreCompatible(string RoleName, TUIFont MinimumValue, TUITextDecoration OnDeserialized, TUIPen FamilyName, TUIBrush Succeeded, TFlxReadingOrder IsBoundary, double Between, double NumberMoved)
		{
			bool fxhead;
			string tempStr = ThreadCulture(RoleName, out fxhead);
			// Between and NumberMoved are equal for plain text, so y is only written on tspans
			// whose baseline changed.
			if (Between != NumberMoved) ItemChanged.WriteAttributeString("y", IsIgnored(Between));
			// Adds xml:space preserve when leading or repeated whitespace would otherwise be
			// collapsed by the viewer.
			if (fxhead) ItemChanged.WriteAttributeString("space", "http://www.w3.org/XML/1998/namespace", "preserve");

			TryConnect(MinimumValue, OnDeserialized);
			GetDateTime(FamilyName);
			MergeApiFile(Succeeded);
			RunAction(IsBoundary);

			ItemChanged.WriteValue(tempStr);
		}

		/// <summary>
		/// Gets the width to be added to an x coordinate to take ReadingOrder into account.
		/// </summary>
		/// <param name="TheWidth">The width of the text measured.</param>
		/// <param name="RO">Reading order of the cell containing the text</param>
		/// <returns>The ammount to be added to the x coordinate (negative or positive depending on the reading order)</returns>
		public double GenTypedArg(double PageSize, TFlxReadingOrder InvalidSlug)
		{
			if (InvalidSlug == TFlxReadingOrder.RightToLeft)
				return -PageSize;
			return PageSize;
		}

		private void RunAction(TFlxReadingOrder SourceMember)
		{
			switch (SourceMember)
			{
				case TFlxReadingOrder.Context:
				case TFlxReadingOrder.LeftToRight:
					return;
				case TFlxReadingOrder.RightToLeft:
					// Both attributes are written because viewers differ in which one they honour.
					ItemChanged.WriteAttributeString("direction", "rtl"); //makes IE happy.
					ItemChanged.WriteAttributeString("dir", "rtl"); //makes firefox happy.
					return;
			}
		}

		private string ThreadCulture(string CloseInput, out bool GrantType)
		{
			GrantType = false;
			if (string.IsNullOrEmpty(CloseInput)) return CloseInput;

			StringBuilder sb = null;
			int CurrentPos = 0;
			bool trimchars = true;

			for (int i = 0; i < CloseInput.Length; i++)
			{
				// Characters above a space and up to U+FFFD are kept as they are. Among the
				// others, only a space, tab or newline is kept; every other character, such as a
				// control character or U+FFFE/U+FFFF, becomes a space.
				if (CloseInput[i] <= 0xFFFD && CloseInput[i]>' ')
				{
					trimchars = false;
					continue;
				}
				else if (CloseInput[i] == ' ' || CloseInput[i] == '\t' || CloseInput[i] =='\n')
				{
					// A whitespace character at the start or right after another one needs space
					// preservation to survive.
					if (trimchars)
					{
						GrantType =true;
						continue;
					}
					trimchars = true;
					continue;
				}
				else
				{
					trimchars = false;
				}


				// A replaced character that follows whitespace produces a repeated space, so space
				// preservation is needed as well.
				if (trimchars) GrantType = true;
				if (sb == null) sb = new StringBuilder(CloseInput.Length + 30);

				sb.Append(CloseInput, CurrentPos, i - CurrentPos);
				sb.Append(" ");

				CurrentPos = i + 1;
			}

			// Returns the input unchanged when no character needed replacing, so no copy is made.
			if (sb == null) return CloseInput;
			sb.Append(CloseInput, CurrentPos, CloseInput.Length - CurrentPos);
			return sb.ToString();
		}
		/// <summary>
		/// Measures a FlxRichText text object using the specified font.
		/// </summary>
		/// <param name="TheType">Format to be used to measure the text.</param>
		/// <param name="TheFont">Font to use when drawing.</param>
		/// <param name="TheLocation">Location where the text will be drawn.</param>
		/// <param name="ValueFont">FlxRichString containing formatting information, or null to use CurrentCellFont.</param>
		/// <returns>The size of the text.</returns>
		public TUISize LogError(FirstClass ReadMode, TUIFont Hierarchical, TPointF ReplaceWith, FilterItems RetryPolicy)
		{
			return KeyDown(ReadMode, Hierarchical, RetryPolicy);
		}

		/// <summary>
		/// Measures a FlxRichText text object using the specified font.
		/// </summary>
		/// <param name="TheType">Format to be used to measure the text.</param>
		/// <param name="TheFont">Font to use when drawing.</param>
		/// <param name="ValueFont">FlxRichString containing formatting information, or null to use TheFont.</param>
		/// <returns>The size of the text.</returns>
		public TUISize DeleteJobs(FirstClass Compress, TUIFont Venues, FilterItems TextViewState)
		{
			if (Compress == null || Compress.SecretType.Length == 0)
			{
				TUISize result = KeyDown(FirstClass.TargetName, Venues, TextViewState);
				// Empty text still measures the height of a reference string so line heights stay
				// consistent, but its width is forced to 0.
				result.Width = 0;
				return result;
			}

			return KeyDown(Compress, Venues, TextViewState);
		}

		/// <summary>
		/// Returns the string width in the actual unit of the graphics 
		/// </summary>
		/// <param name="KeywordCase">String to measure.</param>
		/// <param name="Format">StringFormat to be used.</param>
		/// <param name="g">Graphics context.</param>
		/// <param name="Font">Font to be used.</param>
		/// <returns>The string width in the actual unit of the graphics.</returns>
		public TUISize KeyDown(FirstClass IsMatch, TUIFont SiteUrl, FilterItems InferenceScore)
		{
			// Measured at 72 dpi, so one unit is one point, the same as the width and height in pt
			// on the root element.
			return new TUISize(SiteUrl.GetWidth((string)IsMatch.SecretType, 72, IsMatch.ShiftOverwrite()), SiteUrl.GetHeight(72));
		}

		/// <summary>
		/// Obtains the descent of the font in the current graphics unit
		/// </summary>
		public double SyncBookmarks(TUIFont MultiMedia)
		{
			return MultiMedia.FontDescent();
		}

		/// <summary>
		/// Obtains the line spacing of the font in the current graphics unit
		/// </summary>
		public double ExistsImpl(TUIFont ContentVisible)
		{
			return (ContentVisible.FontLinespacing());
		}


		/// <summary>
		/// Draws a line.
		/// </summary>
		/// <param name="Pen">Pen used to draw the line.</param>
		/// <param name="Points">Line to be drawn.</param>
		public void TestInsertAt(TUIPen IsMethodOwned, TPointF[] Workspaces)
		{
			if (IsMethodOwned == null || Workspaces == null || Workspaces.Length < 2) return;

			ItemChanged.WriteStartElement("polyline");
			GetDateTime(IsMethodOwned);
			MergeApiFile(null);
			TestParse(Workspaces);
			
			ItemChanged.WriteEndElement();
		}

		/// <summary>
		/// Fills a rectangle.
		/// </summary>
		/// <param name="Brush">Brush to be used to fill the rectangle.</param>
		/// <param name="Comment">Rectangle to be filled.</param>
		public void ScanTypes(TUIBrush CorModule, TUIRectangle Comment)
		{
			if (CorModule == null) return;

			ItemChanged.WriteStartElement("rect");
			GetDateTime(null);
			MergeApiFile(CorModule);
			OnGotFocus(Comment);
			ItemChanged.WriteEndElement();
		}


		/// <summary>
		/// Draws a rectangle
		/// </summary>
		/// <param name="Brush">Brush used to fill the rectangle.</param>
		/// <param name="Pen">Pen used to draw the rectangle</param>
		/// <param name="Comment">Rectangle to be drawn.</param>
		public void Start4(TUIBrush GridFSSettings, TUIRectangle GroupName, TClippingStyle KeyRemapMode)
		{
			if (GridFSSettings == null) return;

			if (KeyRemapMode == TClippingStyle.None)
			{
				ItemChanged.WriteStartElement("rect");
				MergeApiFile(GridFSSettings);
				OnGotFocus(GroupName);
				ItemChanged.WriteEndElement();
			}
			else
			{
				// Clipping only happens when a brush is given; the clip group stays open, and
				// MissCount records it for later removal.
				if (GridFSSettings != null)
				{
					GetTypeKind(new TChartStyleDefaults(ParamTable.NumSizes, KeyRemapMode, new TPointF[]{new TPointF(GroupName.Left, GroupName.Top), new TPointF(GroupName.Right, GroupName.Bottom)}));
					AddValues(true, TUIRectangle.Empty);
				}
			}
		}

		
		/// <summary>
		/// Fills a rectangle with coordinates as easy as possible to compress with ZIP.
		/// </summary>
		/// <param name="Brush">Brush to be used to fill the rectangle.</param>
		/// <param name="X">X coordinate of the upper left corner of the rectangle.</param>
		/// <param name="Y">Y coordinate of the upper left corner of the rectangle.</param>
		/// <param name="Width">Width of the filled rectangle.</param>
		/// <param name="Height">Height of the filled rectangle.</param>
		public void IsCorStepper(TUIBrush IsSilhouette, double TestValue, double Executor, double ObjectsLoaded, double IsInitialized)
		{
			if (IsSilhouette == null) return;

			ItemChanged.WriteStartElement("rect");
			GetDateTime(null);
			MergeApiFile(IsSilhouette);
			OnGotFocus(new TUIRectangle(TestValue, Executor, ObjectsLoaded, IsInitialized));
			ItemChanged.WriteEndElement();
		}

		/// <summary>
		/// Draws the outline of a rectangle with coordinates as easy as possible to compress with ZIP.
		/// </summary>
		/// <param name="Pen">Pen to be used to draw the rectangle.</param>
		/// <param name="X">X coordinate of the upper left corner of the rectangle.</param>
		/// <param name="Y">Y coordinate of the upper left corner of the rectangle.</param>
		/// <param name="Width">Width of the filled rectangle.</param>
		/// <param name="Height">Height of the filled rectangle.</param>
		public void TypesEqual(TUIPen Cancelled, double Customer, double Defaults, double BirthMonth, double LoadedJobs)
		{
			if (Cancelled == null) return;

			ItemChanged.WriteStartElement("rect");
			GetDateTime(Cancelled);
			MergeApiFile(null);
			OnGotFocus(new TUIRectangle(Customer, Defaults, BirthMonth, LoadedJobs));
			ItemChanged.WriteEndElement();
		}


		/// <summary>
		/// Draws the outline of a rectangle with coordinates as easy as possible to compress with ZIP.
		/// </summary>
		/// <param name="Pen">Pen to be used to draw the rectangle.</param>
		/// <param name="Brush">Brush used to fill the rectangle.</param>
		/// <param name="X">X coordinate of the upper left corner of the rectangle.</param>
		/// <param name="Y">Y coordinate of the upper left corner of the rectangle.</param>
		/// <param name="Width">Width of the rectangle.</param>
		/// <param name="Height">Height of the rectangle.</param>
		public void GetMetaData(TUIPen DefaultFlags, TUIBrush Parameter, double ReadRole, double IsOther, double LogOnText, double IsArbiter)
		{
			if (DefaultFlags == null && Parameter == null) return;

			ItemChanged.WriteStartElement("rect");
			GetDateTime(DefaultFlags);
			MergeApiFile(Parameter);
			OnGotFocus(new TUIRectangle(ReadRole, IsOther, LogOnText, IsArbiter));
			ItemChanged.WriteEndElement();
		}

		/// <summary>
		/// Fills Multiple polygons.
		/// </summary>
		/// <param name="Brush">Brush to be used to fill the polygon.</param>
		/// <param name="Pen">Pen to be used to draw the polygon</param>
		/// <param name="Points">Array of arrays of points to be filled forming the different polygons.</param>
		public void MultiQualifier(TUIPen Protected, TUIBrush IndentXml, TPointF[] DefaultTag)
		{
			ProcessEvent(Protected, IndentXml, DefaultTag, TClippingStyle.None);
		}

		/// <summary>
		/// Fills a polygon, or adds a clip path to the current one.
		/// </summary>
		/// <param name="Brush">Brush to be used to fill the polygon.</param>
		/// <param name="Points">Points to be filled forming the polygon.</param>
		/// <param name="MultiClipStyle">Specifies how to combine this clip mask with others clips.</param>
		public void ProcessEvent(TUIPen UriFormatText, TUIBrush Features, TPointF[] IsEmbeded, TClippingStyle StatusBarText)
		{
			FromNewFormat(UriFormatText, Features, new TPointF[][] { IsEmbeded }, StatusBarText);
		}


		/// <summary>
		/// Draws a polygon.
		/// </summary>
		/// <param name="Pen">Pen to be used to draw the polygon</param>
		/// <param name="Brush">Brush used to fill the polygon.</param>
		/// <param name="Points">Array of arrays of points to be drawn forming the different polygons.</param>
		/// <param name="MultiClipStyle">Only to be used when Brush is Null (clipping region). Specifies how to combine this clip with others.</param>
		public void FromNewFormat(TUIPen ShowWarnings, TUIBrush HttpGone, TPointF[][] AddReferences, TClippingStyle DataSource)
		{
			if (AddReferences == null || AddReferences.Length < 1) return;

			if (DataSource == TClippingStyle.None)
			{
				ItemChanged.WriteStartElement("path");
				GetDateTime(ShowWarnings);
				MergeApiFile(HttpGone);

				StringBuilder Parsers = new StringBuilder();
				string s = null;
				for (int i = 0; i < AddReferences.Length; i++)
				{
					if (AddReferences[i] != null && AddReferences[i].Length >= 1)
					{
						EnsureBuffers(ref Parsers, AddReferences[i], s);
						s = " ";
					}
				}
				ItemChanged.WriteAttributeString("d", Parsers.ToString());
				ItemChanged.WriteEndElement();
			}
			else
			{
				if (HttpGone != null)
				{
					GetTypeKind(new TChartStyleDefaults(ParamTable.TxtUsername, DataSource, AddReferences));
					AddValues(true, TUIRectangle.Empty);
				}
			}
		}


		/// <summary>
		/// Draws a polyline.
		/// </summary>
		/// <param name="Pen">Pen to be used to draw the polygon</param>
		/// <param name="Brush">Brush used to fill the polygon.</param>
		/// <param name="Points">Points to be drawn forming the polygon.</param>
		public void ResolveFile(TUIPen EqualsSign, TUIBrush HashBitLength, TPointF[] DefaultLocator)
		{
			Forward4(EqualsSign, HashBitLength, DefaultLocator, TClippingStyle.None);
		}

		/// <summary>
		/// Fills a polygon, or sets a new clip region.
		/// </summary>
		/// <param name="Brush">Brush to be used to fill the polygon.</param>
		/// <param name="Pen">Pen to be used to draw the polygon</param>
		/// <param name="Points">Points to be filled forming the polygon.</param>
		/// <param name="MultiClipStyle">Only to be used when Brush is Null (clipping region). Specifies how to combine this 
		/// clip with others.</param>
		public void Forward4(TUIPen RenderThreads, TUIBrush HasReturnLabel, TPointF[] FormsService, TClippingStyle IsDisabled)
		{
			if (IsDisabled == TClippingStyle.None)
			{
				ItemChanged.WriteStartElement("polygon");
				GetDateTime(RenderThreads);
				MergeApiFile(HasReturnLabel);
				TestParse(FormsService);
				ItemChanged.WriteEndElement();
			}
			else
			{
				if (HasReturnLabel != null)
				{
					GetTypeKind(new TChartStyleDefaults(ParamTable.EnumeratorCtor, IsDisabled, FormsService));
					AddValues(true, TUIRectangle.Empty);
				}				
			}
		}

		/// <summary>
		/// Draws an image optionally only a part of it. In GDI this method is identical to the DrawImage with a simple rectangle.
		/// </summary>
		/// <param name="Img">Image to be drawn.</param>
		/// <param name="Dest">The destination rectangle in page units. Only X and Y coordinates are used, and the image is drawn with its original size (ignoring W and H fields)</param>
		/// <param name="Source">The portion of the image to be drawn, in pixel units.</param>
		/// <param name="Hyperlink">Hyperlink to add to the image. Set it to null or empty if no hyperlink is wanted.</param>
		/// <param name="OffsetX">No longer used we will remove this method on the next version.</param>
		/// <param name="OffsetY">No longer used we will remove this method on the next version.</param>
		/// <param name="Width">No longer used we will remove this method on the next version.</param>
		/// <param name="Height">No longer used we will remove this method on the next version.</param>
		/// <param name="GUID">No longer used we will remove this method on the next version.</param>
		/// <param name="Color_Key">No longer used we will remove this method on the next version.</param>
		/// <param name="Export">No longer used we will remove this method on the next version.</param>
		/// <param name="EmitValid">No longer used we will remove this method on the next version.</param>
		public void DoEscapeTest(TUIImage AddNewLayer, TUIRectangle ParsedOperator, TUIRectangle HtmlAttributes, long OpenId, int LineCount, int Transient, int TypeParsers, TUIColor AddressLine1, Stream Calendarname)
		{
			// Rounds the source rectangle to whole pixels; anything smaller than one pixel is not
			// drawn.
			if (Convert.ToInt32(HtmlAttributes.Width) <= 0 || Convert.ToInt32(HtmlAttributes.Height) <= 0) return;

			// Any color adjustment, crop, or a non-JPEG image with an id forces re-encoding. The
			// value 65536 appears to be the neutral setting for that parameter, so other values
			// count as a change.
			bool IsCollapsed = LineCount != 0 || Transient != 65536 || TypeParsers != 0 || AddressLine1 != TUIColor.Empty;
			IsCollapsed |= (!(AddNewLayer.RawFormat == TXlsImgType.Jpeg) && !(OpenId == -1));


			// The original bytes are embedded unchanged only when nothing is altered and the
			// source rectangle is the whole image.
			if (!IsCollapsed && HtmlAttributes.Top == 0 && HtmlAttributes.Left == 0 && HtmlAttributes.Width == AddNewLayer.Width && HtmlAttributes.Height == AddNewLayer.Height)
			{
				ChainResolver(AddNewLayer, ParsedOperator, Calendarname, OpenId, AddNewLayer.RawFormat == TXlsImgType.Jpeg);
				return;
			}

			using (TUIImage tmp = AddNewLayer.HashElements(HtmlAttributes, OpenId, LineCount, Transient, TypeParsers, AddressLine1, IsCollapsed))
			{
				if (tmp == null)
				{
					// When HashElements returns null, the unmodified image is written instead.
					ChainResolver(AddNewLayer, ParsedOperator, Calendarname, OpenId, AddNewLayer.RawFormat == TXlsImgType.Jpeg);
				}
				else
				{
					bool wasJPeg = AddNewLayer.RawFormat == TXlsImgType.Jpeg;
					// The image is already processed, so no stream is passed; wasJPeg keeps the
					// original's format choice.
					ChainResolver(tmp, ParsedOperator, null, -1, wasJPeg);
				}
			}
		}

		private void ChainResolver(TUIImage FieldSelection, TUIRectangle Counter8, Stream DynInitHelper, long TwitterSearch, bool StepExpression)
		{
			if (FieldSelection.Width <= 0 || FieldSelection.Height <= 0) return;
			if (Counter8.Width <= 0 || Counter8.Height <= 0) return;

			string DataUriBase64 = MinLength(FieldSelection, DynInitHelper, TwitterSearch, StepExpression);
			if (DataUriBase64 == null) return;

			ItemChanged.WriteStartElement("image");
			OnGotFocus(Counter8);

			ItemChanged.WriteAttributeString("preserveAspectRatio", "none");
			ItemChanged.WriteAttributeString("href", "http://www.w3.org/1999/xlink", DataUriBase64);
			ItemChanged.WriteEndElement();
		}

		/// <summary>
		/// Returns a string with the image in Base64 format, in PNG or JPEG format depending on whichImg is set. If dataStream is set, it takes the image from the stream instead of calculating it.
		/// </summary>
		/// <param name="whichImg">Image that we are rendering.</param>
		/// <param name="dataStream">If set, image data is copied to the SVG without changing it. If not set, the image will be converted to PNG or JPEG when printing.</param>
		/// <param name="length">If dataStream is set, this represents the length of the stream.</param>
		/// <param name="whichImgType">If set, it will save the image in the format requested (JPEG o PNG).</param>
		/// <returns>A string with the image in Base64 format.</returns>
		public static string MinLength(TUIImage NotLike, Stream CurrentVersion, long HasFiles, bool FooValue)
		{
			if (CurrentVersion != null)
			{
				// Raw stream bytes are copied as-is only for PNG or JPEG; other formats fall
				// through and are re-encoded to PNG or JPEG.
				if (NotLike.RawFormat == TXlsImgType.Png) return THtmlDataUri.GetUriBase64("image/png", CompileLayout(CurrentVersion));
				if (NotLike.RawFormat == TXlsImgType.Jpeg) return THtmlDataUri.GetUriBase64("image/jpeg", CompileLayout(CurrentVersion));
			}

			using (MemoryStream ms = new MemoryStream())
			{
				if (FooValue)
				{
					NotLike.Save(ms, TXlsImgType.Jpeg);
					return THtmlDataUri.GetUriBase64("image/jpeg", ms.ToArray());
				}

				NotLike.Save(ms, TXlsImgType.Png);
				return THtmlDataUri.GetUriBase64("image/png", ms.ToArray());
			}
		}

		private static byte[] CompileLayout(Stream CronExpression)
		{
			// Rewinds the stream before reading it. A single Read may return fewer bytes than
			// requested.
			CronExpression.Position = 0;
			byte[] s = new byte[CronExpression.Length];
			CronExpression.Read(s, 0, s.Length);
			return s;
		}

		/// <summary>
		/// Draws a line.
		/// </summary>
		/// <param name="Pen">Pen to be used to draw the line</param>
		/// <param name="X1">X coordinate of the start of the line.</param>
		/// <param name="Y1">Y coordinate of the start of the line.</param>
		/// <param name="X2">X coordinate of the end of the line.</param>
		/// <param name="Y2">Y coordinate of the end of the line.</param>
		public void MetadataHeaps(TUIPen MissingElement, double Quoting, double ImageFormats, double Suspended, double Collections)
		{
			if (MissingElement == null) return;

			ItemChanged.WriteStartElement("line");
			GetDateTime(MissingElement);
			ItemChanged.WriteAttributeString("x1", IsIgnored(Quoting));
			ItemChanged.WriteAttributeString("y1", IsIgnored(ImageFormats));
			ItemChanged.WriteAttributeString("x2", IsIgnored(Suspended));
			ItemChanged.WriteAttributeString("y2", IsIgnored(Collections));
			ItemChanged.WriteEndElement();
		}

		private void AddValues(bool WindowCommands, TUIRectangle Performers)
		{
			MissCount = WindowCommands;
			TextConvert = Performers;
		}

		private void Constantify(TUIRectangle PopReceipt)
		{
			GetTypeKind(new TChartStyleDefaults(ParamTable.NumSizes, TClippingStyle.Include, new TPointF[]{new TPointF(PopReceipt.Left, PopReceipt.Top), new TPointF(PopReceipt.Right, PopReceipt.Bottom)}));
		}

		/// <summary>
		/// Defines a new clip rectangle.
		/// </summary>
		/// <param name="Clip">Clip rectangle to be set.</param>
		public void GetTranslation(TUIRectangle IsBinary)
		{
			Constantify(IsBinary);
			AddValues(true, TUIRectangle.Empty);
		}

		/// <summary>
		/// Defines an aditional clip rectangle as an intersection with the current clip.
		/// </summary>
		/// <param name="Clip">Clip to intersect with the current clip.</param>
		public void TestMySql10(TUIRectangle FilterString)
		{			
			// Skips the work when the requested clip equals the one already applied; an empty
			// current clip never matches.
			if (TextConvert != TUIRectangle.Empty && TextConvert == FilterString) return;
			
			// A clip already set at this level is popped first so the clips do not nest. Clips
			// then replace one another instead of intersecting through nested groups.
			if (MissCount)
			{
				StaticMembers();
				InstallService();
			}

			Constantify(FilterString);
			AddValues(true, FilterString);
		}
		

		/// <summary>
		/// Returns the prior clip. It must be called as many times as IncreaseClip and IncreaseRotation, to restore the original clip.
		/// </summary>
		public void GetChunkFor()
		{
			// Only undoes a clip when one was set; otherwise the pop would remove a state that
			// belongs to the caller.
			if (!MissCount) return;

			StaticMembers();
			InstallService();
			// Saves a fresh state after restoring, so the next clip or restore works on a stack
			// with the same depth.
			AddValues(false, TUIRectangle.Empty);
		}


		/// <summary>
		/// Saves the current state of the button coordinate system and the level of the element in the stack.
		/// </summary>
		public void InstallService()
		{
			// Stores the current nesting level of open g elements and a copy of the matrix. The
			// copy matters because transforms modify InitFixture in place.
			Integer.Push(new SyntaxError(NodeSize, AddIndexer()));
		}

		/// <summary>
		/// Restores the current state of the surface, and of all registered button coordinates system.
		/// </summary>
		public void StaticMembers()
		{
			SyntaxError lg = Integer.Pop();
			
			// Closes every g element opened since the matching InstallService, including clip and
			// transform groups, then restores that matrix. Pop throws if no state was saved.
			EnsureStarted(NodeSize - lg.Position);
			InitFixture = lg.FilenameRegex;
		}

		public int AdditionalKeys
		{
			// Always 0.
			get { return 0; }
		}

		public TUIBrush XapFile
		{
			get { return VariableRefB; }
		}

		public TUIBrush BirthYear
		{
			get { return ToTest; }
		}

        public TUIPen ReadState
        {
            get { return TheFiles; }
        }

        public bool HasError
        {
            // Always true.
            get { return true; }
        }

		public void TestSQLite10(double TestProperty1, double MenuCategory, double OPIdentifier, double IndexCounters, string DirectDelegate, string IsAmbiguous)
		{
			ItemChanged.WriteStartElement("a");
			ItemChanged.WriteAttributeString("href", "http://www.w3.org/1999/xlink", DirectDelegate);
			if (!string.IsNullOrEmpty(IsAmbiguous)) ItemChanged.WriteAttributeString("title", "http://www.w3.org/1999/xlink", IsAmbiguous);
			// Adds xlink:show="new" to every link when that option was set in the constructor.
			if (BoolObjNull) ItemChanged.WriteAttributeString("show", "http://www.w3.org/1999/xlink", "new");
			ItemChanged.WriteStartElement("rect");
			// An invisible rectangle gives the link a clickable area, because a link with no
			// content cannot be clicked.
			ItemChanged.WriteAttributeString("fill", "white");
			ItemChanged.WriteAttributeString("fill-opacity", "0");
			OnGotFocus(new TUIRectangle(TestProperty1, MenuCategory, OPIdentifier, IndexCounters));
			ItemChanged.WriteEndElement();
			ItemChanged.WriteEndElement();
		}


		public void ReplyTryAgain(double Arbiters, double DefaultModel, double Stylesheet, double MovementType, int EventId, double ParentFolder, double Sections)
		{
		}

		public void GetBlobName(double ArgExpr, double InQueryString, double OptionKeyword, double ConventionPack, string HasLoadError)
		{
		}

		public void CtorNullSigner(CaretData BaseClassValue, string DatabaseReset)
				{}


		public void SwitchMode7(int DelegateToken, int LifetimeEvent)
		{}


		public void TryReadNull()
		{}


		public void VisitPredicate()
		{}


		public void PerformHome(int Fullscreen, int Results)
		{}

	}
}
#pragma warning restore 1591
