/*
 * Mirrors drawing coordinates inside the rectangle held in NextMarker before passing each drawing
 * call to a BulkUpdater. Every call takes two Montgomery values. The horizontal helpers act on the
 * first non-null one whose Attempt2 is true, and the vertical helpers act on the first non-null
 * one whose Attempt2 is false. That chosen value flips the coordinate only when its PROTECTED flag
 * is set. The draw methods work out mirrored x and y this way and then call the matching
 * PrefixLength method, so callers can stay in unflipped coordinates.
 */
namespace FlexCel.Render
{
	internal sealed class InNamespaceFn
	{
		/// <summary>
		/// Every drawing and measuring call is forwarded to this updater after its coordinates are
		/// adjusted.
		/// </summary>
		internal FlexCel.Core.BulkUpdater PrefixLength;

		/// <summary>
		/// NextMarker gives the bounds that horizontal and vertical mirroring reflect across.
		/// </summary>
		internal FlexCel.Core.TUIRectangle NextMarker; internal FlexCel.Core.TUIRectangle Refire;

		/// <summary>
		/// CheckNext measures text by passing it straight to ForUpdate, with no mirroring, because
		/// a size has no position to flip.
		/// </summary>
		internal InNamespaceFn(FlexCel.Core.BulkUpdater HttpWebRequest, FlexCel.Core.TUIRectangle MasterStatus, FlexCel.Core.TUIRectangle CreatedOnUtc) { this.PrefixLength = HttpWebRequest; this.NextMarker = MasterStatus; this.Refire = CreatedOnUtc; }internal FlexCel.Core.TUISize CheckNext(string HasSetter, FlexCel.Core.TUIFont ReservationId) { return this.PrefixLength.ForUpdate(HasSetter, ReservationId); }

		/// <summary>
		/// Returns true when Dependency is the horizontal kind, which tells the caller the decision
		/// is made. RegisterText changes only if PROTECTED is also set. Example: with Left 10,
		/// Right 110, x 20 and width 30, x becomes 10+110-20-30 = 70, so the span 20..50 moves to
		/// 70..100.
		/// </summary>
		internal bool DumpObject(Montgomery Dependency, ref double RegisterText, double SingleEntry)
		{
			if (Dependency != null && Dependency.Attempt2) { if (Dependency.PROTECTED) { RegisterText = this.NextMarker.Left + this.NextMarker.Right - RegisterText - SingleEntry; } return true; }
			return false;
		}

		/// <summary>
		/// The first argument wins whenever it is horizontal, even if it does not flip. The second
		/// is checked only when the first is null or vertical. If neither applies, GotoToken is
		/// returned unchanged.
		/// </summary>
		internal double InsertAll(Montgomery RouteIterator, Montgomery IsDeclared, double GotoToken, double Documentation)
		{
			if (!(this.DumpObject(RouteIterator, ref GotoToken, Documentation)))
			{
				this.DumpObject(IsDeclared, ref GotoToken, Documentation);
			}

			return GotoToken;
		}

		/// <summary>
		/// Vertical version of DumpObject: it matches a non-null value whose Attempt2 is false.
		/// With Top 0, Bottom 200, y 40 and height 10, y becomes 0+200-40-10 = 150.
		/// </summary>
		internal bool TestMinimal(Montgomery Member2, ref double MyString, double BlargPlus3)
		{
			if (Member2 != null && !Member2.Attempt2) { if (Member2.PROTECTED) { MyString = this.NextMarker.Top + this.NextMarker.Bottom - MyString - BlargPlus3; } return true; }
			return false;
		}

		/// <summary>
		/// Same first-match rule as InsertAll, but using the vertical test.
		/// </summary>
		internal double NotFinalComma(Montgomery HasOutModifier, Montgomery Keyslots, double Repeatcount, double CreatedForm)
		{
			if (!(this.TestMinimal(HasOutModifier, ref Repeatcount, CreatedForm)))
			{
				this.TestMinimal(Keyslots, ref Repeatcount, CreatedForm);
			}

			return Repeatcount;
		}

		/// <summary>
		/// The new X and Y are computed from the rectangle's Left and Top, so its size stays the
		/// same.
		/// </summary>
		internal void ReadSymbol(Montgomery HasReturnLabel, Montgomery OperationType, ref FlexCel.Core.TUIRectangle MetaReadRole)

		{
			MetaReadRole.X = this.InsertAll(HasReturnLabel, OperationType, MetaReadRole.Left, MetaReadRole.Width);
			MetaReadRole.Y = this.NotFinalComma(HasReturnLabel, OperationType, MetaReadRole.Top, MetaReadRole.Height);
		}

