/*
 * Holds chart-related settings in small objects that can each copy themselves: reference members
 * are copied through their own copy method only when non-null, value members are assigned, and
 * every LeafChar field goes through LeafChar.BindSingle and is updated in place by
 * LeafChar.HandleInclude. FieldProps sits at the top and, through CloseEnum, reaches every
 * OffOnConverter and StagedTask under its INDENT and ExitEvent members. Its forwarding methods use
 * CloseEnum to apply one operation to both kinds of item. FlagsHandle keeps a list of StagedTask
 * entries and a list of TypeNameList entries. AsDictionary appends a StagedTask for a chart type
 * and, for most types, ties it to a pair of TypeNameList entries through randomly drawn ids that
 * do not repeat.
 */
using global::System;
using global::System.Collections;
using global::System.Collections.Concurrent;
using global::System.Collections.Generic;
using global::System.Data.Common;
using global::System.Dynamic;
using global::System.IO;
using global::System.Linq;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using global::System.Security.Cryptography.X509Certificates;
using global::System.Threading.Tasks;
using global::FlexCel.Core;
using global::FlexCel.Render;
using global::FlexCel.Report;

namespace FlexCel.XlsAdapter
{
	internal class ImmutableStack : List<BindResult>
{
		/// <summary>
		/// Builds a new ImmutableStack of the same length in which element i is ReplaceMode2 of
		/// element i, all given the same argument; an empty list gives an empty result.
		/// </summary>
		internal ImmutableStack TypeForward2(MongoMessage HoistedVariant)
		{
			ImmutableStack immutableStack = new ImmutableStack();
			int lIdx1 = 0;
			for (; lIdx1 < this.Count; lIdx1 = checked(lIdx1 + 1))
			{
				immutableStack.Add(base[lIdx1].ReplaceMode2(HoistedVariant));
			}
			return immutableStack;
		}
}

internal class RawBsonArray
{
		internal string AnalyzedField;

		internal int DontCare;

		internal LeafChar TextboxResult;

		/// <summary>
		/// MemberwiseClone copies the fields one by one, so the copy refers to the same string
		/// object, and to any objects the other fields refer to.
		/// </summary>
		internal RawBsonArray BlockAndBail()
		{
			return (RawBsonArray)base.MemberwiseClone();
		}
}

	internal class FieldProps
{
		internal CircularBuffer INDENT;

		internal bool? FleurCursor;

		internal PartialFactory Defaulto;

		internal TXlsxRichStringReader CorrId;

		internal SkillUserState RequestedUrl;

		internal SkillUserState TestRunTime;

		internal SkillUserState FullText;

		internal FlagsHandle ExitEvent;

		internal AllCommand IsRaisingEvent;

		internal bool TriggerAfter;

		internal TPlotEmptyCells TheBinder;

		internal bool? TestDataPath;

		public LeafChar PwcsName;

		/// <summary>
		/// Returns a new FieldProps. Each reference member is copied through its own copy method
		/// only when it is non-null, so null members stay null in the result. TheBinder and the
		/// nullable flags are assigned as they are, without a copy method.
		/// </summary>
		internal FieldProps ValidateCache(CreateBug YesterdayLower)
		{
			FieldProps fieldProps = new FieldProps();
			if (this.INDENT != null)
			{
				fieldProps.INDENT = this.INDENT.GetSettings4();
			}
			fieldProps.FleurCursor = this.FleurCursor;
			if (this.Defaulto != null)
			{
				fieldProps.Defaulto = this.Defaulto.VerifyErrorUri();
			}
			if (this.CorrId != null)
			{
				fieldProps.CorrId = this.CorrId.TestSymbol();
			}
			if (this.RequestedUrl != null)
			{
				fieldProps.RequestedUrl = this.RequestedUrl.NullSafeEquals();
			}
			if (this.TestRunTime != null)
			{
				fieldProps.TestRunTime = this.TestRunTime.NullSafeEquals();
			}
			if (this.FullText != null)
			{
				fieldProps.FullText = this.FullText.NullSafeEquals();
			}
			if (this.ExitEvent != null)
			{
				fieldProps.ExitEvent = this.ExitEvent.EventsEmitted();
			}
			if (this.IsRaisingEvent != null)
			{
				fieldProps.IsRaisingEvent = this.IsRaisingEvent.GetForeignKey();
			}
			fieldProps.TriggerAfter = this.TriggerAfter;
			fieldProps.TheBinder = this.TheBinder;
			fieldProps.TestDataPath = this.TestDataPath;
			// Every class in this file copies its LeafChar field through BindSingle rather than
			// assigning it.
			fieldProps.PwcsName = LeafChar.BindSingle(this.PwcsName);
			return fieldProps;
		}

		internal void TestNewDateYMD(CachedResource HasPublicKey)
		{
			// The field is passed by ref, so HandleInclude can replace the stored value itself.
			LeafChar.HandleInclude(ref this.PwcsName, HasPublicKey);
		}

