/*
 * Builds PDF objects for gradient fills and images, plus a helper that measures text width.
 * ConsoleTarget turns a colour blend into a shading pattern. Its constructor builds a colour
 * function or reuses one from a shared sorted list, LoadLayouts writes the pattern dictionary with
 * the shading nested inside it, and ForApplication or FromUnixTime emit the content operators that
 * select the pattern. StackFrameNode stores an image either as JPEG bytes passed through with
 * DCTDecode or as unpacked PNG data compressed with FlateDecode, and keeps optional transparency
 * as a colour key, a soft mask or a 1-bit mask. NameParameter reserves the object ids that
 * LiftResult later writes under, and both classes define an ordering over the fields that shape
 * their output through CompareTo.
 */
namespace FlexCel.Pdf
{
	#region Usings
	using System;
	using System.Globalization;
	using System.IO;
	using System.Text;
	using System.Collections.Generic;
	using FlexCel.Core;
	#endregion

	/// <summary>
	/// Gradient fill written as a PDF shading pattern. ExpiresUtc picks axial shading (its default
	/// value) or radial shading, InvalidScope picks grey over RGB, NoGrip is the filled rectangle,
	/// RemoteEndPoint holds the axial coordinates, ObjectLock the radial centre, CorDebug the
	/// pattern matrix text and LastChange the colour function.
	/// </summary>
	internal class ConsoleTarget : AcceptJson, IComparable
	{
		#region Privates
		Input2 ExpiresUtc;
		bool InvalidScope;
		FlexCel.Core.TUIRectangle NoGrip;
		FlexCel.Core.TUIRectangle RemoteEndPoint;
		FlexCel.Core.TPointF ObjectLock;
		string CorDebug;
		/// <summary>
		/// May be the same instance held by other ConsoleTarget objects, because TestDelete hands
		/// back an existing equal function from the shared list.
		/// </summary>
		AnchorElement LastChange;
		#endregion

		#region Constructors
		public ConsoleTarget(int MethodTable, Input2 Existing, bool AcceptUrl, FlexCel.Core.TUIColorBlend FillSelection, FlexCel.Core.TUIRectangle CodeString,
			FlexCel.Core.TPointF ResponseStatus, FlexCel.Core.TUIRectangle CellEditor, string TextBrush, 
			List<AnchorElement> NotifyChange, Constraints HasBeenStopped)
				: base(MethodTable, TPdfToken.GradientPrefix)
		{
			ExpiresUtc = Existing;
			InvalidScope = AcceptUrl;
			// InvalidScope is assigned first and passed in, because it decides whether each colour
			// in the function has one component or three.
			LastChange = TestDelete(FillSelection, NotifyChange, HasBeenStopped, InvalidScope);
			ObjectLock = ResponseStatus;
			NoGrip = CodeString;
			RemoteEndPoint = CellEditor;
			CorDebug = TextBrush;
		}

		/// <summary>
		/// Builds the colour function and interns it in NumberMoved, which is kept sorted. With a
		/// null comparer, BinarySearch uses the element type's default comparison, and a miss
		/// returns the complement of the insertion point, so inserting at ~i keeps the order. On a
		/// hit the equal function already in the list replaces the new one. Mapped, when given, is
		/// told about the function that ends up being used.
		/// </summary>
		private AnchorElement TestDelete(FlexCel.Core.TUIColorBlend Contact, List<AnchorElement> NumberMoved, Constraints Mapped, bool Successors)
		{
			AnchorElement frm = PostFile(Contact, NumberMoved, Successors);
			int i = NumberMoved.BinarySearch(0, NumberMoved.Count, frm, null);
			if (i < 0)
			{
				NumberMoved.Insert(~i, frm);
			}
			else
			{
				frm = NumberMoved[i];
			}
			if (Mapped != null)
			{
				Mapped.NullAndString(frm);
			}
			return frm;
		}

        /// <summary>
        /// Picks the simplest function form for the blend. Each form lists stops in reverse: the
        /// two-stop case passes stop 1's colour before stop 0's, EnsureBuffers samples from the
        /// last stop to the first, and IsStartToken and Before fill their arrays from the far end.
        /// </summary>
        private AnchorElement PostFile(FlexCel.Core.TUIColorBlend IsPartialOnly, List<AnchorElement> HasScopes, bool IsUnknownBang)
		{
            // The helpers below read Position by index and compare neighbouring steps, so the
            // stops must be in order before any of them runs.
            IsPartialOnly.SortAscending();

			// With one stop, both colour arguments come from stop 0, so the function gives the
			// same colour across the whole domain.
			if (IsPartialOnly.Count == 1)
            {
                return new Action1(new double[] { 0, 1 }, null,
                    TokenFromBson(IsPartialOnly,0, IsUnknownBang),
                    TokenFromBson(IsPartialOnly,0,IsUnknownBang), 1);
            }

			// Two stops need no interior bounds, so a single two-colour function covers the
			// domain.
			if (IsPartialOnly.Count == 2)
			{
                return new Action1(new double[] { 0, 1 }, null,
                    TokenFromBson(IsPartialOnly,1, IsUnknownBang),
                    TokenFromBson(IsPartialOnly,0, IsUnknownBang), 1);
			}

			// When the stops are evenly spaced, one sampled function with 8 bits per sample and
			// one sample per stop replaces the stitched list of interpolations. Its Range lists
			// 0..1 once for each colour component: once for grey, three times for colour.
			if (ParseObject(IsPartialOnly))
			{
                // Size is the stop count, so five evenly spaced stops give Size [5] and 5 sample
                // bytes in grey or 15 in RGB.
                return new AttributeRoute(new double[] { 0, 1 }, IsUnknownBang ? new double[] { 0, 1 } : new double[] { 0, 1, 0, 1, 0, 1 },
                    EnsureBuffers(IsPartialOnly,IsUnknownBang),
                    8, new int[] { IsPartialOnly.Count });
			}

			// For uneven stops, one function per gap is stitched together at the interior stop
			// positions, and each gap gets its own 0 1 pair.
			AnchorElement[] fnc = IsStartToken(IsPartialOnly, HasScopes, IsUnknownBang);
			return new MixinCall(new double[] { 0, 1 }, null,
                fnc, Before(IsPartialOnly), ConvertToType(IsPartialOnly));
		}

