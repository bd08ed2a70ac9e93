/*
 * Writes an SVG document through an XmlWriter while tracking the drawing state it needs in order
 * to restore it later. Callers set up defaults with TestNotEmpty, open the root with CreateAndMap,
 * issue drawing, clipping, transform and save/restore calls, then finish with AddCssAsset and free
 * the default brushes and pen with TextBoxLoaded. Transforms and clips each open a g element that
 * is left open and counted. A stack of saved states records that count plus a copy of the affine
 * matrix, so restoring closes exactly the groups opened since the save. Clip shapes and non-solid
 * fills are registered with two collector objects during drawing and referenced by url(#id), and
 * their definitions are written into one defs block at the end.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Render
{

	/// <summary>
	/// Keeps one XmlWriter for its whole life. Every public drawing call writes complete elements,
	/// except transforms and clips, which leave a g element open until a restore or AddCssAsset
	/// closes it.
	/// </summary>
	internal class Declarator: SourceWithList
	{	
		/// <summary>
		/// XLink namespace. It is declared on the root with the xlink prefix and used for the href,
		/// title and show attributes of images and hyperlinks.
		/// </summary>
		internal const string SecDecl = "http://www.w3.org/1999/xlink";
		/// <summary>
		/// SVG namespace given to the root element; elements written later without a namespace take
		/// it as the default.
		/// </summary>
		private const string QueuesElement = "http://www.w3.org/2000/svg";
		/// <summary>
		/// Output writer; the root svg element stays open on it from CreateAndMap until
		/// AddCssAsset.
		/// </summary>
		private XmlWriter Hash2;

		/// <summary>
		/// Rectangle of the active clip as recorded by AddHeader. It is Empty when no clip is
		/// active or the clip is not a plain rectangle set by MinAggregate, which compares against
		/// it to skip repeating the same clip.
		/// </summary>
		private TUIRectangle DEFAULT = TUIRectangle.Empty;
		/// <summary>
		/// Page size from CreateAndMap; exclude clips use it as their outer rectangle.
		/// </summary>
		private TUISize Workspace;
		/// <summary>
		/// True while a clip group opened by MakeVisible, MinAggregate or a clipped fill is active,
		/// so MinAggregate and CustomIndex know to close it first.
		/// </summary>
		private bool NoCodecs;
		/// <summary>
		/// Number of g elements currently open inside the root; every transform or clip raises it
		/// and RestoreState lowers it.
		/// </summary>
		private int DatabaseStatus;

		/// <summary>
		/// Saved states, each holding the open group count and a matrix copy; TestReIndex pushes
		/// them and ToTextRun pops them.
		/// </summary>
		private Stack<AEventAccessor> GetKeywordRole = new Stack<AEventAccessor>();
		/// <summary>
		/// Tracked affine matrix [a, b, c, d, e, f], mapping (x, y) to (a*x + c*y + e, b*x + d*y +
		/// f) as in SVG's matrix(). It follows every transform written, so Test3x1 can map points.
		/// </summary>
		private double[] NoSuchClient;
			
		#region Scaling
		/// <summary>
		/// Right-multiplies the matrix by a translation, so only the offset changes, by the
		/// translation vector mapped through the linear part. From the identity, (5, 3) gives e =
		/// 5, f = 3.
		/// </summary>
		private void PrependNode(double FirstChild, double Append)
		{
			NoSuchClient[4] += FirstChild*NoSuchClient[0] + Append*NoSuchClient[2];
			NoSuchClient[5] += FirstChild*NoSuchClient[1] + Append*NoSuchClient[3];
		}

		/// <summary>
		/// Right-multiplies the matrix by a rotation with the given cosine and sine, so the
		/// rotation applies to coordinates before the existing transform. Each pass updates one
		/// row; t keeps the new a or b while the next line still reads the old value.
		/// </summary>
		private void FindAllUsers(double ResizeWithGrip, double Plugin)
		{
			for (int i = 0; i < 2; i++)
			{
				double t = NoSuchClient[i]*ResizeWithGrip + NoSuchClient[2 + i]*Plugin;
				NoSuchClient[2 + i] = -NoSuchClient[i]*Plugin + NoSuchClient[2 + i]*ResizeWithGrip;
				NoSuchClient[i] = t;
			}
		}
		#endregion
		#region Internal
		#region Resources
		private TUIBrush DecimalType = null;
		public TUIBrush IsSorted
		{
			get { return DecimalType; }
		}

		private TUIBrush Rights = null;
		public TUIBrush IsWrapper
		{
			get { return Rights; }
		}

		private TUIPen OnDispose = null;
		public TUIPen MenuBar
		{
			get { return OnDispose; }
		}


		/// <summary>
		/// Creates the default black fill, white fill and black pen, resets the open group count to
		/// 0 and the matrix to identity, then pushes the base saved state. It must run before any
		/// transform or restore, because NoSuchClient stays null until then.
		/// </summary>
		public void TestNotEmpty()
		{
			DecimalType = TUISolidBrush.Create(Colors.Black);
			Rights= TUISolidBrush.Create(Colors.White);
			OnDispose= TUIPen.Create(Colors.Black);

			DatabaseStatus = 0;
			NoSuchClient = new double[] {1,0,0,1,0,0};

			// This base state is what a final ToTextRun returns to; without it the first restore
			// would pop an empty stack.
			TestReIndex();
		}

		/// <summary>
		/// Disposes the default resources and sets them to null, so a second call does nothing.
		/// </summary>
		public void TextBoxLoaded()
		{
			if  (DecimalType != null) DecimalType.Dispose();
			DecimalType = null;

			if  (Rights != null) Rights.Dispose();
			Rights = null;

			if  (OnDispose != null) OnDispose.Dispose();
			OnDispose = null;
		}
		#endregion
		#region XmlWriter
		/// <summary>
		/// Opens the root svg element and leaves it open until AddCssAsset closes it. It also
		/// stores the page size that exclude clips use.
		/// </summary>
		public void CreateAndMap(string CookieName, string Coolness, TUISize Tagger, IEnumerable<TSVGAttribute> WriteLineImpl)
		{

			Workspace = Tagger;

			Hash2.WriteStartElement("svg", QueuesElement);
			Hash2.WriteAttributeString("xmlns", "xlink", null, SecDecl);
			Hash2.WriteAttributeString("version", "1.1");
			// The viewBox uses the same numbers as width and height in pt, so one user unit is one
			// point. A 595 by 842 page gives viewBox 0 0 595 842 and width 595pt.
			Hash2.WriteAttributeString("viewBox", "0 0 " + IsMacOsX(Tagger.Width) + " " +  IsMacOsX(Tagger.Height));
			Hash2.WriteAttributeString("width", IsMacOsX(Tagger.Width) + "pt");
			Hash2.WriteAttributeString("height", IsMacOsX(Tagger.Height) + "pt");

			// Extra caller attributes go on the root after the standard ones; a null sequence adds
			// none.
			if (WriteLineImpl != null)
			{
				foreach (var a in WriteLineImpl)
				{
					Hash2.WriteAttributeString(a.Name, a.Namespace, a.Value);
				}
			}


			// title and desc are written only for non-empty strings, as the first children of the
			// root.
			if (!string.IsNullOrEmpty(CookieName)) Hash2.WriteElementString("title", CookieName);
			if (!string.IsNullOrEmpty(Coolness)) Hash2.WriteElementString("desc", Coolness);
		}

		/// <summary>
		/// Finishes the document: closes all open groups, writes the collected clip and fill
		/// definitions, then closes the root.
		/// </summary>
		public void AddCssAsset()
		{
			// Passing the whole count closes every open g and leaves DatabaseStatus at 0, so defs
			// lands directly under the root rather than inside a clip or transform group.
			RestoreState(DatabaseStatus);

			// The defs block is written only when at least one clip path or fill definition was
			// registered. The url(#...) references written earlier resolve to it even though it
			// comes after the content.
			if ((BannerStyle.HadErrors > 0) || CMODType.Value3 > 0)
			{
				Hash2.WriteStartElement("defs");
				RemovePair();
				TypeForward1();
				Hash2.WriteEndElement();
			}

			Hash2.WriteEndElement();
		}

		/// <summary>
		/// Writes SourceColumn end elements and lowers the open group count by the same amount;
		/// zero closes nothing.
		/// </summary>
		private void RestoreState(int SourceColumn)
		{
			for (int i = 0; i < SourceColumn; i++)
			{
				Hash2.WriteEndElement();
			}
			DatabaseStatus = DatabaseStatus - SourceColumn;
		}

		/// <summary>
		/// Current rectangular clip as recorded by AddHeader.
		/// </summary>
		public TUIRectangle FileNames
		{
			get { return DEFAULT; }
		}

		/// <summary>
		/// Rotates around the point (Typeface, OnceProperties) by writing translate, rotate,
		/// translate back in one g element. The tracked matrix does the same three steps in the
		/// same order. SVG and the tracked matrix both receive the negated angle.
		/// </summary>
		public void IsMemberMatch(double Typeface, double OnceProperties, double RedirectTo)
		{
			Hash2.WriteStartElement("g");
			// Counted so that a restore or AddCssAsset closes this group.
			DatabaseStatus++;
			Hash2.WriteAttributeString("transform", "translate(" + IsMacOsX(Typeface) + "," + IsMacOsX(OnceProperties) + ") rotate(" + IsMacOsX(-RedirectTo) + ") translate(" + IsMacOsX(-Typeface) + "," + IsMacOsX(-OnceProperties) + ")");

			// Degrees to radians, negated. Example: rotating 90 about (10, 0) from the identity
			// gives angle -pi/2 (cos 0, sin -1). The matrix ends as a=0, b=-1, c=1, d=0, e=10,
			// f=10, so (10, 0) stays put and (20, 0) maps to (10, -10).
			double angle = -RedirectTo*Math.PI/180;
			double cos = Math.Cos(angle);
			double sin = Math.Sin(angle);

			PrependNode(Typeface, OnceProperties);
			FindAllUsers(cos, sin);
			PrependNode(-Typeface, -OnceProperties);
		}

		/// <summary>
		/// Opens a scaled g element and scales the matrix's x column by DropDatabase and its y
		/// column by StockCount, which is a right-multiplication by the scale. Scaling 2, 3 from
		/// the identity gives a=2, d=3.
		/// </summary>
		public void OnCommit(double DropDatabase, double StockCount)
		{
			Hash2.WriteStartElement("g");
			DatabaseStatus++;
			Hash2.WriteAttributeString("transform", "scale(" + IsMacOsX(DropDatabase) + "," + IsMacOsX(StockCount) + ")");

			NoSuchClient[0] = NoSuchClient[0]*DropDatabase;
			NoSuchClient[1] = NoSuchClient[1]*DropDatabase;
			NoSuchClient[2] = NoSuchClient[2]*StockCount;
			NoSuchClient[3] = NoSuchClient[3]*StockCount;
		}

		/// <summary>
		/// Maps a point through the tracked matrix; with the matrix from the rotation example, (20,
		/// 0) becomes (10, -10).
		/// </summary>
		public TPointF Test3x1(TPointF IsForwarder)
		{
			return new TPointF(NoSuchClient[0]*IsForwarder.X + NoSuchClient[2]*IsForwarder.Y + NoSuchClient[4], NoSuchClient[1]*IsForwarder.X + NoSuchClient[3]*IsForwarder.Y + NoSuchClient[5]);
		}

		/// <summary>
		/// Public entry that saves the current state.
		/// </summary>
		public void FindNodes()
		{
			TestReIndex();
		}

		/// <summary>
		/// Public entry that restores the last saved state.
		/// </summary>
		public void CreateBindData()
		{
			ToTextRun();
		}
		
		/// <summary>
		/// Returns a copy because PrependNode, FindAllUsers and OnCommit change the array in place;
		/// a saved state holding the live array would change with later transforms.
		/// </summary>
		public double[] LoggerTest()
		{
			return (double[]) NoSuchClient.Clone();
		}

		/// <summary>
		/// Formats with the invariant culture and at most four decimals, dropping trailing zeros:
		/// 2.0 gives 2 and 1.23456 gives 1.2346. Every number written to the SVG passes through
		/// here, so the output never uses a comma as decimal separator.
		/// </summary>
		public static string IsMacOsX(double ExitToken)
		{
			return ExitToken.ToString("0.####", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Color text for fill and stroke attributes; alpha is written separately as an opacity.
		/// </summary>
		public static string WriteZero(TUIColor ResultType)
		{
			return THtmlColors.GetColor(ResultType);
		}

		/// <summary>
		/// Maps a dash style to a stroke-dasharray value. Solid and any other unlisted style give
		/// an empty string, so no dasharray attribute is written.
		/// </summary>
		string LazyEnumerable(TUIDashStyle CanSplit)
		{
			switch (CanSplit)
			{
				case TUIDashStyle.Dot:
					return "1"; //custom, we don't want to say dash style solid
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

		/// <summary>
		/// Writes stroke attributes for a pen. A null pen writes stroke-width 0, so the shape has
		/// no visible outline. Opacity is alpha over 255, so alpha 128 writes 0.502.
		/// </summary>
		void SkipEOL(TUIPen NumberToTake)
		{
			if (NumberToTake == null)
			{
				Hash2.WriteAttributeString("stroke-width", "0");
				return;
			}
			Hash2.WriteAttributeString("stroke", WriteZero(NumberToTake.Color));
			Hash2.WriteAttributeString("stroke-opacity", IsMacOsX(NumberToTake.Color.A/255d));
			Hash2.WriteAttributeString("stroke-width", IsMacOsX(NumberToTake.Width));
			var dasharray = LazyEnumerable(NumberToTake.DashStyle);
			if (!string.IsNullOrEmpty(dasharray)) Hash2.WriteAttributeString("stroke-dasharray", dasharray);
		}

		/// <summary>
		/// Writes font attributes. font-size uses the point size in px, which equals points because
		/// one user unit is one point under the root's viewBox. Underline and strikeout combine
		/// into one value, underline line-through.
		/// </summary>
		void FindNode(TUIFont YadisLocation)
		{
			Hash2.WriteAttributeString("font-family", YadisLocation.Name);
			if (YadisLocation.Italic) Hash2.WriteAttributeString("font-style", "italic");
			if (YadisLocation.Bold) Hash2.WriteAttributeString("font-weight", "bold");
			Hash2.WriteAttributeString("font-size", IsMacOsX(YadisLocation.SizeInPoints) + "px");

			string tdecoration = "";
			if (YadisLocation.Underline) tdecoration = "underline";
			if (YadisLocation.Strikeout) 
			{
				if (tdecoration != "") tdecoration += " ";
				tdecoration += "line-through";
			}

			if (tdecoration != "") Hash2.WriteAttributeString("text-decoration", tdecoration);
		}

		/// <summary>
		/// Writes fill attributes. Solid brushes are written inline. Gradient, texture and hatch
		/// brushes are registered with CMODType, which returns the id used in url(#id), and
		/// TypeForward1 writes their definitions later. A null or any other brush writes fill none.
		/// </summary>
		void RecordHandled(TUIBrush PingWindow)
		{
			if (PingWindow is TUISolidBrush)
			{
				var sb = (TUISolidBrush)PingWindow;
				Hash2.WriteAttributeString("fill", WriteZero(sb.Color));
				Hash2.WriteAttributeString("fill-opacity", IsMacOsX(sb.Color.A/255d));
				return;
			}

			if (PingWindow is TUILinearGradientBrush)
			{
				var lgb = (TUILinearGradientBrush)PingWindow;
				string key = CMODType.HasData(lgb);
				Hash2.WriteAttributeString("fill", "url(#" + key + ")");
				return;
			}

			if (PingWindow is TUIPathGradientBrush)
			{
				var pgb = (TUIPathGradientBrush)PingWindow;
				string key = CMODType.SetAttributes(pgb);
				Hash2.WriteAttributeString("fill", "url(#" + key + ")");
				return;
			}
				
			if (PingWindow is TUITextureBrush)
			{
				var tb = (TUITextureBrush)PingWindow;
				string key = CMODType.BreakLease(tb);
				Hash2.WriteAttributeString("fill", "url(#" + key + ")");
				return;
			}

			if (PingWindow is TUIHatchBrush)
			{
				var hb = (TUIHatchBrush)PingWindow;
				string key = CMODType.GetSummary(hb);
				Hash2.WriteAttributeString("fill", "url(#" + key + ")");
				return;
			}

			Hash2.WriteAttributeString("fill", "none");
		}
		#endregion
		#region Elements
		/// <summary>
		/// Writes one element per registered fill definition, with its attributes and child
		/// elements; each id comes from the 1-based index through FixSemicolon.
		/// </summary>
		private void TypeForward1()
		{
			for (int i = 0; i < CMODType.Value3; i++)
			{
				ChildSource svg = CMODType[i];
				Hash2.WriteStartElement(svg.AcceptLanguage.CatchExprs);
				Hash2.WriteAttributeString("id", CMODType.FixSemicolon(i+1));

				foreach (var a in svg.AcceptLanguage.ProjectContent)
				{
					Hash2.WriteAttributeString(a.Name, a.Namespace, a.Value);
				}

				foreach (Promise e in svg.InputBindings)
				{
					Hash2.WriteStartElement(e.CatchExprs);
					foreach (var a in e.ProjectContent)
					{
						Hash2.WriteAttributeString(a.Name, a.Namespace, a.Value);
					}
					Hash2.WriteEndElement();
				}


				Hash2.WriteEndElement();
			}

		}

		/// <summary>
		/// Builds a points attribute as x,y x,y and so on; an empty array gives an empty value.
		/// </summary>
		void DetectFileType(TPointF[] MaxQueueSize)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < MaxQueueSize.Length; i++)
			{
				if (i > 0) sb.Append(" ");
				sb.Append(IsMacOsX(MaxQueueSize[i].X));
				sb.Append(",");
				sb.Append(IsMacOsX(MaxQueueSize[i].Y));
			}
			Hash2.WriteAttributeString("points", sb.ToString());		
		}

		/// <summary>
		/// Registers the clip shape and opens a g that clips to it. The group stays open and
		/// counted, so the clip covers everything drawn until a restore or AddCssAsset closes it.
		/// </summary>
		void HasSet(StageEntry NewRangeStart)
		{
			string clipID = BannerStyle.SetConstraints(NewRangeStart);
			Hash2.WriteStartElement("g");
			DatabaseStatus++;				
			Hash2.WriteAttributeString("clip-path","url(#" + clipID + ")");
		}	

		/// <summary>
		/// Writes a clipPath for each registered clip, with a 1-based id from SumOfQueries; a None
		/// style leaves the clipPath empty.
		/// </summary>
		private void RemovePair()
		{
			for (int i = 0; i < BannerStyle.HadErrors; i++)
			{
				var clip = BannerStyle[i];
				Hash2.WriteStartElement("clipPath");
				Hash2.WriteAttributeString("id", BannerStyle.SumOfQueries(i + 1));
				switch (clip.ClassToken)
				{
					case TClippingStyle.Include:
						GetExtensions(clip);
						break;
					case TClippingStyle.Exclude:
						WriteExcludeClipPath(clip);
						break;
					case TClippingStyle.None:
						break;
				}
				Hash2.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes the shape of an include clip. Model is a rectangle from the two corner points in
		/// the first point array. DynamicResult is a path of Bezier subpaths that skips null or
		/// empty arrays. TargetElement is a polygon from the first array. Any other kind throws an
		/// internal error.
		/// </summary>
		void GetExtensions(StageEntry TotalTime)
		{
			switch (TotalTime.LambdaStart)
			{
				case InflectorRule.Model:
					Hash2.WriteStartElement("rect");
					GenTestForInts(TUIRectangle.FromLTRB(TotalTime.HourOfDay0[0][0].X, TotalTime.HourOfDay0[0][0].Y, TotalTime.HourOfDay0[0][1].X, TotalTime.HourOfDay0[0][1].Y));
					Hash2.WriteEndElement();
					break;

				case InflectorRule.DynamicResult:
					Hash2.WriteStartElement("path");
					var sb = new StringBuilder();
					string separator = null;
					for (int i = 0; i < TotalTime.HourOfDay0.Length; i++)
					{
						if (TotalTime.HourOfDay0[i] == null || TotalTime.HourOfDay0[i].Length < 1) continue;
						TriggerJob(ref sb, TotalTime.HourOfDay0[i], separator);						
						// From the second subpath on, a space separates subpaths; the first gets
						// no prefix because TriggerJob ignores a null separator.
						separator = " ";
					}

					Hash2.WriteAttributeString("d", sb.ToString());
					Hash2.WriteEndElement();

					break;
				
				case InflectorRule.TargetElement:
					Hash2.WriteStartElement("polygon");
					DetectFileType(TotalTime.HourOfDay0[0]);
					Hash2.WriteEndElement();

					break;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					break;
			}
		}
	
	
		/// <summary>
		/// Writes an exclude clip as one even-odd path: the page rectangle followed by the shape.
		/// The shape becomes a hole, so the clip keeps everything outside it.
		/// </summary>
		void WriteExcludeClipPath(StageEntry IndexName)
		{
			// clip-rule goes on the clipPath element, which is still open here, and the path
			// written inside it inherits the rule.
			Hash2.WriteAttributeString("clip-rule", "evenodd");
			switch (IndexName.LambdaStart)
			{
				case InflectorRule.Model:
					Hash2.WriteStartElement("path");
					// The rectangle is written as explicit path commands so that it can share one
					// even-odd path with the page outline.
					Hash2.WriteAttributeString("d", AddMemberMap()
						+ " M" + IsMacOsX(IndexName.HourOfDay0[0][0].X) + "," + IsMacOsX(IndexName.HourOfDay0[0][0].Y) 
						+ " L" + IsMacOsX(IndexName.HourOfDay0[0][0].X) + "," + IsMacOsX(IndexName.HourOfDay0[0][1].Y) 
						+ " L" + IsMacOsX(IndexName.HourOfDay0[0][1].X) + "," + IsMacOsX(IndexName.HourOfDay0[0][1].Y) 
						+ " L" + IsMacOsX(IndexName.HourOfDay0[0][1].X) + "," + IsMacOsX(IndexName.HourOfDay0[0][0].Y) + " Z");
					Hash2.WriteEndElement();
					break;

				case InflectorRule.DynamicResult:
				{
					Hash2.WriteStartElement("path");
					var sb = new StringBuilder();
					string separator = AddMemberMap();
					for (int i = 0; i < IndexName.HourOfDay0.Length; i++)
					{
						if (IndexName.HourOfDay0[i] == null || IndexName.HourOfDay0[i].Length < 1) continue;
						TriggerJob(ref sb, IndexName.HourOfDay0[i], separator);						
						// The page outline precedes only the first subpath, so every curve is cut
						// out of the page under the even-odd rule.
						separator = " ";
					}

					Hash2.WriteAttributeString("d", sb.ToString());
					Hash2.WriteEndElement();

					break;
				}

				case InflectorRule.TargetElement:
					Hash2.WriteStartElement("path");
					// The polygon becomes a move followed by lines, appended right after the page
					// outline's Z.
					Hash2.WriteAttributeString("d", AddMemberMap() + SetScopeRange(IndexName.HourOfDay0[0]));
					Hash2.WriteEndElement();

					break;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					break;
			}
		}

		/// <summary>
		/// Turns points into Mx,yLx,y and so on; an empty array gives an empty string.
		/// </summary>
		private string SetScopeRange(TPointF[] Library)
		{
			if (Library.Length == 0) return "";
			var sb = new StringBuilder();
			sb.Append("M" + IsMacOsX(Library[0].X) + "," + IsMacOsX(Library[0].Y));
			for(int i = 1; i < Library.Length; i++)
			{
				sb.Append("L" + IsMacOsX(Library[i].X) + "," + IsMacOsX(Library[i].Y));
			}
			return sb.ToString();
		}


		/// <summary>
		/// Outline of the whole page from Workspace, closed with Z; a 100 by 50 page gives M0,0
		/// L100,0 L100,50 L0,50 Z.
		/// </summary>
		private string AddMemberMap()
		{
			return "M0,0 L" + IsMacOsX(Workspace.Width) + ",0 L" + IsMacOsX(Workspace.Width) + "," + IsMacOsX(Workspace.Height)
				+ " L0," + IsMacOsX(Workspace.Height) + " Z";
		}

		private void GenTestForInts(TUIRectangle ExternalUrl)
		{
			Hash2.WriteAttributeString("x", IsMacOsX(ExternalUrl.X));
			Hash2.WriteAttributeString("y", IsMacOsX(ExternalUrl.Y));
			Hash2.WriteAttributeString("width", IsMacOsX(ExternalUrl.Width));
			Hash2.WriteAttributeString("height", IsMacOsX(ExternalUrl.Height));
		}

		/// <summary>
		/// Appends one subpath: a move to the first point, then every later point as cubic Bezier
		/// coordinates after a single C. UniqueKey is written before the move when it is not null.
		/// The array needs at least one element.
		/// </summary>
		private void TriggerJob(ref StringBuilder WriteSymbols, TPointF[] SaveAs, string UniqueKey)
		{
			if (UniqueKey != null) WriteSymbols.Append(UniqueKey);
			WriteSymbols.Append("M");
			WriteSymbols.Append(IsMacOsX(SaveAs[0].X));
			WriteSymbols.Append(" ");
			WriteSymbols.Append(IsMacOsX(SaveAs[0].Y));
			WriteSymbols.Append("C");
			for (int i = 1; i < SaveAs.Length; i++)
			{				
				if (i > 1) 
				{
					if (i%12 == 1) WriteSymbols.Append("\n"); //Line breaks allow silverlight to work with large paths (large means a few pixels of image size).
					else WriteSymbols.Append(" ");
				}
				WriteSymbols.Append(IsMacOsX(SaveAs[i].X));
				WriteSymbols.Append(" ");
				WriteSymbols.Append(IsMacOsX(SaveAs[i].Y));
			}
			//We change the number of points so this is always 4 + n*3
			//this is so all polygons have the same number of points and don't give problems when used for animations, zooming, etc.
			//when using the main renderers this should never happen.
			if (SaveAs.Length < 4 || (SaveAs.Length - 4)%3 != 0)
			{
				int tp = 4;
				if (SaveAs.Length > 4) tp = (7 + ((SaveAs.Length - 5)/3)*3);
				for (int i = SaveAs.Length; i < tp; i++)
				{
					WriteSymbols.Append(" ");
					WriteSymbols.Append(IsMacOsX(SaveAs[SaveAs.Length - 1].X));
					WriteSymbols.Append(" ");
					WriteSymbols.Append(IsMacOsX(SaveAs[SaveAs.Length - 1].Y));
				}
			}
		}
		#endregion

		#endregion
		#region ITUIGraphics
		/// <summary>
		/// Draws text with a fill only, passing a null pen to RefType.
		/// </summary>
		public void TryMasterJoin(string RollbackCalled, TUIFont RequestedUrl, TUIBrush StatusValue, double CamelCased, double MaxVersion, TFlxReadingOrder TargetForm)
		{
			RefType(RollbackCalled, RequestedUrl, null, StatusValue, CamelCased, MaxVersion, TargetForm); 
		}
		/// <summary>
		/// Writes one text element. It writes nothing when ReadFileLines, which gets the
		/// coordinates by reference, returns true, or when the cleaned text is empty.
		/// </summary>
		public void RefType(string ColumnTemplate, TUIFont NumberToSkip, TUIPen ActualSize, TUIBrush MemberProvider, double LineId, double CaretBrush, TFlxReadingOrder PageCount)
		{      
			if (FlexCel.Core.XmlBamlNode.ReadFileLines(ref LineId, ref CaretBrush)) return;
			bool IsEventBus;
			ColumnTemplate = SpecifiedTest(ColumnTemplate, out IsEventBus);
			if (string.IsNullOrEmpty(ColumnTemplate)) return;

			Hash2.WriteStartElement("text");
			Hash2.WriteAttributeString("x", IsMacOsX(LineId));
			// The font descent is subtracted from y before it is written, since SVG places text by
			// its baseline.
			Hash2.WriteAttributeString("y", IsMacOsX(CaretBrush - EscapeTest(NumberToSkip)));
			// XmlWriter writes this namespace with the xml prefix, producing xml:space preserve so
			// that leading or repeated whitespace is kept.
			if (IsEventBus) Hash2.WriteAttributeString("space", "http://www.w3.org/XML/1998/namespace", "preserve");

			FindNode(NumberToSkip);
			// A null pen here writes stroke-width 0.
			SkipEOL(ActualSize);
			RecordHandled(MemberProvider);
			GetKeyMapping1(PageCount);

			// WriteValue escapes the text for XML.
			Hash2.WriteValue(ColumnTemplate);

			Hash2.WriteEndElement();
		}

		/// <summary>
		/// Only left-to-right and right-to-left write a writing-mode attribute; any other order
		/// leaves it out.
		/// </summary>
		private void GetKeyMapping1(TFlxReadingOrder JoinVariable)
		{
			switch (JoinVariable)
			{
				case TFlxReadingOrder.LeftToRight: 
					Hash2.WriteAttributeString("writing-mode", "lr"); 
					break;
				
				case TFlxReadingOrder.RightToLeft: 
					Hash2.WriteAttributeString("writing-mode", "rl"); 
					break;
			}
		}

		/// <summary>
		/// Replaces control characters other than space, tab and newline, and the characters 0xFFFE
		/// and 0xFFFF, with spaces, since XML 1.0 text does not allow them. IsEventBus is set when
		/// the text starts with whitespace or has two whitespace characters in a row, as in a
		/// followed by two spaces and b.
		/// </summary>
		private string SpecifiedTest(string Contexts, out bool IsEventBus)
		{
			IsEventBus = false;
			if (string.IsNullOrEmpty(Contexts)) return Contexts;
			// The builder is created only on the first replacement, so text that needs none is
			// returned unchanged; a, char 1, b becomes a b.
			var sb = (StringBuilder) null;
			int startIndex = 0;
			// IsSimple is true at the start and right after a whitespace character, so whitespace
			// seen while it is true marks leading or repeated whitespace.
			bool IsSimple = true;

			for (int i = 0; i < Contexts.Length; i++)
			{
				if (Contexts[i] > 0xFFFD || Contexts[i] <= ' ') 
				{
					bool IsInDraft = 
						Contexts[i] == ' '
						|| Contexts[i] == '\t'
						|| Contexts[i] == '\n';

					if (IsInDraft) 
					{
						if (IsSimple) IsEventBus = true;
						else IsSimple = true;
						continue;
					}
					else IsSimple = false;
                }
				else
				{
					IsSimple = false;
					continue;
				}

				if (IsSimple) IsEventBus = true;
				if (sb == null) sb = new StringBuilder(Contexts.Length + 30);
				// Copies the run before the replaced character, then a space in its place.
				sb.Append(Contexts, startIndex, i - startIndex);
				sb.Append(" ");
				startIndex = i + 1;
			}
			if (sb == null) return Contexts;
			sb.Append(Contexts, startIndex, Contexts.Length - startIndex);
			return sb.ToString();

		}
		#endregion
		#region IFlxGraphics
		/// <summary>
		/// Measures text at 72 dpi, so one unit is one point, like the SVG user unit.
		/// </summary>
		public TUISize ProcessBuffers(string AggregateType, TUIFont IsGroupJoin, TPointF Postpend)
		{
			return NumberTest(AggregateType, IsGroupJoin);
		}

		/// <summary>
		/// For null or empty text, measures Mg to get a line height and returns width 0.
		/// </summary>
		public TUISize WithOverrides(string Accuracy, TUIFont Weight)
		{
			if (Accuracy == null || Accuracy.Length == 0) 
			{
				var s = NumberTest("Mg", Weight);
				s.Width = 0;
				return s;
			}
			return NumberTest(Accuracy, Weight);
		}

		public TUISize NumberTest(string InputLength, TUIFont InheritsType)
		{
			return new TUISize(InheritsType.GetWidth(InputLength, 72), InheritsType.GetHeight(72));
		}

		/// <summary>
		/// Descent comes straight from the font, and RefType uses it to place the baseline.
		/// </summary>
		public double EscapeTest(TUIFont RightMost)
		{
			return RightMost.FontDescent();
		}

		public double GetVariables(TUIFont JoinType)
		{
			return JoinType.FontLinespacing();
		}

		/// <summary>
		/// Writes an open polyline with the pen and no fill. It needs a pen and at least two
		/// points, otherwise nothing is written.
		/// </summary>
		public void LayoutWidgets(TUIPen HasTypes, TPointF[] IsConditional)
		{
            if (HasTypes == null || IsConditional == null || IsConditional.Length < 2) return;
			Hash2.WriteStartElement("polyline");
			SkipEOL(HasTypes);
			RecordHandled(null);
			DetectFileType(IsConditional); 
			Hash2.WriteEndElement();
			
		}

		/// <summary>
		/// Fills a rectangle with no stroke; a null brush writes nothing.
		/// </summary>
		public void ReplyUpdated(TUIBrush IsNewSlot, TUIRectangle NewImageWidth)
		{
            if (IsNewSlot == null) return;
			Hash2.WriteStartElement("rect");
			SkipEOL(null);
			RecordHandled(IsNewSlot);
			GenTestForInts(NewImageWidth);
			Hash2.WriteEndElement();
		}

		/// <summary>
		/// With no clip style this fills the rectangle. With any other style it draws nothing: it
		/// installs the rectangle as a clip group that stays active for later drawing, and marks a
		/// clip as active with no recorded rectangle.
		/// </summary>
		public void Keypad2(TUIBrush DirectionToken, TUIRectangle Optimisation, TClippingStyle Constructors)
		{
			if (DirectionToken == null) return;
            switch (Constructors)
			{
				case TClippingStyle.None:
					Hash2.WriteStartElement("rect");
					RecordHandled(DirectionToken);
					GenTestForInts(Optimisation);
					Hash2.WriteEndElement();
					break;

				default:
                    if (DirectionToken != null)
                    {
                        HasSet(new StageEntry(InflectorRule.Model, Constructors, new TPointF[]{new TPointF(Optimisation.Left, Optimisation.Top), new TPointF(Optimisation.Right, Optimisation.Bottom)}));
                        AddHeader(true, TUIRectangle.Empty);
                    }
					break;
			}
		}

		/// <summary>
		/// Fills the rectangle at the given x and y with the given width and height, without a
		/// stroke.
		/// </summary>
		public void VisitIndented(TUIBrush FavoriteSiteId, double CurrentSchemas, double FSyncTrue, double AllEvents1, double MediaPath)
		{
            if (FavoriteSiteId == null) return;
			Hash2.WriteStartElement("rect");
			SkipEOL(null);
			RecordHandled(FavoriteSiteId);
            GenTestForInts(new TUIRectangle(CurrentSchemas, FSyncTrue, AllEvents1, MediaPath));
			Hash2.WriteEndElement();

			
		}

		/// <summary>
		/// Outlines a rectangle with the pen and no fill; a null pen writes nothing.
		/// </summary>
		public void UpdateRotation(TUIPen Values6, double RegisterValue, double FinalValue, double ItemsAdded, double AutoFlush)
		{
            if (Values6 == null) return;

			Hash2.WriteStartElement("rect");
			SkipEOL(Values6);
			RecordHandled(null);
            GenTestForInts(new TUIRectangle(RegisterValue, FinalValue, ItemsAdded, AutoFlush));
			Hash2.WriteEndElement();
		}

		/// <summary>
		/// Draws a rectangle with a pen, a brush or both; it returns only when both are null.
		/// </summary>
		public void IDString(TUIPen ProviderHelper, TUIBrush CurrentView, double HasOverloads, double LastStatus, double EqualValidator, double VisibleFlag)
		{
			if (ProviderHelper == null && CurrentView == null) return;
			Hash2.WriteStartElement("rect");
			SkipEOL(ProviderHelper);
			RecordHandled(CurrentView);
			GenTestForInts(new TUIRectangle(HasOverloads, LastStatus, EqualValidator, VisibleFlag));
			Hash2.WriteEndElement();
		}

		/// <summary>
		/// Draws a single Bezier shape with no clip, through ReadOnly and TestPercentage.
		/// </summary>
		public void GroupBy(TUIPen Navigate, TUIBrush Checkpoint, TPointF[] LockToken)
		{
			ReadOnly(Navigate, Checkpoint, LockToken, TClippingStyle.None);
		}

		public void ReadOnly(TUIPen IsDocumentType, TUIBrush InStandbyMode, TPointF[] Virtual, TClippingStyle Weather)
		{
			TestPercentage(IsDocumentType, InStandbyMode, new TPointF[][]{Virtual}, Weather);
		}

		/// <summary>
		/// With no clip style this draws all non-empty point arrays as subpaths of one path. Any
		/// other style turns the Bezier subpaths into an active clip group instead, and only when a
		/// brush is given.
		/// </summary>
		public void TestPercentage(TUIPen Mimetypes, TUIBrush TimeAcquiring, TPointF[][] WindowCommands, TClippingStyle LogOnToolTip)
		{
			if (WindowCommands == null || WindowCommands.Length < 1) return;
			switch (LogOnToolTip)
			{
				case TClippingStyle.None:
					Hash2.WriteStartElement("path");
					SkipEOL(Mimetypes);
					RecordHandled(TimeAcquiring);

					var sb = new StringBuilder();
					string separator = null;
					for (int i = 0; i < WindowCommands.Length; i++)
					{
						if (WindowCommands[i] == null || WindowCommands[i].Length < 1) continue;
						TriggerJob(ref sb, WindowCommands[i], separator);						
						separator = " ";
					}

					Hash2.WriteAttributeString("d", sb.ToString());
					Hash2.WriteEndElement();
					break;

				default:
					if (TimeAcquiring != null) 
					{
						HasSet(new StageEntry(InflectorRule.DynamicResult, LogOnToolTip, WindowCommands));
						AddHeader(true, TUIRectangle.Empty);
					}
					break;
			}
		}

		public void OnInlineNone(TUIPen Humidity, TUIBrush FloatGlobalId, TPointF[] BeepCount)
		{
			TestPullAll(Humidity, FloatGlobalId, BeepCount, TClippingStyle.None);
		}

		/// <summary>
		/// Straight-edged counterpart of TestPercentage: with no clip it draws a polygon; otherwise
		/// it installs the polygon as a clip group when a brush is given.
		/// </summary>
		public void TestPullAll(TUIPen IsOptional, TUIBrush BTreeLocations, TPointF[] FullUrl, TClippingStyle ExportedTypes)
		{
            switch (ExportedTypes)
			{
				case TClippingStyle.None:
					Hash2.WriteStartElement("polygon");
					SkipEOL(IsOptional);
					RecordHandled(BTreeLocations);
					DetectFileType(FullUrl);	
					Hash2.WriteEndElement();
					break;
					
				default:
					if (BTreeLocations != null)
					{
						HasSet(new StageEntry(InflectorRule.TargetElement, ExportedTypes, FullUrl));
						AddHeader(true, TUIRectangle.Empty);
					}
					break;
			}
		}

		public void AddInstruction(TUIImage Orderings, TUIRectangle ElementTrie, TUIRectangle AccessorSecond, long Diagnostics, int NamespaceCount, int TokenValidator, int ByKeyword, TUIColor TreeNodes, Stream IsFullTrust)
		{
			// Convert.ToInt32 rounds to the nearest integer, so a source width or height of 0.5 or
			// less counts as empty and nothing is drawn.
			if (Convert.ToInt32(AccessorSecond.Width) <= 0
				|| Convert.ToInt32(AccessorSecond.Height) <= 0) return;

			// HadChanges is true when any adjustment argument differs from the value the code
			// treats as neutral, or when the image is not JPEG and Diagnostics is not -1.
			bool HadChanges = NamespaceCount != 0
				|| TokenValidator != 65536
				|| ByKeyword != 0
				|| TreeNodes != TUIColor.Empty
				|| (Orderings.RawFormat != TXlsImgType.Jpeg && Diagnostics != -1);

			// An unchanged image whose source rectangle covers all of it from the origin is
			// embedded as it is, with the stream passed along so its bytes can be reused.
			if (!HadChanges && AccessorSecond.Top == 0 && AccessorSecond.Left == 0 && AccessorSecond.Width == Orderings.Width && AccessorSecond.Height == Orderings.Height)
			{
				ResolveRVA(Orderings, ElementTrie, IsFullTrust, Diagnostics, Orderings.RawFormat == TXlsImgType.Jpeg);
				return;
			}

			// Otherwise a cropped or adjusted copy is made, and a null result falls back to the
			// original. The copy is written before the using block disposes it, without the
			// stream, and as JPEG only when the original was JPEG.
			using (TUIImage img = Orderings.NotModified(AccessorSecond, Diagnostics, NamespaceCount, TokenValidator, ByKeyword, TreeNodes, HadChanges))
			{
				if (img == null) ResolveRVA(Orderings, ElementTrie, IsFullTrust, Diagnostics, Orderings.RawFormat == TXlsImgType.Jpeg);
				else
				{
					bool IsUpDown = Orderings.RawFormat == TXlsImgType.Jpeg;
					ResolveRVA(img, ElementTrie, null, -1, IsUpDown);
				}
			}
		}

		/// <summary>
		/// Writes an image element stretched to the destination rectangle. It writes nothing for an
		/// empty image or destination, or when no data URI was produced.
		/// </summary>
		private void ResolveRVA(TUIImage TrackingCommit, TUIRectangle Existing, System.IO.Stream Arbiters, long InputFile, bool FirstSegment)
		{
			if (TrackingCommit.Width <= 0 || TrackingCommit.Height <= 0) return;
			if (Existing.Width <= 0 || Existing.Height <= 0) return;
			string dataUri = CtorNullMember(TrackingCommit, Arbiters, InputFile, FirstSegment);
			if (dataUri == null) return;

			Hash2.WriteStartElement("image");
			GenTestForInts(Existing);
			Hash2.WriteAttributeString("preserveAspectRatio", "none");
			Hash2.WriteAttributeString("href", Declarator.SecDecl, dataUri);
			Hash2.WriteEndElement();
		}

		/// <summary>
		/// Builds a base64 data URI. With a stream and a PNG or JPEG image, the stream's bytes are
		/// used directly with the matching MIME type. Otherwise the image is encoded into memory,
		/// as JPEG when ItemChanged is true and as PNG when it is false.
		/// </summary>
		public static string CtorNullMember(TUIImage AuthorAge, Stream CatchType, long InnerContent, bool ItemChanged)
		{
			if (CatchType != null)
			{
				if (AuthorAge.RawFormat == TXlsImgType.Png) return THtmlDataUri.GetUriBase64("image/png", OnSeatAssigned(CatchType));
				if (AuthorAge.RawFormat == TXlsImgType.Jpeg) return THtmlDataUri.GetUriBase64("image/jpeg", OnSeatAssigned(CatchType));
			}

			using (var ms = new MemoryStream())
			{
				if (ItemChanged)
				{
					AuthorAge.Save(ms, TXlsImgType.Jpeg);
					return THtmlDataUri.GetUriBase64("image/jpeg", ms.ToArray());
				}
				else
				{
					AuthorAge.Save(ms, TXlsImgType.Png);
					return THtmlDataUri.GetUriBase64("image/png", ms.ToArray());
				}
			}
		}

		/// <summary>
		/// Rewinds to the start and reads Length bytes into a new array; the stream has to support
		/// Position and Length.
		/// </summary>
		private static byte[] OnSeatAssigned(Stream CurrentLayout)
		{
			CurrentLayout.Position = 0;
			var ret = new byte[CurrentLayout.Length];
			CurrentLayout.Read(ret, 0, ret.Length);
			return ret;
		}

		/// <summary>
		/// Writes a stroked line between the two given points; a null pen writes nothing.
		/// </summary>
		public void AddUsageVector(TUIPen InPath, double Important, double IsRendering, double Recovering, double PreRequestHook)
		{
            if (InPath == null) return;
			Hash2.WriteStartElement("line");
			SkipEOL(InPath);
			Hash2.WriteAttributeString("x1", IsMacOsX(Important));
			Hash2.WriteAttributeString("y1", IsMacOsX(IsRendering));
			Hash2.WriteAttributeString("x2", IsMacOsX(Recovering));
			Hash2.WriteAttributeString("y2", IsMacOsX(PreRequestHook));
			Hash2.WriteEndElement();
		}

		#endregion
		#region Modify Graphics State

		/// <summary>
		/// Records whether a clip group is active and the rectangle it clips to, or Empty when the
		/// clip is not a recorded rectangle.
		/// </summary>
		private void AddHeader(bool LocalVariables, TUIRectangle DefaultRadius2)
		{
			NoCodecs = LocalVariables;
			DEFAULT = DefaultRadius2;
		}

		/// <summary>
		/// Opens an include clip group for a rectangle, stored as its top-left and bottom-right
		/// corners.
		/// </summary>
		private void AddWriter(TUIRectangle AllSchedulers)
		{
			HasSet(new StageEntry(InflectorRule.Model, TClippingStyle.Include, new TPointF[]{new TPointF(AllSchedulers.Left, AllSchedulers.Top), new TPointF(AllSchedulers.Right, AllSchedulers.Bottom)}));
		}

		/// <summary>
		/// Adds a rectangle clip on top of any active one, and nested clip groups intersect. The
		/// rectangle is not recorded, so a later MinAggregate with the same rectangle is not
		/// skipped.
		/// </summary>
		public void MakeVisible(TUIRectangle RecursionLimit)
		{
			AddWriter(RecursionLimit);
			AddHeader(true, TUIRectangle.Empty);
		}

		/// <summary>
		/// Replaces the active clip with a rectangle, and returns early when the rectangle is
		/// unchanged. If a clip is active, the last saved state is restored and saved again before
		/// the new clip opens. This closes the old clip group along with every group opened after
		/// the save, and resets the matrix.
		/// </summary>
		public void MinAggregate(TUIRectangle OhlohProject)
		{	
			if (DEFAULT != TUIRectangle.Empty && DEFAULT == OhlohProject) return;

			if (NoCodecs) 
			{
				ToTextRun();
				TestReIndex();
			}
			AddWriter(OhlohProject);
			AddHeader(true, OhlohProject);
		}

		/// <summary>
		/// Removes the active clip the same way, by restoring and re-saving the last state; with no
		/// active clip it does nothing.
		/// </summary>
		public void CustomIndex()
		{
			if (!NoCodecs) return;
			ToTextRun();
			TestReIndex();
			AddHeader(false, TUIRectangle.Empty);
		}
		#endregion
		#region Save/Restore
		/// <summary>
		/// Saves the open group count and a copy of the matrix.
		/// </summary>
		public void TestReIndex()
		{
			GetKeywordRole.Push(new AEventAccessor(DatabaseStatus, LoggerTest()));
		}


		/// <summary>
		/// Restores the last saved state: closes the groups opened since it was saved and puts back
		/// its matrix. Saved at 2 with 5 open, it closes 3. Popping an empty stack throws
		/// InvalidOperationException.
		/// </summary>
		public void ToTextRun()
		{
			var state = GetKeywordRole.Pop();
			RestoreState(DatabaseStatus - state.CachedValue);
			NoSuchClient = state.LastFileName;
		}
		#endregion
		/// <summary>
		/// Takes the writer to use and gives both collectors the same string; XamlSource decides
		/// whether hyperlinks ask for a new window.
		/// </summary>
		internal Declarator(XmlWriter ViewportWidth, string Subdomain, bool XamlSource)
		{
			Hash2 = ViewportWidth;
			BannerStyle = new SourceDto(Subdomain);
			CMODType = new CMODType(Subdomain);
			AutoSelect = XamlSource;
		}


		private SourceDto BannerStyle;
		private CMODType CMODType;
		private bool AutoSelect;

		/// <summary>
		/// Writes a hyperlink: an a element with xlink href and an optional title, around a fully
		/// transparent rectangle that covers the linked area.
		/// </summary>
		public void NodesRemoved(double ServerTimeout, double DateTimeNull, double IsRequired, double Ancestors, string EventEntryHTML, string MsgTypeId)
		{
			Hash2.WriteStartElement("a");
			Hash2.WriteAttributeString("href", SecDecl, EventEntryHTML);
			if (!string.IsNullOrEmpty(MsgTypeId)) Hash2.WriteAttributeString("title", SecDecl, MsgTypeId);
			// With AutoSelect set, xlink:show new is added.
			if (AutoSelect) Hash2.WriteAttributeString("show", SecDecl, "new");

			Hash2.WriteStartElement("rect");
			Hash2.WriteAttributeString("fill", "white");
            Hash2.WriteAttributeString("fill-opacity", "0");    //to make it clickable...
			GenTestForInts(new TUIRectangle(ServerTimeout, DateTimeNull, IsRequired, Ancestors));
			Hash2.WriteEndElement();

			Hash2.WriteEndElement();
		}


		public void BuildPath(double NormalizedUri, double Modulo, double Background, double Patterns, int Verified, double IsInMemberBody, double CachedChunks)
		{
		}


		public void ReferenceClass(double RealObject, double Cronexpression, double FrameIndex, double ResolutionUsec, string Counter3)
		{
		}


		public void AddFilter(SystemSettings OptionValue, string StartTags)
		{
		}


		public void BoundingBox(int AllFoldings, int AllowDropOrder)
		{
		}


		public void ConnectSslTo()
		{
		}


		public void OrderBy()
		{
		}


		public int ImportPaths
		{
			get { return 0; }
		}


		public void CastNegation(int CairoColor, int Forename)
		{
		}
	}

}
