/*
 * Renders drawing calls into SVG markup through an XmlWriter. It tracks a current 2D affine
 * matrix, a count of open g groups and a stack of saved (group count, matrix) states, so each
 * restore closes exactly the groups opened since the matching save. The expected order is
 * construction, then BindConvert to create the default brushes, the identity matrix and the base
 * saved state, then TestDbMetadata to open the root svg element, then any drawing, transform and
 * clipping calls, and last PhaseTwo to close the open groups, emit a defs block and close the
 * root. Clip shapes and non-solid fills are not written where they are used: two registries hand
 * back ids for url(#id) references, and PhaseTwo writes each registered item under its id. Stroke,
 * fill and font attributes come from shared helpers, and every number is formatted in the
 * invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using FlexCel.Core;

#pragma warning disable 0649 //set but never used. Not an error, might be used by certain targets.

namespace FlexCel.Render
{
	/// <summary>
	/// Writes every element straight to the XmlWriter it is given, so elements appear in the order
	/// of the calls. Nesting depth is tracked only through CbBlock and the saved-state stack.
	/// </summary>
	internal class SearchScope : SC_ACTION_TYPE
	{
        /// <summary>
        /// Output target for all markup. It is owned by the caller, and nothing here flushes or
        /// closes it.
        /// </summary>
        private XmlWriter CurrentTotal;
        /// <summary>
        /// Rectangle of the clip last set through SetFinalize, or Empty when the open clip came
        /// from another method or no clip is open.
        /// </summary>
        private TUIRectangle Working = TUIRectangle.Empty;
        /// <summary>
        /// Page size recorded by TestDbMetadata. The exclusion clip paths built in PhaseTwo use it
        /// as the outer page rectangle.
        /// </summary>
        private TUISize Roles;
        /// <summary>
        /// True while a clip group opened by one of the clipping methods is still open, so the next
        /// clip change or reset must first restore the saved state.
        /// </summary>
        private bool Runnable;
        private TUIBrush PrefSize;
        private TUIBrush CollectionType;
        private TUIPen ReadRoles;
        /// <summary>
        /// Number of g elements currently open below the root svg element. Every method that opens
        /// a group increments it, and WrapQuery closes groups and decrements it.
        /// </summary>
        private int CbBlock;
        /// <summary>
        /// Registry of clip shapes. It gives each registered shape an id, and InferWithType later
        /// writes every entry as a clipPath.
        /// </summary>
        private LongOps IsGroupingKey;
        /// <summary>
        /// Registry of gradient, texture and hatch fills. Its entries are written into defs by
        /// EmptyLine.
        /// </summary>
        private SyncStatus MemorySet;
        /// <summary>
        /// When true, hyperlinks are written with xlink:show="new".
        /// </summary>
        private bool StopOnEof;
		
        /// <summary>
        /// Saved states, each holding the group count and a matrix copy taken at save time.
        /// BindConvert pushes the base entry.
        /// </summary>
        private Stack<SparkleFolder> Animating = new Stack<SparkleFolder>();
        /// <summary>
        /// Current transform as six numbers a, b, c, d, e, f in SVG matrix() order, so a point maps
        /// to x' = a·x + c·y + e and y' = b·x + d·y + f.
        /// </summary>
        private double[] FlagAbstract;
        internal const string LastTop = "http://www.w3.org/1999/xlink";
        private const string FieldPtr = "http://www.w3.org/2000/svg";


        #region SvgMethods
        /// <summary>
        /// Takes the writer and a string that is handed unchanged to both registries. The flag
        /// selects whether links open in a new window.
        /// </summary>
        internal SearchScope(XmlWriter ListStore, string CreatingStream, bool IntRange)
		{
			CurrentTotal = ListStore;
			IsGroupingKey = new LongOps(CreatingStream);
			MemorySet = new SyncStatus(CreatingStream);
			StopOnEof = IntRange;
		}

		/// <summary>
		/// Must run before any drawing call. The matrix has to exist before the state push below,
		/// because that push copies it.
		/// </summary>
		public void BindConvert()
		{
			PrefSize = TUISolidBrush.Create(Colors.Black);
			CollectionType =TUISolidBrush.Create(Colors.White);
			ReadRoles =TUIPen.Create(Colors.Black);
            CbBlock = 0;
			FlagAbstract = new double[] {1, 0, 0, 1, 0, 0}; //Identity matrix
			// This base state is what the clip methods pop and push again, so the stack is never
			// empty when SetFinalize or ReadIA64Image restores.
			GetMemberMap(); //For the rest of the text.		
		}

		/// <summary>
		/// Disposes the three default drawing objects and nulls them. The Operands, AssignToken and
		/// UserStackFrame properties return null afterwards.
		/// </summary>
		public void Shorthand()
		{
			if (PrefSize != null) PrefSize.Dispose();
			PrefSize = null;

			if (CollectionType != null) CollectionType.Dispose();
			CollectionType = null;

			if (ReadRoles != null) ReadRoles.Dispose();
			ReadRoles = null;
		}

		/// <summary>
		/// Opens the root svg element and leaves it open for PhaseTwo to close. Width and height
		/// are given in pt while the viewBox uses the same numbers, so one user unit equals one
		/// point. Example: a 595×842 page gives viewBox "0 0 595 842", width "595pt" and height
		/// "842pt".
		/// </summary>
		public void TestDbMetadata(string IsExplicit, string ConceptId, TUISize RatingsCount, IEnumerable<TSVGAttribute> OriginName)
		{
			Roles = RatingsCount;

			CurrentTotal.WriteStartElement("svg", FieldPtr);
			CurrentTotal.WriteAttributeString("xmlns", "xlink", null, LastTop);
			// Each default is skipped only when the caller supplies an attribute of that name with
			// no namespace, so a caller value replaces the default instead of duplicating it.
			if (!HasAttribute(OriginName, "version")) CurrentTotal.WriteAttributeString("version", "1.1");

			if (!HasAttribute(OriginName, "viewBox")) CurrentTotal.WriteAttributeString("viewBox", "0 0 " + ChangePassword(RatingsCount.Width) + " " + ChangePassword(RatingsCount.Height));
			if (!HasAttribute(OriginName, "width")) CurrentTotal.WriteAttributeString("width", ChangePassword(RatingsCount.Width) + "pt");
			if (!HasAttribute(OriginName, "height")) CurrentTotal.WriteAttributeString("height", ChangePassword(RatingsCount.Height) + "pt");

            if (OriginName != null)
			{
                foreach (TSVGAttribute attr in OriginName)
				{
					CurrentTotal.WriteAttributeString(attr.Name, attr.Namespace, attr.Value);
				}
			}

			if (!string.IsNullOrEmpty(IsExplicit)) CurrentTotal.WriteElementString("title", IsExplicit);
			if (!string.IsNullOrEmpty(ConceptId)) CurrentTotal.WriteElementString("desc", ConceptId);
		}

		/// <summary>
		/// Matches on name and on an empty or null namespace together. A namespaced attribute with
		/// the same local name does not count.
		/// </summary>
		private static bool HasAttribute(IEnumerable<TSVGAttribute> attributes, string name)
		{
			if (attributes == null) return false;
			foreach (TSVGAttribute att in attributes)
			{
				if (att.Name == name && string.IsNullOrEmpty(att.Namespace)) return true;
			}
			return false;
		}

		/// <summary>
		/// Closing every open group first makes defs a direct child of svg. The defs block is
		/// written only when at least one clip or fill was registered.
		/// </summary>
		public void PhaseTwo()
		{
			WrapQuery(CbBlock);

			if (IsGroupingKey.CanRemove > 0 || MemorySet.SmallThumbnail > 0)
			{
				CurrentTotal.WriteStartElement("defs");
				InferWithType();
				EmptyLine();
				CurrentTotal.WriteEndElement();
			}
			// Closes the root svg element opened in TestDbMetadata.
			CurrentTotal.WriteEndElement();

		}

        /// <summary>
        /// Closes the given number of open g elements and lowers the open-group count by the same
        /// amount.
        /// </summary>
        private void WrapQuery(int IsUnhandled)
        {
            for (int i = 0; i < IsUnhandled; i++)
            {
                CurrentTotal.WriteEndElement();
            }

            CbBlock -= IsUnhandled;
        }

		/// <summary>
		/// Returns the rectangle recorded by the last SetFinalize, or Empty after other clip calls
		/// or a reset.
		/// </summary>
		public TUIRectangle CacheManager
        {
            get
            {
                return Working;
            }
        }

        /// <summary>
        /// Right-multiplies the matrix by a translation, so the offset is expressed in current
        /// coordinates. Example: with a = 2 and c = 0, translating by (3, 0) adds 6 to e.
        /// </summary>
        private void ConcatWithValue(double TablePrefix, double ObjectsLoaded)
        {
            FlagAbstract[4] += TablePrefix * FlagAbstract[0] + ObjectsLoaded * FlagAbstract[2];
            FlagAbstract[5] += TablePrefix * FlagAbstract[1] + ObjectsLoaded * FlagAbstract[3];
        }

        /// <summary>
        /// Right-multiplies the matrix by a rotation with the given cosine and sine, updating each
        /// row pair (a, c) and (b, d). Both new values of a pair are computed before either is
        /// stored.
        /// </summary>
        private void TryAddArity(double HasBody, double SubJoinQuery)
        {
            for (int i = 0; i < 2; i++)
            {
                double res = FlagAbstract[i] * HasBody + FlagAbstract[2 + i]  * SubJoinQuery;
                FlagAbstract[2 + i] = -FlagAbstract[i] * SubJoinQuery + FlagAbstract[2 + i] * HasBody;
                FlagAbstract[i] = res;
            }
        }

        /// <summary>
        /// Rotates by the given degrees about point (x, y), using the same
        /// translate–rotate–translate order in the SVG and in the matrix. Example: a pivot of (10,
        /// 0) and 90° on an identity matrix gives [0, -1, 1, 0, 10, 10]. The pivot (10, 0) still
        /// maps to (10, 0), and (20, 0) maps to (10, -10).
        /// </summary>
        public void EqualityTests(double NextSibling, double KeyRemapMode, double Parents)
        {
            CurrentTotal.WriteStartElement("g");
            CbBlock++;
            CurrentTotal.WriteAttributeString("transform", "translate(" + ChangePassword(NextSibling) + "," + ChangePassword(KeyRemapMode) + ") rotate(" + ChangePassword(-Parents) + ") translate("+ ChangePassword(-NextSibling) + "," + ChangePassword(-KeyRemapMode) + ")");

            // The angle is negated here as inside the SVG; changing one side means changing the
            // other.
            double CodeRank = -Parents * Math.PI / 180;
            double cosa = Math.Cos(CodeRank);
            double sina = Math.Sin(CodeRank);
            ConcatWithValue(NextSibling, KeyRemapMode);
            TryAddArity(cosa, sina);
            ConcatWithValue(-NextSibling, -KeyRemapMode);
        }

        /// <summary>
        /// Scales by (sx, sy) about a pivot point, opening a group whose transform attribute
        /// matches the change applied to the matrix.
        /// </summary>
        public void GetScopeProps(double TypeNames, double OriginalEvent, double AllAfter, double ArgTypes)
        {
            CurrentTotal.WriteStartElement("g");
            CbBlock++;
            CurrentTotal.WriteAttributeString("transform", "translate(" + ChangePassword(TypeNames) + "," + ChangePassword(OriginalEvent) + ") scale(" + ChangePassword(AllAfter) + "," + ChangePassword(ArgTypes) + ") translate(" + ChangePassword(-TypeNames) + "," + ChangePassword(-OriginalEvent) + ")");
            ConcatWithValue(TypeNames, OriginalEvent);
            GetNextInAEL(AllAfter, ArgTypes);
            ConcatWithValue(-TypeNames, -OriginalEvent);
        }

        /// <summary>
        /// Scales about the origin. It opens a new group that stays open until a restore or
        /// PhaseTwo closes it.
        /// </summary>
        public void SetHeight(double Relatives, double Sub2ProperName)
        {
            CurrentTotal.WriteStartElement("g");
            CbBlock++;
            CurrentTotal.WriteAttributeString("transform", "scale(" + ChangePassword(Relatives) + "," + ChangePassword(Sub2ProperName) + ")");
            GetNextInAEL(Relatives, Sub2ProperName);
        }

        /// <summary>
        /// Right-multiplies the matrix by a scale: the x column (a, b) is multiplied by sx and the
        /// y column (c, d) by sy. Translation is unchanged.
        /// </summary>
        private void GetNextInAEL(double PointerRank, double CountChanged)
        {
            FlagAbstract[0] = FlagAbstract[0] * PointerRank;
            FlagAbstract[1] = FlagAbstract[1] * PointerRank;
            FlagAbstract[2] = FlagAbstract[2] * CountChanged;
            FlagAbstract[3] = FlagAbstract[3] * CountChanged;
        }

        /// <summary>
        /// Maps a point through the current matrix, giving the user-space point in root
        /// coordinates.
        /// </summary>
        public TPointF IndexOfItem(TPointF Detail)
        {
            return HasTable(Detail, this.FlagAbstract);
        }

        /// <summary>
        /// Applies any six-number matrix in the same a, b, c, d, e, f order as the field.
        /// </summary>
        public TPointF HasTable(TPointF ServerVersion, double[] RequestCountry)
        {
            return new TPointF(RequestCountry[0] * ServerVersion.X + RequestCountry[2] * ServerVersion.Y + RequestCountry[4], RequestCountry[1] * ServerVersion.X + RequestCountry[3] * ServerVersion.Y + RequestCountry[5]);
        }

        /// <summary>
        /// Public save: pushes the current group count and a copy of the matrix.
        /// </summary>
        public void AndTest()
        {
            this.GetMemberMap();
        }

        /// <summary>
        /// Public restore: pops the last save and closes the groups opened since it.
        /// </summary>
        public void Test0x0()
        {
            this.BlockAndBail();
        }

        /// <summary>
        /// Returns a copy, so later transforms do not change a saved state.
        /// </summary>
        public double[] TextSpecBasics()
        {
            return (double[])this.FlagAbstract.Clone();
        }

        /// <summary>
        /// Formats with the invariant culture and at most four decimals, dropping trailing zeros.
        /// Example: 2.5 gives "2.5", 1/3 gives "0.3333" and 10 gives "10".
        /// </summary>
        public static string ChangePassword(double PreviousNodes)
        {
            return PreviousNodes.ToString("0.####", CultureInfo.InvariantCulture);
        }

        public static string UrlEncoded(TUIColor TypeKeyword)
        {
            return THtmlColors.GetColor(TypeKeyword);
        }

        /// <summary>
        /// Maps a dash style to an SVG stroke-dasharray. Any style not listed gives an empty
        /// string, which means no dash attribute.
        /// </summary>
        private string TestEmptyArray(TUIDashStyle MapValue)
        {
            switch (MapValue)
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

        /// <summary>
        /// A null pen is written as stroke-width 0, so the shape gets no visible outline. Opacity
        /// is alpha divided by 255, so an alpha of 128 is written as "0.502".
        /// </summary>
        private void CheckModifier(TUIPen HasScopes)
        {
            if (HasScopes == null)
            {
                CurrentTotal.WriteAttributeString("stroke-width", "0");
                return;
            }

            CurrentTotal.WriteAttributeString("stroke", UrlEncoded(HasScopes.Color));
            CurrentTotal.WriteAttributeString("stroke-opacity", ChangePassword(HasScopes.Color.A / 255.0));

            CurrentTotal.WriteAttributeString("stroke-width", ChangePassword(HasScopes.Width));
            string DashArray = TestEmptyArray(HasScopes.DashStyle);
            if (!string.IsNullOrEmpty(DashArray)) CurrentTotal.WriteAttributeString("stroke-dasharray", DashArray);
        }

        /// <summary>
        /// Font size is written as px but comes from points, which matches because one user unit
        /// equals one point. Single and double underline both map to "underline", and strikeout is
        /// appended after a space when both are set.
        /// </summary>
        private void TestAsInt64(TUIFont GitRepoRoot, TUITextDecoration Collections)
        {
            CurrentTotal.WriteAttributeString("font-family", GitRepoRoot.Name);
            if (GitRepoRoot.Italic) CurrentTotal.WriteAttributeString("font-style", "italic");
            if (GitRepoRoot.Bold) CurrentTotal.WriteAttributeString("font-weight", "bold");
            CurrentTotal.WriteAttributeString("font-size", ChangePassword(GitRepoRoot.SizeInPoints) + "px");

            string decoration = "";

            switch (Collections.Underline)
            {
                case TUIUnderline.Single: decoration = "underline"; break;
                case TUIUnderline.Double: decoration = "underline"; break;
                default: break;
            }

            if (Collections.Strikeout != TUIStrikeout.None)
            {
                if (decoration != "") decoration += " ";
                decoration += "line-through";
            }

            if (decoration != "") CurrentTotal.WriteAttributeString("text-decoration", decoration);
        }

        /// <summary>
        /// Solid colors are written inline. Gradient, texture and hatch brushes are registered and
        /// referenced by the returned id. A null brush or any other brush type gives fill="none".
        /// </summary>
        private void ConcatLines(TUIBrush UserHeaders)
        {
            TUISolidBrush b_solid = UserHeaders as TUISolidBrush;
            if (b_solid != null)
            {
                NameChange(b_solid.Color);
                return;
            }

            TUILinearGradientBrush b_gradient = UserHeaders as TUILinearGradientBrush;
            if (b_gradient != null)
            {
                string gradient = MemorySet.GetOrder(b_gradient);
                CurrentTotal.WriteAttributeString("fill", "url(#" + gradient + ")");
                return;
            }

            TUIPathGradientBrush b_pgradient = UserHeaders as TUIPathGradientBrush;
            if (b_pgradient != null)
            {
                string gradient = MemorySet.Repeat2(b_pgradient);
                CurrentTotal.WriteAttributeString("fill", "url(#" + gradient + ")");
                return;
            }

            TUITextureBrush b_texture = UserHeaders as TUITextureBrush;
            if (b_texture != null)
            {
                string tex = MemorySet.IsAssignable(b_texture);
                CurrentTotal.WriteAttributeString("fill", "url(#" + tex + ")");
                return;
            }

			TUIHatchBrush b_Hatch = UserHeaders as TUIHatchBrush;
			if (b_Hatch != null) {
				string hatch = MemorySet.InsertAddEnd(b_Hatch);
				CurrentTotal.WriteAttributeString("fill", "url(#" + hatch + ")");
                return;
			}

            CurrentTotal.WriteAttributeString("fill", "none");
        }

        private void NameChange(TUIColor NumberToSkip)
        {
            CurrentTotal.WriteAttributeString("fill", UrlEncoded(NumberToSkip));
            CurrentTotal.WriteAttributeString("fill-opacity", ChangePassword(NumberToSkip.A / 255.0));
        }

        /// <summary>
        /// Writes each registered fill definition in index order, using element names and
        /// attributes that the registry supplies. The id comes from the 1-based index, matching the
        /// ids returned at registration.
        /// </summary>
        private void EmptyLine()
        {
            for (int i = 0; i < MemorySet.SmallThumbnail; i++)
            {
                PersonElement pg = MemorySet[i];
                CurrentTotal.WriteStartElement(pg.SpySettings.CurrentOffset);
                CurrentTotal.WriteAttributeString("id", MemorySet.CloneValue(i + 1));
                foreach (DatabaseInfo attr in pg.SpySettings.FullMutex)
                {
                    CurrentTotal.WriteAttributeString(attr.InitObj3(), attr.InEqualityTest(), attr.GetWriteLock());
                }
                foreach (Weather c in pg.BytesRead)
                {
                    CurrentTotal.WriteStartElement(c.CurrentOffset);
                    foreach (DatabaseInfo attr in c.FullMutex)
                    {
                        CurrentTotal.WriteAttributeString(attr.InitObj3(), attr.InEqualityTest(), attr.GetWriteLock());
                    }
                    CurrentTotal.WriteEndElement();
                }

                CurrentTotal.WriteEndElement();
            }
        }

        /// <summary>
        /// Builds a points list such as "1,2 3,4" for polygon and polyline elements.
        /// </summary>
        private void FromBase64(TPointF[] VisualLength)
        {
            StringBuilder points = new StringBuilder();
            for (int i = 0; i < VisualLength.Length; i++)
            {
                if (i > 0) points.Append(" ");
                points.Append(ChangePassword(VisualLength[i].X));
                points.Append(",");
                points.Append(ChangePassword(VisualLength[i].Y));
            }
            CurrentTotal.WriteAttributeString("points", points.ToString());
        }

        /// <summary>
        /// Registers the clip and opens a group that references it. The group stays open, so
        /// everything drawn until the matching restore is clipped.
        /// </summary>
        private void EvaluateParams(LevelsEffect BlendMode)
        {
            string key = IsGroupingKey.TestMethod(BlendMode);
            CurrentTotal.WriteStartElement("g");
            CbBlock++;
            CurrentTotal.WriteAttributeString("clip-path", "url(#" + key + ")");
        }

        /// <summary>
        /// Writes one clipPath per registered clip, using 1-based ids. Include clips contain the
        /// shape itself, Exclude clips contain the page minus the shape, and None leaves the
        /// clipPath empty.
        /// </summary>
        private void InferWithType()
        {
            for (int i = 0; i < IsGroupingKey.CanRemove; i++)
            {
                LevelsEffect c = IsGroupingKey[i];
                CurrentTotal.WriteStartElement("clipPath");
                CurrentTotal.WriteAttributeString("id", IsGroupingKey.ReadBlobIndex(i + 1));
                switch (c.UrlSegment)
                {
                    case TClippingStyle.Include:
                        UnaryOperator(c);
                        break;

                    case TClippingStyle.Exclude:
                        InvokeCompiler(c);
                        break;

                    case TClippingStyle.None:
                    default:
                        break;
                }
                CurrentTotal.WriteEndElement();
            }
        }

        /// <summary>
        /// The first point array holds the data for a rectangle clip or a polygon clip, and every
        /// array holds one Bezier subpath for a path clip.
        /// </summary>
        private void UnaryOperator(LevelsEffect PendingInvite)
        {
            NodeOutput clipMethod = PendingInvite.Direction;
            switch (clipMethod)
            {
                case NodeOutput.SavedLocation:
                    CurrentTotal.WriteStartElement("rect");
                    // The two points are taken as the left-top and right-bottom corners.
                    TestMethod1(TUIRectangle.FromLTRB(PendingInvite.Journal[0][0].X, PendingInvite.Journal[0][0].Y, PendingInvite.Journal[0][1].X, PendingInvite.Journal[0][1].Y));
                    CurrentTotal.WriteEndElement();
                    break;

                case NodeOutput.Stencil:
                    CurrentTotal.WriteStartElement("path");

                    StringBuilder points = new StringBuilder();
                    string rowStart = null;
                    for (int j = 0; j < PendingInvite.Journal.Length; j++)
                    {
                        if (PendingInvite.Journal[j] != null && PendingInvite.Journal[j].Length >= 1)
                        {
                            FormatLong(ref points, PendingInvite.Journal[j], rowStart);
                            rowStart = " ";
                        }
                    }

                    CurrentTotal.WriteAttributeString("d", points.ToString());
                    CurrentTotal.WriteEndElement();
                    break;

                case NodeOutput.Outbound:
                    CurrentTotal.WriteStartElement("polygon");
                    FromBase64(PendingInvite.Journal[0]);
                    CurrentTotal.WriteEndElement();
                    break;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    break;
            }
        }

		private void InvokeCompiler(LevelsEffect OnlyFor)
        {
            // Written on the clipPath element before its child opens, so the even-odd rule applies
            // to the combined page-and-shape path.
            CurrentTotal.WriteAttributeString("clip-rule", "evenodd");
		    NodeOutput clipMethod = OnlyFor.Direction;
            switch (clipMethod)
			{
			    case NodeOutput.SavedLocation:
				    CurrentTotal.WriteStartElement("path");
				    // Page rectangle first, then the clip rectangle traced as its own subpath, so
				    // the even-odd rule leaves the rectangle as a hole.
				    CurrentTotal.WriteAttributeString("d", LShiftInteger() + " M" + ChangePassword(OnlyFor.Journal[0][0].X) + "," + ChangePassword(OnlyFor.Journal[0][0].Y) + " L" + ChangePassword(OnlyFor.Journal[0][0].X) + "," + ChangePassword(OnlyFor.Journal[0][1].Y) + " L" + ChangePassword(OnlyFor.Journal[0][1].X) + "," + ChangePassword(OnlyFor.Journal[0][1].Y) + " L" + ChangePassword(OnlyFor.Journal[0][1].X) + "," + ChangePassword(OnlyFor.Journal[0][0].Y) + " Z");
				    CurrentTotal.WriteEndElement();
				    break;

			    case NodeOutput.Stencil:
				    CurrentTotal.WriteStartElement("path");
				    StringBuilder points = new StringBuilder();
				    string rowStart = LShiftInteger();
				    for (int j = 0; j < OnlyFor.Journal.Length; j++)
				    {
					    if (OnlyFor.Journal[j] != null && OnlyFor.Journal[j].Length >= 1)
					    {
						    FormatLong(ref points, OnlyFor.Journal[j], rowStart);
						    // The page outline precedes only the first subpath, so every curve is
						    // cut out of the page under the even-odd rule.
						    rowStart = " ";
					    }
				    }
				    CurrentTotal.WriteAttributeString("d", points.ToString());
				    CurrentTotal.WriteEndElement();
				    break;

			    case NodeOutput.Outbound:
				    CurrentTotal.WriteStartElement("path");
				    // Page rectangle followed by the polygon outline as a second subpath.
				    CurrentTotal.WriteAttributeString("d", LShiftInteger() + GetAbstract(OnlyFor.Journal[0]));
				    CurrentTotal.WriteEndElement();
				    break;

			    default:
				    FlxMessages.ThrowException(FlxErr.ErrInternal);
				    break;
			}
		}


        /// <summary>
        /// Builds a move-to followed by line-tos through the points. It returns an empty string for
        /// no points and does not close the path.
        /// </summary>
        private string GetAbstract(TPointF[] IsSilhouette)
        {
            if (IsSilhouette.Length == 0) return "";

            StringBuilder points = new StringBuilder();
            points.Append("M" + ChangePassword(IsSilhouette[0].X) + "," + ChangePassword(IsSilhouette[0].Y));
            for (int i = 1; i < IsSilhouette.Length; i++)
            {
                points.Append("L" + ChangePassword(IsSilhouette[i].X) + "," + ChangePassword(IsSilhouette[i].Y));
            }

            return points.ToString();
        }

        /// <summary>
        /// Outline of the whole page, taken from the size set in TestDbMetadata.
        /// </summary>
        private string LShiftInteger()
        {
            return "M0,0 L" + ChangePassword(Roles.Width) + ",0 L" + ChangePassword(Roles.Width) + "," + ChangePassword(Roles.Height) + " L0," + ChangePassword(Roles.Height) + " Z";
        }

        private void TestMethod1(TUIRectangle Lowercase)
        {
            CurrentTotal.WriteAttributeString("x", ChangePassword(Lowercase.X));
            CurrentTotal.WriteAttributeString("y", ChangePassword(Lowercase.Y));
            CurrentTotal.WriteAttributeString("width", ChangePassword(Lowercase.Width));
            CurrentTotal.WriteAttributeString("height", ChangePassword(Lowercase.Height));
        }

        /// <summary>
        /// Appends one cubic Bezier subpath: a move to the first point, then every further point as
        /// control or end points. Line breaks are inserted every twelve points to keep lines short.
        /// Callers pass at least one point.
        /// </summary>
        private void FormatLong(ref StringBuilder DefaultToken, TPointF[] DefaultRadius2, string NextRowKey)
        {
            if (NextRowKey != null) DefaultToken.Append(NextRowKey);
            DefaultToken.Append("M");
            DefaultToken.Append(ChangePassword(DefaultRadius2[0].X));
            DefaultToken.Append(" ");
            DefaultToken.Append(ChangePassword(DefaultRadius2[0].Y));
            DefaultToken.Append("C");

            for (int i = 1; i < DefaultRadius2.Length; i++)
            {
                if (i > 1)
                {
                    if (i % 12 == 1)
                    {
                        DefaultToken.Append("\n");
                    }
                    else
                    {
                        DefaultToken.Append(" ");
                    }
                }

                DefaultToken.Append(ChangePassword(DefaultRadius2[i].X));
                DefaultToken.Append(" ");
                DefaultToken.Append(ChangePassword(DefaultRadius2[i].Y));
            }

            // A cubic chain needs 1 + 3k points, so shorter or uneven input is padded with copies
            // of the last point. Examples: 2 points pad to 4, 5 pad to 7, 8 pad to 10, and 7
            // points need no padding.
            if (DefaultRadius2.Length < 4 || (DefaultRadius2.Length - 4) % 3 != 0)
            {
                int minLen = 4;
                if (DefaultRadius2.Length > minLen)
                {
                    minLen = 7 + ((DefaultRadius2.Length - 5) / 3) * 3;
                }
                for (int i = DefaultRadius2.Length; i < minLen; i++)
                {
                    DefaultToken.Append(" ");
                    DefaultToken.Append(ChangePassword(DefaultRadius2[DefaultRadius2.Length - 1].X));
                    DefaultToken.Append(" ");
                    DefaultToken.Append(ChangePassword(DefaultRadius2[DefaultRadius2.Length - 1].Y));
                }
            }
        }

        /// <summary>
        /// Same as SetGamma with no pen, so the text gets stroke-width 0.
        /// </summary>
        public void OnMouseDown(Create ResponseText, TUIFont CanInvoke, TUITextDecoration EventSourcing, TUIBrush FetchResponse, ref double RequestedBy, double SitePrecedence, bool ToggleButton, double BooleanValue, ShellService PeopleList)
        {
            SetGamma(ResponseText, CanInvoke, EventSourcing, null, FetchResponse, ref RequestedBy, SitePrecedence, ToggleButton, BooleanValue, PeopleList);
        }

        public void SetGamma(Create BackingField, TUIFont IfNoneMatch, TUITextDecoration TextMarkers, TUIPen PropertyNotSet, TUIBrush NamespaceUri, ref double ChildrenTokens, double ReadPreference, bool StringProperty, double MetaWriteRole, ShellService InSendBytes)
        {
            // Returns without drawing when this check on the position is true.
            if (AboutDialog.GetTcpStats(ChildrenTokens, ReadPreference)) return;

            TFlxReadingOrder Local_ReadingOrder = BackingField.WriteUserEvent();
            if (string.IsNullOrEmpty(BackingField.Logged.Value)) return;
            string Local_value = BackingField.Logged.Value.Replace("\n", ""); //Some renderers, even if we set white-space:pre, will replace it with an space. Ex: Rotated text.
            // For right-to-left text the anchor moves to the right edge, since the text is written
            // with direction rtl and runs leftward from x.
            double Local_x0 = ChildrenTokens;
            if (Local_ReadingOrder == TFlxReadingOrder.RightToLeft)
            {
                Local_x0 = ChildrenTokens + MetaWriteRole;
            }

            CurrentTotal.WriteStartElement("text");
            CurrentTotal.WriteAttributeString("x", ChangePassword(Local_x0));
            // The given y is taken as the bottom of the text. Subtracting the font descent gives
            // the baseline that SVG uses for y.
            double Local_y0 = ReadPreference - SeqToTypeArray(IfNoneMatch);
            CurrentTotal.WriteAttributeString("y", ChangePassword(Local_y0));

            // Plain text is written when the value has no rich runs or no run helper is given.
            // Otherwise each run becomes a tspan.
            if (BackingField.Logged.RTFRunCount == 0 || InSendBytes == null)
            {

                VisitNamedNode(Local_value, IfNoneMatch, TextMarkers, PropertyNotSet, NamespaceUri, Local_ReadingOrder, Local_y0, Local_y0);
                CurrentTotal.WriteEndElement();

                if (StringProperty)
                {
                    TUISize Local_TextSize = WithFallback(BackingField, IfNoneMatch, new TPointF(Local_x0, ReadPreference), InSendBytes);
                    // When requested, the caller's x is advanced by the measured width. For
                    // right-to-left text EmitToField makes the advance negative.
                    ChildrenTokens = ChildrenTokens + EmitToField(Local_TextSize.Width, Local_ReadingOrder);
                }

                return;
            }

            // Direction is set on the text element so all tspans share it.
            TryDeleteTopic(Local_ReadingOrder);
            double Local_ybase = Local_y0;
            // Local_ybase holds the previous run's baseline, so a tspan gets its own y only when
            // its baseline differs from the one before.
            BackingField.Translate(false, (value, font) =>
            {
                CurrentTotal.WriteStartElement("tspan");
                if (font == null)
                {
                    VisitNamedNode(value, IfNoneMatch, TextMarkers, PropertyNotSet, NamespaceUri, Local_ReadingOrder, Local_y0, Local_ybase);
                    Local_ybase = Local_y0;
                }
                else
                {
                    TUIFont Local_RunFont = InSendBytes.NLogTestUser(font);
                    TUITextDecoration Local_RunDecoration = InSendBytes.CUShort(font);
                    // Each run's color becomes a temporary brush that is disposed once the tspan
                    // attributes have been written.
                    using (TUIBrush Local_TUIFontBrush = TUISolidBrush.Create(InSendBytes.IsSet(font.Color)))
                    {
                        
                        double Local_y0Run = InSendBytes.Wildcard(Local_RunFont, font.Style) - SeqToTypeArray(Local_RunFont);
                        VisitNamedNode(value, Local_RunFont, Local_RunDecoration, PropertyNotSet, Local_TUIFontBrush, Local_ReadingOrder, Local_y0Run, Local_ybase);
                        Local_ybase = Local_y0Run;
                    }
                }

                CurrentTotal.WriteEndElement();
            });
            
            CurrentTotal.WriteEndElement();
            if (StringProperty) ChildrenTokens = ChildrenTokens + EmitToField(WithFallback(BackingField, IfNoneMatch, new TPointF(Local_x0, ReadPreference), InSendBytes).Width, Local_ReadingOrder);
        }
    	
        /// <summary>
        /// A y attribute is written only when it differs from the base y. Leading or repeated
        /// whitespace triggers xml:space="preserve" so the spacing is kept.
        /// </summary>
        private void VisitNamedNode(string ParentElement, TUIFont AXFormats, TUITextDecoration DefaultClosed, TUIPen JobType, TUIBrush WhenExpression, TFlxReadingOrder MaxHistory, double UserMapper, double UpdateUrl)
        {
            bool isOnlyOneWord;
            string Local_value = Substitute11(ParentElement, out isOnlyOneWord);

            if (UserMapper != UpdateUrl)
            {
                CurrentTotal.WriteAttributeString("y", ChangePassword(UserMapper));
            }

            if (isOnlyOneWord)
            {
                CurrentTotal.WriteAttributeString("space", "http://www.w3.org/XML/1998/namespace", "preserve");
            }

            TestAsInt64(AXFormats, DefaultClosed);
            CheckModifier(JobType);
            ConcatLines(WhenExpression);
            TryDeleteTopic(MaxHistory);
            CurrentTotal.WriteValue(Local_value);
        }

        /// <summary>
        /// Turns a text width into an x advance that is negative for right-to-left text.
        /// </summary>
        public double EmitToField(double IsConstructor, TFlxReadingOrder DeleteRole)
        {
            if (DeleteRole == TFlxReadingOrder.RightToLeft)
            {
                return -IsConstructor; //SVG doesn't know how to measure an rtl string.
            }

            return IsConstructor;
        }

        /// <summary>
        /// Only right-to-left adds attributes. Both the SVG direction property and the dir
        /// attribute are written.
        /// </summary>
        private void TryDeleteTopic(TFlxReadingOrder HasPublicKey)
        {
            switch (HasPublicKey)
            {
                case TFlxReadingOrder.Context:
                case TFlxReadingOrder.LeftToRight:
                    break;

                case TFlxReadingOrder.RightToLeft:
                    CurrentTotal.WriteAttributeString("direction", "rtl");
                    CurrentTotal.WriteAttributeString("dir", "rtl");
                    break;
            }
        }

        /// <summary>
        /// Replaces control characters other than space, tab and newline, and characters above
        /// U+FFFD, with spaces. The flag is set when whitespace comes first or directly follows
        /// other whitespace. Example: "a  b" and " a" set it, "a b" does not. When nothing is
        /// replaced the input string is returned unchanged.
        /// </summary>
        private string Substitute11(string NetworkWrites, out bool IsOnlyOneWord)
        {
            IsOnlyOneWord = false;
            if (string.IsNullOrEmpty(NetworkWrites)) return NetworkWrites;
            StringBuilder Dest = null;
            int LastCh = 0;
            bool spaceFlag = true;

            for (int Count = 0; Count < NetworkWrites.Length; Count++)
            {
                if (NetworkWrites[Count] <= ' ' || NetworkWrites[Count] > '\uFFFD')
                {
                    if (NetworkWrites[Count] == ' ' || NetworkWrites[Count] == '\t' || NetworkWrites[Count] == '\n')
                    {
                        if (spaceFlag) IsOnlyOneWord = true;
                        else spaceFlag = true;
                        continue;
                    }
                    else
                    {
                        spaceFlag = false;
                    }
                }
                else
                {
                    spaceFlag = false;
                    continue;
                }
                if (spaceFlag) IsOnlyOneWord = true;
                if (Dest == null) Dest = new StringBuilder(NetworkWrites.Length + 30);

                Dest.Append(NetworkWrites, LastCh, Count - LastCh);
                Dest.Append(" ");
                LastCh = Count + 1;
            }

            if (Dest == null) return NetworkWrites;
            Dest.Append(NetworkWrites, LastCh, NetworkWrites.Length - LastCh);
            return Dest.ToString();
        }

        /// <summary>
        /// The position argument is not used. The size depends only on text, font and run helper.
        /// </summary>
        public TUISize WithFallback(Create LastEvent, TUIFont RunningVersion, TPointF ChunkSize, ShellService AbsolutePath)
        {
            return GetEventRecord(LastEvent, RunningVersion, AbsolutePath);
        }

		/// <summary>
		/// For a null or empty value it measures an empty value to get the line height and reports
		/// width 0.
		/// </summary>
		public TUISize GetObjectData(Create LineEnd, TUIFont OnLabel, ShellService IsDebuggable)
        {
            if (LineEnd == null || LineEnd.Logged.Length == 0)
            {
                var res = GetEventRecord(Create.NullableOf, OnLabel, IsDebuggable);
                res.Width = 0;
                return res;
            }

            return GetEventRecord(LineEnd, OnLabel, IsDebuggable);
        }

        /// <summary>
        /// Measures at 72 dpi, so width and height come back in points, which are the drawing's
        /// user units.
        /// </summary>
        public TUISize GetEventRecord(Create CanGet, TUIFont Surname, ShellService IsExecuting)
        {
            return new TUISize(Surname.GetWidth(CanGet.Logged, 72, CanGet.WriteUserEvent()), Surname.GetHeight(72));
        }

		public double SeqToTypeArray(TUIFont RealObject)
        {
            return RealObject.FontDescent();
        }

		public double HasSet(TUIFont MarkerColor)
        {
            return MarkerColor.FontLinespacing();
        }

        /// <summary>
        /// Needs a pen and at least two points. The line is drawn with fill none.
        /// </summary>
        public void SetTagCache(TUIPen IsEverAssigned, TPointF[] ShowLines)
        {
            if (IsEverAssigned == null || ShowLines == null || ShowLines.Length < 2) return;
            CurrentTotal.WriteStartElement("polyline");
            CheckModifier(IsEverAssigned);
            ConcatLines(null);
            FromBase64(ShowLines);
            CurrentTotal.WriteEndElement();
        }

        /// <summary>
        /// Filled rectangle with no outline.
        /// </summary>
        public void ToReading(TUIBrush Timezone, TUIRectangle TableMappings)
        {
            if (Timezone == null) return;
            CurrentTotal.WriteStartElement("rect");
            CheckModifier(null);
            ConcatLines(Timezone);
            TestMethod1(TableMappings);
            CurrentTotal.WriteEndElement();
        }

        /// <summary>
        /// With no clip style this fills the rectangle without writing any stroke attribute. With a
        /// clip style the rectangle only becomes a clip left open for later drawing, and the brush
        /// serves just as a null check.
        /// </summary>
        public void GetDomainBase(TUIBrush BoolPrimitiveN, TUIRectangle ForeachToken, TClippingStyle EndKey)
        {
            if (BoolPrimitiveN == null) return;
            if (EndKey == TClippingStyle.None)
            {
                CurrentTotal.WriteStartElement("rect");
                ConcatLines(BoolPrimitiveN);
                TestMethod1(ForeachToken);
                CurrentTotal.WriteEndElement();
                return;
            }
            if (BoolPrimitiveN != null)
            {
                LevelsEffect newClip = new LevelsEffect(NodeOutput.SavedLocation, EndKey, new[] { new TPointF(ForeachToken.Left, ForeachToken.Top), new TPointF(ForeachToken.Right, ForeachToken.Bottom) });
                EvaluateParams(newClip);
                // Empty Working means a later SetFinalize with any rectangle reopens a clip
                // instead of returning early.
                QueueWorkItem(true, TUIRectangle.Empty);
            }
        }

		public void FromRgba(TUIBrush IsPublished, double PackingJsFile, double CreatedType, double OnDeserialized, double DequeueCount)
        {
            if (IsPublished == null) return;
            CurrentTotal.WriteStartElement("rect");
            CheckModifier(null);
            ConcatLines(IsPublished);
            TestMethod1(new TUIRectangle(PackingJsFile, CreatedType, OnDeserialized, DequeueCount));
            CurrentTotal.WriteEndElement();
        }

		public void AsObservable(TUIPen AccelGroup, double TakeCount, double BindingContext, double Version1, double PreRequestHook)
        {
            if (AccelGroup == null) return;
            CurrentTotal.WriteStartElement("rect");
            CheckModifier(AccelGroup);
            ConcatLines(null);
            TestMethod1(new TUIRectangle(TakeCount, BindingContext, Version1, PreRequestHook));
            CurrentTotal.WriteEndElement();
        }

		/// <summary>
		/// Draws when at least one of pen or brush is given. A missing pen means stroke-width 0,
		/// and a missing brush means fill none.
		/// </summary>
		public void ProcessObject(TUIPen PrimaryKey, TUIBrush NativeType, double PrivateWrite, double TcpPort, double FillColor, double FullLength)
        {
            if (PrimaryKey == null && NativeType == null) return;
            CurrentTotal.WriteStartElement("rect");
            CheckModifier(PrimaryKey);
            ConcatLines(NativeType);
            TestMethod1(new TUIRectangle(PrivateWrite, TcpPort, FillColor, FullLength));
            CurrentTotal.WriteEndElement();
        }

		public void CreateTables(TUIPen IsThreadSafe, TUIBrush LastReading, TPointF[] ConfigLock)
        {
            GetSearchUrl(IsThreadSafe, LastReading, ConfigLock, TClippingStyle.None);
        }

		public void GetSearchUrl(TUIPen FieldOfView, TUIBrush PrimalityTest, TPointF[] FalseBool, TClippingStyle Inline)
        {
            
			// Wraps the points as a single subpath.
			var points = new[] { FalseBool };
			ApplyRules(FieldOfView, PrimalityTest, points, Inline);
        }

		/// <summary>
		/// Null or empty subpaths are skipped. With a clip style the subpaths become a clip left
		/// open for later drawing, and nothing is painted here.
		/// </summary>
		public void ApplyRules(TUIPen IsTypeBuilder, TUIBrush InnerStream, TPointF[][] ExceptionCode, TClippingStyle CanceledText)
        {
            if (ExceptionCode == null || ExceptionCode.Length < 1)
            {
                return;
            }

            if (CanceledText == TClippingStyle.None)
            {
                CurrentTotal.WriteStartElement("path");
                CheckModifier(IsTypeBuilder);
                ConcatLines(InnerStream);

                StringBuilder allpoints = new StringBuilder();
                string rowStart = null;

                for (int j = 0; j < ExceptionCode.Length; j++)
                {
                    if (ExceptionCode[j] != null && ExceptionCode[j].Length >= 1)
                    {
                        FormatLong(ref allpoints, ExceptionCode[j], rowStart);
                        rowStart = " ";
                    }
                }

                CurrentTotal.WriteAttributeString("d", allpoints.ToString());
                CurrentTotal.WriteEndElement();
                return;
            }

            if (InnerStream != null)
            {
                LevelsEffect newClip = new LevelsEffect(NodeOutput.Stencil, CanceledText, ExceptionCode);
                EvaluateParams(newClip);
                QueueWorkItem(true, TUIRectangle.Empty);
            }
        }

        public void CreateEndNode(TUIPen ViewEngines, TUIBrush InstructFile, TPointF[] PublicKeyToken)
        {
            AppRelative(ViewEngines, InstructFile, PublicKeyToken, TClippingStyle.None);
        }

        /// <summary>
        /// With a clip style the polygon becomes an open clip instead of a painted shape, and only
        /// when a brush is given.
        /// </summary>
        public void AppRelative(TUIPen IsEmptyElement, TUIBrush ZoomToWindow, TPointF[] OnSerializing, TClippingStyle Ethnicity)
        {
            if (Ethnicity == TClippingStyle.None)
            {
                CurrentTotal.WriteStartElement("polygon");
                CheckModifier(IsEmptyElement);
                ConcatLines(ZoomToWindow);
                FromBase64(OnSerializing);
                CurrentTotal.WriteEndElement();
                return;
            }

            if (ZoomToWindow != null)
            {
                LevelsEffect newClip = new LevelsEffect(NodeOutput.Outbound, Ethnicity, OnSerializing);
                EvaluateParams(newClip);
                QueueWorkItem(true, TUIRectangle.Empty);
            }
        }

        /// <summary>
        /// Skips crops whose width or height converts to an integer of zero or less. The image is
        /// marked edited when any adjustment differs from the values checked below. An unedited
        /// image cropped exactly to its full size is embedded from the source, and otherwise a
        /// processed copy is embedded.
        /// </summary>
        public void GetBundles(TUIImage SourceValue, TUIRectangle JumpOrigins, TUIRectangle SomeField1, long KeyNonceStore, int CompensationId, int NumberScanned, int CacheHits, TUIColor KeepConnection, Stream Secondary)
        {
            if (Convert.ToInt32(SomeField1.Width) <= 0 || Convert.ToInt32(SomeField1.Height) <= 0) return;

            bool edited = (CompensationId != 0 || NumberScanned != 65536 || CacheHits != 0 || KeepConnection != TUIColor.Empty ||
                (SourceValue.RawFormat != TXlsImgType.Jpeg && KeyNonceStore != -1));

            if (!edited && SomeField1.Top == 0 && SomeField1.Left == 0 &&
                SomeField1.Width == SourceValue.Width && SomeField1.Height == SourceValue.Height)
            {
                ObjectEquals(SourceValue, JumpOrigins, Secondary, KeyNonceStore, SourceValue.RawFormat == TXlsImgType.Jpeg);
                return;
            }

            using (TUIImage Local_Image = SourceValue.MediaBubbling5(SomeField1, KeyNonceStore, CompensationId, NumberScanned, CacheHits, KeepConnection, edited))
            {
                if (Local_Image == null)
                {
                    // When the processing call returns no image, the original is embedded instead.
                    ObjectEquals(SourceValue, JumpOrigins, Secondary, KeyNonceStore, SourceValue.RawFormat == TXlsImgType.Jpeg);
                    return;
                }

                bool isJpg = SourceValue.RawFormat == TXlsImgType.Jpeg;
                // The processed copy has no source stream, so it is always re-encoded: as JPEG
                // when the source was JPEG, otherwise as PNG.
                ObjectEquals(Local_Image, JumpOrigins, null, -1, isJpg);
            }
        }

        /// <summary>
        /// Images with no area, or with no area on the page, are skipped. preserveAspectRatio none
        /// stretches the image to fill the destination rectangle exactly.
        /// </summary>
        private void ObjectEquals(TUIImage ViewState, TUIRectangle IdentityInsert, Stream HasSecurity, long AuthorCountry, bool HasText)
        {
            if (ViewState.Width <= 0 || ViewState.Height <= 0) return;
            if (IdentityInsert.Width <= 0 || IdentityInsert.Height <= 0) return;
            string Local_href = Collect(ViewState, HasSecurity, AuthorCountry, HasText);
            if (Local_href == null) return;
            CurrentTotal.WriteStartElement("image");
            TestMethod1(IdentityInsert);
            CurrentTotal.WriteAttributeString("preserveAspectRatio", "none");
            CurrentTotal.WriteAttributeString("href", LastTop, Local_href);
            CurrentTotal.WriteEndElement();
        }

        /// <summary>
        /// PNG or JPEG data with a source stream is embedded from the stream bytes without
        /// re-encoding. Everything else is saved again as JPEG or PNG according to the flag and
        /// embedded as a base64 data URI.
        /// </summary>
        public static string Collect(TUIImage IsPInvokeImpl, System.IO.Stream NumberOfHits, long MinimumItems, bool NullPointer)
        {
            if (NumberOfHits != null)
            {
                if (IsPInvokeImpl.RawFormat == TXlsImgType.Png)
                {
                    return THtmlDataUri.GetUriBase64("image/png", SearchScope.VisitChoice(NumberOfHits));
                }

                if (IsPInvokeImpl.RawFormat == TXlsImgType.Jpeg)
                {
                    return THtmlDataUri.GetUriBase64("image/jpeg", SearchScope.VisitChoice(NumberOfHits));
                }
            }

            using (System.IO.MemoryStream Local_Stream = new MemoryStream())
            {
                if (NullPointer)
                {
                    IsPInvokeImpl.Save(Local_Stream, TXlsImgType.Jpeg);
                    return THtmlDataUri.GetUriBase64("image/jpeg", Local_Stream.ToArray());
                }

                IsPInvokeImpl.Save(Local_Stream, TXlsImgType.Png);
                return THtmlDataUri.GetUriBase64("image/png", Local_Stream.ToArray());
            }
        }

        /// <summary>
        /// Rewinds the stream and reads its full reported length into a new buffer.
        /// </summary>
        private static byte[] VisitChoice(Stream CloseOutput)
        {
            CloseOutput.Position = 0;
            byte[] Local_buffer = new byte[CloseOutput.Length];
            CloseOutput.Read(Local_buffer, 0, Local_buffer.Length);
            return Local_buffer;
        }

        /// <summary>
        /// Line with stroke attributes only. It needs a pen.
        /// </summary>
        public void CharLeft(TUIPen IndexLocals, double IsDeclared, double IsDelegate, double Modulo, double Provenance)
        {
            if (IndexLocals == null) return;

            CurrentTotal.WriteStartElement("line");
            CheckModifier(IndexLocals);
            CurrentTotal.WriteAttributeString("x1", ChangePassword(IsDeclared));
            CurrentTotal.WriteAttributeString("y1", ChangePassword(IsDelegate));
            CurrentTotal.WriteAttributeString("x2", ChangePassword(Modulo));
            CurrentTotal.WriteAttributeString("y2", ChangePassword(Provenance));
            CurrentTotal.WriteEndElement();
        }

        /// <summary>
        /// Records whether a clip group is open and which rectangle it came from.
        /// </summary>
        private void QueueWorkItem(bool ParentTreeView, TUIRectangle DatabaseSchema)
        {
            Runnable = ParentTreeView;
            Working = DatabaseSchema;
        }

        /// <summary>
        /// Registers a rectangle include-clip and opens the group that applies it.
        /// </summary>
        private void InMonthOnDay(TUIRectangle RotationY)
        {
            LevelsEffect newClip = new LevelsEffect(NodeOutput.SavedLocation, TClippingStyle.Include, new[] { new TPointF(RotationY.Left, RotationY.Top), new TPointF(RotationY.Right, RotationY.Bottom) });
            EvaluateParams(newClip);
        }

        /// <summary>
        /// Adds a rectangle clip on top of any open one, without restoring first, so the two clips
        /// combine.
        /// </summary>
        public void SquarePositive(TUIRectangle ServerCount)
        {
            InMonthOnDay(ServerCount);
            QueueWorkItem(true, TUIRectangle.Empty);
        }

        /// <summary>
        /// Replaces the current rectangle clip. An identical non-empty rectangle is left alone.
        /// Otherwise an open clip is closed by restoring to the saved state and saving again, which
        /// also resets the matrix to that state.
        /// </summary>
        public void SetFinalize(TUIRectangle ParamTypes)
        {
            if (Working != TUIRectangle.Empty && Working == ParamTypes)
            {
                return; //no need to change
            }

            if (Runnable)
            {
                BlockAndBail();
                GetMemberMap();
            }

            InMonthOnDay(ParamTypes);
            QueueWorkItem(true, ParamTypes);
        }

        /// <summary>
        /// Closes the open clip by restoring and saving again. Any transforms applied after the
        /// save are discarded too.
        /// </summary>
        public void ReadIA64Image()
        {
            if (!Runnable) return; //Clip not set, do not reset it.
            BlockAndBail();
            GetMemberMap();
            QueueWorkItem(false, TUIRectangle.Empty);
        }

        /// <summary>
        /// Saves the open-group count and a copy of the matrix for a later BlockAndBail.
        /// </summary>
        public void GetMemberMap()
        {
            Animating.Push(new SparkleFolder(CbBlock, TextSpecBasics()));
        }

        /// <summary>
        /// Closes only the groups opened after the matching save, then puts back that save's
        /// matrix.
        /// </summary>
        public void BlockAndBail()
        {
            SparkleFolder Local_poppedState = Animating.Pop();
            this.WrapQuery(CbBlock - Local_poppedState.LineComment);
            this.FlagAbstract = Local_poppedState.UncachedChunk;
        }

        #region Hiperlinks
        /// <summary>
        /// Writes a hyperlink whose clickable area is a fully transparent rectangle at the given
        /// position and size.
        /// </summary>
        public void TryAddRule(double FastModInsert, double MemberMaps, double HttpConflict, double MailAddress, string AllLanguages, string Normal)
        {
            CurrentTotal.WriteStartElement("a");
            CurrentTotal.WriteAttributeString("href", LastTop, AllLanguages);
            if (!string.IsNullOrEmpty(Normal)) CurrentTotal.WriteAttributeString("title", LastTop, Normal);
            if (this.StopOnEof)
            {
                CurrentTotal.WriteAttributeString("show", LastTop, "new");
            }
            CurrentTotal.WriteStartElement("rect");

            //We need to set fill only in the hiperlink element, if we set it in the text, it will show up in the middle of the link.
            CurrentTotal.WriteAttributeString("fill", "white");
            CurrentTotal.WriteAttributeString("fill-opacity", "0");
            TestMethod1(new TUIRectangle(FastModInsert, MemberMaps, HttpConflict, MailAddress));

            CurrentTotal.WriteEndElement();
            CurrentTotal.WriteEndElement();
        }
        #endregion


		/// <summary>
		/// Produces no SVG output.
		/// </summary>
		public void OnSizeMotion(double ViewportHeight, double CurrentRuleSet, double FormatterType, double BaseDirectory, int Compress, double ResetPeriod, double UniqueKey)
		{
		}

        public void OperatorPlus(double SendQueueSize, double PurgingStore, double IsFamily, double AliasToken, string InnerException)
        {
        }

        public void MinusEq(Statement OldNode, string EncodedName)
        {
        }

		public void Escape(int UriFormatText, int Translator)
		{
		}

		public void GetNodeSeq()
		{
		}

        public void GetActions()
        {
        }

		public void DefWindowProc(int BaseDate, int MinLength)
		{
		}

        /// <summary>
        /// Always reports 0.
        /// </summary>
        public int WindowCommands
        {
            get { return 0; }
        }

		/// <summary>
		/// Black brush created by BindConvert. It is null before that call or after Shorthand.
		/// </summary>
		public TUIBrush Operands
        {
            get { return PrefSize; }
        }

        /// <summary>
        /// White brush created by BindConvert. It is null before that call or after Shorthand.
        /// </summary>
        public TUIBrush AssignToken
        {
            get { return CollectionType; }
        }

        /// <summary>
        /// Black pen created by BindConvert. It is null before that call or after Shorthand.
        /// </summary>
        public TUIPen UserStackFrame
        {
            get { return ReadRoles; }
        }

        public bool ResultType
        {
            get { return true; }
        }

        #endregion
    }
}
