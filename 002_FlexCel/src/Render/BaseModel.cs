using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using FlexCel.Parser;
using System.Runtime.InteropServices;


namespace FlexCel.Render
{
	#region DropModel
	internal class DropModel : Pipelines
	{
		public DropModel(MvxConsoleView MaxServerCount, ExcelFile Column1, TShapeProperties SpaRoom12, TimeAuto VirtualMember, TUIRectangle ADateTime, TUIRectangle Extrainfo,  double ShowBaseTypes, TClippingStyle BoolValue, bool AsToken)
			: base(MaxServerCount, Column1, SpaRoom12, VirtualMember, ADateTime, Extrainfo, ShowBaseTypes, BoolValue, AsToken)
		{
		}

		/// <summary>
		/// Builds a rectangle by multiplying each edge of InKeywordRole by 12700. It then runs
		/// UriToName and paints each entry of TypeRole, unless the shape type is TextPlainText.
		/// Last, it reads four positions from AlreadyUsed to form the returned bounds.
		/// </summary>
		internal TUIRectangle VariadicArgs3c()
		{
			SimpleRecord shapePr = Sessionless.Postpend;

			TDrawingRelativeRect InvalidLiteral = new TDrawingRelativeRect(InKeywordRole.Left * 12700d, InKeywordRole.Top * 12700d, InKeywordRole.Right * 12700d, InKeywordRole.Bottom * 12700d);
			// The same new Guid goes to UriToName, every IsKeyDown call and the four position
			// calls below, so every evaluation in one call of this method gets the same key.
			Guid UsingAlias = Guid.NewGuid();

			// UriToName runs first, so any SerializeEnum writes it makes under this Guid happen
			// before the paths and the result are computed.
			UriToName(Sessionless.ShapeType, shapePr, UsingAlias, ref InvalidLiteral);

			if (Sessionless.ShapeType != TShapeType.TextPlainText)
			{
				foreach (KnownInfo io in shapePr.TypeRole)
				{
					IsKeyDown(shapePr, io, InvalidLiteral, UsingAlias);
				}
			}

			// With no AlreadyUsed, the unscaled InKeywordRole comes back unchanged.
			if (shapePr.AlreadyUsed == null) return InKeywordRole;
			TUIRectangle Result = TUIRectangle.FromLTRB(
				shapePr.AlreadyUsed.FloatingWindow.GetRawPosition(InvalidLiteral, UsingAlias, 0), 
				shapePr.AlreadyUsed.SubFactories.CreateTextView(InvalidLiteral, UsingAlias, 0), 
				shapePr.AlreadyUsed.MasTable.GetRawPosition(InvalidLiteral, UsingAlias, 0), 
				shapePr.AlreadyUsed.GetEventPrompt.CreateTextView(InvalidLiteral, UsingAlias, 0));

			// Result goes by ref to CreateChannel, together with InKeywordRole and Sessionless,
			// and whatever value it holds afterwards is returned.
			DropModel.CreateChannel(ref Result, InKeywordRole, Sessionless);

			return Result;
		}

		/// <summary>
		/// Handles only the three wedge callout types; any other shape type leaves the Adress
		/// entries untouched. ClassType is passed by ref but never reassigned here.
		/// </summary>
		private void UriToName(TShapeType OpenIdChannel, SimpleRecord CancelAdjust, Guid IncludeDeleted, ref TDrawingRelativeRect ClassType)
		{
			switch (OpenIdChannel)
			{
				case TShapeType.WedgeRectCallout:
				case TShapeType.WedgeRoundRectCallout:
				{
					double X = CancelAdjust.Adress[0].Namespaces.StringFromYaml(0, ClassType, IncludeDeleted);
					double Y = CancelAdjust.Adress[1].Namespaces.StringFromYaml(0, ClassType, IncludeDeleted);

					// The test is a square: only when both values lie strictly inside (-50000,
					// 50000) are they rewritten to 50000 and 0. For example, X=10000, Y=-20000
					// becomes 50000, 0, while X=60000 keeps both values.
					if (X > -50000 && X < 50000 && Y > -50000 && Y < 50000)
					{
						CancelAdjust.Adress[0].SerializeEnum(IncludeDeleted, 50000);
						CancelAdjust.Adress[1].SerializeEnum(IncludeDeleted, 0);
					}
				}
					break;

				case TShapeType.WedgeEllipseCallout:
				{
					double X = CancelAdjust.Adress[0].Namespaces.StringFromYaml(0, ClassType, IncludeDeleted);
					double Y = CancelAdjust.Adress[1].Namespaces.StringFromYaml(0, ClassType, IncludeDeleted);

					// The squared distance is compared with 2.5E+9, which is 50000², so the test
					// is a circle of radius 50000. X=30000, Y=30000 gives 1.8E+9, below the limit,
					// so the pair becomes 0 and 50000. X=40000, Y=40000 gives 3.2E+9 and is left
					// as is.
					double x2 = X * X;
					double y2 = Y * Y;
					double a = 2.5E+9;

					if (a == 0) return;

					if (x2 + y2 < a)
					{
						CancelAdjust.Adress[0].SerializeEnum(IncludeDeleted, 0);
						CancelAdjust.Adress[1].SerializeEnum(IncludeDeleted, 50000);
					}

					return;
				}
			}
		}