		/// <summary>
		/// Makes one two-colour function per gap and interns each in the same sorted list
		/// TestDelete uses. Gap j, between stops j-1 and j, is stored at index Count-1-j. With four
		/// stops, gap 3 lands at index 0 and gap 1 at index 2, which matches the rising bounds from
		/// Before.
		/// </summary>
		private static AnchorElement[] IsStartToken(FlexCel.Core.TUIColorBlend StateMachine, List<AnchorElement> ViewModelType, bool Sources)
		{
			int i = StateMachine.Count - 1;
			AnchorElement[] fnc = new AnchorElement[i];
			for (int j = 1; j <= i; j++)
			{
				AnchorElement frm = new Action1(new double[] { 0, 1 }, null,
                    TokenFromBson(StateMachine,j, Sources),
                    TokenFromBson(StateMachine,j - 1, Sources), 1);

				int idx = ViewModelType.BinarySearch(0, ViewModelType.Count, frm,  null);
				if (idx < 0)
				{
					ViewModelType.Insert(~idx, frm);
				}
				else
				{
					frm = ViewModelType[idx];
				}

				fnc[i - j] = frm;
			}
			return fnc;
		}

        /// <summary>
        /// Returns Count-2 interior bounds, each computed as 1 - Position and read from the last
        /// interior stop to the first, so the values rise. For example, stops 0, 0.25, 0.6, 1 give
        /// 0.4 then 0.75. The end stops are left out because the domain already ends at 0 and 1.
        /// </summary>
        private static double[] Before(FlexCel.Core.TUIColorBlend IsTraceEnabled)
        {
            var mults = new double[IsTraceEnabled.Count - 2];
            for (int i = IsTraceEnabled.Count - 2; i > 0; i--)
            {
                mults[mults.Length - i] = 1 - IsTraceEnabled[i].Position;
            }

            return mults;
        }

        /// <summary>
        /// Produces Count-1 pairs of 0 1, one pair per stitched sub-function, so three gaps give 0
        /// 1 0 1 0 1.
        /// </summary>
        private double[] ConvertToType(FlexCel.Core.TUIColorBlend UpdateMD5)
		{
			int i = UpdateMD5.Count - 1;
			double[] bounds = new double[2 * i];
			for (int j = 1; j < bounds.Length; j += 2)
			{
				bounds[j] = 1;
			}
			return bounds;
		}

		/// <summary>
		/// Returns true when every gap matches the first gap within RenderBody's tolerance. Each
		/// step is compared with the first one, not its neighbour, so small drifts cannot add up.
		/// Stops 0, 0.3333, 0.6667, 1 pass, because their steps 0.3333, 0.3334 and 0.3333 differ by
		/// at most 0.0001.
		/// </summary>
		private static bool ParseObject(FlexCel.Core.TUIColorBlend PaintBrushes)
		{
			int count = PaintBrushes.Count;
			if (count <= 2) return true;

			double stp = PaintBrushes[1].Position - PaintBrushes[0].Position;

			for (int i = 2; i < count; i++)
			{
				double step2 = PaintBrushes[i].Position - PaintBrushes[i - 1].Position;
				if (!RenderBody(stp, step2)) return false;
			}

			return true;
		}

        /// <summary>
        /// Packs one 8-bit sample per stop, from the last stop to the first, using only R in grey
        /// mode. RGB stops red, green, blue become the bytes 0 0 255, 0 255 0, 255 0 0.
        /// </summary>
        private static byte[] EnsureBuffers(FlexCel.Core.TUIColorBlend CurrentContext, bool TextSnapshot)
        {
            int c = CurrentContext.Count;
            int compCount = TextSnapshot ? 1 : 3;

            byte[] encoded = new byte[c * compCount];
            int j = 0;

            for (int i = 0; i < c; i++)
            {
                TUIColor col = CurrentContext[c - i - 1].Color;
                encoded[j++] = col.R;
                if (!TextSnapshot)
                {
                    encoded[j++] = col.G;
                    encoded[j++] = col.B;
                }
            }

            return encoded;
        }

		/// <summary>
		/// Scales one stop's colour to the range 0..1. Grey mode reads only the red byte, so R 51
		/// becomes 0.2.
		/// </summary>
		private static double[] TokenFromBson(FlexCel.Core.TUIColorBlend IsReadOnly, int Authorization, bool LeaseId)
		{
			TUIColor col = IsReadOnly[Authorization].Color;
			if (LeaseId)
			{
				return new double[] { col.R / 255.0 };
			}
			else
			{
				return new double[] { col.R / 255.0, col.G / 255.0, col.B / 255.0 };
			}
		}

        /// <summary>
        /// Treats two steps as equal when they differ by less than 0.0005.
        /// </summary>
        private static bool RenderBody(double ChildNodes, double TooltipText)
        {
			return Math.Abs(ChildNodes - TooltipText) < 0.0005;
		}