		/// <summary>
		/// Flips Y, moves every entry of SetIsSpecified by the same amount, flips each horizontal
		/// position in DequeueCount, and then flips X. CurrentTokens must have at least as many
		/// entries as DequeueCount.
		/// </summary>
		internal void AcceptTypedRef(Montgomery CursorId, Montgomery AllowedMethods, ref FlexCel.Core.TUIRectangle CompletionData, ref double[] DequeueCount, ref double[] SetIsSpecified, Actions CurrentTokens, double OAuthConsumers, double TargetElement)

		{
			// The old Y is saved so the shift can be applied to SetIsSpecified. If Y is 40 and
			// becomes 150, each entry gains 110.
			double SixArguments = CompletionData.Y;
			CompletionData.Y = this.NotFinalComma(CursorId, AllowedMethods, CompletionData.Y, CompletionData.Height);
			for (int Section = 0; Section < SetIsSpecified.Length; Section++)
			{
				SetIsSpecified[Section] += CompletionData.Y - SixArguments;
			} for (int InOut = 0; InOut < DequeueCount.Length; InOut++)
			{
				// Each entry's width for mirroring is IsectStart*TargetElement minus
				// EsConnection*OAuthConsumers from the token with the same index.
				DequeueCount[InOut] = this.InsertAll(CursorId, AllowedMethods, DequeueCount[InOut], CurrentTokens[InOut].IsectStart * TargetElement - CurrentTokens[InOut].EsConnection * OAuthConsumers);
			}

			CompletionData.X = this.InsertAll(CursorId, AllowedMethods, CompletionData.X, CompletionData.Width);
			
		}

		/// <summary>
		/// Fills a rectangle: the mirrored corner plus the original width and height are passed to
		/// SelectIndex.
		/// </summary>
		internal void UnloadSymbols(Montgomery AverageColor, Montgomery PreviousPath, FlexCel.Core.TUIBrush HasArglist, FlexCel.Core.TUIRectangle TypeConverters)

		{
			this.PrefixLength.SelectIndex(HasArglist, this.InsertAll(AverageColor, PreviousPath, TypeConverters.Left, TypeConverters.Width), this.NotFinalComma(AverageColor, PreviousPath, TypeConverters.Top, TypeConverters.Height), TypeConverters.Width, TypeConverters.Height);
		}

		internal void AddLocalName(Montgomery TotalIndexSize, Montgomery BlogDate, FlexCel.Core.TUIBrush IsUnreachable, double ResizeWithGrip, double ConnectionPool, double OwnerEmail, double JobTitle)

		{
			PrefixLength.SelectIndex(IsUnreachable, this.InsertAll(TotalIndexSize, BlogDate, ResizeWithGrip, OwnerEmail), this.NotFinalComma(TotalIndexSize, BlogDate, ConnectionPool, JobTitle), OwnerEmail, JobTitle);
		}

		internal void UnwrapPing(Montgomery ImageFormats, Montgomery IsByReference, FlexCel.Core.TUIPen AlsoInPath, FlexCel.Core.TUIBrush Succeeded, double ClrNamespace, double EmitEnabled, double TheImage, double MainToolBar)

		{
			PrefixLength.OutputJson3(AlsoInPath, Succeeded, this.InsertAll(ImageFormats, IsByReference, ClrNamespace, TheImage), this.NotFinalComma(ImageFormats, IsByReference, EmitEnabled, MainToolBar), TheImage, MainToolBar);
		}

		/// <summary>
		/// A null image draws nothing. The source rectangle always covers the whole image, and only
		/// the destination is mirrored.
		/// </summary>
		internal void MovePosition(Montgomery HasRootClass, Montgomery OpenCount, FlexCel.Core.TUIImage TypeOfToken, double ValueToCompare, double OnceProperties, double ByStreams, double LongCaption)

		{
			if (TypeOfToken == null) { return; }
			PrefixLength.Subscribed(TypeOfToken, new FlexCel.Core.TUIRectangle(this.InsertAll(HasRootClass, OpenCount, ValueToCompare, ByStreams), this.NotFinalComma(HasRootClass, OpenCount, OnceProperties, LongCaption), ByStreams, LongCaption), new FlexCel.Core.TUIRectangle(0, 0, TypeOfToken.Width, TypeOfToken.Height), -1, 0, 65536, 0, FlexCel.Core.TUIColor.Empty, null);
		}

		/// <summary>
		/// Endpoints are mirrored with zero extent, so each point is reflected about the center of
		/// NextMarker.
		/// </summary>
		internal void ToUint(Montgomery ReflectionEx, Montgomery MyAddress, FlexCel.Core.TUIPen InputCount, double ActiveText, double Charset, double SelectionStart, double TranslationKey)

