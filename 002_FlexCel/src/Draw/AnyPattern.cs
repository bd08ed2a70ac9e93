/*
 * Wraps one GDI+ Graphics object as a drawing surface for FlexCel core types. Text, rectangles,
 * lines, polygons, Bezier shapes, images and clip regions become System.Drawing calls on the
 * Graphics passed to the constructor. The first Process32First call creates the shared brushes,
 * pen and two string formats, and GetMethodProps frees them when the count returns to zero. As a
 * result, the formats handed to text calls exist only while a Process32First call is open. The
 * transform helpers read the Graphics matrix and assign it back, and ParseType/OnClickDock keep a
 * stack of saved states that must be popped in reverse order.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

#region Uses



#endregion

namespace FlexCel.Draw
{
	internal class AnyPattern: FlexCel.Core.StopHost
	{
		#region privates
		/// <summary>
		/// The target surface; every drawing, measuring, transform and clip call in this class goes
		/// to it.
		/// </summary>
		private Graphics Reference;
		/// <summary>
		/// Format used for every reading order except right-to-left; built in Process32First and
		/// null before it or after the last GetMethodProps.
		/// </summary>
		private StringFormat NoMutex;
		/// <summary>
		/// Copy of NoMutex with the right-to-left direction flag added; AddMessageImpl returns it
		/// only for RightToLeft text.
		/// </summary>
		private StringFormat Messages;
		/// <summary>
		/// Saved Graphics states; ParseType pushes and OnClickDock pops, so calls must nest like
		/// brackets.
		/// </summary>
		private System.Collections.Generic.Stack<GraphicsState> OneToOne;

		/// <summary>
		/// Black brush, white brush and black pen handed out by the properties at the end of the
		/// class; they share the lifetime of the string formats.
		/// </summary>
		private FlexCel.Core.TUIBrush Managed; 
		private FlexCel.Core.TUIBrush AllVersions;
		private FlexCel.Core.TUIPen EmptyObject;
		/// <summary>
		/// Nesting count for Process32First; the shared resources exist only while it is above
		/// zero.
		/// </summary>
		private int Script;
		#endregion
		
		#region keys
		internal AnyPattern(Graphics WorkerThreads)
		{
			Reference = WorkerThreads;
			OneToOne = new System.Collections.Generic.Stack<GraphicsState>();
		}

		

		/// <summary>
		/// Context, LeftToRight and any unlisted value all map to NoMutex, so only explicit
		/// RightToLeft text gets the right-to-left flag. Returns null when Process32First has not
		/// run.
		/// </summary>
		private StringFormat AddMessageImpl(FlexCel.Core.TFlxReadingOrder RequestGender)
		{
			switch (RequestGender)
			{
				case FlexCel.Core.TFlxReadingOrder.Context:
					return NoMutex;

				case FlexCel.Core.TFlxReadingOrder.LeftToRight:
					return NoMutex;

				case FlexCel.Core.TFlxReadingOrder.RightToLeft:
					return Messages;

				default:
					return NoMutex;
			}
		}

		/// <summary>
		/// Reference-counted setup: only the call that raises the count from 0 to 1 creates the
		/// resources, and later calls just increment. Each call needs one matching GetMethodProps.
		/// </summary>
		public void Process32First()
		{
			Script++;
			if (Script > 1) return;

			Managed = FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.Black);
			AllVersions = FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.White);
			EmptyObject = FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black);
			// Formats are cloned from the typographic base and then edited, so the base instance
			// is never changed and is disposed at the end of the using block.
			using (StringFormat sf = StringFormat.GenericTypographic)
			{
				NoMutex = (StringFormat)sf.Clone();
				try
				{
					NoMutex.Alignment = StringAlignment.Near;
					NoMutex.Trimming = StringTrimming.None;
					NoMutex.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
					NoMutex.FormatFlags &= ~StringFormatFlags.NoWrap;
					NoMutex.LineAlignment = StringAlignment.Far;
				}
				catch
				{
					// If a setting fails, the half-configured clone is disposed and the field
					// cleared before rethrowing, so GetMethodProps will not dispose it again.
					NoMutex.Dispose();
					NoMutex = null;
					throw;
				}
				
				// Cloned after NoMutex is fully configured, so right-to-left text shares every
				// left-to-right setting plus the direction flag.
				Messages = (StringFormat)NoMutex.Clone();
				try
				{
					Messages.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
				}
				catch
				{
					Messages.Dispose();
					Messages = null;
					throw;
				}
			}
		}

		/// <summary>
		/// Only the call that brings the count back to 0 disposes anything; after three
		/// Process32First calls, the first two GetMethodProps calls return at once. Each field is
		/// nulled after disposal, so the properties and AddMessageImpl return null afterwards.
		/// </summary>
		public void GetMethodProps()
		{
			Script--;
			if (Script > 0) return;

			if (Managed != null) Managed.Dispose(); Managed = null;
			if (AllVersions != null) AllVersions.Dispose(); AllVersions = null;
			if (EmptyObject != null) EmptyObject.Dispose(); EmptyObject = null;

			if (NoMutex != null) NoMutex.Dispose(); NoMutex = null;
			if (Messages != null) Messages.Dispose(); Messages = null;
		}

		#endregion

		#region Graphic Main

		/// <summary>
		/// Bounds of the current clip region on the surface.
		/// </summary>
		public FlexCel.Core.TUIRectangle TagSet
		{
			get
			{
				return Reference.ClipBounds;
			}
		}

		/// <summary>
		/// Rotates later drawing by UncheckedToken degrees around (RotateCCW, RatingsCount). The
		/// angle is negated because positive GDI+ angles turn clockwise on a y-down surface, so a
		/// positive input turns counter-clockwise. Nothing changes when
		/// MonoSymbolFile.CreateFromName reports true for the pivot.
		/// </summary>
		public void HandleProvider(double RotateCCW, double RatingsCount, double UncheckedToken)
		{
			if (FlexCel.Core.MonoSymbolFile.CreateFromName(RotateCCW, RatingsCount)) return;

			// Graphics.Transform returns a copy, so the edited matrix must be assigned back.
			// Prepend applies the rotation in local coordinates before the existing transform.
			using (Matrix m = Reference.Transform) 
			{
				m.RotateAt((float)(-UncheckedToken), new PointF((float)RotateCCW, (float)RatingsCount), MatrixOrder.Prepend);
				Reference.Transform = m;
			}
		}

		/// <summary>
		/// Maps a point through the current transform after MonoSymbolFile.PlusTest has adjusted
		/// it. Elements are [m11, m12, m21, m22, dx, dy]; with [2, 0, 0, 2, 10, 0], point (3, 4)
		/// becomes (16, 8).
		/// </summary>
		public FlexCel.Core.TPointF StoreTrigger(FlexCel.Core.TPointF LocalType)
		{
			FlexCel.Core.MonoSymbolFile.PlusTest(ref LocalType);
			using (Matrix m = Reference.Transform)
			{
				float[] e = m.Elements;
				return new FlexCel.Core.TPointF(e[0] * LocalType.X + e[2] * LocalType.Y + e[4], e[1] * LocalType.X + e[3] * LocalType.Y + e[5]);
			}
		}
		
		/// <summary>
		/// Same affine formula with a caller-supplied array such as the one GetParent returns. No
		/// PlusTest adjustment is made, and the array needs at least six elements.
		/// </summary>
		public FlexCel.Core.TPointF BatchInsert(FlexCel.Core.TPointF Advanced, double[] EventNumber)
		{
			return new FlexCel.Core.TPointF(EventNumber[0] * Advanced.X + EventNumber[2] * Advanced.Y  + EventNumber[4], EventNumber[1] * Advanced.X + EventNumber[3] * Advanced.Y + EventNumber[5]);
		}

		/// <summary>
		/// Current transform as six doubles in Matrix.Elements order, ready for BatchInsert.
		/// </summary>
		public double[] GetParent()
		{
			using (Matrix m = Reference.Transform)
			{
				return Entity3.ComRelease(m.Elements);
			}
		}
		/// <summary>
		/// Prepends a scale and assigns the matrix back, as in HandleProvider; (2, 1) doubles later
		/// x coordinates before the existing transform applies.
		/// </summary>
		public void SetFieldValue(double HasProperties, double IsSingleton)
		{
			using (Matrix m = Reference.Transform)
			{
				m.Scale((float)HasProperties, (float)IsSingleton, MatrixOrder.Prepend);
				Reference.Transform = m;
			}
		}
		#endregion


		#region Graphic Operations
		/// <summary>
		/// Pushes a saved state; pair it with NilIsNull or OnClickDock.
		/// </summary>
		public void CheckState()
		{
			ParseType();
		}

		public void NilIsNull()
		{
			OnClickDock();
		}

		/// <summary>
		/// Each push must be matched by one OnClickDock; popping an empty Stack throws
		/// InvalidOperationException.
		/// </summary>
		public void ParseType()
		{
			OneToOne.Push(Reference.Save());
		}

		public void OnClickDock()
		{
			Reference.Restore(OneToOne.Pop());
		}

		/// <summary>
		/// Draws text at (ExtraParam, Disposed) with the format for its reading order; the font
		/// must be a TGdipUIFont and the brush an IGdipUIBrush, or the casts throw. When
		/// ReleaseDate is true, ExtraParam comes back moved past the text, as ParseKeywords
		/// describes. Returns without drawing when MonoSymbolFile.CreateFromName reports true for
		/// the position.
		/// </summary>
		public void SetLoadedEvent(FlexCel.Core.FieldFill ProgressDialog, FlexCel.Core.TUIFont Creates, FlexCel.Core.TUIBrush Md5HashRef, ref double ExtraParam, double Disposed, bool ReleaseDate, double PreviousLevel, FlexCel.Core.LeafVBClass IsSpecialCss)
		{
			if (FlexCel.Core.MonoSymbolFile.CreateFromName(ExtraParam, Disposed)) return;

			string txt = ProgressDialog.TryExpr.Value;
			// Every text method here applies this same replacement, so measured widths match what
			// is drawn.
			txt = txt.Replace('\n', '\0');
			FlexCel.Core.TFlxReadingOrder ExistsBase = ProgressDialog.TestBitmap();
			double ExistsVirtual = ParseKeywords(txt, Creates, ref ExtraParam, Disposed, ReleaseDate, PreviousLevel, ExistsBase, IsSpecialCss);
			Reference.DrawString(txt, ((TGdipUIFont)Creates).Handle, ((IGdipUIBrush)Md5HashRef).Handle, (float)ExistsVirtual, (float)Disposed, AddMessageImpl(ExistsBase));
		}

		/// <summary>
		/// Returns the x to draw at. When Secure is true, it also measures the text at (BundleInit,
		/// IsSealed) and moves BundleInit past it: left for right-to-left text, right otherwise.
		/// Right-to-left text is drawn from the original x plus Boolean2. Example: BundleInit 100,
		/// width 40 and Boolean2 30 give BundleInit 60 and a result of 130 for right-to-left, or
		/// 140 and 100 for left-to-right.
		/// </summary>
		private double ParseKeywords(string Changed, FlexCel.Core.TUIFont Second, ref double BundleInit, double IsSealed, bool Secure, double Boolean2, FlexCel.Core.TFlxReadingOrder Reactive, FlexCel.Core.LeafVBClass CacheHits)
		{
			double Deleted = BundleInit;
			if (Secure)
			{
				FlexCel.Core.FieldFill IsDifferential = new FlexCel.Core.FieldFill((FlexCel.Core.TRichString)Changed, Reactive);
				double ListMapping = GetFieldsImpl(IsDifferential, Second, new FlexCel.Core.TPointF(BundleInit, IsSealed), CacheHits).Width;
				if (Reactive == FlexCel.Core.TFlxReadingOrder.RightToLeft) BundleInit -= ListMapping;
				else BundleInit += ListMapping;
			}

			if (Reactive == FlexCel.Core.TFlxReadingOrder.RightToLeft) return Deleted + Boolean2;
			else return Deleted;
		}

		/// <summary>
		/// Flips the sign of a horizontal offset for right-to-left text, so 5 becomes -5; other
		/// orders return it unchanged.
		/// </summary>
		public double CollectNodes(double RequestData, FlexCel.Core.TFlxReadingOrder LastModified)
		{
			if (LastModified == FlexCel.Core.TFlxReadingOrder.RightToLeft) return -RequestData;
			return RequestData;
		}

		/// <summary>
		/// Like SetLoadedEvent, but with an optional fill brush and an optional outline pen. The
		/// outline traces the glyphs through a GraphicsPath at the same position and format, and is
		/// drawn after the fill so it lies on top.
		/// </summary>
		public void PrintModifiers(FlexCel.Core.FieldFill CanTransform, FlexCel.Core.TUIFont HasYield, FlexCel.Core.TUIPen SomeList, FlexCel.Core.TUIBrush Asserted, ref double PaddingLeft, double VolumeInfo, bool HeaderTemplate, double DayEntryHTML, FlexCel.Core.LeafVBClass WasProcessed)
		{
			if (FlexCel.Core.MonoSymbolFile.CreateFromName(PaddingLeft, VolumeInfo)) return;

			string txt = CanTransform.TryExpr.Value;
			txt = txt.Replace('\n', '\0');
			FlexCel.Core.TFlxReadingOrder ReadingOrder = CanTransform.TestBitmap();
			double left = ParseKeywords(txt, HasYield, ref PaddingLeft, VolumeInfo, HeaderTemplate, DayEntryHTML, ReadingOrder, WasProcessed);
			if (Asserted != null)
			{
				Reference.DrawString(txt, ((TGdipUIFont)HasYield).Handle, ((IGdipUIBrush)Asserted).Handle, (float)left, (float)VolumeInfo, AddMessageImpl(ReadingOrder));
			}
				
			if (SomeList != null)
			{
				using (GraphicsPath gp = new GraphicsPath())
				{
					// AddString takes the family, style and size separately, so the font must be a
					// TGdipUIFont; the style enum is passed as its integer value.
					gp.AddString(txt, ((TGdipUIFont)HasYield).FontFamily, (int)HasYield.Style, (float)HasYield.SizeInPoints, new PointF((float)left, (float)VolumeInfo), AddMessageImpl(ReadingOrder));
					Reference.DrawPath(((TGdipUIPen)SomeList).Handle, gp);
				}
			}
		}

		/// <summary>
		/// Measures the text laid out from the given origin after MonoSymbolFile.PlusTest adjusts
		/// it; ParseKeywords uses the Width to advance the position.
		/// </summary>
		public FlexCel.Core.TUISize GetFieldsImpl(FlexCel.Core.FieldFill TextSnapshot, FlexCel.Core.TUIFont EncodedValue, FlexCel.Core.TPointF LibraryVersion, FlexCel.Core.LeafVBClass StringA)
		{
			FlexCel.Core.MonoSymbolFile.PlusTest(ref LibraryVersion);

			string txt = TextSnapshot.TryExpr.Value;
			txt = txt.Replace('\n', '\0');
			return Reference.MeasureString(txt, ((TGdipUIFont)EncodedValue).Handle, new PointF((float)LibraryVersion.X, (float)LibraryVersion.Y), AddMessageImpl(TextSnapshot.TestBitmap()));
		}

		/// <summary>
		/// Empty or null text still gets a height: FieldFill.MdVirtual is measured instead and its
		/// width forced to 0, so the result keeps a line height but takes no horizontal space.
		/// </summary>
		public FlexCel.Core.TUISize CreateClassMap(FlexCel.Core.FieldFill NewPassword, FlexCel.Core.TUIFont IsAlive, FlexCel.Core.LeafVBClass KeyFile)
		{
			if (string.IsNullOrEmpty((string)NewPassword.TryExpr))
			{
				FlexCel.Core.TUISize sz = InitObj1(FlexCel.Core.FieldFill.MdVirtual, IsAlive, KeyFile);
				sz.Width = 0;
				return sz;
			}
			return InitObj1(NewPassword, IsAlive, KeyFile);
		}

		/// <summary>
		/// Measures from the origin, with newlines replaced as in drawing.
		/// </summary>
		public FlexCel.Core.TUISize InitObj1(FlexCel.Core.FieldFill Protection, FlexCel.Core.TUIFont ToolTip, FlexCel.Core.LeafVBClass AccountName)
		{
			string txt = Protection.TryExpr.Value;
			txt = txt.Replace('\n', '\0');
			return Reference.MeasureString(txt, ((TGdipUIFont)ToolTip).Handle, new PointF(0, 0), AddMessageImpl(Protection.TestBitmap()));
		}

		/// <summary>
		/// Descent and line spacing come from the font object itself, not from the Graphics.
		/// </summary>
		public double UpdateMetadata(FlexCel.Core.TUIFont HasBody)
		{
			return HasBody.FontDescent();
		}


		public double ClassNameTest(FlexCel.Core.TUIFont NonSerialized)
		{
			return NonSerialized.FontLinespacing();
		}
		
		/// <summary>
		/// Draws a connected polyline. It needs a pen and at least two points, and draws nothing
		/// when Entity3.FormatLong returns null.
		/// </summary>
		public void BuildGraph(FlexCel.Core.TUIPen WebsiteUrl, FlexCel.Core.TPointF[] Adress)
		{
			if (WebsiteUrl == null || Adress == null || Adress.Length <= 1) return;

			PointF[] RetryInterval = Entity3.FormatLong(Adress);
			if (RetryInterval == null) return;

			Reference.DrawLines(((TGdipUIPen)WebsiteUrl).Handle, RetryInterval);
		}

		/// <summary>
		/// Turns a rectangle with a negative width or height into the same area with positive size
		/// by moving the origin. Example: x 10 with width -4 becomes x 6 with width 4; y and height
		/// are handled the same way, independently.
		/// </summary>
		internal static void CloseScope(ref double TabCount, ref double Venues, ref double SimpleProperty, ref double IsPreserveSig)
		{
			if (SimpleProperty < 0)
			{
				SimpleProperty = -SimpleProperty;
				TabCount -= SimpleProperty;
			}
			if (IsPreserveSig < 0)
			{
				IsPreserveSig = -IsPreserveSig;
				Venues -= IsPreserveSig;
			}
		}

		/// <summary>
		/// Fills a rectangle after normalizing it. MonoSymbolFile.ReadList can stop the call, and a
		/// null brush draws nothing.
		/// </summary>
		public void GetFunctions(FlexCel.Core.TUIBrush Departures, FlexCel.Core.TUIRectangle ImportFromFile)
		{
			ImportFromFile.MakePositive();

			if (FlexCel.Core.MonoSymbolFile.ReadList(ref ImportFromFile)) return;

			if (Departures != null) Reference.FillRectangle(((IGdipUIBrush)Departures).Handle, ImportFromFile);
		}
		
		/// <summary>
		/// With None the rectangle is filled. With Exclude or Include it changes the clip instead,
		/// removing the rectangle from it or intersecting with it, and nothing is painted. A null
		/// brush skips clipping too, and any other style builds the path but does nothing with it.
		/// </summary>
		public void ReadChars(FlexCel.Core.TUIBrush Servers, FlexCel.Core.TUIRectangle UploadScript, FlexCel.Core.TClippingStyle TimeMillis)
		{
			UploadScript.MakePositive();

			if (FlexCel.Core.MonoSymbolFile.ReadList(ref UploadScript)) return;

			if (Servers == null) return;

			switch (TimeMillis)
			{
				case FlexCel.Core.TClippingStyle.None:
					Reference.FillRectangle(((IGdipUIBrush)Servers).Handle, UploadScript);
					return;

				default:
					using (GraphicsPath gp = new GraphicsPath())
					{
						gp.AddRectangle(UploadScript);
						switch (TimeMillis)
						{
							case FlexCel.Core.TClippingStyle.Exclude:
								Reference.SetClip(gp, CombineMode.Exclude);
								break;

							case FlexCel.Core.TClippingStyle.Include:
								Reference.SetClip(gp, CombineMode.Intersect);
								break;
						}
					}
					return;
			}
		}

		/// <summary>
		/// Fills (x, y, width, height) after CloseScope normalizes negative sizes;
		/// MonoSymbolFile.GetBindings may then adjust the four values or stop the call.
		/// </summary>
		public void TestSetByIndex(FlexCel.Core.TUIBrush ConverterType, double DocumentType, double PrepareRecord, double NancyEngine, double OwnerType)
		{
			CloseScope(ref DocumentType, ref PrepareRecord, ref NancyEngine, ref OwnerType);

			if (FlexCel.Core.MonoSymbolFile.GetBindings(ref DocumentType, ref PrepareRecord, ref NancyEngine, ref OwnerType)) return;
			if (ConverterType == null) return;

			Reference.FillRectangle(((IGdipUIBrush)ConverterType).Handle, (float)DocumentType, (float)PrepareRecord, (float)NancyEngine, (float)OwnerType);
		}

		/// <summary>
		/// Outline counterpart of TestSetByIndex, with the same normalization and early return.
		/// </summary>
		public void PagesFromSize(FlexCel.Core.TUIPen MaxRecursions, double RawOptions, double ReadPreference, double ChunksCount, double TablePrefix)
		{
			CloseScope(ref RawOptions, ref ReadPreference, ref ChunksCount, ref TablePrefix);

			if (FlexCel.Core.MonoSymbolFile.GetBindings(ref RawOptions, ref ReadPreference, ref ChunksCount, ref TablePrefix)) return;
			if (MaxRecursions == null) return;

			Reference.DrawRectangle(((TGdipUIPen)MaxRecursions).Handle, (float)RawOptions, (float)ReadPreference, (float)ChunksCount, (float)TablePrefix);
		}

		/// <summary>
		/// Fills and then outlines the same normalized rectangle, so the border is painted over the
		/// fill; the brush or the pen may be null.
		/// </summary>
		public void CompileQuery (FlexCel.Core.TUIPen Restore, FlexCel.Core.TUIBrush ConsumedData, double IsEmptyChanged, double OpenMethods, double ResourceHash, double ActualPolicies)
		{
			CloseScope(ref IsEmptyChanged, ref OpenMethods, ref ResourceHash, ref ActualPolicies);

			if (FlexCel.Core.MonoSymbolFile.GetBindings(ref IsEmptyChanged, ref OpenMethods, ref ResourceHash, ref ActualPolicies)) return;

			if (ConsumedData != null) Reference.FillRectangle(((IGdipUIBrush)ConsumedData).Handle, (float)IsEmptyChanged, (float)OpenMethods, (float)ResourceHash, (float)ActualPolicies);
			if (Restore != null) Reference.DrawRectangle(((TGdipUIPen)Restore).Handle, (float)IsEmptyChanged, (float)OpenMethods, (float)ResourceHash, (float)ActualPolicies);
		}

		/// <summary>
		/// Single closed Bezier shape with no clipping.
		/// </summary>
		public void CreateBehavior(FlexCel.Core.TUIPen IndentChars, FlexCel.Core.TUIBrush IsByReference, FlexCel.Core.TPointF[] KeyVals)
		{
			CreateLines(IndentChars, IsByReference, KeyVals, FlexCel.Core.TClippingStyle.None);
		}

		/// <summary>
		/// Wraps one point list as a one-figure array for TestQueryIn.
		/// </summary>
		public void CreateLines(FlexCel.Core.TUIPen MenuOrder, FlexCel.Core.TUIBrush IsSized, FlexCel.Core.TPointF[] EncryptedKey, FlexCel.Core.TClippingStyle FriendId)
		{
			TestQueryIn(MenuOrder, IsSized, new FlexCel.Core.TPointF[][] {EncryptedKey}, FriendId);
		}

		/// <summary>
		/// Each inner array becomes one closed Bezier figure in a shared path. With None the path
		/// is filled and then each figure stroked. Exclude or Include change the clip with the
		/// whole path instead and draw no outline. An empty path returns before any outline is
		/// drawn.
		/// </summary>
		public void TestQueryIn(FlexCel.Core.TUIPen EventLogHTML, FlexCel.Core.TUIBrush Comparison, FlexCel.Core.TPointF[][] NLogDir, FlexCel.Core.TClippingStyle IsInterface)
		{
			if (NLogDir == null || NLogDir.Length < 1) return;

			PointF[] CheckAsync;
			PointF[] ErrorNotifiers;

			if (Comparison != null) 
			{
				using (GraphicsPath gp = new GraphicsPath())
				{
					for (int i = 0; i < NLogDir.Length; i++)
					{
						// Passed by reference, so a padded array replaces the caller's element,
						// and the outline loop below sees the points already padded.
						CheckAsync = GetAccessors(ref NLogDir[i]);
						if (CheckAsync != null)
						{
							gp.StartFigure();
							gp.AddBeziers(CheckAsync);
							gp.CloseFigure();
						}
					}

					if (gp.PointCount == 0) return;

					switch (IsInterface)
					{
						case FlexCel.Core.TClippingStyle.Exclude:
							Reference.SetClip(gp, CombineMode.Exclude);
							break;
						case FlexCel.Core.TClippingStyle.Include:
							Reference.SetClip(gp, CombineMode.Intersect);
							break;
						default:
							Reference.FillPath(((IGdipUIBrush)Comparison).Handle, gp);
							break;
					}
				}
			}

			if (EventLogHTML != null && IsInterface == FlexCel.Core.TClippingStyle.None)
			{
				for (int i = 0; i < NLogDir.Length; i++)
				{
					ErrorNotifiers = GetAccessors(ref NLogDir[i]);
					if (ErrorNotifiers != null) 
					{
						Reference.DrawBeziers(((TGdipUIPen)EventLogHTML).Handle, ErrorNotifiers);
					}
				}
			}
		}

		/// <summary>
		/// AddBeziers and DrawBeziers need 4 + 3k points, so a list of any other length is padded
		/// by repeating its last point. For example, 2 points become 4, 5 or 6 become 7, and 8
		/// become 10, while 4 or 7 are left as they are.
		/// </summary>
		private static PointF[] GetAccessors(ref FlexCel.Core.TPointF[] Allocation)
		{
			if (Allocation.Length < 4 || (Allocation.Length - 4) % 3 != 0)
			{
				int newLength = 4;
				// Above 4 this rounds up to the next 4 + 3k with integer division: 9 points give 7
				// + (4 / 3) * 3 = 10.
				if (Allocation.Length > 4) newLength = 7 + (Allocation.Length - 5) / 3 * 3;

				FlexCel.Core.TPointF[] TempAllocation = new FlexCel.Core.TPointF[newLength];
				Array.Copy(Allocation, TempAllocation, Allocation.Length);
				for (int j = Allocation.Length; j < newLength; j++)
				{
					TempAllocation[j] = Allocation[Allocation.Length - 1];
				}
				Allocation = TempAllocation;
			}

			PointF[] CheckAsync = Entity3.FormatLong(Allocation);
			return CheckAsync;
		}

		/// <summary>
		/// Polygon with no clipping.
		/// </summary>
		public void GetStateAsync(FlexCel.Core.TUIPen JoinType, FlexCel.Core.TUIBrush ValueIndexes, FlexCel.Core.TPointF[] BaseDirectory)
		{
			ReadSignature(JoinType, ValueIndexes, BaseDirectory, FlexCel.Core.TClippingStyle.None);
		}
		
		/// <summary>
		/// With None the polygon is filled and then outlined. Exclude or Include change the clip
		/// with its outline instead and draw no border. A null FormatLong result stops everything.
		/// </summary>
		public void ReadSignature(FlexCel.Core.TUIPen EventNumber, FlexCel.Core.TUIBrush ServiceName, FlexCel.Core.TPointF[] AdapterType, FlexCel.Core.TClippingStyle IsGeneric)
		{
			PointF[] CheckAsync = Entity3.FormatLong(AdapterType);
			if (CheckAsync == null) return;

			if (ServiceName != null)
			{
				switch (IsGeneric)
				{
					case FlexCel.Core.TClippingStyle.None:
						Reference.FillPolygon(((IGdipUIBrush)ServiceName).Handle, CheckAsync);
						break;
					default:
						using (GraphicsPath gp = new GraphicsPath())
						{
							gp.AddLines(CheckAsync);
							switch (IsGeneric)
							{
								case FlexCel.Core.TClippingStyle.Exclude:
									Reference.SetClip(gp, CombineMode.Exclude);
									break;

								case FlexCel.Core.TClippingStyle.Include:
									Reference.SetClip(gp, CombineMode.Intersect);
									break;
							}
						}
						break;
				}
			}

			if (EventNumber != null && IsGeneric == FlexCel.Core.TClippingStyle.None)
			{
				Reference.DrawPolygon(((TGdipUIPen)EventNumber).Handle, CheckAsync);
			}
		}

		/// <summary>
		/// Open Bezier curve without padding, so the point count must already fit DrawBeziers.
		/// </summary>
		public void ResetsDefaults(FlexCel.Core.TUIPen ShortcutKey, FlexCel.Core.TPointF[] IsParameter)
		{
			if (ShortcutKey == null) return;

			PointF[] RetryInterval = Entity3.FormatLong(IsParameter);
			if (RetryInterval == null) return;

			Reference.DrawBeziers(((TGdipUIPen)ShortcutKey).Handle, RetryInterval);
		}

		/// <summary>
		/// Draws the CompleteCalled part of the image, in pixels, into the Arguments rectangle.
		/// IdGenerator other than -1 is a transparent color key and RouteParam a gamma.
		/// CopiedFiles, ByteBuffer and InternalHttpIp feed image adjustment, and their values 0,
		/// 65536 and Empty, with RouteParam 0, mean no adjustment.
		/// </summary>
		public void CheckCount(FlexCel.Core.TUIImage IsExecuting, FlexCel.Core.TUIRectangle Arguments, FlexCel.Core.TUIRectangle CompleteCalled, long IdGenerator, int CopiedFiles, int ByteBuffer, int RouteParam, FlexCel.Core.TUIColor InternalHttpIp, System.IO.Stream ResolutionUsec)
		{
			if (FlexCel.Core.MonoSymbolFile.ReadList(ref CompleteCalled)) return;
			if (FlexCel.Core.MonoSymbolFile.ReadList(ref Arguments)) return;
			// Images with no size are skipped.
			if (IsExecuting.Height<=0 || IsExecuting.Width<=0) return;

			bool Adjust = (CopiedFiles!=0 || ByteBuffer!=65536 || RouteParam!=0 || InternalHttpIp!=FlexCel.Core.TUIColor.Empty);

			ImageAttributes imAtt = null;
			
			try
			{

				if (IdGenerator!=-1)
				{
					long cKey = IdGenerator;
					// The key packs red in the low byte, green in the next and blue in the third,
					// so 0x0000FF is pure red and 0xFF0000 pure blue. Using the same color as low
					// and high makes exactly that color transparent.
					Color cLow = Color.FromArgb((int) (cKey & 0xFF), (int) ((cKey & 0x00FF00) >> 8), (int) ((cKey & 0xFF0000) >> 16));
					imAtt = new ImageAttributes();
					imAtt.SetColorKey(cLow, cLow);
				}

				if (RouteParam != 0)
				{
					if (imAtt == null) imAtt = new ImageAttributes();
					// Gamma is stored scaled by 65536, so 131072 gives 2.0 and 32768 gives 0.5.
					imAtt.SetGamma((float)(uint)RouteParam / 65536);
				}


				// Plain path: no adjustment, no attributes, and a source rectangle that is the
				// whole image at (0, 0), so the image is scaled straight into the target.
				if (!Adjust && CompleteCalled.Top==0 && CompleteCalled.Left==0 &&
					CompleteCalled.Width == IsExecuting.Width && CompleteCalled.Height == IsExecuting.Height && imAtt == null)
				{
					bool exception = false;
					try
					{
						Reference.DrawImage(((TGdipUIImage)IsExecuting).Handle, Arguments);
					}
					catch (ExternalException ex)
					{
						// A GDI+ failure is traced as a metafile rendering warning when tracing is
						// on, and the image is drawn again from a rasterized copy, which is
						// disposed after use.
						if (FlexCel.Core.FlexCelTrace.Product) FlexCel.Core.FlexCelTrace.WarningDisable(new FlexCel.Core.TRenderMetafileError( ex.Message));
						exception = true;
					}

					if (exception)
					{
						using (System.Drawing.Image Raster = TGdipUIImage.RasterizeWMF(((TGdipUIImage)IsExecuting).Handle)) 
						{
							Reference.DrawImage(Raster, Arguments);
						}
					}
				}
				else
				{
					//Avoid bug in drawimage that does not work with wmf high res images.
					System.Drawing.Image im = ((TGdipUIImage)IsExecuting).Handle;
					try
					{
						if (IsExecuting.RawFormat == FlexCel.Core.TXlsImgType.Wmf || IsExecuting.RawFormat == FlexCel.Core.TXlsImgType.Unknown) 
						{
							im = TGdipUIImage.RasterizeWMF(((TGdipUIImage)IsExecuting).Handle);
						}
						if (Adjust)
						{
							// A non-empty color makes the image gray with that color; otherwise
							// CopiedFiles and ByteBuffer go to AdjustImage. imAtt is passed by
							// reference, so the helper may create or replace it, and the outer
							// finally disposes whatever it ends with.
							if (InternalHttpIp != FlexCel.Core.TUIColor.Empty) TGdipUIImage.MakeImageGray(ref imAtt, InternalHttpIp);
							else TGdipUIImage.AdjustImage(ref imAtt, CopiedFiles, ByteBuffer);
						}

						// DrawImage takes the upper-left, upper-right and lower-left corners of
						// the target and infers the fourth, which maps the image onto the
						// Arguments rectangle.
						PointF[] pts = {new PointF((float)Arguments.Left, (float)Arguments.Top), new PointF((float)Arguments.Right, (float)Arguments.Top), new PointF((float)Arguments.Left, (float)Arguments.Bottom)};
						Reference.DrawImage(im, pts, CompleteCalled, GraphicsUnit.Pixel, imAtt);
					}
					finally
					{
						// Only a rasterized copy is disposed; the image's own handle is left to
						// the image object.
						if (im != ((TGdipUIImage)IsExecuting).Handle) im.Dispose();
					}
				}
			}
			finally
			{
				if (imAtt != null) imAtt.Dispose();
			}
		}

		/// <summary>
		/// Each endpoint goes through MonoSymbolFile.ElementSizeOf before the pen check, then one
		/// straight line is drawn.
		/// </summary>
		public void TestMoveTo(FlexCel.Core.TUIPen InitString, double CallLocation, double AllEvents1, double OffsetTable, double InlineCssFiles)
		{
			FlexCel.Core.MonoSymbolFile.ElementSizeOf(ref CallLocation, ref AllEvents1);
			FlexCel.Core.MonoSymbolFile.ElementSizeOf(ref OffsetTable, ref InlineCssFiles);

			if (InitString == null) return;

			Reference.DrawLine(((TGdipUIPen)InitString).Handle, (float)CallLocation, (float)AllEvents1, (float)OffsetTable, (float)InlineCssFiles);
		}

		#endregion

		#region clipping
		/// <summary>
		/// Narrows the clip to its intersection with the rectangle. The ReadList result is ignored,
		/// so the rectangle applies even when it returns true.
		/// </summary>
		public void Unregister(FlexCel.Core.TUIRectangle CurrentTokens)
		{
			FlexCel.Core.MonoSymbolFile.ReadList(ref CurrentTokens);
			Reference.SetClip(CurrentTokens, CombineMode.Intersect);
		}
		/// <summary>
		/// Replaces the clip with the rectangle; ParseType/OnClickDock save and restore it along
		/// with the rest of the state.
		/// </summary>
		public void EmitMain(FlexCel.Core.TUIRectangle Repeatcount)
		{
			FlexCel.Core.MonoSymbolFile.ReadList(ref Repeatcount);
			Reference.SetClip(Repeatcount, CombineMode.Replace);
		}
		/// <summary>
		/// Removes all clipping.
		/// </summary>
		public void WithUsingScope()
		{
			Reference.ResetClip();
		}
		#endregion

		#region Empty
		/// <summary>
		/// These members accept their arguments and do nothing on this surface.
		/// </summary>
		public void TestServers(double BlobName, double TextAlignment, double BsonType, double HasPublicKey, string QueryOperators, string IsBsonMinKey) { }
		public void ContainsAll(double Plugin, double ArrowToken, double Summary, double IndentCaseBody, int Multiline, double AutoPostBack, double Filters) { }
		public void CheckSwitch(double DefaultKey, double UnitPrice, double Extends, double UserSetupUrl, string Version2) { }
		public void SetTest(FlexCel.Core.TableInfo PathExample, string ILStart) { }
		public void HiWord(int Value1, int HttpForbidden) { }
		public void MixedMethod() { }
		public void EmitLong() { }
		public void GetByNumber(int ImageFormats, int BeginRegexType) { }

		#endregion
		
		/// <summary>
		/// The brush and pen properties below return the shared objects, which are null outside a
		/// Process32First/GetMethodProps pair.
		/// </summary>
		public int IsShiftMasked { get { return 0; } }
		public FlexCel.Core.TUIBrush ParentElement { get { return Managed; } }
		public FlexCel.Core.TUIBrush SourceTypeID { get { return AllVersions; } }
		public FlexCel.Core.TUIPen EventStreamId { get { return EmptyObject; } }
		public bool IsBase { get {return false; } }
	}
}