		/// <summary>
		/// Coords for axial shading: the RemoteEndPoint values as Left Top Right Bottom inside an
		/// array.
		/// </summary>
		private string CloneIfShared()
		{
            var st = new StringBuilder();
			st.Append(Subscriptions.FixupElement(TPdfToken.OpenArray));
			st.Append(StepDefinition.IsAjaxRequest(RemoteEndPoint.Left));
			st.Append(" ");
			st.Append(StepDefinition.IsAjaxRequest(RemoteEndPoint.Top));
			st.Append(" ");
			st.Append(StepDefinition.IsAjaxRequest(RemoteEndPoint.Right));
			st.Append(" ");
			st.Append(StepDefinition.IsAjaxRequest(RemoteEndPoint.Bottom));
			st.Append(Subscriptions.FixupElement(TPdfToken.CloseArray));
			return st.ToString();
		}

		/// <summary>
		/// Coords for radial shading: both circles are centred on ObjectLock, the first with radius
		/// 0 and the second reaching the corner of NoGrip farthest from that centre, so the outer
		/// circle covers the whole rectangle.
		/// </summary>
		private string GetSignarture()
		{
            var st = new StringBuilder();
			double x1 = ObjectLock.X;
			double y1 = ObjectLock.Y;

			//Find which corner to round. This is much easier than Adobe's implementation, and removes a lot of seams (See Rectangle with round corner gradient).

            var pCorner = NoGrip.Location;

            if (Math.Abs(ObjectLock.X - NoGrip.X) < Math.Abs(ObjectLock.X - NoGrip.Right))
            {
                pCorner.X = NoGrip.Right;
            }

            if (Math.Abs(ObjectLock.Y - NoGrip.Y) < Math.Abs(ObjectLock.Y - NoGrip.Bottom))
            {
                pCorner.Y = NoGrip.Bottom;
            }

            // For a rectangle from (0,0) to (100,50) with centre (20,10), the corner chosen is
            // (100,50) and the radius is sqrt(80² + 40²), about 89.44.
            double radius = Math.Sqrt(Math.Pow(pCorner.X - ObjectLock.X, 2) + Math.Pow(pCorner.Y - ObjectLock.Y, 2)); //distance.

            st.Append(Subscriptions.FixupElement(TPdfToken.OpenArray));
			st.Append(StepDefinition.IsAjaxRequest(x1));
			st.Append(" ");
			st.Append(StepDefinition.IsAjaxRequest(y1));
			st.Append(" ");
			st.Append(StepDefinition.IsAjaxRequest(0.0));
			st.Append(" ");
			st.Append(StepDefinition.IsAjaxRequest(x1));
			st.Append(" ");
			st.Append(StepDefinition.IsAjaxRequest(y1));
			st.Append(" ");
			st.Append(StepDefinition.IsAjaxRequest(radius));
			st.Append(" ");
			st.Append(Subscriptions.FixupElement(TPdfToken.CloseArray));
			return st.ToString();
		}

        #endregion