		/// <summary>
		/// Builds the subpaths and hole flags for one entry, then draws them all in one
		/// MediaBubbling7 call. The pen is used only when FILECHKSMS is true. The brush is used
		/// only when IsOutOfBrowser differs from ViewActions.EventCategory, so either one may be
		/// passed as null. Both are disposed when the using blocks end.
		/// </summary>
		private void IsKeyDown(SimpleRecord IsAcquired, KnownInfo ShouldShow, TDrawingRelativeRect IsInt64, Guid AsByteArray)
		{
			List<List<TPointF>> toPaint = new List<List<TPointF>>();

			List<bool> holes = new List<bool>();

			AddMembers(ShouldShow, toPaint, IsInt64, AsByteArray, holes);

			using (TUIBrush ParamCategory = Given1(false, ShouldShow.IsOutOfBrowser))
			using (TUIPen SwitchAct = SetFlyValue())
			{
				TUIPen ReturnDelegate = ShouldShow.FILECHKSMS ? SwitchAct : null;
				TUIBrush BattleState = ShouldShow.IsOutOfBrowser != ViewActions.EventCategory ? ParamCategory : null;

				// Index i of MarginEntry is kept in step with index i of holes, so each
				// transformed subpath stays paired with its flag.
				TPointF[][] MarginEntry = new TPointF[toPaint.Count][];

				for (int RoleMask = 0; RoleMask < toPaint.Count; RoleMask++)
				{
					TPointF[] ReleaseCntHost = toPaint[RoleMask].ToArray();
					Pipelines.ETagHeader(ref ReleaseCntHost, InKeywordRole, Sessionless);
					MarginEntry[RoleMask] = ReleaseCntHost;
				}

				StateEquals.MediaBubbling7(ReturnDelegate, BattleState, MarginEntry, holes.ToArray(), LogsDescr);
			}
		}

