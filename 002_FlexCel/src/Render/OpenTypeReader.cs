/*
 * Helper types for rendering workbooks to HTML, images and tagged PDF. They group objects by cell
 * position, group formats and build their CSS, look up merged ranges, hold image settings, write
 * to files, and emit PDF structure tags. Several collections key their entries by coordinates and
 * append to arrays by building a longer copy, so arrays already handed out keep their old
 * contents. The PDF tagger depends on call order: setup and queued objects are read only at the
 * next TagsInPage call, and TagsTeardown closes whatever table is still open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using FlexCel.Core;
using FlexCel.Pdf;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace FlexCel.Render
{
	#region file MapReader
	/// <summary>
	/// Multimap from a key built by AdoAdapter.DoResolveName out of two ints to every
	/// EffectsManager registered for that pair.
	/// </summary>
	internal class MapReader: Dictionary<long, EffectsManager[]>
	{


		/// <summary>
		/// Appends ExpectedType to the array for the key, so adding the same value twice stores it
		/// twice. A one-longer copy replaces the old array rather than growing it.
		/// </summary>
		public void RemoveListener(int ImageSize, int MasterStatus, EffectsManager ExpectedType)
		{
			long Key = AdoAdapter.DoResolveName(ImageSize, MasterStatus);
			EffectsManager[] Lookup;
			if (TryGetValue(Key, out Lookup)) //must remove all values and reinsert them again. The map slot list is read-only.
			{
				EffectsManager[] NewList = new EffectsManager[Lookup.Length + 1];
				Array.Copy(Lookup, 0, NewList, 0, Lookup.Length);
				NewList[Lookup.Length] = ExpectedType;
				Lookup = NewList;
			}
			else
			{
				Lookup = new EffectsManager[1];
				Lookup[0] = ExpectedType;
			}
			this[Key] = Lookup;


		}

		/// <summary>
		/// Scans a GuidValue by CurrentState block whose corner is (BaseAddress, SystemFlags). For
		/// example, 3, 5, 2, 2 looks up (3,5), (3,6), (4,5) and (4,6), and a hit at (4,6) lands in
		/// AssignToken[1,1]. The grid is created only on the first hit, so with no hits, or with a
		/// zero or negative size, it returns false and leaves AssignToken null.
		/// </summary>
		public bool AddTagSet(int BaseAddress, int SystemFlags, int GuidValue, int CurrentState, out EffectsManager[,][] AssignToken)
		{
			AssignToken = null;
			for (int i = 0; i < GuidValue; i++)
			{
				for (int j = 0; j < CurrentState; j++)
				{
					EffectsManager[] Handlers;
					if (!TryGetValue(AdoAdapter.DoResolveName(BaseAddress + i, SystemFlags + j), out Handlers)) continue;
					if (AssignToken == null) AssignToken = new EffectsManager[GuidValue, CurrentState][];
					AssignToken[i, j] = Handlers;
				}
			}
			return AssignToken != null;
		}
	}
	#endregion
	#region file SetState
	internal class SetState
	{
		private Dictionary<int, bool> OrderID = new Dictionary<int, bool>();

		/// <summary>
		/// Returns true only if every key from MainModule to MainModule+KeyRemapMode-1 is already
		/// present, which is vacuously true when KeyRemapMode is zero or less. At the first missing
		/// key it returns false. Only a single-key check records MainModule, so a repeat call with
		/// count 1 then returns true; wider checks never record anything.
		/// </summary>
		internal bool RecordEvents(int MainModule, int KeyRemapMode)
		{

			for (int i = 0; i < KeyRemapMode; i++)
			{
				if (!OrderID.ContainsKey(MainModule + i))
				{
					if (KeyRemapMode == 1) OrderID.Add(MainModule, true);
					return false;
				}
			}
			return true;
		}
	}
	#endregion
	#region file TwoEndpoint
	internal class TwoEndpoint
	{
		internal int StatePaused;
		internal int WithEvents;
		internal string TaggerSource;
		internal string MutualAuth;
		internal bool ExactBinding;
		internal THtmlImageFormat QuartzSchema;

		internal TwoEndpoint(int PendingInvite, int SeatTypeId, string TextViewState, bool ExpiresIn, THtmlImageFormat WrappedTarget, string RootDirectory)
		{
			StatePaused = PendingInvite;
			WithEvents = SeatTypeId;
			TaggerSource = TextViewState;
			ExactBinding = ExpiresIn;
			QuartzSchema = WrappedTarget;
			// MutualAuth takes the last constructor argument, not the one after TextViewState.
			MutualAuth = RootDirectory;
		}
	}
	#endregion
	#region file ExitCommand
	internal class ExitCommand : List<DerivedEvent>
	{
	}
	#endregion
	#region file TcpConnection
	/// <summary>
	/// Index from a (sheet, top, left) position to the named ranges whose corner is there.
	/// </summary>
	internal class TcpConnection : Dictionary<ConnegMessage, TXlsNamedRange[]> 
	{
		/// <summary>
		/// Walks the names from NamedRangeCount down to 1 and skips built-in names and those with
		/// SheetIndex below 1. Because of that order, names sharing a position are stored from
		/// highest index to lowest. Calling it twice appends the same names again.
		/// </summary>
		internal void RemovePaging(ExcelFile CurrentExtents)
		{
			for (int i = CurrentExtents.NamedRangeCount; i>0; i--)
			{
				TXlsNamedRange Ext = CurrentExtents.GetNamedRange(i);
				if (Ext.BuiltIn || Ext.SheetIndex < 1) continue;

				ConnegMessage Cond = new ConnegMessage(Ext.SheetIndex, Ext.Top, Ext.Left);
				TXlsNamedRange[] Merging;
				if (TryGetValue(Cond, out Merging))
				{
					Array.Resize(ref Merging, Merging.Length + 1);
					Merging[Merging.Length-1] = Ext;
					// Array.Resize gives a new array, so it must be stored back under the key.
					this[Cond] = Merging;
				}
				else 
				{
					this[Cond] = new TXlsNamedRange[] {Ext};
				}
			}
		}

	}
	#endregion
	#region file CopyState
	/// <summary>
	/// Treats two formats as equal when the fill colour, font and alignment fields that FromName
	/// turns into CSS match.
	/// </summary>
	internal class CopyState : IEqualityComparer<TFlxFormat>
	{
		#region IEqualityComparer<TFlxFormat> Members

		public bool Equals(TFlxFormat ChildNodes, TFlxFormat SomeList)
		{
			// For solid fills only the foreground colour matters. For other fills the background
			// colour matters, and so does whether the pattern is None, since FromName paints a
			// None fill only when a default colour is given.
			if (ChildNodes.FillPattern.Pattern == TFlxPatternStyle.Solid)
			{
				if (SomeList.FillPattern.Pattern != TFlxPatternStyle.Solid) return false;
				if (ChildNodes.FillPattern.FgColor != SomeList.FillPattern.FgColor) return false;
			}
			else
			{
				if (SomeList.FillPattern.Pattern == TFlxPatternStyle.Solid) return false;
				if ((ChildNodes.FillPattern.Pattern == TFlxPatternStyle.None) != (SomeList.FillPattern.Pattern == TFlxPatternStyle.None)) return false;
				if (ChildNodes.FillPattern.BgColor != SomeList.FillPattern.BgColor) return false;
			}

			if (ChildNodes.Font.Color != SomeList.Font.Color) return false;
			if (ChildNodes.Font.Size20 != SomeList.Font.Size20) return false;
			if (ChildNodes.Font.Style != SomeList.Font.Style) return false;
			if (ChildNodes.Font.Name != SomeList.Font.Name) return false;
			if (ChildNodes.HAlignment != SomeList.HAlignment) return false;
			if (ChildNodes.VAlignment != SomeList.VAlignment) return false;
			if (ChildNodes.WillWrap != SomeList.WillWrap) return false;

			return true;
		}

		public int GetHashCode(TFlxFormat TryToken)
		{
			// Picks the fill colour the same way Equals does, so equal formats get equal hashes.
			// The pattern kind is not hashed, so a solid and a patterned fill with one colour
			// collide and only Equals tells them apart.
			return BackingField.LogExpected(TryToken.FillPattern.Pattern == TFlxPatternStyle.Solid? TryToken.FillPattern.FgColor : TryToken.FillPattern.BgColor,
				TryToken.Font.Color,
				TryToken.Font.Size20,
				(int)TryToken.Font.Style,
				TryToken.Font.Name,
				(int)TryToken.HAlignment,
				(int)TryToken.VAlignment,
				TryToken.WillWrap);
		}

		#endregion
	}
	#endregion
	#region file SecondClass
	/// <summary>
	/// An int paired with CSS text; sorting and comparing use only the text.
	/// </summary>
	internal struct SecondClass : IComparable
	{
		internal int Logger;
		internal string Outputs;

		public SecondClass(ExcelFile ShowLogo, TFlxFormat ReadWindow, int NumPages, string TakeCount, TUIColor TargetProperty, double Latitude)
		{
			Logger = NumPages;
			// Appends a closing " }" and a newline after the declarations; nothing here writes the
			// selector or the opening brace.
			Outputs = FromName(ShowLogo, ReadWindow, TakeCount, TargetProperty, Latitude) + " }" + Environment.NewLine;
		}

		public SecondClass(int HasLoadError, string AllTypes)
		{
			Logger = HasLoadError;
			Outputs = AllTypes;
		}

		/// <summary>
		/// Builds CSS declarations, each on its own line ending in CRLF. Fill comes first, then
		/// colour, size, weight, style, family, alignment and wrapping. ConnectTimeout scales the
		/// font size, and a true Secure leaves out text-align for general alignment.
		/// </summary>
		internal static string FromName(ExcelFile OnSerialized, TFlxFormat LParToken, string RouteResolver, TUIColor GrandChildInt, double ConnectTimeout, bool Secure = false)
		{
			StringBuilder Result = new StringBuilder();

			if (LParToken.FillPattern.Pattern == TFlxPatternStyle.Solid)
			{
				HandleEvent(OnSerialized, LParToken.FillPattern.FgColor, Result, GrandChildInt);
			}
			else if (LParToken.FillPattern.Pattern == TFlxPatternStyle.None)
			{
				// A None fill is painted only when a default colour is given, by resolving
				// Automatic against it.
				if (!GrandChildInt.IsEmpty) HandleEvent(OnSerialized, TExcelColor.Automatic, Result, GrandChildInt);
			}
			else HandleEvent(OnSerialized, LParToken.FillPattern.BgColor, Result, GrandChildInt);

			JsonAndHtml(Result, "  color:" + TextLayer.CloseNamespace(OnSerialized, LParToken.Font.Color, Colors.Black) + ";");
			Result.Append("  font-size:");
			// Size20 is in twentieths of a point: 220 with a scale of 1.5 gives 11 × 1.5 = 16.5
			// and prints "16.5". Invariant culture keeps a dot as the decimal mark.
			Result.Append((LParToken.Font.Size20/20d*ConnectTimeout).ToString("0.#", System.Globalization.CultureInfo.InvariantCulture));
			// Completes the font-size line started by the two plain Appends above.
			JsonAndHtml(Result, "pt;");

			string Bold = (LParToken.Font.Style & TFlxFontStyles.Bold) !=0? "bold" : "normal";
			JsonAndHtml(Result, "  font-weight:" + Bold + ";");

			string Italic = (LParToken.Font.Style & TFlxFontStyles.Italic) !=0? "italic" : "normal";
			JsonAndHtml(Result, "  font-style:" + Italic + ";");

			JsonAndHtml(Result, "  font-family:" + RouteResolver + ";");

			string Align = "left";
			switch (LParToken.HAlignment)
			{
				case THFlxAlignment.left: Align = "left"; break;
				case THFlxAlignment.center: 
				case THFlxAlignment.center_across_selection: Align = "center"; break;
				case THFlxAlignment.right: Align = "right"; break;
				case THFlxAlignment.fill:
				case THFlxAlignment.justify: 
				case THFlxAlignment.distributed: Align = "justify"; break;
				// General alignment keeps the default "left".
				case THFlxAlignment.general:
					break;
				default:
					break;
			}
			if (!Secure || LParToken.HAlignment != THFlxAlignment.general) 
				JsonAndHtml(Result , "  text-align:" + Align + ";");

			string VAlign = "top";
			switch (LParToken.VAlignment)
			{
				case TVFlxAlignment.top: VAlign = "top"; break;
				case TVFlxAlignment.center: VAlign = "middle"; break;
				case TVFlxAlignment.bottom: VAlign = "bottom"; break;
				// Justify and distributed have no vertical-align match and stay "top".
				case TVFlxAlignment.justify: break;
				case TVFlxAlignment.distributed: break;
				default:
					break;
			}
			JsonAndHtml(Result, "  vertical-align:" + VAlign + ";");

			string Wrap = LParToken.WillWrap? "normal" : "nowrap";
			JsonAndHtml(Result, "  white-space:" + Wrap + ";");

			return Result.ToString();
		}

		/// <summary>
		/// Resolves the colour against the default ActualName and writes no background when the
		/// result is empty.
		/// </summary>
		private static void HandleEvent(ExcelFile InnerSelector, TExcelColor IsEndElement, StringBuilder Severity, TUIColor ActualName)
		{
			TUIColor Color = IsEndElement.ToColor(InnerSelector, ActualName);
			if (Color.IsEmpty) return;

			JsonAndHtml(Severity, "  background-color:" + THtmlColors.GetColor(Color) + ";");
		}

		private static void JsonAndHtml(StringBuilder DefaultSize, string DockItem)
		{
			DefaultSize.Append(DockItem);
			DefaultSize.Append("\r\n");

		}

		
		
		#region IComparable Members

		/// <summary>
		/// A non-SecondClass argument always makes this instance sort first. Equal CSS compares as
		/// 0 even when Logger differs.
		/// </summary>
		public int CompareTo(object BTreeLocations)
		{
			if (!(BTreeLocations is SecondClass))
				return -1;
			SecondClass Us = (SecondClass)BTreeLocations;

			return string.Compare(Outputs, Us.Outputs, StringComparison.Ordinal);
		}

		#endregion
	}
	#endregion
	#region file SimpleJob
	/// <summary>
	/// A look up table with columns, rows, and cells that will contain those columns rows and cells when merged.
	/// REmember that rows might not be merged, but in this case, the lookup table will point to a different column, so take that into acount.
	/// </summary>
	internal class SimpleJob
	{

		/// <summary>
		/// Each key in a registered range's WrapperLogger..RolesAttribute span maps to an Assigner
		/// that holds the ranges covering that key.
		/// </summary>
		internal Dictionary<int, Assigner> FHasInlAsm;


		internal SimpleJob()
		{
			FHasInlAsm = new Dictionary<int, Assigner>();
		}

		internal void RegisterPing(int IsSentinel, int SelectionStart, int FileReader, int CanSplit)
		{
			// Ranges with reversed bounds are ignored.
			if (FileReader < IsSentinel || CanSplit < SelectionStart) return;
			if (IsSentinel == FileReader && SelectionStart == CanSplit) return; //empty range
			LeafFieldList WindowCommands = new LeafFieldList(IsSentinel, SelectionStart , FileReader, CanSplit);

			AutoRegister(WindowCommands);

		}

		private bool DeleteDefault(int IsPrimitive, out Assigner Accepts)
		{
			return FHasInlAsm.TryGetValue(IsPrimitive, out Accepts); 
		}

		/// <summary>
		/// Adds the range to the Assigner of every key in its span, creating Assigners when
		/// missing. SetPinvokeMap gets the range by ref and may change it. The pass then repeats,
		/// so keys in a changed span are registered too, and it stops once a whole pass leaves the
		/// range unchanged. The loop bound is read from WindowCommands, so a change also takes
		/// effect within the current pass.
		/// </summary>
		private void AutoRegister(LeafFieldList WindowCommands)
		{
			LeafFieldList OldWindowCommands;
			do
			{
				OldWindowCommands = WindowCommands;
				for (int r = WindowCommands.WrapperLogger; r <= WindowCommands.RolesAttribute; r++)
				{
					Assigner TabExpansion;
					if (!DeleteDefault(r, out TabExpansion))
					{
						TabExpansion = new Assigner();
						FHasInlAsm.Add(r, TabExpansion);
					}
					TabExpansion.SetPinvokeMap(ref WindowCommands);
				}
			} while (OldWindowCommands != WindowCommands); //If the bounds didn't change, we already have this range.

		}

		/// <summary>
		/// With no Assigner for BundleInit, returns a one-cell range whose corners are both
		/// (JoinVariable, BundleInit). Otherwise the Assigner decides the range.
		/// </summary>
		internal TXlsCellRange ActiveBuffer2(int JoinVariable, int BundleInit)
		{
			Assigner Columns;
			if (!DeleteDefault(BundleInit, out Columns))
			{
				return new TXlsCellRange(JoinVariable, BundleInit, JoinVariable, BundleInit);
			}

			return Columns.AddConsumer(JoinVariable, BundleInit);

		}
	}
	#endregion
	#region file LeafFieldList
	/// <summary>
	/// Four range bounds: DecimalCtorInt..ReuseSlot on one axis and WrapperLogger..RolesAttribute
	/// on the other, as RegisterPing checks them.
	/// </summary>
	internal struct LeafFieldList: IComparable
	{
		internal int DecimalCtorInt;
		internal int ReuseSlot;
		internal int WrapperLogger;
		internal int RolesAttribute;

		public LeafFieldList(int OffLabel, int MainWindowBusy, int Products, int CurrentMember)
		{
			this.DecimalCtorInt = OffLabel;
			this.WrapperLogger = MainWindowBusy;
			this.ReuseSlot = Products;
			this.RolesAttribute = CurrentMember;
		}

		#region IComparable Members

		/// <summary>
		/// Orders by DecimalCtorInt only, so a 0 here does not mean Equals is true.
		/// </summary>
		public int CompareTo(object IsSized)
		{
			if (!(IsSized is LeafFieldList))
				return -1;
			LeafFieldList Other = (LeafFieldList)IsSized;

			return DecimalCtorInt.CompareTo(Other.DecimalCtorInt);
		}

		#endregion

		public override bool Equals(object ArrayOfArrays)
		{
			if (!(ArrayOfArrays is LeafFieldList)) return false;
			LeafFieldList Us = (LeafFieldList)ArrayOfArrays;

			return this.DecimalCtorInt == Us.DecimalCtorInt
				&& this.ReuseSlot == Us.ReuseSlot
				&& this.WrapperLogger == Us.WrapperLogger
				&& this.RolesAttribute == Us.RolesAttribute;
		}


		public override int GetHashCode()
		{
			// Hashes the same four fields that Equals compares.
			return BackingField.DefineMethod(this.DecimalCtorInt,
				this.WrapperLogger,
				this.ReuseSlot,
				this.RolesAttribute);
		}

		/// <summary>
		/// == and != go through Equals, so they compare all four bounds.
		/// </summary>
		public static bool operator == (LeafFieldList StateReason, LeafFieldList ClientType)
		{
			return StateReason.Equals(ClientType);
		}

		public static bool operator != (LeafFieldList StateReason, LeafFieldList ClientType)
		{
			return !StateReason.Equals(ClientType);
		}
	}
	#endregion
	#region file WindowSettings
	/// <summary>
	/// Settings for rendering images; TypeResolver starts as TUIColor.Empty.
	/// </summary>
	internal class WindowSettings
	{
		internal double ReferenceRef;
		internal TUISmoothingMode MutableS;
		internal TUIInterpolationMode SchemeField;
		internal bool ExternalTcp;
		internal TImageNaming NestedMask;
		internal TUIColor TypeResolver;
		internal bool WordLeft;

		internal WindowSettings() { TypeResolver = TUIColor.Empty; }

		/// <summary>
		/// Copies each of the seven fields into a new instance and returns it as object.
		/// </summary>
		public object SetPrimaryKeys()
		{

			return new WindowSettings()
					{
						ReferenceRef = this.ReferenceRef,
						MutableS = this.MutableS,
						SchemeField = this.SchemeField,
						ExternalTcp = this.ExternalTcp,
						NestedMask = this.NestedMask,
						TypeResolver = this.TypeResolver,
						WordLeft =this.WordLeft
					};
		}
	}
	#endregion
	#region file BindResult
	internal class BindResult
	{
		internal WindowSettings VimDataImpl;
		internal THtmlImageFormat Conditionals;

		internal BindResult(WindowSettings FontHeight, THtmlImageFormat FilterStart)
		{
			VimDataImpl = FontHeight;
			Conditionals = FilterStart;
		}
	}
	#endregion
	#region file ProfilingLevel
	internal abstract class ProfilingLevel
	{
		/// <summary>
		/// Opens the path for exclusive writing and lets the subclass write through GetRuntimeMain.
		/// LocalName chooses overwriting; without it, CreateNew fails if the file exists.
		/// VisibilityHint is set once the stream opens, so any IOException raised while writing is
		/// rethrown.
		/// </summary>
		internal void CreateCore(bool NewRangeStop, bool LocalName, string SubSomething)
		{
			bool VisibilityHint = false;
			try
			{
				FileMode BreakExpected = FileMode.CreateNew;
				if (LocalName) BreakExpected = FileMode.Create;
				using (FileStream OptionalTest = new FileStream(SubSomething, BreakExpected, FileAccess.Write, FileShare.None))
				{
					VisibilityHint = true;
					GetRuntimeMain(OptionalTest);
				}
			}
			catch (IOException Exception)
			{
				// An IOException is swallowed only when NewRangeStop and LocalName are both set,
				// the file never opened, WriterNode.WhenCompleteDo() is true and the error is a
				// sharing violation. Then nothing is written, and a THtmlSaveSharingViolationError
				// is traced if FlexCelTrace.LineCount is set.
				if (!NewRangeStop || !LocalName) throw;
				if (VisibilityHint) throw; //if the file existed, we alredy checked for read only.
				if (!WriterNode.WhenCompleteDo()) throw;
				    
				if (MoveViewRight(Exception)) throw;
				if (FlexCelTrace.LineCount) FlexCelTrace.TextInput( new THtmlSaveSharingViolationError(Exception.Message, SubSomething));
			}

		}
		protected abstract void GetRuntimeMain(Stream PropertyList);

		#region No Inlining
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SecuritySafeCritical]
		internal static bool MoveViewRight(IOException ImportFromFile)
		{
			// If reading the HRESULT throws SecurityException, this stays 0, which counts as not a
			// sharing violation, so the caller rethrows.
			int LabelCtor = 0;
			try 
			{ 
				LabelCtor = Marshal.GetHRForException(ImportFromFile); 
			}
			catch (System.Security.SecurityException) 
			{ 
			}

			if (LabelCtor != -2147024864) return true; //0x80070020: The process can't access the file because it is being used by another process. (Sharing VIOLATION)

			return false; //File is read only
		}
		#endregion
	}
	#endregion
	#region file MessageChunk
	
	internal class MessageChunk: ProfilingLevel
	{
		private TUIImage LineTerminator;
		private THtmlImageFormat CurrentList;

		internal MessageChunk(TUIImage ActiveDocument,  THtmlImageFormat Artists)
		{
			LineTerminator = ActiveDocument;
			CurrentList = Artists;
		}

		
		/// <summary>
		/// Saves the image in the format TextLayer.ProcessFile gives for CurrentList.
		/// </summary>
		protected override void GetRuntimeMain(Stream Suffix)
		{
			LineTerminator.Save(Suffix, TextLayer.ProcessFile(CurrentList));
		}
	}
	#endregion
	#region file SiblingType
	/// <summary>
	/// Builds the PDF structure tree: one "Workbook" root whose children are the tables of each
	/// sheet, tagged page by page.
	/// </summary>
	internal class SiblingType: IPdfTagActions
	{
		/// <summary>
		/// Structure id of the root; stays -1 until the first page reserves it.
		/// </summary>
		private int Decrement = -1;
		/// <summary>
		/// Ids of finished tables, later attached as the root's children.
		/// </summary>
		private List<int> Suffix = new List<int>();
		private ActivityDay InjectNodes;
		private PossibleMatch Culture;
		private int FlushDelay;
		private bool Iscarded;
		private bool EndLineKey;
		private TSheetType ParseTotal;

		public SiblingType(bool ProgressDialog)
		{
			EndLineKey = ProgressDialog;
			
		}

		#region IPdfTagActions Members

		public void TagsInPage(int Tooltip, IPdfPageTagger CurrentObject)
		{
			if (Decrement <= 0) Decrement = CurrentObject.GetObjectIds(1);
			
			if (Culture == null)
			{
				int WorkingFiles = CurrentObject.GetObjectIds(1); //One per row
				// Ceiling division: 10 cells with a tab area of 4 give 9/4+1 = 3 groups. With 0
				// cells, -1/4 is 0 in C#, so 1.
				int Skip = (FlushDelay - 1) / NewFolding.GetTabArea(EndLineKey) + 1; //One per col
				if (Skip < 1) Skip = 1;
				// Charts reserve no column-group ids and pass -1.
				int SkipCount = ParseTotal == TSheetType.Chart? -1 : CurrentObject.GetObjectIds(Skip); //Column Groups.
				int ClearKnownTypes = CurrentObject.GetObjectIds(FlushDelay); //Cells.

				Culture = new PossibleMatch(WorkingFiles, SkipCount, Skip, ClearKnownTypes, FlushDelay, EndLineKey, ParseTotal);
			}
			if (InjectNodes != null) //This is called once per page, and its the only chance we have to add tags to any graph drawn bitween pages.
			{
				InjectNodes.OnChanged(Culture, CurrentObject);
				InjectNodes = null;
			}

			if (Iscarded) //This is called once per page, but a single table might cover more than one page, so only end it when it has been completely drawn.
			{
				Culture.TestStrictRead(Decrement, CurrentObject);
				
				Suffix.Add(Culture.EventLog);
				Culture = null;
				Iscarded = false;
			}
		}

		/// <summary>
		/// When no page was ever tagged, the root id is still -1 and no structure is written.
		/// Otherwise it closes any open table and writes the root with no parent.
		/// </summary>
		public void TagsTeardown(IPdfTeardownTagger MetaData)
		{
			if (Decrement < 0) return;
			if (Culture != null) 
			{
				Culture.TestStrictRead(Decrement, MetaData);
				Suffix.Add(Culture.EventLog);
			}
			MetaData.AddStructTag(Decrement, -1, Suffix, "Workbook", null);		
		}
		
		/// <summary>
		/// Maps the custom tag names to standard PDF structure types so readers can interpret them.
		/// </summary>
		public void DefineRoles(IPdfRoleTag Sharded)
		{
			Sharded.AddRole("Chart", "Figure");
			Sharded.AddRole("Chartsheet", "Sect");
			Sharded.AddRole("Diagram", "Figure");
			Sharded.AddRole("Dialogsheet", "Sect");
			Sharded.AddRole("Macrosheet", "Sect");
			Sharded.AddRole("TextBox", "Art");
			Sharded.AddRole("Workbook", "Document");
			Sharded.AddRole("Worksheet", "Sect");


		}

		#endregion

		/// <summary>
		/// Only marks the table finished; it is closed at the next TagsInPage, after all of its
		/// pages are drawn.
		/// </summary>
		internal void PushOptional()
		{
			Iscarded = true;
		}

		/// <summary>
		/// These values are read only when TagsInPage builds a new table, so they must be set
		/// before that page.
		/// </summary>
		internal void ToThisAssembly(TSheetType MaxLevel, int NotMapped2)
		{
			FlushDelay = NotMapped2;
			ParseTotal = MaxLevel;
		}

		/// <summary>
		/// Queues an object; it is attached to the current table at the next TagsInPage.
		/// </summary>
		internal void GetWriter(int AsDouble, string NLogDir, AnnotationSym VirtualPaths)
		{
			FindEventNode();
			InjectNodes.OffsetPolygons(AsDouble, NLogDir, VirtualPaths);
		}

		private void FindEventNode()
		{
			if (InjectNodes == null) InjectNodes = new ActivityDay();
		}

		/// <summary>
		/// Also queues into the same pending ActivityDay, which the next TagsInPage flushes and
		/// clears.
		/// </summary>
		internal void TestRegex(int UnixEpoch, int EndExpression, int HasPublicKey)
		{
			this.FindEventNode();
			this.InjectNodes.RunTests(UnixEpoch, EndExpression, HasPublicKey);
		}
	}
	#endregion
}