		#region Privates
		/// <summary>
        /// ShadingDictionary for all tyoes
        /// </summary>
        private void WriteModuleTo(GoogleClient BadExtension, FailFastLogger Value2fff)
        {
			// Writes the Shading key followed by its dictionary, opened by KillCursor and closed
			// by AddPart. This is the same pairing that LoadLayouts and AddHandler use for their
			// dictionaries.
			ObjNameSym.MakePhoneCall(BadExtension, Subscriptions.FixupElement(TPdfToken.ShadingName));
            QueryBlock.KillCursor(BadExtension);

			// ShadingType 2 is axial and 3 is radial in PDF, chosen by the same test that picks
			// the Coords below.
			if (ExpiresUtc == default(Input2)) QueryBlock.TestPullQuery(BadExtension, TPdfToken.ShadingTypeName, "2");
			else QueryBlock.TestPullQuery(BadExtension, TPdfToken.ShadingTypeName, "3");

			// The colour space must match the function output: one component for DeviceGray, three
			// for DeviceRGB, as set by InvalidScope in TokenFromBson and EnsureBuffers.
			if (InvalidScope) QueryBlock.CalcMD5(BadExtension, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
			else QueryBlock.CalcMD5(BadExtension, TPdfToken.ColorSpaceName, TPdfToken.DeviceRGBName);

			// Extend true true keeps painting the end colours beyond both ends of the axis or
			// circles.
			QueryBlock.TestPullQuery(BadExtension, TPdfToken.ExtendName, Subscriptions.FixupElement(TPdfToken.OpenArray) + "true true" + Subscriptions.FixupElement(TPdfToken.CloseArray));

			if (ExpiresUtc == default(Input2)) QueryBlock.TestPullQuery(BadExtension, TPdfToken.CoordsName, CloneIfShared());
			else QueryBlock.TestPullQuery(BadExtension, TPdfToken.CoordsName, GetSignarture());

			// TryAddArity is called with the logger before the function's VisualColumn is written
			// as the Function reference.
			LastChange.TryAddArity(Value2fff);
			QueryBlock.TestPullQuery(BadExtension, TPdfToken.FunctionName, PersonForXml.MapAliases(LastChange.VisualColumn));
			QueryBlock.AddPart(BadExtension);
		}

		#endregion

		#region IXlsObject Members

		/// <summary>
		/// Writes the pattern object under CallFilters, the id that VisitRuleSet assigns when it is
		/// still zero or below. PatternType 2 marks a shading pattern in PDF, and WriteModuleTo
		/// nests the shading dictionary before the outer dictionary is closed. Base64Encode and
		/// IsOverridden bracket the object.
		/// </summary>
		public void LoadLayouts(GoogleClient LastUsedAt, FailFastLogger TypeProperty)
		{
            PersonForXml.Base64Encode(TypeProperty, LastUsedAt, CallFilters);

			QueryBlock.KillCursor(LastUsedAt);

			QueryBlock.CalcMD5(LastUsedAt, TPdfToken.TypeName, TPdfToken.PatternName);
			QueryBlock.TestPullQuery(LastUsedAt, TPdfToken.PatternTypeName, "2");
			QueryBlock.TestPullQuery(LastUsedAt, TPdfToken.MatrixName, CorDebug);
			WriteModuleTo(LastUsedAt, TypeProperty);
			QueryBlock.AddPart(LastUsedAt);

			PersonForXml.IsOverridden(LastUsedAt);
		}

		/// <summary>
		/// Fills with shading
		/// </summary>
		public void ForApplication(GoogleClient TypeIsArray)
		{
			// Sets the fill colour space to Pattern and selects this pattern by name
			// (GradientPrefix followed by ZoneNumeric) with scn, so later fills use the gradient.
			ObjNameSym.MakePhoneCall(TypeIsArray,
				Subscriptions.FixupElement(TPdfToken.PatternName) + " " +
				Subscriptions.FixupElement(TPdfToken.Commandcs) + " " +
				Subscriptions.FixupElement(TPdfToken.GradientPrefix) + ZoneNumeric.ToString(CultureInfo.InvariantCulture) + " " +
				Subscriptions.FixupElement(TPdfToken.Commandscn));
		}
		#endregion

		#region IPdfCachedObject Members

		/// <summary>
		/// Builds a content fragment that selects the pattern and then fills the NoGrip rectangle
		/// with it. The fragment is paired with VisitRuleSet, which produces the matching resource
		/// entry.
		/// </summary>
		internal ATransientMap FromUnixTime()
		{
            StringBuilder builder = new StringBuilder();
			builder.Append(Subscriptions.FixupElement(TPdfToken.PatternName));
			builder.Append(" ");
			builder.Append(Subscriptions.FixupElement(TPdfToken.Commandcs));
			builder.Append(" ");
			builder.Append(Subscriptions.FixupElement(TPdfToken.GradientPrefix));
			builder.Append(ZoneNumeric.ToString(CultureInfo.InvariantCulture));
			builder.Append(" ");
			builder.Append(Subscriptions.FixupElement(TPdfToken.Commandscn));
			builder.Append(" ");
			builder.Append(StepDefinition.BeginWrite(NoGrip, false));
			builder.Append(" ");
			builder.Append(Subscriptions.FixupElement(TPdfToken.CommandRectangle));
			builder.Append(" ");
			builder.Append(Subscriptions.FixupElement(TPdfToken.CommandFillPath));

			return new ATransientMap(builder.ToString(), VisitRuleSet);
		}

		/// <summary>
		/// Reserves the pattern's object id on first use, then returns the resource entry that maps
		/// the pattern name to that id.
		/// </summary>
		private string VisitRuleSet(GoogleClient Metrics, FailFastLogger KeyValue)
		{
			if (CallFilters <= 0) CallFilters = KeyValue.ColumnName16();

			string st = Subscriptions.FixupElement(TPdfToken.PatternName) + Subscriptions.FixupElement(TPdfToken.StartDictionary) + Subscriptions.FixupElement(TPdfToken.GradientPrefix) + ZoneNumeric.ToString(CultureInfo.InvariantCulture) + 
				" " + PersonForXml.MapAliases(CallFilters) +	Subscriptions.FixupElement(TPdfToken.EndDictionary);
			return st;
		}

		#endregion

		#region IComparable Members

		/// <summary>
		/// Anything that is not a ConsoleTarget sorts first. Otherwise fields are compared in the
		/// order shading type, grey flag (false before true), fill rectangle, axial coordinates,
		/// centre, function and matrix text. The centre counts only when ExpiresUtc equals
		/// Input2.CompletedEvent.
		/// </summary>
		public int CompareTo(object CommandResult)
		{
			ConsoleTarget s = CommandResult as ConsoleTarget;
			if (s == null) return -1;
			int res = ExpiresUtc.CompareTo(s.ExpiresUtc);
			if (res != 0) return res;

			res = InvalidScope.CompareTo(s.InvalidScope);
			if (res != 0) return res;

			res = PostEntry(NoGrip, s.NoGrip);
			if (res != 0) return res;

			res = PostEntry(RemoteEndPoint, s.RemoteEndPoint);
			if (res != 0) return res;

			if (ExpiresUtc == Input2.CompletedEvent)
			{
				res = ObjectLock.X.CompareTo(s.ObjectLock.X);
				if (res != 0) return res;

				res = ObjectLock.Y.CompareTo(s.ObjectLock.Y);
				if (res != 0) return res;
			}

			res = LastChange.CompareTo(s.LastChange);
			if (res != 0) return res;

			res = string.Compare(CorDebug, s.CorDebug, StringComparison.Ordinal);
			if (res != 0) return res;

			return 0;
		}

		/// <summary>
		/// Orders rectangles by Left, then Top, Right and Bottom.
		/// </summary>
		private static int PostEntry(FlexCel.Core.TUIRectangle NewState, FlexCel.Core.TUIRectangle RetryText)
		{
			int res = NewState.Left.CompareTo(RetryText.Left);
			if (res != 0) return res;

			res = NewState.Top.CompareTo(RetryText.Top);
			if (res != 0) return res;

			res = NewState.Right.CompareTo(RetryText.Right);
			if (res != 0) return res;

			res = NewState.Bottom.CompareTo(RetryText.Bottom);
			if (res != 0) return res;

			return 0;
		}

		#endregion
	}