		/// <summary>
		/// Visits items in a fixed order: first INDENT.OldBinary, then every StagedTask in
		/// ExitEvent.NoActiveDialog in list order, then for each ExitEvent.Timezone entry its
		/// Predecessors.OldBinary followed by its GlobalSelector result. An item is skipped when it
		/// or the link leading to it is null. If ExitEvent is null, only the INDENT item can be
		/// visited.
		/// </summary>
		internal void CloseEnum(Action<OffOnConverter> ObjectsLoaded, Action<StagedTask> Relation)
		{
			if (this.INDENT != null && this.INDENT.OldBinary != null)
			{
				ObjectsLoaded(this.INDENT.OldBinary);
			}
			if (this.ExitEvent != null)
			{
				int lIdx1 = 0;
				for (; lIdx1 < this.ExitEvent.NoActiveDialog.Count; lIdx1 = checked(lIdx1 + 1))
				{
					Relation(this.ExitEvent.NoActiveDialog[lIdx1]);
				}
				int lIdx2 = 0;
				for (; lIdx2 < this.ExitEvent.Timezone.Count; lIdx2 = checked(lIdx2 + 1))
				{
					if (this.ExitEvent.Timezone[lIdx2].Predecessors != null && this.ExitEvent.Timezone[lIdx2].Predecessors.OldBinary != null)
					{
						ObjectsLoaded(this.ExitEvent.Timezone[lIdx2].Predecessors.OldBinary);
					}
					// GlobalSelector can return null; PromptTextBox does so when Resource4 or its
					// FunctionName is missing. The check keeps ObjectsLoaded from ever receiving
					// null.
					OffOnConverter offOnConverter = this.ExitEvent.Timezone[lIdx2].GlobalSelector();
					if (offOnConverter != null)
					{
						ObjectsLoaded(offOnConverter);
					}
				}
			}
		}

		/// <summary>
		/// This method and the ones after it up to TryMoveTo each hand CloseEnum one delegate for
		/// converters and one for staged tasks. As a result, the same operation reaches every item
		/// in CloseEnum's order.
		/// </summary>
		internal void GetTableLength()
		{
			this.CloseEnum(delegate(OffOnConverter SelectKeyword)
			{
				SelectKeyword.IsEolChar();
			}, delegate(StagedTask MessageBuilder)
			{
				MessageBuilder.ProcessQueue();
			});
		}

		/// <summary>
		/// The three arguments are captured by both lambdas and passed unchanged to each converter
		/// and each staged task.
		/// </summary>
		internal void ClearImpl(int ExtraElements, int ContentMD5, CreateBug MaxValueCount)
		{
			this.CloseEnum(delegate(OffOnConverter SelectedItem)
			{
				SelectedItem.CreateRoom(ExtraElements, ContentMD5, MaxValueCount);
			}, delegate(StagedTask ShowAsPopup)
			{
				ShowAsPopup.TestInstance(ExtraElements, ContentMD5, MaxValueCount);
			});
		}

		internal void SetMemberValue(CreateBug KeyRemapMode)
		{
			this.CloseEnum(delegate(OffOnConverter MatcherNames)
			{
				MatcherNames.EnumToString(KeyRemapMode);
			}, delegate(StagedTask IsPublished)
			{
				IsPublished.AssertHelper(KeyRemapMode);
			});
		}

		internal void ResolveEntity(TXlsCellRange UriToNameData, int Standalone, int HasFixedSize, CreateBug OAuthConsumer)
		{
			this.CloseEnum(delegate(OffOnConverter HandlerDef)
			{
				HandlerDef.SetTest(UriToNameData, Standalone, HasFixedSize, OAuthConsumer);
			}, delegate(StagedTask WriteLineImpl)
			{
				WriteLineImpl.GetTcpStats(UriToNameData, Standalone, HasFixedSize, OAuthConsumer);
			});
		}

		internal void RenameFolder(TXlsCellRange LeftMost, int IsInUpdate, int NumMessages, CreateBug CommitID)
		{
			this.CloseEnum(delegate(OffOnConverter BasisSet)
			{
				BasisSet.ReadFor(LeftMost, IsInUpdate, NumMessages, CommitID);
			}, delegate(StagedTask Centimeters)
			{
				Centimeters.MyExCommand(LeftMost, IsInUpdate, NumMessages, CommitID);
			});
		}

		internal void CheckObject(string ScopeVariables, string IconSize)
		{
			this.CloseEnum(delegate(OffOnConverter EndCharacters)
			{
				EndCharacters.ParseAsset(ScopeVariables, IconSize);
			}, delegate(StagedTask TimeFormatHour)
			{
				TimeFormatHour.LoadPublicKey(ScopeVariables, IconSize);
			});
		}