		/// <summary>
		/// Walks MaxWorkingSet in order, with WriteUint16 as the current subpath. CausedBy starts a
		/// new subpath and adds a false flag; every other command works on the current one. The
		/// sequence must therefore begin with CausedBy: otherwise WriteUint16 is null, or NewEnd
		/// indexes position -1 and throws.
		/// </summary>
		private static void AddMembers(KnownInfo OpenCount, List<List<TPointF>> ParsedOperator, TDrawingRelativeRect IndexSize, Guid WrappedMap, List<bool> CancelCommand)
		{
			List<TPointF> WriteUint16 = null;

			foreach (PushNegation KeyField in OpenCount.MaxWorkingSet)
			{
				switch (KeyField.CoreOutput)
				{
					case LinqTypeHelper.NewEnd:
						CancelCommand[CancelCommand.Count - 1] = true;
						break;

					case LinqTypeHelper.CausedBy:
						ParsedOperator.Add(new List<TPointF>());
						CancelCommand.Add(false);
						WriteUint16 = ParsedOperator[ParsedOperator.Count - 1];
						Attributable UsernamePasswd = (Attributable)KeyField;
                        
						WriteUint16.Add(new TPointF(UsernamePasswd.PQRSTermType.MdNewSlot.GetRawPosition(IndexSize, WrappedMap, OpenCount.Jabber), UsernamePasswd.PQRSTermType.BlendComboBox.CreateTextView(IndexSize, WrappedMap, OpenCount.VisualLine)));
						break;

					// Puts the new point between copies of the last points. Going from (0,0) to
					// (10,0), the list ends (0,0),(0,0),(10,0),(10,0).
					case LinqTypeHelper.IsAtLineBegin:
						ErrorMsgProc GetUsers = (ErrorMsgProc)KeyField;
						DropModel.FindProcedure(WriteUint16);
						WriteUint16.Add(new TPointF(GetUsers.InvocableOnly.MdNewSlot.GetRawPosition(IndexSize, WrappedMap, OpenCount.Jabber), GetUsers.InvocableOnly.BlendComboBox.CreateTextView(IndexSize, WrappedMap, OpenCount.VisualLine)));
						DropModel.FindProcedure(WriteUint16);
						break;

					// Args and Typeinfo are the two radii. Args2 is the start angle and Typeinfo2
					// the sweep, both in radians. For a negative sweep, the range runs from
					// start+sweep to start and the generated points are reversed afterwards.
					case LinqTypeHelper.WorkWrite:
						ThrowUtil ErrorIf = (ThrowUtil)KeyField;

						TPointF First = WriteUint16[WriteUint16.Count - 1];

						double Args = ErrorIf.GetStorage.Backslashes(IndexSize, WrappedMap, OpenCount.Jabber, IndexSize.Width);
						double Typeinfo = ErrorIf.ReferencedType.Backslashes(IndexSize, WrappedMap, OpenCount.VisualLine, IndexSize.Height);
						
						double Args2 = GetArguments(ErrorIf.Fullname.ShouldCheckMap(0, IndexSize, WrappedMap));
						double Typeinfo2 = GetArguments(ErrorIf.Reserved4.ShouldCheckMap(0, IndexSize, WrappedMap));

						double AnyArg = Args2 + Typeinfo2;
						bool IsTypeiInfo = Typeinfo2 < 0;

						double From = Typeinfo2 < 0 ? AnyArg : Args2;
						double To = IsTypeiInfo ? Args2 : AnyArg;

						// Iterations is the ellipse radius at the start angle,
						// ab/sqrt(b²cos²+a²sin²). The centre is found by stepping back that far
						// from the current point. With a=b=100 and angle 0, C=100, Iterations=100,
						// and the centre is (First.X-100, First.Y). A C of 0 or less gives 0, so
						// there is no division by zero.
						double C = Math.Sqrt(Typeinfo * Typeinfo * Math.Cos(Args2) * Math.Cos(Args2) + Args * Args * Math.Sin(Args2) * Math.Sin(Args2));
						double Iterations = C <= 0 ? 0 : Args * Typeinfo / C;

						TPointF[] CenterY = CecilType.EmitMoveNext(First.X - Iterations * Math.Cos(Args2), First.Y - Iterations * Math.Sin(Args2), Args, Typeinfo, 0, From, To);

						if (IsTypeiInfo)
						{
							Array.Reverse(CenterY);
						}

						// Starts at index 1, so the first generated point is not appended.
						for (int i = 1; i < CenterY.Length; i++)
						{
							WriteUint16.Add(CenterY[i]);
						}

						break;

					// Appends every point of PencilTipSize in order.
					case LinqTypeHelper.Threshold:
						foreach (BsonRegex Chunking in ((SystemHeaders)KeyField).PencilTipSize)
						{
							WriteUint16.Add(new TPointF(Chunking.MdNewSlot.GetRawPosition(IndexSize, WrappedMap, OpenCount.Jabber), Chunking.BlendComboBox.CreateTextView(IndexSize, WrappedMap, OpenCount.VisualLine)));
						}
						break;

					// Takes the current point P0 and two given points P1 and P2. It appends
					// P0/3+2P1/3, then P2/3+2P1/3, then P2. These are the standard weights for
					// raising a quadratic Bezier to a cubic. For P0=(0,0), P1=(30,30), P2=(60,0),
					// it adds (20,20), (40,20) and (60,0).
					case LinqTypeHelper.Vruler:

						BrowserFixture SpecInformationId = (BrowserFixture)KeyField;
						TPointF[] CommencementDate = new TPointF[3];

						CommencementDate[0] = WriteUint16[WriteUint16.Count - 1];

						for (int OwnerShip = 0; OwnerShip < 2; OwnerShip++)
						{
							CommencementDate[OwnerShip+1] = new TPointF(SpecInformationId.PencilTipSize[OwnerShip].MdNewSlot.GetRawPosition(IndexSize, WrappedMap, OpenCount.Jabber), SpecInformationId.PencilTipSize[OwnerShip].BlendComboBox.CreateTextView(IndexSize, WrappedMap, OpenCount.VisualLine));
						}

						WriteUint16.Add(ReadDictionary(ItemStar1(CommencementDate[0], (2.0 / 3 - 1.0 / 3)), ItemStar1(CommencementDate[1], (2.0 / 3))));
						WriteUint16.Add(ReadDictionary(ItemStar1(CommencementDate[2], (2.0 / 3 - 1.0 / 3)), ItemStar1(CommencementDate[1], (2.0 / 3))));
						WriteUint16.Add(CommencementDate[2]);

						break;
				}
			}
		}


		/// <summary>
		/// Reads the input as 60000ths of a degree and returns radians: 5400000 gives 90 degrees,
		/// which is π/2.
		/// </summary>
		private static double GetArguments(double PostComments)
		{
			return PostComments / 60000 * Math.PI / 180;
		}

