/*
 * Keeps the ordered list of FakePolicy1 pages and one EnumTypeExpr of shared resources, and writes
 * the Pages object plus every page in it. SessionCulture adds pages and also registers each page's
 * ViewData with the shared resources; annotation calls attach to the page added last. HandleInput
 * writes the Pages object under Mocks, then each page in insertion order, then the shared
 * resources. Brush, image and font calls pass straight to the EnumTypeExpr, except that gradient
 * fills first emit an alpha brush through ExecuteCommand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FlexCel.Core;


using System.Drawing;using FlexCel.Render;using FlexCel.Drawing;
namespace FlexCel.Pdf
{
	/// <summary>
	/// Indirect reference to page object. Defines the page's contents and attributes.
	/// </summary>
	internal class GROUP_AFFINITY : ReplayStorage
	{
		/// <summary>
		/// Pages in insertion order. ReadMapping and GetRawPosition treat position 0 as page 1,
		/// while the indexer and FixtureSetUp use 0-based positions directly.
		/// </summary>
		private readonly List<FakePolicy1> CallFilters;
		internal int Mocks;
		/// <summary>
		/// Next value RemoveEnd hands out; it starts at 0 unless set from outside and grows by one
		/// for each page that receives it.
		/// </summary>
		internal int SettingMatcher;
		private readonly EnumTypeExpr Improvements;

		internal GROUP_AFFINITY(int ReadOutEvents, DockPosition SymbolStream, bool NewNode, SubSubDest ParamTypes)
		{
			CallFilters = new List<FakePolicy1>();
			Improvements = new EnumTypeExpr(SymbolStream, NewNode, ParamTypes);
			Mocks = ReadOutEvents;
		}

		internal void SessionCulture(int RawUrl, int Hasher, TPaperDimensions DeviceInfo)
		{
			FakePolicy1 List = new FakePolicy1(RawUrl, new ClientType(Hasher, DeviceInfo), new FieldsBuilder());
			CallFilters.Add(List);
			Improvements.AfterMap(List.ViewData);
		}

		/// <summary>
		/// True when a 1-based page number is out of range: with 3 pages, 0 and 4 give true, and 1
		/// to 3 give false.
		/// </summary>
		internal bool GetRawPosition(int NumberOfHits)
		{
			return NumberOfHits < 1 || NumberOfHits > CallFilters.Count;
		}

		/// <summary>
		/// Maps a 1-based page number to that page's EmployerIds, throwing ErrInvalidPageNumber
		/// with the number and the page count when GetRawPosition rejects it.
		/// </summary>
		internal int ReadMapping(int MemberMaps)
		{
			if (GetRawPosition(MemberMaps))
				PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, MemberMaps, CallFilters.Count);
			return CallFilters[MemberMaps - 1].EmployerIds;
		}

		internal FakePolicy1 this[int TextMarkers]
		{
			get { return CallFilters[TextMarkers]; }
		}

		/// <summary>
		/// The Resources token is written just before Improvements.HasParameters, so that call's
		/// output follows the key inside the Pages object. Each page is then written with its
		/// 0-based index and the total count, and Improvements.Properties is passed by reference,
		/// so CreateThunk may change it for later pages. The shared resources come last, through
		/// AddSyntaxError.
		/// </summary>
		internal void HandleInput(SimpleObjectC IdProperty, ArraySeq_bool BeginCount, GoogleConsumer SecondsRunning)
		{
			CV_fldattr.SetIsChecked(BeginCount, IdProperty, Mocks);
			ReplayStorage.InferWithType(IdProperty);
			ReplayStorage.CreateEventA(IdProperty, TPdfToken.TypeName, TPdfToken.PagesName);
			ListContinuous(IdProperty, BeginCount);
			ReplayStorage.MultiLanguage(IdProperty, TPdfToken.CountName, CallFilters.Count);
			TableItem.FindModelType(IdProperty, TPdfTokens.GetString(TPdfToken.ResourcesName));
			Improvements.HasParameters(IdProperty, BeginCount, true);
			ReplayStorage.ForwardEmail(IdProperty);
			CV_fldattr.TestBookmark(IdProperty);

			int pagesCount = CallFilters.Count;
			for (int i = 0; i < pagesCount; i++)
			{
				FakePolicy1 objPage = CallFilters[i];
				DomRegion.CreateThunk(IdProperty, Mocks, objPage, SecondsRunning, BeginCount, i, pagesCount, ref Improvements.Properties);
				objPage.ApiKey.GetTokenString(IdProperty, BeginCount, this);
			}

			Improvements.AddSyntaxError(IdProperty, BeginCount);
		}

		/// <summary>
		/// The Kids array lists each page's EmployerIds in list order, so the order of the
		/// SessionCulture calls sets the page order.
		/// </summary>
		private void ListContinuous(SimpleObjectC FirstRecord, ArraySeq_bool IsVirtualCall)
		{
			TableItem.FindModelType(FirstRecord, TPdfTokens.GetString(TPdfToken.KidsName) +" " + TPdfTokens.GetString(TPdfToken.OpenArray));
			for (int i = 0; i < CallFilters.Count; i++)
			{
				CV_fldattr.GetViewSource(FirstRecord, CallFilters[i].EmployerIds);
			}
			TableItem.FindModelType(FirstRecord, TPdfTokens.GetString(TPdfToken.CloseArray));
		}

		internal BackingField UpdateCaret(SimpleObjectC DroppedDups, TFontMapping SpaRoom9, TUIFont ItemConverter, bool SignReturnTo, TFontEmbed InputHint, TFontSubset RootDirectory, bool NewReference, TPdfType ResponseFlag, ModuleMetadata IsNewSlot, ref CompileSym DockItem, bool ElementType, out double Orderings)
		{
			return Improvements.ReadAllForward(DroppedDups, SpaRoom9, ItemConverter, SignReturnTo, InputHint, RootDirectory, NewReference, ResponseFlag, IsNewSlot, ref DockItem, ElementType, out Orderings);
		}

		internal BackingField PathAttribute(TFontMapping ParameterType, TUIFont MapPath, bool IsFamily, TFontEmbed Clustered, TFontSubset IsComImport, bool IsTryCast, TPdfType CssClass, ModuleMetadata CountChanging)
		{
			return Improvements.NeedsDummy(ParameterType, MapPath, IsFamily, Clustered, IsComImport, IsTryCast, CssClass, CountChanging);
		}

		internal void SetHoleState(SimpleObjectC PausedReason, TUIImage NoConflicts, Stream IgnoreCase, long ThisParameter, bool TheItems, TUIRectangle FireTimestamp)
		{
			Improvements.EventProcessed(PausedReason, NoConflicts, IgnoreCase, ThisParameter, TheItems, FireTimestamp);
		}

		internal void Abandon(SimpleObjectC Channels, TUIHatchBrush ListenPort)
		{
			Improvements.GetHomeFolder(Channels, ListenPort.HatchStyle, ListenPort.ForegroundColor);
		}

		internal void Search2(SimpleObjectC Facility, TUITextureBrush VimHost, double[] ChildObject)
		{
			Improvements.MarkAsReserved(Facility, VimHost.Image, ChildObject);
		}

		/// <summary>
		/// The alpha brush from ExecuteCommand is emitted before the color gradient, and both get
		/// the same rectangles and string.
		/// </summary>
		internal void ReadAsInt32(SimpleObjectC AsBsonArray, TUILinearGradientBrush MarkerColor, TUIRectangle PublicProperty, TUIRectangle BuiltinType, string BlockStack)
		{
			TUIColorBlend aBlend = MarkerColor.InterpolationColors;
			ExecuteCommand(AsBsonArray, PublicProperty, BuiltinType, BlockStack, aBlend);
			Improvements.FindWith(AsBsonArray, ThisIsNoJoke.IsCommitted, aBlend, PublicProperty, PublicProperty.Location, BuiltinType, BlockStack);
		}

		private void ExecuteCommand(SimpleObjectC LogFactory, TUIRectangle VirtualPaths, TUIRectangle FirstExtent, string CodeSize, TUIColorBlend CheckpointData)
		{
			// Emits nothing when the blend is empty, when Performers is false, or when every stop
			// is fully opaque (0xFF).
			int stops = CheckpointData.Count;

			if (stops > 0 && LogFactory.Performers)
			{
				int commonAlpha = CheckpointData[0].Color.A;
				bool include = commonAlpha != 0xFF;

				// Any stop whose alpha differs from the first marks the blend as mixed with -1:
				// alphas 128,128 stay uniform at 128, while 255,0 become -1.
				for (int i = 1; i < stops; i++)
				{
					if (CheckpointData[i].Color.A != commonAlpha)
					{
						commonAlpha = -1;
						include = true;
						break;
					}
				}

				if (include)
				{
					int aFillAlpha;
					ShortParser fill;
					
					// Mixed alpha becomes a gradient whose stop colors have all three components
					// set to that stop's alpha, drawn with brush alpha 0xFF. Uniform alpha instead
					// uses that alpha with an empty ShortParser.
					if (commonAlpha == -1)
					{
						aFillAlpha = 0xFF;
						TUIColorBlend inter = new TUIColorBlend(CheckpointData.Count);
						
						for (int i = 0; i < CheckpointData.Count; i++)
							inter[i] = new TUIGradientStop(CheckpointData[i].Position, TUIColor.FromArgb(CheckpointData[i].Color.A, CheckpointData[i].Color.A, CheckpointData[i].Color.A));

						// The mask is built with ThisIsNoJoke.IsCommitted and
						// VirtualPaths.Location for either caller, including CanConvertTo with a
						// path gradient.
						fill = Improvements.AsyncContinue(ThisIsNoJoke.IsCommitted, inter, VirtualPaths, VirtualPaths.Location, FirstExtent, CodeSize, false).DeleteWorkItem();
					}
					else
					{
						aFillAlpha = commonAlpha;
						fill = new ShortParser(null, null);
					}

					SameContents(LogFactory, aFillAlpha, TPdfToken.CommandSetAlphaBrush, fill , OAuthProvider.ToOrdinal(VirtualPaths, true));
				}
			}
		}

		internal void CanConvertTo(SimpleObjectC BodyHandler, TUIPathGradientBrush OkCommand, TUIRectangle AstNodes, TUIRectangle QueryCompleted, TPointF MINUTES, string OAuthAuthText)
		{
			TUIColorBlend aBlend = OkCommand.InterpolationColors;
			ExecuteCommand(BodyHandler, AstNodes, QueryCompleted, OAuthAuthText, aBlend);
			Improvements.FindWith(BodyHandler, ThisIsNoJoke.TheNode, aBlend, AstNodes, MINUTES, QueryCompleted, OAuthAuthText);
		}

		internal void SameContents(SimpleObjectC NIndexesWas, int SendQueueSize, TPdfToken HistorySize, ShortParser TypeKeyword, string FauxPrefixPath)
		{
			Improvements.BindProperty(NIndexesWas, SendQueueSize, HistorySize, TypeKeyword, FauxPrefixPath);
		}

		#region IPdfPage call forwards
		/// <summary>
		/// Annotations go to the last page added; with no pages this call and the next two do
		/// nothing.
		/// </summary>
		internal void CompleteChunk(double CountryType, double Street1, double Synthesized, double DoubleNull, string PrimalityTest)
		{
			if (CallFilters.Count <= 0) return;
			CallFilters[CallFilters.Count - 1].ApiKey.LoadBindings(new TriggerEchoJob(CountryType, Street1, Synthesized, DoubleNull, PrimalityTest));
		}

		internal void ReadLeb128(double ZoomToWindow, double HasContent, double EmptySubject, double CorProcess, int LineHeight, double GetName, double OutputFiles)
		{
			if (CallFilters.Count <= 0) return;
			CallFilters[CallFilters.Count - 1].ApiKey.LoadBindings(new StatementList(ZoomToWindow, HasContent, EmptySubject, CorProcess, LineHeight, GetName, OutputFiles));
		}

		internal void DefineConstant(double Dialogs, double BuiltinTypes, double XrdsAutoAnswer, double NoMatch, string IsDirty, TPdfCommentProperties AddressFamily)
		{
			if (CallFilters.Count <= 0) return;
			CallFilters[CallFilters.Count - 1].ApiKey.LoadBindings(new OrderDto(Dialogs, BuiltinTypes, XrdsAutoAnswer, NoMatch, IsDirty, AddressFamily));
		}

		#endregion

		/// <summary>
		/// TestAsInt64 turns the signature and page count into a 0-based index used directly on
		/// CallFilters; an index outside 0 to Count-1 makes the list indexer throw.
		/// </summary>
		internal FakePolicy1 FixtureSetUp(TPdfSignature Renderers)
		{
			int position = GoogleConsumer.TestAsInt64(Renderers, CallFilters.Count);
			FakePolicy1 fp = CallFilters[position];

			return fp;
		}

		/// <summary>
		/// Gives the last page the next SettingMatcher value only once. A page whose NestedFamily
		/// is already 0 or more keeps it, so repeated calls don't use up numbers. Throws when there
		/// are no pages.
		/// </summary>
		internal void RemoveEnd()
		{
			FakePolicy1 PageData = CallFilters[CallFilters.Count - 1];
			if (PageData.NestedFamily >= 0) return;
			PageData.NestedFamily = SettingMatcher;
			SettingMatcher++;
		}

		public int NamespaceUri { get { return CallFilters.Count; } }

		/// <summary>
		/// Sets IdConvention on the last page added, and needs at least one page.
		/// </summary>
		internal void GetValueFromY(int BigNumber)
		{			
			CallFilters[CallFilters.Count - 1].IdConvention = BigNumber;
		}
	}
}
