/*
 * Expression nodes here each evaluate their StreamResponse operands through InitToolbar with the
 * same index, rectangle and Guid, and combine the results with one arithmetic or trigonometric
 * rule. Each node reports a short operator token through GetShadedAreas and clones itself through
 * AsyncMethod with a MouseHover. The TopicSender subclasses and SystemAccount group several
 * StreamResponse fields and deep-copy them through DoPurge. MvxImageCache resolves a text like
 * "2wd3" to a cached StreamResponse scaled by its leading and trailing integers. FileActions sorts
 * a cell range: it recalculates, builds one AttachCommand key per row or column, hands the buffer
 * to KeyboardMap.OrDefault, then moves lines through a scratch line until each entry sits at its
 * recorded index.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using System.Linq;
using System.Globalization;

namespace FlexCel.Core
{
/// <summary>
/// Single-operand node whose only state is Active; equality, hashing and the textual form all come
/// from that one StreamResponse.
/// </summary>
internal abstract class ExPolygon: LocalBinding
	{
		internal StreamResponse Active;

		public override string ToString()
		{
			return GetType().Name + "{" + Active.ToString() + "}";
		}


		/// <summary>
		/// Delegates to Grouping3, so a named operand yields its name and an unnamed one yields its
		/// freshly computed value.
		/// </summary>
		internal override string ForwardChar2()
		{
			return Active.Grouping3();
}

		/// <summary>
		/// Two nodes are equal when both are ExPolygon and their Active operands compare equal; the
		/// concrete subclass is not part of the comparison.
		/// </summary>
		public override bool Equals(object InMemorySize)
		{
			ExPolygon Obj = InMemorySize as ExPolygon;
			if (Obj == null) return false;

			if (!Object.Equals(Active, Obj.Active)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return QSimCNOT.GetMappers(Active);
		}

		/// <summary>
		/// Fills the fresh instance a subclass passes in with a copy of Active made by DoPurge
		/// against RecreateState, and returns that same instance.
		/// </summary>
		public ExPolygon ReadCallSite(ExPolygon ValidatorType, MouseHover RecreateState)
		{
			ValidatorType.Active = Active.DoPurge(RecreateState);
			return ValidatorType;
		}
	}

/// <summary>
/// Three-operand node computing Active + MacroRecorder - OldAliases; for 5, 3 and 2 it yields 6.
/// </summary>
internal class BsonType : XrdsStrings
	{
		protected override double ConvertInvoke(int MetadataName, TDrawingRelativeRect SqlServer, Guid PurgeStorage)
		{
			return Active.InitToolbar(MetadataName, SqlServer, PurgeStorage) +
				MacroRecorder.InitToolbar(MetadataName, SqlServer, PurgeStorage) -
				OldAliases.InitToolbar(MetadataName, SqlServer, PurgeStorage);
		}

		internal override string GetShadedAreas()
		{
			return "+-";
}

		/// <summary>
		/// Cloning passes a new empty BsonType to GetObjectType, together with the MouseHover used
		/// to copy the operands.
		/// </summary>
		public override LocalBinding AsyncMethod(MouseHover StartKey)
		{
			return GetObjectType(new BsonType(), StartKey);
		}
	}

/// <summary>
/// Computes (Active + MacroRecorder) / OldAliases; for 4, 2 and 3 the result is 2. The operands are
/// double, so a zero divisor yields infinity or NaN instead of an exception.
/// </summary>
internal class TrustLevel : XrdsStrings
	{
		protected override double ConvertInvoke(int Footer, TDrawingRelativeRect ExampleUrl, Guid ValueDouble)
		{
			return (Active.InitToolbar(Footer, ExampleUrl, ValueDouble) + MacroRecorder.InitToolbar(Footer, ExampleUrl, ValueDouble)) /
				OldAliases.InitToolbar(Footer, ExampleUrl, ValueDouble);
		}

		internal override string GetShadedAreas()
		{
			return "+/";
}

		public override LocalBinding AsyncMethod(MouseHover WatermarkColor)
		{
			return GetObjectType(new TrustLevel(), WatermarkColor);
		}
	}

/// <summary>
/// Picks MacroRecorder when Active is strictly positive and OldAliases otherwise, so an Active of 0
/// selects OldAliases; only the chosen branch's operand is evaluated.
/// </summary>
internal class FindByTask : XrdsStrings
	{

		protected override double ConvertInvoke(int InheritsType, TDrawingRelativeRect UriFormatText, Guid Mobile)
		{
			if (Active.InitToolbar(InheritsType, UriFormatText, Mobile) > 0)
			{
				return MacroRecorder.InitToolbar(InheritsType, UriFormatText, Mobile);
			}
			else
			{
				return OldAliases.InitToolbar(InheritsType, UriFormatText, Mobile);
			}
		}

		internal override string GetShadedAreas()
		{
			return "?:";
}

		public override LocalBinding AsyncMethod(MouseHover IsExtension)
		{
			return GetObjectType(new FindByTask(), IsExtension);
		}
	}

internal class TreeHelper : XrdsStrings
	{

		/// <summary>
		/// Returns Active scaled by the cosine of atan2(OldAliases, MacroRecorder); with
		/// MacroRecorder 3 and OldAliases 4 the cosine is 0.6, so an Active of 10 gives 6.
		/// </summary>
		protected override double ConvertInvoke(int StartDate, TDrawingRelativeRect Culture, Guid WeeklyToken)
		{
			return Active.InitToolbar(StartDate, Culture, WeeklyToken) * 
				Math.Cos(Math.Atan2(OldAliases.InitToolbar(StartDate, Culture, WeeklyToken), MacroRecorder.InitToolbar(StartDate, Culture, WeeklyToken)));
		}

		internal override string GetShadedAreas()
		{
			return "cat2";
}

		public override LocalBinding AsyncMethod(MouseHover OtherIds)
		{
			return GetObjectType(new TreeHelper(), OtherIds);
		}
	}

internal class NamingStyle : XrdsStrings
	{
		/// <summary>
		/// Pins MacroRecorder between Active as lower bound and OldAliases as upper bound. With 0,
		/// 5 and 3 the result is 3; with 0, -1 and 3 it is 0. The lower bound is tested first, so
		/// when Active exceeds OldAliases a low middle value yields Active.
		/// </summary>
		protected override double ConvertInvoke(int IsCLSCompliant, TDrawingRelativeRect SelectedIndex, Guid GlobalId)
		{
			double MyDesktop = Active.InitToolbar(IsCLSCompliant, SelectedIndex, GlobalId);
			double MyComputer = MacroRecorder.InitToolbar(IsCLSCompliant, SelectedIndex, GlobalId);
			double MyDocuments = OldAliases.InitToolbar(IsCLSCompliant, SelectedIndex, GlobalId);

			if (MyComputer < MyDesktop) return MyDesktop;
			if (MyComputer > MyDocuments) return MyDocuments;
			return MyComputer;
		}

		internal override string GetShadedAreas()
		{
			return "pin";
		}


		public override LocalBinding AsyncMethod(MouseHover ReverseOrder)
		{
			return GetObjectType(new NamingStyle(), ReverseOrder);
		}
	}

	/// <summary>
	/// Two-operand node returning Active times the sine of MacroRecorder after
	/// LocalBinding.QueryCommits has transformed it.
	/// </summary>
	internal class PathPrepender : TracePage
	{
		protected override double ConvertInvoke(int People, TDrawingRelativeRect ForeachToken, Guid Member2)
		{
			return Active.InitToolbar(People, ForeachToken, Member2) * 
				(Math.Sin(LocalBinding.QueryCommits(MacroRecorder.InitToolbar(People, ForeachToken, Member2))));
		}

		internal override string GetShadedAreas()
		{
			return "sin";
}

		public override LocalBinding AsyncMethod(MouseHover RequiresAmount)
		{
			// Clones through LoadSettings from its TracePage base rather than GetObjectType.
			return LoadSettings(new PathPrepender(), RequiresAmount);
		}
	}

	/// <summary>
	/// Returns the square root of its single operand; a negative operand makes Math.Sqrt return
	/// NaN.
	/// </summary>
	internal class Adapter: ExPolygon
	{

		protected override double ConvertInvoke(int StateMachine, TDrawingRelativeRect SomeOtherParam, Guid OhlohUser)
		{
			return Math.Sqrt(Active.InitToolbar(StateMachine, SomeOtherParam, OhlohUser));
		}

		internal override string GetShadedAreas()
		{
			return "sqrt";
}
		public override LocalBinding AsyncMethod(MouseHover SpaRoom11)
		{
			// Clones by handing a new Adapter to ReadCallSite, which copies Active into it.
			return ReadCallSite(new Adapter(), SpaRoom11);
		}
	}

	/// <summary>
	/// Like PathPrepender but with the tangent: Active times Math.Tan of the QueryCommits result
	/// for MacroRecorder.
	/// </summary>
	internal class SpritePackage: TracePage
	{
		protected override double ConvertInvoke(int Controls, TDrawingRelativeRect EmailList, Guid EventLogHTML)
		{
			return Active.InitToolbar(Controls, EmailList, EventLogHTML) *
				Math.Tan(LocalBinding.QueryCommits(MacroRecorder.InitToolbar(Controls, EmailList, EventLogHTML)));
		}

		internal override string GetShadedAreas()
		{
			return "tan";
}
		public override LocalBinding AsyncMethod(MouseHover InstanceType)
		{
			return LoadSettings(new SpritePackage(), InstanceType);
		}
	}

	/// <summary>
	/// Leaf node carrying a fixed string: it evaluates to 0, reports an empty operator token and
	/// shows the string through ForwardChar2.
	/// </summary>
	internal class GeocodePoint : LocalBinding
	{
		readonly string Amazon;

		internal GeocodePoint(string CurrentLocale)
		{
			Amazon = CurrentLocale;
		}

		protected override double ConvertInvoke(int CanTimeout, TDrawingRelativeRect FindNextText, Guid Headliner)
		{
			return 0;
		}

		internal override string GetShadedAreas()
		{
			return "";
		}

		internal override string ForwardChar2()
		{
			return Amazon;
		}

		/// <summary>
		/// Equality and the hash depend only on the stored string.
		/// </summary>
		public override bool Equals(object IsObjectId)
		{
			GeocodePoint Obj = IsObjectId as GeocodePoint;
			if (Obj == null) return false;

			if (!Object.Equals(Amazon, Obj.Amazon)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return QSimCNOT.GetMappers(Amazon);
		}

		/// <summary>
		/// The MouseHover is ignored; a clone is a new node with the same string.
		/// </summary>
		public override LocalBinding AsyncMethod(MouseHover FriendlyName)
		{
			return new GeocodePoint(Amazon);
		}
	}

/// <summary>
/// List of TopicSender entries compared element by element in order, so equal lists hold equal
/// entries at every index.
/// </summary>
internal class QueryOrdering : List<TopicSender>
	{
		public override bool Equals(object Reduce)
		{
			QueryOrdering ThatList = Reduce as QueryOrdering;
			if (ThatList == null) return false;

			if (ThatList.Count != Count) return false;
			for (int i = 0; i < Count; i++)
			{
				if (!Object.Equals(this[i], ThatList[i])) return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			// The hash starts from Count and folds each entry as Result * 31 + hash, with null
			// entries counting as 0; unchecked lets overflow wrap. Two entries hashing to 5 and 7
			// give 2*31+5 = 67, then 67*31+7 = 2084.
			unchecked
			{
				int Result = Count;
				for (int i = 0; i < Count; i++)
				{
					Result = Result * 31 + (this[i] == null ? 0 : this[i].GetHashCode());
				}
				return Result;
			}
		}
	}

/// <summary>
/// Base for entries holding a CustomResolver; PersistReload returns a copy rebuilt against a
/// MouseHover.
/// </summary>
internal abstract class TopicSender
	{
		internal CustomResolver FHasEH;

		internal abstract TopicSender PersistReload(MouseHover FavoriteCheese);
	}

/// <summary>
/// Entry with a CustomResolver and six optional StreamResponse fields; equality and the hash cover
/// all seven.
/// </summary>
internal class JsonPosition : TopicSender
	{
		internal StreamResponse PrevPos;
		internal StreamResponse ReturnLabel;
		internal StreamResponse ClusterDnsJson;
		internal StreamResponse ToDoTask;
		internal StreamResponse Mechanism;
		internal StreamResponse IsCached;

		public override bool Equals(object FileName)
		{
			JsonPosition Obj = FileName as JsonPosition;
			if (Obj == null) return false;

			if (!Object.Equals(FHasEH, Obj.FHasEH)) return false;
			if (!Object.Equals(PrevPos, Obj.PrevPos)) return false;
			if (!Object.Equals(ReturnLabel, Obj.ReturnLabel)) return false;
			if (!Object.Equals(ClusterDnsJson, Obj.ClusterDnsJson)) return false;
			if (!Object.Equals(ToDoTask, Obj.ToDoTask)) return false;
			if (!Object.Equals(Mechanism, Obj.Mechanism)) return false;
			if (!Object.Equals(IsCached, Obj.IsCached)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return QSimCNOT.GetMappers(FHasEH, PrevPos, ReturnLabel, ClusterDnsJson, ToDoTask, Mechanism, IsCached);
		}

		/// <summary>
		/// FHasEH is copied by NotNullCheck unconditionally, while each StreamResponse is copied by
		/// DoPurge only when present, so null fields stay null in the copy.
		/// </summary>
		internal override TopicSender PersistReload(MouseHover EscapeChar)
		{
			JsonPosition Result = new JsonPosition();
			Result.FHasEH = FHasEH.NotNullCheck(EscapeChar);
			if (PrevPos != null) Result.PrevPos = PrevPos.DoPurge(EscapeChar);
			if (ReturnLabel != null) Result.ReturnLabel = ReturnLabel.DoPurge(EscapeChar);
			if (ClusterDnsJson != null) Result.ClusterDnsJson = ClusterDnsJson.DoPurge(EscapeChar);
			if (ToDoTask != null) Result.ToDoTask = ToDoTask.DoPurge(EscapeChar);
			if (Mechanism != null) Result.Mechanism = Mechanism.DoPurge(EscapeChar);
			if (IsCached != null) Result.IsCached = IsCached.DoPurge(EscapeChar);

			return Result;
		}
	}

/// <summary>
/// Same pattern as JsonPosition with a different set of six optional StreamResponse fields.
/// </summary>
internal class LinkElement : TopicSender
	{
		internal StreamResponse Display;
		internal StreamResponse IgnoreCase;
		internal StreamResponse WordSpan;
		internal StreamResponse StartOffset;
		internal StreamResponse DocumentStart;
		internal StreamResponse BaseTextSource;

		public override bool Equals(object DrawChart)
		{
			LinkElement Obj = DrawChart as LinkElement;
			if (Obj == null) return false;

			if (!Object.Equals(FHasEH, Obj.FHasEH)) return false;
			if (!Object.Equals(Display, Obj.Display)) return false;
			if (!Object.Equals(IgnoreCase, Obj.IgnoreCase)) return false;
			if (!Object.Equals(WordSpan, Obj.WordSpan)) return false;
			if (!Object.Equals(StartOffset, Obj.StartOffset)) return false;
			if (!Object.Equals(DocumentStart, Obj.DocumentStart)) return false;
			if (!Object.Equals(BaseTextSource, Obj.BaseTextSource)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return QSimCNOT.GetMappers(FHasEH, Display, IgnoreCase, WordSpan, StartOffset, DocumentStart, BaseTextSource);
		}

		internal override TopicSender PersistReload(MouseHover IsErrorEnabled)
		{
			// Copies like JsonPosition.PersistReload: NotNullCheck always runs on FHasEH, DoPurge
			// only on non-null fields.
			LinkElement Result = new LinkElement();
			Result.FHasEH = FHasEH.NotNullCheck(IsErrorEnabled);
			if (Display != null) Result.Display = Display.DoPurge(IsErrorEnabled);
			if (IgnoreCase != null) Result.IgnoreCase = IgnoreCase.DoPurge(IsErrorEnabled);
			if (WordSpan != null) Result.WordSpan = WordSpan.DoPurge(IsErrorEnabled);
			if (StartOffset != null) Result.StartOffset = StartOffset.DoPurge(IsErrorEnabled);
			if (DocumentStart != null) Result.DocumentStart = DocumentStart.DoPurge(IsErrorEnabled);
			if (BaseTextSource != null) Result.BaseTextSource = BaseTextSource.DoPurge(IsErrorEnabled);

			return Result;
		}
	}

/// <summary>
/// Pairs a CustomResolver with one optional StreamResponse.
/// </summary>
internal class SystemAccount
	{
		internal CustomResolver PathTextBox;
		internal StreamResponse FileBlobType;

		public override bool Equals(object FastModInsert)
		{
			SystemAccount Obj = FastModInsert as SystemAccount;
			if (Obj == null) return false;

			if (!Object.Equals(PathTextBox, Obj.PathTextBox)) return false;
			if (!Object.Equals(FileBlobType, Obj.FileBlobType)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return QSimCNOT.GetMappers(PathTextBox, FileBlobType);
		}

		/// <summary>
		/// PathTextBox goes through NotNullCheck, and FileBlobType goes through DoPurge only when
		/// it is not null.
		/// </summary>
		internal SystemAccount UnscaleScalar(MouseHover Oridinal)
		{
			SystemAccount Result = new SystemAccount();
			Result.PathTextBox = PathTextBox.NotNullCheck(Oridinal);
			if (FileBlobType != null) Result.FileBlobType = FileBlobType.DoPurge(Oridinal);

			return Result;
		}
	}

/// <summary>
/// Caches one StreamResponse per TShapePresetGuideType value, keyed by the enum name without its
/// first three characters, each wrapping an ArraySeq with both factors 1.
/// </summary>
internal static class MvxImageCache
	{
		/// <summary>
		/// Built once for the static PolyType field. Dictionary.Add throws on a repeated key, so
		/// two enum names equal after their first three characters would make type initialization
		/// fail.
		/// </summary>
		static Dictionary<string, StreamResponse> QnATests()
		{
			Dictionary<string, StreamResponse> Result = new Dictionary<string,StreamResponse>();
			foreach (TShapePresetGuideType KeyValue in BaseType.EnumGetValues<TShapePresetGuideType>())
			{
				string KeyString = BreakLease(KeyValue);
				Result.Add(KeyString, new StreamResponse(KeyString, new ArraySeq(KeyValue, 1, 1)));
			}

			return Result;
		}

		static string BreakLease(TShapePresetGuideType KeyValue)
		{
			return BaseType.EnumGetName(KeyValue).Substring(3);
		}

		static readonly Dictionary<string, StreamResponse> PolyType = QnATests();

		/// <summary>
		/// Splits LogFile into leading factor, key and trailing factor, and returns false when the
		/// key is not cached. For "2wd3" the key is "wd" with factors 2 and 3.
		/// </summary>
		internal static bool ReadTimePrompt(string LogFile, out StreamResponse TextViewState)
		{
			double InnerY;
			double OuterY;
			string KeyName;

			GetKeyScale(LogFile, out KeyName, out OuterY, out InnerY);
			if (!PolyType.TryGetValue(KeyName, out TextViewState)) return false;

			// With both factors 1 the shared cached StreamResponse is returned as is; otherwise a
			// new one named with the full text is built. The cast to ArraySeq holds because
			// QnATests stores only ArraySeq nodes.
			if (InnerY != 1 || OuterY != 1)
				TextViewState = new StreamResponse(LogFile, new ArraySeq(((ArraySeq)TextViewState.NullLogger).NewlineChars, OuterY, InnerY));

			return true;
		}

		/// <summary>
		/// Sets Mirror to the text between an optional sign-and-digits prefix and a digit suffix,
		/// and the two numbers to those integers, each defaulting to 1. In "2wd3" the prefix scan
		/// stops at index 1 and the suffix scan at index 2, giving 2, "wd" and 3; "-2wd" gives -2
		/// and "wd".
		/// </summary>
		static void GetKeyScale(string EffectData, out string Mirror, out double DefaultPoint, out double IsPinned)
		{
			DefaultPoint = 1;
			IsPinned = 1;
			Mirror = string.Empty;

			int StartName = 0;
			if (EffectData.Length > 0 && (EffectData[0] == '-' || EffectData[0] == '+')) StartName++;
			while (StartName < EffectData.Length && char.IsDigit(EffectData[StartName])) StartName++;
			// Text made only of a sign and digits leaves Mirror empty and both numbers at 1.
			if (StartName >= EffectData.Length) return;

			// Scans back over trailing digits; it stops no earlier than StartName, because the
			// character there is not a digit.
			int StartRandom = EffectData.Length - 1;
			for (; StartRandom >= 0; StartRandom--)
			{
				if (!char.IsDigit(EffectData[StartRandom])) break;
			}

			if (StartRandom < StartName) return;

			if (StartName > 0)
			DefaultPoint = Convert.ToInt32(EffectData.Substring(0, StartName), CultureInfo.InvariantCulture);

			if (StartRandom < EffectData.Length - 1)
				IsPinned = Convert.ToInt32(EffectData.Substring(StartRandom + 1), CultureInfo.InvariantCulture);

			Mirror = EffectData.Substring(StartName, 1 + StartRandom - StartName);
		}
	}

internal static class FileActions
	{
		/// <summary>
		/// Recalculates first so GetCellValue returns current values, then builds one key per row
		/// when HalfAnHour is true or per column otherwise. It passes the buffer to
		/// KeyboardMap.OrDefault and applies the resulting order with ConfirmNumber. NoMatch lists
		/// the key lines; when it is null, up to the first eight lines of the range are used.
		/// </summary>
		internal static void CreateTagCache(ExcelFile TabsToSpaces, TXlsCellRange CreateInstance, bool HalfAnHour, int[] NoMatch, TSortOrder[] IsBinary, IComparer Amount, bool EndExpression)
		{
			TabsToSpaces.Recalc(false);
			EventBuffer SaveObjects = new EventBuffer();
			if (HalfAnHour)
				GetScale(SaveObjects, TabsToSpaces, CreateInstance, NoMatch, IsBinary, Amount);
			else
				TestFindByName(SaveObjects, TabsToSpaces, CreateInstance, NoMatch, IsBinary, Amount);

			KeyboardMap.OrDefault(SaveObjects);
			ConfirmNumber(SaveObjects, TabsToSpaces, CreateInstance, HalfAnHour, EndExpression);
		}

		/// <summary>
		/// Adds one AttachCommand per row, holding the row number and its key values. With
		/// IsExtracted null the keys are the first min(ColCount, 8) cells from Left, so a 20-column
		/// range keys on 8 columns; otherwise the keys are the cells in the listed columns.
		/// </summary>
		private static void GetScale(EventBuffer ExtraData, ExcelFile NotAvailable, TXlsCellRange ChildPopup, int[] IsExtracted, TSortOrder[] ContentLength, IComparer ShowModifiers)
		{
			for (int LockWebSite = ChildPopup.Top; LockWebSite <= ChildPopup.Bottom; LockWebSite++)
			{
				object[] RefreshProperty;
				if (IsExtracted == null)
				{
					int RefreshDataList = ChildPopup.ColCount;
					if (RefreshDataList > 8) RefreshDataList = 8;
					RefreshProperty = new object[RefreshDataList];
					for (int i = 0; i < RefreshProperty.Length; i++)
					{
						RefreshProperty[i] = NotAvailable.GetCellValue(LockWebSite, ChildPopup.Left + i);
					}
				}
				else
				{
					RefreshProperty = new object[IsExtracted.Length];
					for (int i = 0; i < IsExtracted.Length; i++)
					{
						RefreshProperty[i] = NotAvailable.GetCellValue(LockWebSite, IsExtracted[i]);
					}
				}
				ExtraData.Add(new AttachCommand(LockWebSite, RefreshProperty, ContentLength, ShowModifiers, NotAvailable.OptionsDates1904));
			}
		}

		/// <summary>
		/// Column counterpart of GetScale: one AttachCommand per column, with keys from the first
		/// min(RowCount, 8) rows or from the rows listed in HttpBadRequest.
		/// </summary>
		private static void TestFindByName(EventBuffer NumParams, ExcelFile ImageLinks, TXlsCellRange AdjustContent, int[] HttpBadRequest, TSortOrder[] RealMethodName, IComparer ContainerName)
		{
			for (int ValidateSID = AdjustContent.Left; ValidateSID <= AdjustContent.Right; ValidateSID++)
			{
				object[] StatsProvider;
				if (HttpBadRequest == null)
				{
					int GetDigest = AdjustContent.RowCount;
					if (GetDigest > 8) GetDigest = 8;
					StatsProvider = new object[GetDigest];
					for (int i = 0; i < StatsProvider.Length; i++)
					{
						StatsProvider[i] = ImageLinks.GetCellValue(AdjustContent.Top + i, ValidateSID);
					}
				}
				else
				{
					StatsProvider = new object[HttpBadRequest.Length];
					for (int i = 0; i < HttpBadRequest.Length; i++)
					{
						StatsProvider[i] = ImageLinks.GetCellValue(HttpBadRequest[i], ValidateSID);
					}
				}
				NumParams.Add(new AttachCommand(ValidateSID, StatsProvider, RealMethodName, ContainerName, ImageLinks.OptionsDates1904));
			}
		}

		/// <summary>
		/// Column sorts transpose the range so the steps below always walk Top to Bottom. A scratch
		/// line is inserted just past the range, each EdgeSearchblock pass rotates one cycle of the
		/// permutation through it, and the scratch line is deleted at the end.
		/// </summary>
		private static void ConfirmNumber(EventBuffer Relevant, ExcelFile LineNumbers, TXlsCellRange RootUsingScope, bool BlobContext, bool ProxyType)
		{
			if (!BlobContext)
				RootUsingScope = RootUsingScope.Transpose();

			//Add a help cell below the range with the index.
			int OthersSize = RootUsingScope.Top;
			OthersSize = AllHeaderKeys(Relevant, RootUsingScope, OthersSize);
			// When every entry already records its own position, nothing moves and no scratch line
			// is inserted.
			if (OthersSize > RootUsingScope.Bottom) return;

			int HisCap = RootUsingScope.Bottom + 1; // Destination Row for our index.
			if (TMissingArg)
				LineNumbers.InsertAndCopyRange(new TXlsCellRange(HisCap, RootUsingScope.Left, HisCap, RootUsingScope.Right), HisCap, RootUsingScope.Left, 1,
					TFlxInsertMode.ShiftRangeDown, TRangeCopyMode.None);
			else
				LineNumbers.InsertAndCopyRange(new TXlsCellRange(RootUsingScope.Left, HisCap, RootUsingScope.Right, HisCap), RootUsingScope.Left, HisCap, 1,
				TFlxInsertMode.ShiftRangeRight, TRangeCopyMode.None);

			do
			{
				EdgeSearchblock(Relevant, LineNumbers, RootUsingScope, BlobContext, OthersSize, HisCap, ProxyType);
				int OtherForms = OthersSize;
				OthersSize = AllHeaderKeys(Relevant, RootUsingScope, OthersSize);
				// If a pass leaves the first out-of-place position unchanged, an internal error is
				// raised instead of looping forever.
				if (OtherForms == OthersSize) FlxMessages.ThrowException(FlxErr.ErrInternal);

			} while (OthersSize < RootUsingScope.Bottom);

			if (TMissingArg)
				LineNumbers.DeleteRange(new TXlsCellRange(HisCap, RootUsingScope.Left, HisCap, RootUsingScope.Right), TFlxInsertMode.ShiftRangeDown);
			else
				LineNumbers.DeleteRange(new TXlsCellRange(RootUsingScope.Left, HisCap, RootUsingScope.Right, HisCap), TFlxInsertMode.ShiftRangeRight);
		}

		/// <summary>
		/// Advances from BusinessPhones while the entry at that offset records its own position. It
		/// returns the first position that still has to move, or Bottom + 1 when all are in place.
		/// </summary>
		private static int AllHeaderKeys(EventBuffer Devices, TXlsCellRange KeyToken, int BusinessPhones)
		{
			for (; BusinessPhones <= KeyToken.Bottom; BusinessPhones++)
			{
				if (Devices[BusinessPhones - KeyToken.Top].InnerFactory != BusinessPhones) break;
			}

			return BusinessPhones;
		}

		/// <summary>
		/// Walks one cycle starting at position Accessor. The line there is parked in the scratch
		/// line MockTaskItems, then each position receives the line its entry names, and each moved
		/// entry's InnerFactory is rewritten to its new position. Entries naming Accessor are
		/// redirected to the scratch line. With Top 1, entries 2, 3, 1 and scratch 4, the moves are
		/// 1→4, 2→1, 3→2 and 4→3.
		/// </summary>
		private static void EdgeSearchblock(EventBuffer Twitter, ExcelFile Object2, TXlsCellRange PasswordFormat, bool CurrentTab, int Accessor, int MockTaskItems, bool SomeString)
		{
			int entryId = Accessor - PasswordFormat.Top;
			int prevId = -1;
			int prevRow = MockTaskItems;
			int refId = Accessor;

			for (; ; )
			{
				// A line about to be moved onto itself means the entries disagree with the
				// positions, which is raised as an internal error.
				if (refId == prevRow) FlxMessages.ThrowException(FlxErr.ErrInternal);
				DoSecondPhase(Object2, PasswordFormat, CurrentTab, refId, prevRow, SomeString);

				if (prevId >= 0) Twitter[prevId].InnerFactory = prevRow;

				int row = refId;
				// entryId reaches Count only once the scratch line, one past the last position,
				// has been emptied.
				if (entryId == Twitter.Count) break;
				refId = Twitter[entryId].InnerFactory;
				if (refId == Accessor) refId = MockTaskItems;

				prevId = entryId;
				entryId = refId - PasswordFormat.Top;
				prevRow = row;
			}
		}

		/// <summary>
		/// Moves one whole row of the range when Ignored is true, or one column otherwise; for a
		/// column the transposed range's Left and Right give the row span.
		/// </summary>
		private static void DoSecondPhase(ExcelFile PlusValue, TXlsCellRange CopyFrom, bool Ignored, int CustomKeys, int Tooltip, bool OtherValue)
		{
			if (Ignored)
				PlusValue.MoveRange(new TXlsCellRange(CustomKeys, CopyFrom.Left, CustomKeys, CopyFrom.Right), Tooltip, CopyFrom.Left, TFlxInsertMode.NoneDown, OtherValue);
			else
				PlusValue.MoveRange(new TXlsCellRange(CopyFrom.Left, CustomKeys, CopyFrom.Right, CustomKeys), CopyFrom.Left, Tooltip, TFlxInsertMode.NoneDown, OtherValue);
		}
	}
}