		/// <summary>
		/// The flag is captured by both lambdas and is only ever set to true. It is true if any
		/// visited item reports true, and false when nothing is visited. Visiting does not stop at
		/// the first true, so every item is still checked.
		/// </summary>
		internal bool TryMoveTo()
		{
			bool Local_Result = false;
			this.CloseEnum(delegate(OffOnConverter IconFile)
			{
				if (IconFile.ScheduleJob())
				{
					Local_Result = true;
				}
			}, delegate(StagedTask SourceFooValue)
			{
				if (SourceFooValue.NewBrowser())
				{
					Local_Result = true;
				}
			});
			return Local_Result;
		}
}

	internal class CircularBuffer
{
		internal OffOnConverter OldBinary;

		internal PersonModel InstanceOnly;

		internal bool? ESCAPE;

		internal TObjectProperties HostBrowser;

		internal FlexCel.Core.InNamespaceFn BaseClassMap;

		public LeafChar Lookups;

		/// <summary>
		/// Copies OldBinary, InstanceOnly and HostBrowser only when they are present. HostBrowser
		/// is copied through Clone and cast back to TObjectProperties. BaseClassMap is always
		/// passed through SaveResult.
		/// </summary>
		internal CircularBuffer GetSettings4()
		{
			CircularBuffer circularBuffer = new CircularBuffer();
			if (this.OldBinary != null)
			{
				circularBuffer.OldBinary = this.OldBinary.GetXrdElements();
			}
			if (this.InstanceOnly != null)
			{
				circularBuffer.InstanceOnly = this.InstanceOnly.FindFieldInfo();
			}
			if (this.HostBrowser != null)
			{
				circularBuffer.HostBrowser = (TObjectProperties)this.HostBrowser.Clone();
			}
			circularBuffer.BaseClassMap = this.BaseClassMap.SaveResult();
			circularBuffer.Lookups = LeafChar.BindSingle(this.Lookups);
			return circularBuffer;
		}

		internal void ThrowInternal(CachedResource ImportFromFile)
		{
			LeafChar.HandleInclude(ref this.Lookups, ImportFromFile);
		}
}

	internal class PersonModel
{
		internal ModulusRing UsingAliases;

		public LeafChar Hash2;

		/// <summary>
		/// Produces a new PersonModel in which UsingAliases is copied through UsesVariable when it
		/// is present.
		/// </summary>
		internal PersonModel FindFieldInfo()
		{
			PersonModel personModel = new PersonModel();
			if (this.UsingAliases != null)
			{
				personModel.UsingAliases = this.UsingAliases.UsesVariable();
			}
			personModel.Hash2 = LeafChar.BindSingle(this.Hash2);
			return personModel;
		}

		internal void CreateCommands(CachedResource NotIgnored)
		{
			LeafChar.HandleInclude(ref this.Hash2, NotIgnored);
		}

		/// <summary>
		/// Returns true only when UsingAliases exists and at least one of CalendarAPI or NextStepId
		/// holds a value. For example, if both are null the result is false, even when the other
		/// ModulusRing fields are set.
		/// </summary>
		public bool CreateOptional()
		{
			return this.UsingAliases != null && (this.UsingAliases.CalendarAPI.HasValue || this.UsingAliases.NextStepId.HasValue);
		}
}

internal class ModulusRing
{
	internal VariantType? ThunkFields;

		internal Sensor? Dbtype;

		internal Sensor? MonitoringBus;

		internal Sensor? GroupFocus;

		internal Sensor? Extern;

		internal double? Filedata;

		internal double? Separators;

		internal double? CalendarAPI;

		internal double? NextStepId;

		public LeafChar HelpMessage;

		internal ModulusRing()
		{
		}

		/// <summary>
		/// Every field except HelpMessage is a value or nullable value, so plain assignment is
		/// enough for the copy to be independent of the source.
		/// </summary>
		internal ModulusRing UsesVariable()
		{
			return new ModulusRing
			{
				ThunkFields = this.ThunkFields,
				Dbtype = this.Dbtype,
				MonitoringBus = this.MonitoringBus,
				GroupFocus = this.GroupFocus,
				Extern = this.Extern,
				Filedata = this.Filedata,
				Separators = this.Separators,
				CalendarAPI = this.CalendarAPI,
				NextStepId = this.NextStepId,
				HelpMessage = LeafChar.BindSingle(this.HelpMessage)
			};
		}

		internal void RequiresClaims(CachedResource Placement)
		{
			LeafChar.HandleInclude(ref this.HelpMessage, Placement);
		}
}

	internal class MethodSymbols
{
		internal long SwitchProxy;

		internal TObjectProperties OriginalName;

		internal FlexCel.Core.InNamespaceFn NtlmSupport;

		internal CommonUtil MdAbstract;

		internal FakeSettings Hseparator4;

		public LeafChar LabelError;