		private static TPointF ReadDictionary(TPointF ResizeWithGrip, TPointF PreviousPage)
		{
			return new TPointF(ResizeWithGrip.X + PreviousPage.X, ResizeWithGrip.Y + PreviousPage.Y);
		}

		private static TPointF ItemStar1(TPointF Checksum, double TokenUri)
		{
			return new TPointF(Checksum.X * TokenUri, Checksum.Y * TokenUri);
		}


		/// <summary>
		/// Appends a copy of the last point; an empty list throws.
		/// </summary>
		private static void FindProcedure(List<TPointF> IsSynchronized)
		{
			IsSynchronized.Add(IsSynchronized[IsSynchronized.Count - 1]);
		}
	}
	#endregion

	#region SymbolInformation
	internal class ThreadSym32
    {
        public void GetClientRules(byte[] Editor, MvxConsoleView AuthType)
        {
        }

        /// <summary>
        /// Calls one of three helpers with CanWrite. OuterSelector is not read, and any other
        /// LeafVFuncTab value makes no call.
        /// </summary>
        private static void GetElementKey(LeafVFuncTab CreatedForm, long OuterSelector, int CanWrite)
        {
            switch (CreatedForm)
            {
                case LeafVFuncTab.TargetName:
                    FillDictionary(CanWrite);
                    break;

                case LeafVFuncTab.GetCache:
                    TryGetMethod(CanWrite);
                    break;

                case LeafVFuncTab.ImplFlags:
                    GetCORVersion(CanWrite);
                    break;
            }
        }

        private static void FillDictionary(int ClientName)
        {

        }

        private static void TryGetMethod(int TypeIsArray)
        {

        }

        private static void GetCORVersion(int Models)
        {

        }
    }

    #endregion

    #region ResolveResult

    /// <summary>
    /// Keeps the values given to the constructor. ApiAsync pairs IsPassive with a caller-supplied
    /// writer.
    /// </summary>
    internal class ResolveResult
    {
		[Borrower]internal ExcelFile Figures;
        internal int ILVariable;
        internal TXlsCellRange[] NativeInt;
        internal FooModel Folders;
        internal string IsPassive;
        internal bool ImContext;

        internal ResolveResult(ExcelFile ILRanges, string MainWindowBusy, int LoadedAssembly, TXlsCellRange[] UselessOption1, FooModel Mobile, bool TokenResponse)
        {
            Figures = ILRanges;
            IsPassive = MainWindowBusy;
            ILVariable = LoadedAssembly;
            NativeInt = UselessOption1;
            Folders = Mobile;
            ImContext = TokenResponse;
        }
        /// <summary>
        /// Each call creates a new HoistedField, and that object's SqlDecl disposes the writer
        /// passed here.
        /// </summary>
        internal HoistedField ApiAsync(TextWriter FavoriteCheese)
        {
            return new HoistedField(FavoriteCheese , IsPassive);
        }
    }

    #endregion

    #region OAuthStrings

    /// <summary>
    /// Holds a SetChannel and a TextWriter exactly as they were passed in.
    /// </summary>
    internal class OAuthStrings
    {
        internal SetChannel Ldloca;
		internal TextWriter Digits;
		internal OAuthStrings(SetChannel Iterations, TextWriter RotationZ)
        {
            Ldloca = Iterations;
            Digits = RotationZ;
        }
    }

    #endregion

    #region FlexCel_Audit

    #region LockQueueInfo
    internal class LockQueueInfo
    {
        public Int64 UnknownBang;
        public Int64 Th32ModuleID;
    }
    #endregion


    #region HoistedField
    /// <summary>
    /// Couples a writer with a string. Cuisine is null after either constructor, and the
    /// parameterless one leaves all three fields null.
    /// </summary>
    internal class HoistedField
    {
        public String ColorOutLow;
        public TextWriter Emit2Data;
        public LockQueueInfo Cuisine;

        public HoistedField()
            : this(null, null)
        {
        }

        public HoistedField( TextWriter NoMatches, string FindCoffeeShop)
        {
            Cuisine = null;

            ColorOutLow = FindCoffeeShop;
            Emit2Data = NoMatches;
        }

        /// <summary>
        /// Reads straight from Emit2Data, so it needs a writer to be set. After SqlDecl, or after
        /// the parameterless constructor, the field is null.
        /// </summary>
        public Encoding AccessTokenUrl
        {
            get
            {
                return Emit2Data.Encoding;
            }
        }

        /// <summary>
        /// Disposes the writer, if any, and then clears the field. A later call finds null and only
        /// reassigns null.
        /// </summary>
        internal void SqlDecl()
        {
            if (Emit2Data != null) Emit2Data.Dispose();
            Emit2Data = null;
        }
    }
    #endregion

    #endregion

}
