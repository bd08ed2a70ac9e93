/*
 * Declares data structs, whose fields start null or zero, and enums, several with explicit 32-bit
 * codes or single-bit values that can be combined.
 */
using System;
using FlexCel.Core;
namespace FlexCel.Pdf
{
	/// <summary>
	/// Arrays are reference types, so copying this struct shares the same Label1 and TableCryptoKey
	/// arrays; both are null in a default instance.
	/// </summary>
	internal struct CheckedExpr
	{
		public Int32[][] Label1;
		public AspNetResponse[] TableCryptoKey;
	}
	internal enum CssResponse {MatchIndex, FConstant, CodeManage, Login, DefaultLogger, NNumberOfLinks, ValueComparer, AdoUtil, ShowCmd, StartReturn, StateNoItems, NestedMask, FullyTrusted}
	/// <summary>
	/// Each nonzero member is a single bit, so any mix ORs into one byte; for example MyType |
	/// DbMutex is 0x5, and BlockType means no bit is set.
	/// </summary>
	[Flags]
	internal enum ExecuteMethod { BlockType = 0, MyType = 1, ResponseCache = 0x2, DbMutex = 0x4, SassOption = 0x8, ByNavigation = 0x10, ReadRes = 0x20, PaymentId = 0x40, NewType = 0x80 }
	internal enum GeoNearHit {Callbacks = 6016, GetCompletions = 6111}
	internal struct IndexOption
	{
		public String SyncRoot;
		public String Md5HashRef;
		public String EncMap;
		public String ActionRunner;
	}
	internal enum ModuleKind {HalfBlock, InSingleQuote}
	internal struct RegexReader
	{
		internal Int32 XmlComment;
		internal Int32 OneMillis;
	}
	internal enum SubModule {SelectNone = 0, ChatWrite = 0x49484452, LastWord = 0x49444154, ProperName = 0x504C5445, SessionCount = 0x74524E53, SeqRange2 = 0x70485973}
	internal enum TheConstructor { Diamond, TimeoutPeriod, EndColumn }
	/// <summary>
	/// AnalyzedEvent is 3, the same as Visitor | DelegateType, so HasFlag(AnalyzedEvent) is true
	/// only when both bits are set.
	/// </summary>
	[Flags]
	internal enum Tokens { UsingScopes = 0, Visitor = 1, DelegateType = 2, AnalyzedEvent = 3 }
	internal enum WeirdType { SizeOrders = 0, InitialStart = 0x6C747261, SmallInt = 0x6C74726D, SetterCache = 0x66726163, HexFloatUpper = 0x6E756D72, OutKeywordRole = 0x646E6F6D, NoAttributes = 0x6C6F636C, Button2 = 0x63636D70, Connection = 0x70726566, ColumnBucket = 0x626C7766, SafeSettlement = 0x61627666, ProjectWrite = 0x70737466, UsingString = 0x63666172, Methods = 0x70726573, NoAuth = 0x61627673, Signed = 0x626C7773, TimezoneEvent = 0x70737473, Attempt2 = 0x64697374, RepeatPattern = 0x6162766D, NamespaceName = 0x626C776D, HourOfDay = 0x6D61726B, Fileid = 0x6D6B6D6B, CursorIds = 0x726C6967, IsAspxSource = 0x63616C74, WordStart = 0x636C6967, Controls = 0x63757273, WhereClause = 0x6B65726E, NeverVertical = 0x6C696761, Agent = 0x72636C74 }
}