		/// <summary>
		/// SwitchProxy is a long and is copied by value. The other reference members are copied
		/// only when non-null, and NtlmSupport always goes through SaveResult.
		/// </summary>
		internal MethodSymbols DropAllIndexes()
		{
			MethodSymbols methodSymbols = new MethodSymbols();
			methodSymbols.SwitchProxy = this.SwitchProxy;
			if (this.OriginalName != null)
			{
				methodSymbols.OriginalName = (TObjectProperties)this.OriginalName.Clone();
			}
			methodSymbols.NtlmSupport = this.NtlmSupport.SaveResult();
			if (this.MdAbstract != null)
			{
				methodSymbols.MdAbstract = this.MdAbstract.AddUsing();
			}
			if (this.Hseparator4 != null)
			{
				methodSymbols.Hseparator4 = this.Hseparator4.GetTranslation();
			}
			methodSymbols.LabelError = LeafChar.BindSingle(this.LabelError);
			return methodSymbols;
		}

		internal void ReachBarrier(CachedResource ResponseText)
		{
			LeafChar.HandleInclude(ref this.LabelError, ResponseText);
		}
}

	internal struct BadJob1
	{
		internal MapEnumerator Barrier;

		internal PersonModel ChainIndex;

		internal OffOnConverter SelectAny;

		internal bool? GrowAsNeeded;

		/// <summary>
		/// The result starts as default, so ChainIndex and SelectAny stay null when the source has
		/// none. Barrier is always passed through IsValueClass. Because this is a struct, the copy
		/// is returned by value.
		/// </summary>
		internal BadJob1 RunBottles()
		{
			BadJob1 result;
			result = default(BadJob1);
			result.Barrier = this.Barrier.IsValueClass();
			if (this.ChainIndex != null)
			{
				result.ChainIndex = this.ChainIndex.FindFieldInfo();
			}
			if (this.SelectAny != null)
			{
				result.SelectAny = this.SelectAny.GetXrdElements();
			}
			result.GrowAsNeeded = this.GrowAsNeeded;
			return result;
		}
	}

	internal struct TimeOutState
{
		internal MapEnumerator RandomPart;
		internal bool? DataCrc;

		internal TObjectProperties NotOverridable;

		/// <summary>
		/// Same pattern as BadJob1: RandomPart goes through IsValueClass, and NotOverridable is
		/// cloned only when present, otherwise left null.
		/// </summary>
		internal TimeOutState CreateWindow()
		{
			return new TimeOutState
			{
				RandomPart = this.RandomPart.IsValueClass(),
				DataCrc = this.DataCrc,
				NotOverridable = (this.NotOverridable != null) ? (TObjectProperties)this.NotOverridable.Clone() : null,
			};
		}
	}

	internal class SkillUserState
{
	internal double SassOption;

		internal TObjectProperties DLeftToRight;

		internal JTokenType BuildEngine;

		public LeafChar PcPriClassBase;

		/// <summary>
		/// SassOption is copied by value. DLeftToRight is cloned and BuildEngine is copied through
		/// TestPoint2D, each only when non-null.
		/// </summary>
		internal SkillUserState NullSafeEquals()
		{
			SkillUserState skillUserState = new SkillUserState();
			skillUserState.SassOption = this.SassOption;
			if (this.DLeftToRight != null)
			{
				skillUserState.DLeftToRight = (TObjectProperties)this.DLeftToRight.Clone();
			}
			if (this.BuildEngine != null)
			{
				skillUserState.BuildEngine = this.BuildEngine.TestPoint2D();
			}
			skillUserState.PcPriClassBase = LeafChar.BindSingle(this.PcPriClassBase);
			return skillUserState;
		}

		internal void InvalidToken(CachedResource IconForeground)
		{
			LeafChar.HandleInclude(ref this.PcPriClassBase, IconForeground);
		}
}

	internal class JTokenType
{
	internal bool HasIdIndex;

	internal bool PROTECTED;

	internal bool ThrowOnStop;

	internal UniqueInput DeviceImpl;

	internal double MetaField;

	/// <summary>
	/// DeviceImpl is assigned, not copied, so the new object holds the same value or reference as
	/// the source.
	/// </summary>
	internal JTokenType TestPoint2D()
	{
		return new JTokenType
		{
			HasIdIndex = this.HasIdIndex,
			PROTECTED = this.PROTECTED,
			ThrowOnStop = this.ThrowOnStop,
			DeviceImpl = this.DeviceImpl,
			MetaField = this.MetaField
		};
	}

}

	internal class FlagsHandle
{
		internal PersonModel AgeLabel;
		internal NLogEvent IsIndented;
		internal TObjectProperties TrueTypeFont;
		public LeafChar WasContentSet;