	/// <summary>
	/// Image XObject with optional transparency. Subscribed holds the main stream bytes, AmOrPm is
	/// the number in the resource name, HttpFactory and ReadInsights are the width and height, and
	/// NotReady is bits per component. CUShort is the colour space, RelativeUri the filter, and
	/// HintedFields and Padlock are the decode parameters for the image and its mask. Formatters is
	/// a colour-key Mask array, ContentRange holds soft mask data, Openidnp holds 1-bit mask data,
	/// SetValue is the transparent colour (-1 for none), and HasThis and RoleId are the object ids.
	/// </summary>
	internal class StackFrameNode : IComparable
	{
		#region Privates
		byte[] Subscribed;
		int AmOrPm;
		int HttpFactory;
		int ReadInsights;
		int NotReady;
		string CUShort;
		string RelativeUri;
		string HintedFields;
		string Padlock;
		string Formatters;
		byte[] ContentRange;
		byte[] Openidnp;
		long SetValue;
		int HasThis;
		int RoleId;

		#endregion

		#region Constructors
		/// <param name="Nonces">A stream to read the image. Can be null if image is forcefully specified in "RememberMeText".</param>
		public StackFrameNode(TUIImage RememberMeText, int MyString, Stream Nonces, long SymMethod, 
			bool JobType, bool FormKey, TUIRectangle AttributeCount)
        {
			// SetValue is stored before branching because Single1stField reads it. A stream that
			// TPdfPng.TestGeoNear accepts goes straight to ProcessNode. Otherwise the image comes
			// from RememberMeText or is decoded from the stream, and then JobType or a JPEG source
			// takes the pass-through path while anything else is re-encoded as PNG.
			AmOrPm = MyString;
			Formatters = null;
			ContentRange = null;

			SetValue = SymMethod;
			if (!(Nonces == null) && TPdfPng.TestGeoNear(Nonces))
			{
                // TestGeoNear reads from the stream, so it is rewound before the real parse.
                Nonces.Position = 0;
				ProcessNode(Nonces, FormKey);
			} 
			else
			{
				TUIImage img = RememberMeText;
				try
				{
					if (RememberMeText == null && !(Nonces == null))
					{
						Nonces.Position = 0;
						img = TUIImage.FromStream(Nonces);
					}

					if (JobType || img.RawFormat == TXlsImgType.Jpeg)
					{
                        Single1stField(img, Nonces, AttributeCount);
					}
					else
					{
						Single2ndField(img, FormKey, AttributeCount);
					}
				}
				finally
				{
					// Only an image decoded here is disposed; the caller keeps ownership of
					// RememberMeText.
					if (img != null && !object.ReferenceEquals(img, RememberMeText)) img.Dispose();
				}
			}
		}

		/// <summary>
		/// Re-encodes any non-JPEG image as PNG in memory and unpacks it with ProcessNode.
		/// </summary>
		private void Single2ndField(TUIImage ExceptionInfo, bool UrlReferrer, TUIRectangle IsWriteable)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				HasNewUrl(ExceptionInfo, IsWriteable, ms, TXlsImgType.Png);
				ms.Position = 0;

				ProcessNode(ms, UrlReferrer);
			}
		}

		/// <summary>
		/// Metafiles are rasterised at the NavigatePage rectangle before saving, and the temporary
		/// raster is disposed afterwards.
		/// </summary>
		private static void HasNewUrl(TUIImage Readable, TUIRectangle NavigatePage, MemoryStream CompareToValue, TXlsImgType CanSet)
		{
			if (Readable.IsMetafile)
			{
				using (TUIImage img = Readable.RasterMetafile(NavigatePage))
				{
					img.Save(CompareToValue, CanSet);
				}
			}
			else
			{
				Readable.Save(CompareToValue, CanSet);
			}
		}