		{
			PrefixLength.ToBgraColor(InputCount, this.InsertAll(ReflectionEx, MyAddress, ActiveText, 0d), this.NotFinalComma(ReflectionEx, MyAddress, Charset, 0d), this.InsertAll(ReflectionEx, MyAddress, SelectionStart, 0d), this.NotFinalComma(ReflectionEx, MyAddress, TranslationKey, 0d));
		}

		/// <summary>
		/// The vertical extent passed is negated, so a flipped y works out to
		/// Top+Bottom-y+FilteredItems.
		/// </summary>
		internal void AssertNotNull(Montgomery ToPath, Montgomery SubSource, string ShowLogo, FlexCel.Core.TUIFont TryEnd, FlexCel.Core.TUIBrush CausedByTag, double DefaultAccents, double LastError, double ReadSymbols, double FilteredItems)

		{
			PrefixLength.AddCollection(ShowLogo, TryEnd, CausedByTag, this.InsertAll(ToPath, SubSource, DefaultAccents, ReadSymbols), this.NotFinalComma(ToPath, SubSource, LastError, -FilteredItems), FlexCel.Core.TFlxReadingOrder.Context);
		}

		internal void PublishToAll(Montgomery ServicePoint, Montgomery RelatedSymbols, FlexCel.Core.TUIPen Journal, FlexCel.Core.TUIBrush Initializers, FlexCel.Core.TPointF[] UselessOption1)

		{
			FlexCel.Core.TPointF[] UnsupportingPipesOptions = UselessOption1;

			// A new array is built only when a PROTECTED flag may cause a flip, so the caller's
			// points are never overwritten. In every other case the original array is passed on
			// unchanged.
			if ((ServicePoint != null && ServicePoint.PROTECTED) || (RelatedSymbols != null && RelatedSymbols.PROTECTED))
			{
				UnsupportingPipesOptions = new FlexCel.Core.TPointF[UselessOption1.Length];
				for (int HasXpath = 0; HasXpath < UselessOption1.Length; HasXpath++)
				{
					UnsupportingPipesOptions[HasXpath] = new FlexCel.Core.TPointF(this.InsertAll(ServicePoint, RelatedSymbols, UselessOption1[HasXpath].X, 0), this.NotFinalComma(ServicePoint, RelatedSymbols, UselessOption1[HasXpath].Y, 0));
				}
			}

			PrefixLength.Execute(Journal, Initializers, UnsupportingPipesOptions);
		}

		/// <summary>
		/// Uses the same copy-then-mirror rule for points as PublishToAll, but forwards to
		/// NoSemiColon1.
		/// </summary>
		internal void HasDocs(Montgomery AppInfo, Montgomery IsoDateUtc, FlexCel.Core.TUIPen FileSize, FlexCel.Core.TUIBrush NetworkWrites, FlexCel.Core.TPointF[] IsDelegate)

		{
			FlexCel.Core.TPointF[] UnstableStandardsBlockOption = IsDelegate;

			if ((AppInfo != null && AppInfo.PROTECTED) || (IsoDateUtc != null && IsoDateUtc.PROTECTED))
			{
				UnstableStandardsBlockOption = new FlexCel.Core.TPointF[IsDelegate.Length];
				for (int InsertResource = 0; InsertResource < IsDelegate.Length; InsertResource++)
				{
					UnstableStandardsBlockOption[InsertResource] = new FlexCel.Core.TPointF(this.InsertAll(AppInfo, IsoDateUtc, IsDelegate[InsertResource].X, 0), this.NotFinalComma(AppInfo, IsoDateUtc, IsDelegate[InsertResource].Y, 0));
				}
			}

			PrefixLength.NoSemiColon1(FileSize, NetworkWrites, UnstableStandardsBlockOption);
		}

		/// <summary>
		/// Mirrors the points in the same way as the other point methods and passes only a pen to
		/// MainTeardown, with no brush.
		/// </summary>
		internal void GeoNear(Montgomery ExceptionInfo, Montgomery InstanceType, FlexCel.Core.TUIPen ZoomOut, FlexCel.Core.TPointF[] Levels)

		{
			FlexCel.Core.TPointF[] CombinedTree = Levels;

			if (ExceptionInfo != null && ExceptionInfo.PROTECTED || (InstanceType != null && InstanceType.PROTECTED))
			{
				CombinedTree = new FlexCel.Core.TPointF[Levels.Length];
				for (int CanHandle = 0; CanHandle < Levels.Length; CanHandle++)
				{
					CombinedTree[CanHandle] = new FlexCel.Core.TPointF(this.InsertAll(ExceptionInfo, InstanceType, Levels[CanHandle].X, 0), this.NotFinalComma(ExceptionInfo, InstanceType, Levels[CanHandle].Y, 0));
				}
			}

			PrefixLength.MainTeardown(ZoomOut, CombinedTree);
		}
	}
}