		/// <summary>
		/// The new object's field initializers create its own empty lists and its own Random, and
		/// the lists are then filled. Each NoActiveDialog entry is copied with OutlineMethod. Each
		/// Timezone entry is copied with RunDecodeTest, which subclasses override so that each
		/// entry keeps its own type. The source's random state is not carried over.
		/// </summary>
		internal FlagsHandle EventsEmitted()
		{
			FlagsHandle flagsHandle = new FlagsHandle();
			if (this.AgeLabel != null)
			{
				flagsHandle.AgeLabel = this.AgeLabel.FindFieldInfo();
			}
			// Presetting Capacity gives the copied list the same capacity as the source, so the
			// Add calls that follow do not reallocate it.
			flagsHandle.NoActiveDialog.Capacity = this.NoActiveDialog.Capacity;
			int lIdx1 = 0;
			for (; lIdx1 < this.NoActiveDialog.Count; lIdx1 = checked(lIdx1 + 1))
			{
				flagsHandle.NoActiveDialog.Add(this.NoActiveDialog[lIdx1].OutlineMethod());
			}
			flagsHandle.Timezone.Capacity = this.Timezone.Capacity;
			int lIdx2 = 0;
			for (; lIdx2 < this.Timezone.Count; lIdx2 = checked(lIdx2 + 1))
			{
				flagsHandle.Timezone.Add(this.Timezone[lIdx2].RunDecodeTest());
			}
			if (this.IsIndented != null)
			{
				flagsHandle.IsIndented = this.IsIndented.BindGetIndex();
			}
			if (this.TrueTypeFont != null)
			{
				flagsHandle.TrueTypeFont = (TObjectProperties)this.TrueTypeFont.Clone();
			}
			flagsHandle.WasContentSet = LeafChar.BindSingle(this.WasContentSet);
			return flagsHandle;
		}

		internal void SendIntroCard(CachedResource OutputProp)
		{
			LeafChar.HandleInclude(ref this.WasContentSet, OutputProp);
		}