        /// <summary>
		/// Creates a new object that uses the faster, though more disk consuming, method, of just passing the image without
		/// unpacking it.
		/// </summary>
		/// <param name="TryToken">Image to use.</param>
        private void Single1stField(TUIImage TryToken, Stream Scheduler, TUIRectangle Normal)
        {
            // Only a MemoryStream holding a JPEG gives its bytes directly. Any other stream causes the image to
            // be re-encoded as JPEG further down.
            MemoryStream ms = Scheduler as MemoryStream;

			if (ms != null && TryToken.RawFormat == TXlsImgType.Jpeg)
			{
				Subscribed = ms.ToArray();
			}
			else
			{
                Subscribed = null;
			}

			// Passed-through JPEG data gets a fixed depth of 8 and no DecodeParms or mask
			// parameters.
			NotReady = 8; //Default value

			HintedFields = null;
			Padlock = null;
		
			if (TryToken.Is8bitGrayscale)
			{
				CUShort = Subscriptions.FixupElement(TPdfToken.DeviceGrayName);
			}
			else
			{
				CUShort = Subscriptions.FixupElement(TPdfToken.DeviceRGBName);
			}

			RelativeUri = Subscriptions.FixupElement(TPdfToken.DCTDecodeName);

            // Fractional sizes are truncated to whole pixels.
            HttpFactory = (int)TryToken.Width;
            ReadInsights = (int)TryToken.Height;

			if (Subscribed == null) //if jpeg forced from an image and stream is null.
			{
				using (MemoryStream wms = new MemoryStream())
				{
					HasNewUrl(TryToken, Normal, wms, TXlsImgType.Jpeg);
					Subscribed = wms.ToArray();
				}
			}

			// The colour key gets a window of 15 on each side, clamped to 0..255. SetValue
			// 0x0000FF gives red 255, green 0, blue 0, which becomes 240 255 0 15 0 15.
			if (SetValue != -1)
			{
				int red = (int)(SetValue & 0xFF);
				int green = (int)((SetValue >> 8) & 0xFF);
				int blue = (int)((SetValue >> 16) & 0xFF);

				Formatters = Subscriptions.FixupElement(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}",
					Math.Max(red - 15, 0), Math.Min(red + 15, 255),
					Math.Max(green - 15, 0), Math.Min(green + 15, 255),
					Math.Max(blue - 15, 0), Math.Min(blue + 15, 255)) + 
					Subscriptions.FixupElement(TPdfToken.CloseArray);
			}
		}

		/// <summary>
		/// Creates a new object that uses the slower (and usually better) method of unpacking the image.
		/// </summary>
		private void ProcessNode(Stream WebsiteUrl, bool OnKeyword)
		{
			// TPdfPng.TestJournal reads the PNG and writes the image data into ms through
			// CookieInfo, so Subscribed and the size fields are read only after that call.
			using (MemoryStream ms = new MemoryStream())
			{
				CookieInfo png = new CookieInfo(ms);
				TPdfPng.TestJournal(WebsiteUrl, png);

				Subscribed = ms.ToArray();

                HttpFactory = (int)png.Silent;
                ReadInsights = (int)png.OpenId11;
				NotReady = png.ArgLocals; 

				// Images with 16 bits per component are rejected.
				if (NotReady == 16)
				{
                    PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
				}

				int numComponents = 1;
				// These cases are the PNG colour types grey, RGB, palette, grey with alpha and RGB
				// with alpha; any other type throws.
				switch (png.EventXml)
				{
					case 0:
						CUShort = Subscriptions.FixupElement(TPdfToken.DeviceGrayName);
						// The transparent grey value is a big-endian 16-bit number used as both
						// ends of the key range. The bytes 1 and 44 give [300 300].
						if (png.MaxToken != null && png.MaxToken.Length >= 2)
						{
							Formatters = Subscriptions.FixupElement(TPdfToken.OpenArray) +
								string.Format(CultureInfo.InvariantCulture, "{0} {0}", (png.MaxToken[0] << 8) + png.MaxToken[1]) +
								Subscriptions.FixupElement(TPdfToken.CloseArray);
						}
						break;
					case 2:
						CUShort = Subscriptions.FixupElement(TPdfToken.DeviceRGBName);
						numComponents = 3;
						if (png.MaxToken != null && png.MaxToken.Length >= 6)
						{
							Formatters = Subscriptions.FixupElement(TPdfToken.OpenArray) +
								string.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}", (png.MaxToken[0] << 8) + png.MaxToken[1], (png.MaxToken[2] << 8) + png.MaxToken[3], (png.MaxToken[4] << 8) + png.MaxToken[5]) +
								Subscriptions.FixupElement(TPdfToken.CloseArray);
						}
						break;
					case 3:
						// A palette image gets an Indexed colour space, and any palette
						// transparency is turned into mask data by CreateUserData.
						CUShort = MakePost(png.CodeSettings);
						if (png.MaxToken != null && png.MaxToken.Length > 0)
						{
							png.DoNothing = TPdfPng.CreateUserData(Subscribed, HttpFactory, ReadInsights, png.MaxToken, NotReady);
						}
						break;
					case 4:
						CUShort = Subscriptions.FixupElement(TPdfToken.DeviceGrayName);
						break;
					case 6:
						CUShort = Subscriptions.FixupElement(TPdfToken.DeviceRGBName);
						numComponents = 3;
						break;
					default:
                        PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
						break;
				}

				// Without OnKeyword, ContentRange stays null, so no soft mask object is reserved
				// or written.
				if (OnKeyword)
				{
					ContentRange = png.DoNothing;
				}

				Openidnp = png.CompileLock;

				// A nonzero value here throws instead of being decoded.
				if (png.Iso8601Format != 0)
				{
                    PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
				}

				RelativeUri = Subscriptions.FixupElement(TPdfToken.FlateDecodeName);
				// Predictor 15 tells a PDF reader that each row carries a PNG filter byte. An
				// 8-bit RGB image 100 pixels wide gives Colors 3, BitsPerComponent 8 and Columns
				// 100.
				HintedFields = Subscriptions.FixupElement(TPdfToken.StartDictionary) +
					string.Format(CultureInfo.InvariantCulture, Subscriptions.FixupElement(TPdfToken.PredictorName) + " {0} ", 15) +
					string.Format(CultureInfo.InvariantCulture, Subscriptions.FixupElement(TPdfToken.ColorsName) + " {0} ", numComponents) +
					string.Format(CultureInfo.InvariantCulture, Subscriptions.FixupElement(TPdfToken.BitsPerComponentName) + " {0} ", NotReady) +
					string.Format(CultureInfo.InvariantCulture, Subscriptions.FixupElement(TPdfToken.ColumnsName) + " {0} ", HttpFactory) +
				Subscriptions.FixupElement(TPdfToken.EndDictionary);

				// The mask stream uses the same row layout with one 8-bit channel.
				Padlock = Subscriptions.FixupElement(TPdfToken.StartDictionary) +
					string.Format(CultureInfo.InvariantCulture, Subscriptions.FixupElement(TPdfToken.PredictorName) + " {0} ", 15) +
					string.Format(CultureInfo.InvariantCulture, Subscriptions.FixupElement(TPdfToken.ColorsName) + " {0} ", 1) +
					string.Format(CultureInfo.InvariantCulture, Subscriptions.FixupElement(TPdfToken.BitsPerComponentName) + " {0} ", 8) +
					string.Format(CultureInfo.InvariantCulture, Subscriptions.FixupElement(TPdfToken.ColumnsName) + " {0} ", HttpFactory) +
				Subscriptions.FixupElement(TPdfToken.EndDictionary);
			}
		}

		/// <summary>
		/// Builds an Indexed DeviceRGB array whose highest index is palette bytes / 3 - 1, followed
		/// by the palette as uppercase hex. A 12-byte palette gives 3.
		/// </summary>
		private static string MakePost(byte[] HasFields)
		{
			string indexed = Subscriptions.FixupElement(TPdfToken.OpenArray) + Subscriptions.FixupElement(TPdfToken.IndexedName) + " " + Subscriptions.FixupElement(TPdfToken.DeviceRGBName) + " " +
				string.Format(CultureInfo.InvariantCulture, "{0}", HasFields.Length / 3 - 1) + " ";

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < HasFields.Length; i++)
			{
				sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:X2}", HasFields[i]));
			}

			return indexed + "<" + sb.ToString() + ">" + Subscriptions.FixupElement(TPdfToken.CloseArray);
		}

        #endregion

		#region IXlsPdfObject Members

        /// <summary>
        /// Writes the resource entry and reserves the image id, plus a second id when soft mask
        /// data exists. This must run before LiftResult, which writes under HasThis and RoleId, and
        /// those ids are assigned only here.
        /// </summary>
        public void NameParameter(GoogleClient RuntimeVersion, FailFastLogger FavoriteCheese)
        {
            ObjNameSym.OnPaste(RuntimeVersion, Subscriptions.FixupElement(TPdfToken.ImgPrefix) + AmOrPm.ToString(CultureInfo.InvariantCulture) + " ");
			if (HasThis <= 0) HasThis = FavoriteCheese.ColumnName16();
            PersonForXml.UpdateContent(RuntimeVersion, HasThis);

			if (ContentRange != null && RoleId <= 0) RoleId = FavoriteCheese.ColumnName16();
		}

        /// <summary>
        /// Paints the image through its resource name with the Do operator.
        /// </summary>
        public void AlterSettings(GoogleClient ToplevelTypes)
        {
			ObjNameSym.MakePhoneCall(ToplevelTypes, Subscriptions.FixupElement(TPdfToken.ImgPrefix) + AmOrPm.ToString(CultureInfo.InvariantCulture) + " " + Subscriptions.FixupElement(TPdfToken.CommandDo));
		}


        /// <summary>
        /// Writes the image object, then the mask object under RoleId when mask data exists.
        /// </summary>
        public void LiftResult(GoogleClient WriteWindow, FailFastLogger EolMarker)
        {
			AddHandler(WriteWindow, EolMarker, false, HasThis);
			if (ContentRange != null) AddHandler(WriteWindow, EolMarker, true, RoleId);
		}
        /// <summary>
        /// When Millisecond is false, this writes the image itself, referencing the mask under
        /// HeaderTemplate. When it is true, it writes the mask as either a 1-bit stencil from
        /// Openidnp or an 8-bit DeviceGray soft mask from ContentRange.
        /// </summary>
        private void AddHandler(GoogleClient IsAmbiguous, FailFastLogger Opacity, bool Millisecond, int ArrowVisible)
        {
            PersonForXml.Base64Encode(Opacity, IsAmbiguous, ArrowVisible);
            QueryBlock.KillCursor(IsAmbiguous);

			QueryBlock.CalcMD5(IsAmbiguous, TPdfToken.TypeName, TPdfToken.XObjectName);
			QueryBlock.CalcMD5(IsAmbiguous, TPdfToken.SubtypeName, TPdfToken.ImageName);

			QueryBlock.AddOnce(IsAmbiguous, TPdfToken.WidthName, HttpFactory);
			QueryBlock.AddOnce(IsAmbiguous, TPdfToken.HeightName, ReadInsights);

			if (!Millisecond)
			{
				QueryBlock.AddOnce(IsAmbiguous, TPdfToken.BitsPerComponentName, NotReady);
				if (ContentRange != null)
				{
					QueryBlock.TestPullQuery(IsAmbiguous, HeaderTemplate, PersonForXml.MapAliases(RoleId));
				}
				
				if (Formatters != null)
				{
					QueryBlock.TestPullQuery(IsAmbiguous, TPdfToken.MaskName, Formatters);
				}

				QueryBlock.AddOnce(IsAmbiguous, TPdfToken.LengthName, Subscribed.Length);
				QueryBlock.TestPullQuery(IsAmbiguous, TPdfToken.ColorSpaceName, CUShort);
				if (HintedFields != null) 
				{
					QueryBlock.TestPullQuery(IsAmbiguous, TPdfToken.DecodeParmsName, HintedFields);
				}
			}
			else if (Openidnp != null && Formatters == null)
			{
                // The test here matches HeaderTemplate and the stream choice below, so the
                // dictionary, the reference key and the bytes stay consistent.
                EnumWindows(IsAmbiguous);
            }
            else
            {
				QueryBlock.AddOnce(IsAmbiguous, TPdfToken.BitsPerComponentName, 8);
				QueryBlock.AddOnce(IsAmbiguous, TPdfToken.LengthName, ContentRange.Length);
				QueryBlock.CalcMD5(IsAmbiguous, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
				if (Padlock != null)
				{
					QueryBlock.TestPullQuery(IsAmbiguous, TPdfToken.DecodeParmsName, Padlock);
				}
			}
			// Both the image and the mask streams use the filter chosen for the image.
			QueryBlock.TestPullQuery(IsAmbiguous, TPdfToken.FilterName, RelativeUri);
            QueryBlock.AddPart(IsAmbiguous);

            WithContainer.GetStructInfo(IsAmbiguous);
			// The bytes written must match the Length entry from the branch above.
			if (!Millisecond)
			{
				IsAmbiguous.AddFault(Subscribed);
            }
            else if (Openidnp != null && Formatters == null)
			{
                IsAmbiguous.AddFault(Openidnp);
			} 
            else
            {
                IsAmbiguous.AddFault(ContentRange);
			}
            WithContainer.ToFloat64(IsAmbiguous);
            PersonForXml.IsOverridden(IsAmbiguous);
		}

		/// <summary>
		/// Returns Mask when the mask is the Openidnp stencil and there is no colour key; otherwise
		/// it returns SMask. Because a set Formatters always picks SMask, the Mask key is never
		/// written twice in one dictionary.
		/// </summary>
		TPdfToken HeaderTemplate
		{
			get
			{
				if (Openidnp != null && Formatters == null)
				{
					return TPdfToken.MaskName;
				}
				else
				{
					return TPdfToken.SMaskName;
				}
			}
		}

        /// <summary>
        /// Stencil mask: 1 bit per pixel, with ImageMask true and no colour space.
        /// </summary>
        private void EnumWindows(GoogleClient Runner)
        {
			QueryBlock.AddOnce(Runner, TPdfToken.BitsPerComponentName, 1);
			QueryBlock.AddOnce(Runner, TPdfToken.LengthName, Openidnp.Length);
			QueryBlock.CalcMD5(Runner, TPdfToken.ImageMaskName, TPdfToken.TrueText);
		}
		#endregion

		#region IComparable Members

		public int CompareTo(object HttpBadGateway)
		{
			StackFrameNode s = HttpBadGateway as StackFrameNode;
			// Objects of another type sort before this one. Images are compared by data length,
			// then byte by byte, then colour space, then transparent colour, then soft mask data, with a missing mask
			// sorting first.
			if (s == null) return 1;

			int res = Subscribed.Length.CompareTo(s.Subscribed.Length);
			if (res != 0) return res;

			// The lengths are already equal at this point, so every index is valid for both
			// arrays.
			for (int i = 0; i < Subscribed.Length; i++)
			{
				int res2 = Subscribed[i].CompareTo(s.Subscribed[i]);
				if (res2 != 0) return res2;
			}

			res = String.CompareOrdinal(CUShort, s.CUShort);
			if (res != 0) return res;

			res = SetValue.CompareTo(s.SetValue);
			if (res != 0) return res;

			if (ContentRange == null)
			{
                if (s.ContentRange != null) return -1;
				else return 0;  
			}

			if (s.ContentRange == null) return 1;

			res = ContentRange.Length.CompareTo(s.ContentRange.Length);
			if (res != 0) return res;
			// The mask lengths are equal here too.
			for (int i = 0; i < ContentRange.Length; i++)
			{
				int res2 = ContentRange[i].CompareTo(s.ContentRange[i]);
				if (res2 != 0) return res2;
			}
			
			return 0;
		}

		#endregion

	}

    /// <summary>
    /// Helpers that measure text width from character widths and pair kerning.
    /// </summary>
    internal static class RouteCache
    {

		/// <summary>
		/// Packs two codes into one kerning key, the first shifted left by 16 bits. The pair 3, 7
		/// gives 196615.
		/// </summary>
		public static uint ArgumentsAll(long MetaReadRole, long KeepDragging)
		{
			return (uint)((MetaReadRole << 16) + KeepDragging);
		}

		/// <summary>
		/// Clamps the index into the array. Index 10 in a four-item array reads item 3, a negative
		/// index reads item 0, and an empty array returns 0.
		/// </summary>
		public static int ReadCLIHeader(int AreSame, int[] IncludeLength)
		{
			if (AreSame >= IncludeLength.Length) AreSame = IncludeLength.Length - 1;
			if (AreSame < 0) AreSame = 0;
			if (AreSame >= IncludeLength.Length) return 0;
			return IncludeLength[AreSame];
		}

		/// <summary>
		/// Text width in thousandths of an em. FooValue is the font's units per em, so a width of
		/// 1024 at 2048 adds 500. Kerning for a pair is added only when CreatingStream is set, and
		/// only together with the width of a second character that is not skipped.
		/// </summary>
		public static double CreateSettings(int[] IsLcid, bool CreatingStream, int[] IsMethodOwned, BrowserContext IsSentinel,
            double FooValue, bool[] IsCData)
		{
			double res = 0;

			if (IsLcid.Length == 0) return res;

			int oldc = IsLcid[0];

			// The first character is added on its own, because it has no previous character to
			// kern with.
			if (!IsCData[0]) res += ReadCLIHeader(oldc, IsMethodOwned) * 1000.0 / FooValue;
			for (int i = 1; i < IsLcid.Length; i++)
			{
				int newc = IsLcid[i];

				double cm = 0;
				// The pair key always uses the previous code, even when that character was
				// skipped.
				uint index = RouteCache.ArgumentsAll(oldc, newc);

				if (CreatingStream && IsSentinel != null && IsSentinel.ContainsKey(index))
					cm = IsSentinel[index] * 1000.0 / FooValue;

				// With FooValue 1000, widths 500 and 600, and a pair kerning of -50, the total is
				// 500 + 600 - 50 = 1050.
				if (!IsCData[i]) res += ReadCLIHeader(newc, IsMethodOwned) * 1000.0 / FooValue + cm;
				oldc = newc;
			}
			return res;
		}
    }
}