	/// <summary>
	/// Treats the staged tasks as one flat sequence, with each entry's size taken from
	/// CryptHashData. Example: sizes 3 and 5 with index 4 give 4 - 3 = 1 at entry 1, so IsReadonly
	/// is 1 and the result is entry 1's CreateBinding(1). Indexes at or past the total size reach
	/// ErrInvalidIndex.
	/// </summary>
	public HealthDTO RemoveConsole(int OAuthAuthText, out int IsReadonly)
	{
		if (this.NoActiveDialog == null)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidIndex, Array.Empty<object>());
		}
		int lIndex = OAuthAuthText;
		for (int i = 0; i < this.NoActiveDialog.Count; i = checked(i + 1))
		{
			int num = this.NoActiveDialog[i].CryptHashData();
			if (lIndex < num)
			{
				IsReadonly = i;
				return this.NoActiveDialog[i].CreateBinding(lIndex);
			}
			lIndex = checked(lIndex - num);
		}
		FlxMessages.ThrowException(FlxErr.ErrInvalidIndex, Array.Empty<object>());
		IsReadonly = 0;
		return null;
	}

	/// <summary>
	/// Appends one StagedTask subtype for the chart type. Area, Bar and Line then link it through
	/// AddBefore(false), while Radar, Scatter, Stock and Bubble use AddBefore(true). Pie adds no
	/// link, Surface throws, and any other value raises ErrInvalidChart.
	/// </summary>
	public void AsDictionary(TChartType ShortValue, int AllowEmpty)
	{
		switch (ShortValue)
		{
		case TChartType.Area:
			this.NoActiveDialog.Add(new ListWrapper());
			this.AddBefore(false, AllowEmpty);
			return;
		case TChartType.Bar:
			this.NoActiveDialog.Add(new NullCaseClause());
			this.AddBefore(false, AllowEmpty);
			return;
		case TChartType.Line:
			this.NoActiveDialog.Add(new TextEditor());
			this.AddBefore(false, AllowEmpty);
			return;
		case TChartType.Pie:
			this.NoActiveDialog.Add(new TFChunkWriter());
			return;
		case TChartType.Radar:
			this.NoActiveDialog.Add(new BlobReader());
			this.AddBefore(true, AllowEmpty);
			return;
		case TChartType.Scatter:
			this.NoActiveDialog.Add(new ValSeq());
			this.AddBefore(true, AllowEmpty);
			return;
		case TChartType.Surface:
			throw new Exception("Surface charts are not currently supported.");
		case TChartType.Stock:
			this.NoActiveDialog.Add(new LeafNestType());
			this.AddBefore(true, AllowEmpty);
			return;
		case TChartType.Bubble:
			this.NoActiveDialog.Add(new StringAuto());
			this.AddBefore(true, AllowEmpty);
			return;
		default:
			XlsMessages.ThrowException(XlsErr.ErrInvalidChart, Array.Empty<object>());
			return;
		}
	}

	public int ImportModule(long ServerUrl)
	{
		for (int i = 0; i < this.Timezone.Count; i = checked(i + 1))
		{
			if (ServerUrl == this.Timezone[i].XapUri)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Writes a pair of Timezone ids into the last NoActiveDialog entry, which AsDictionary has
	/// just added. ResultPaths picks which existing pair to reuse, counted over the distinct first
	/// ids that staged tasks already hold. Example: with two distinct ids in use, a value of 1
	/// reuses the second matching Timezone entry in list order, while a value of 2 or more creates
	/// a new pair.
	/// </summary>
	private void AddBefore(bool IsObsolete, int ResultPaths)
	{
		HashSet<long> lIds = this.HandleContains();
		long num;
		long num2;
		if (ResultPaths >= lIds.Count)
		{
			TypeNameList typeNameList;
			// For a new pair, the first entry is a PromptTextBox when IsObsolete is true and a
			// GroupByBuilder otherwise. The second entry is always a PromptTextBox.
			if (IsObsolete)
			{
				PromptTextBox promptTextBox = new PromptTextBox();
				promptTextBox.XapUri = this.ResourceTypeIs();
				promptTextBox.MethodMeta = new ErrorModel();
				promptTextBox.MethodMeta.MemberRole = ViewModel3.FileKey;
				// The entry is added before the next ResourceTypeIs call, so the second id is
				// drawn with this one already in Timezone and cannot equal it.
				this.Timezone.Add(promptTextBox);
				num = promptTextBox.XapUri;
				typeNameList = promptTextBox;
			}
			else
			{
				GroupByBuilder groupByBuilder = new GroupByBuilder();
				groupByBuilder.XapUri = this.ResourceTypeIs();
				groupByBuilder.MethodMeta = new ErrorModel();
				groupByBuilder.MethodMeta.MemberRole = ViewModel3.FileKey;
				this.Timezone.Add(groupByBuilder);
				num = groupByBuilder.XapUri;
				typeNameList = groupByBuilder;
			}
			PromptTextBox typeNameList2 = new PromptTextBox();
			typeNameList2.XapUri = this.ResourceTypeIs();
			typeNameList2.MethodMeta = new ErrorModel();
			typeNameList2.MethodMeta.MemberRole = ViewModel3.FileKey;
			this.Timezone.Add(typeNameList2);
			// Each entry's Transient holds the other's XapUri, so the two entries point at each
			// other.
			typeNameList.Transient = typeNameList2.XapUri;
			typeNameList2.Transient = num;
			num2 = typeNameList2.XapUri;
		}
		else
		{
			// Reuses an existing pair: its own XapUri becomes the first id and its Transient, the
			// partner's id, becomes the second.
			int num3 = this.Cleanup(lIds, ResultPaths);
			num = this.Timezone[num3].XapUri;
			num2 = this.Timezone[num3].Transient;
		}
		// Only OrderDTO entries carry the id pair; for other StagedTask kinds the ids are computed
		// but not stored.
		OrderDTO orderDTO = this.NoActiveDialog[checked(this.NoActiveDialog.Count - 1)] as OrderDTO;
		if (orderDTO != null)
		{
			orderDTO.Th32ProcessID = new long[]
			{
				num,
				num2
			};
		}
	}

	/// <summary>
	/// Returns the position in Timezone of the BaseAdress-th entry, counting from zero, among the
	/// entries whose XapUri is in the set. Entries not in the set are not counted. If too few
	/// match, ErrInternal is raised.
	/// </summary>
	private int Cleanup(HashSet<long> DefaultToken, int BaseAdress)
	{
		int num = 0;
		for (int i = 0; i < this.Timezone.Count; i = checked(i + 1))
		{
			if (DefaultToken.Contains(this.Timezone[i].XapUri))
			{
				if (num == BaseAdress)
				{
					return i;
				}
				num = checked(num + 1);
			}
		}
		FlxMessages.ThrowException(FlxErr.ErrInternal, Array.Empty<object>());
		return -1;
	}

	/// <summary>
	/// Collects the first id of each OrderDTO entry that has a non-empty id array. Because the
	/// result is a HashSet, tasks that share a pair are counted once.
	/// </summary>
	public HashSet<long> HandleContains()
	{
		HashSet<long> hashSet = new HashSet<long>();
		for (int i = 0; i < this.NoActiveDialog.Count; i = checked(i + 1))
		{
			OrderDTO orderDTO = this.NoActiveDialog[i] as OrderDTO;
			if (orderDTO != null && orderDTO.Th32ProcessID != null && orderDTO.Th32ProcessID.Length != 0)
			{
				hashSet.Add(orderDTO.Th32ProcessID[0]);
			}
		}
		return hashSet;
	}

	/// <summary>
	/// Next(2147483647) returns a value from 0 to 2147483646, and 0 is replaced by 41, so the id is
	/// never zero. If the drawn value is already used by a Timezone entry, the method returns the
	/// largest id plus one instead. Example: with ids 7 and 90 and a draw of 90, it returns 91.
	/// </summary>
	private long ResourceTypeIs()
	{
		long num = this.UseModalUi.Next(2147483647);
		if (num == 0L)
		{
			num = 41L;
		}
		long num2 = 0L;
		bool flag = false;
		for (int i = 0; i < this.Timezone.Count; i = checked(i + 1))
		{
			if (this.Timezone[i].XapUri > num2)
			{
				num2 = this.Timezone[i].XapUri;
			}
			if (this.Timezone[i].XapUri == num)
			{
				flag = true;
			}
		}
		if (flag)
		{
			num = checked(num2 + 1L);
		}
		return num;
	}

	/// <summary>
	/// Each FlagsHandle gets its own Random through the field initializer below, created with the
	/// parameterless constructor.
	/// </summary>
	private static Random AsWriteAll()
	{
		return new Random();
	}

	/// <summary>
	/// Staged tasks that RemoveConsole indexes as one flat sequence and that CloseEnum visits.
	/// </summary>
	internal List<StagedTask> NoActiveDialog = new List<StagedTask>();

	/// <summary>
	/// Linked entries whose XapUri values are unique ids drawn by ResourceTypeIs, with each entry's
	/// Transient holding its partner's id.
	/// </summary>
	internal List<TypeNameList> Timezone = new List<TypeNameList>();

	private readonly Random UseModalUi = AsWriteAll();
}

	internal class NLogEvent
{
	internal bool LeftNullLifted;

		internal bool ConversionDict;

		internal bool BundlePath;

		internal bool LastBottom;

		internal TObjectProperties SyntaxErrors;

		internal FlexCel.Core.InNamespaceFn LocalEndPoint;

		public LeafChar CurComment;

		/// <summary>
		/// The four flags are copied by value and SyntaxErrors is cloned only when present.
		/// LocalEndPoint is always passed through SaveResult.
		/// </summary>
		internal NLogEvent BindGetIndex()
		{
			NLogEvent nlogEvent = new NLogEvent();
			nlogEvent.LeftNullLifted = this.LeftNullLifted;
			nlogEvent.ConversionDict = this.ConversionDict;
			nlogEvent.BundlePath = this.BundlePath;
			nlogEvent.LastBottom = this.LastBottom;
			if (this.SyntaxErrors != null)
			{
				nlogEvent.SyntaxErrors = (TObjectProperties)this.SyntaxErrors.Clone();
			}
			nlogEvent.LocalEndPoint = this.LocalEndPoint.SaveResult();
			nlogEvent.CurComment = LeafChar.BindSingle(this.CurComment);
			return nlogEvent;
		}

		internal void HandleJoins(CachedResource MethodInfos)
		{
			LeafChar.HandleInclude(ref this.CurComment, MethodInfos);
		}
}

	internal struct NotNullAdapter
{
		internal FlexCel.Core.InNamespaceFn OneLineBlock;

		/// <summary>
		/// Returns a new value holding the SaveResult copy of OneLineBlock.
		/// </summary>
		internal NotNullAdapter RemoveItemRec()
		{
			return new NotNullAdapter
			{
				OneLineBlock = this.OneLineBlock.SaveResult()
			};
		}
}

internal class ErrorModel
{
	internal double Assets;

		internal ViewModel3 MemberRole;

		internal double? Log4netLogger;

		internal double? SourceSpan;

		public LeafChar NSpins;

		/// <summary>
		/// MemberRole is assigned as it is. AddBefore sets it to ViewModel3.FileKey on every
		/// ErrorModel it creates.
		/// </summary>
		internal ErrorModel ForwardChar4()
		{
			return new ErrorModel
			{
				Assets = this.Assets,
				MemberRole = this.MemberRole,
				SourceSpan = this.SourceSpan,
				Log4netLogger = this.Log4netLogger,
				NSpins = LeafChar.BindSingle(this.NSpins)
			};
		}

		internal void OnInlineMethod(CachedResource MemberProvider)
		{
			LeafChar.HandleInclude(ref this.NSpins, MemberProvider);
		}
}

	internal class PromptTextBox : TypeNameList
{
		internal MinifyAssets NoBuffering;

		internal double? SubLoaders;

		internal double? StreamVersion;

		internal FocusHelper Resource4;

		/// <summary>
		/// Passes AtomicLong.CustomId to the TypeNameList constructor; GroupByBuilder passes
		/// AtomicLong.SecondNameEnum instead.
		/// </summary>
		internal PromptTextBox() : base(AtomicLong.CustomId)
		{
		}

		/// <summary>
		/// Hands the new object to the base AskUser before copying this class's own fields.
		/// NoBuffering is assigned, not copied, and Resource4 is copied through SafeGetTypes only
		/// when present.
		/// </summary>
		internal PromptTextBox TryExecute()
		{
			PromptTextBox promptTextBox = new PromptTextBox();
			base.AskUser(promptTextBox);
			promptTextBox.NoBuffering = this.NoBuffering;
			promptTextBox.SubLoaders = this.SubLoaders;
			promptTextBox.StreamVersion = this.StreamVersion;
			if (this.Resource4 != null)
			{
				promptTextBox.Resource4 = this.Resource4.SafeGetTypes();
			}
			return promptTextBox;
		}

		internal override TypeNameList RunDecodeTest()
		{
			return this.TryExecute();
		}

		/// <summary>
		/// Follows Resource4 to FunctionName to BInheritHandle and returns null as soon as a link
		/// is missing. CloseEnum skips a null result.
		/// </summary>
		internal override OffOnConverter GlobalSelector()
		{
			if (this.Resource4 == null)
			{
				return null;
			}
			if (this.Resource4.FunctionName == null)
			{
				return null;
			}
			return this.Resource4.FunctionName.BInheritHandle;
		}
}

	internal class GroupByBuilder : TypeNameList
{
		internal bool DelAndC1Table;

		internal OpenIdElement Transparency;

		internal double TfPos1;

		internal long? Platform;

		internal long? Graph;

		internal bool RightShiftRole;

		public GroupByBuilder() : base(AtomicLong.SecondNameEnum)
		{
		}

		/// <summary>
		/// Same order as PromptTextBox.TryExecute: the base AskUser runs first, then the fields are
		/// assigned. Transparency is shared with the source rather than copied.
		/// </summary>
		internal GroupByBuilder CreateBlendOp()
		{
			GroupByBuilder groupByBuilder = new GroupByBuilder();
			base.AskUser(groupByBuilder);
			groupByBuilder.DelAndC1Table = this.DelAndC1Table;
			groupByBuilder.Transparency = this.Transparency;
			groupByBuilder.TfPos1 = this.TfPos1;
			groupByBuilder.Platform = this.Platform;
			groupByBuilder.Graph = this.Graph;
			groupByBuilder.RightShiftRole = this.RightShiftRole;
			return groupByBuilder;
		}

		internal override TypeNameList RunDecodeTest()
		{
			return this.CreateBlendOp();
		}
}

	internal abstract class Associative : OrderDTO
{
	internal TStackedMode ExecutionDelay;

		internal bool V10aVersion;

		internal TableAttribute<CaptureStream> LoadingState;

		internal TObjectProperties ShowPins;

		/// <summary>
		/// Every Associative subtype passes TChartType.Area to the OrderDTO constructor, whatever
		/// its own kind.
		/// </summary>
		protected Associative() : base(TChartType.Area)
		{
		}

		/// <summary>
		/// Fills an existing target instead of creating one. It runs the base DeleteList on the
		/// target first, then copies LoadingState through ExceptWith and clones ShowPins when each
		/// is present.
		/// </summary>
		public void FixSemicolon(Associative IsTypeBuilder)
		{
			base.DeleteList(IsTypeBuilder);
			IsTypeBuilder.ExecutionDelay = this.ExecutionDelay;
			IsTypeBuilder.V10aVersion = this.V10aVersion;
			if (this.LoadingState != null)
			{
				IsTypeBuilder.LoadingState = this.LoadingState.ExceptWith();
			}
			if (this.ShowPins != null)
			{
				IsTypeBuilder.ShowPins = (TObjectProperties)this.ShowPins.Clone();
			}
		}

		/// <summary>
		/// RemoveConsole uses this as the entry's size. It is 0 while LoadingState is null, so such
		/// entries are stepped over.
		/// </summary>
		public override int CryptHashData()
		{
			if (this.LoadingState == null)
			{
				return 0;
			}
			return this.LoadingState.Disposition;
		}

		/// <summary>
		/// Creates the table on first use, then passes a new CaptureStream to PreOrder.
		/// </summary>
		public override void HasMoreData()
		{
			if (this.LoadingState == null)
			{
				this.LoadingState = new TableAttribute<CaptureStream>();
			}
			this.LoadingState.PreOrder(new CaptureStream());
		}

		/// <summary>
		/// Calls InsertReadable only when the table holds more than Durable items. For example,
		/// with 3 items, values 0 to 2 reach InsertReadable, and 3 or more do nothing.
		/// </summary>
		public override void ReadMethodBody(int Durable)
		{
			if (this.LoadingState != null && this.LoadingState.Disposition > Durable)
			{
				this.LoadingState.InsertReadable(Durable);
			}
		}

		/// <summary>
		/// Indexes LoadingState directly. RemoveConsole reaches this with a non-negative index only
		/// when the index is below CryptHashData, which is 0 while the table is null.
		/// </summary>
		public override HealthDTO CreateBinding(int Repeatinterval)
		{
			return this.LoadingState[Repeatinterval];
		}
}
}
