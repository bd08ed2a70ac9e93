/*
 * Declares a sixty-seven-member enum whose members take implicit sequential values from zero.
 */
using System.Drawing.Design;
using FlexCel.Core;
using FlexCel.Render;
using System.Security.Cryptography;


namespace FlexCel.Report
{
	/// <summary>
	/// Each value comes from the member's position, so inserting or reordering a member shifts
	/// every later value; Diamond is 66.
	/// </summary>
	internal enum EvalReader { Stopping, InactiveCode, Stsfld, FireTimeUtc, Security, Disconnected, ObjectType, StartMessage, Layout,
			Varpush, RandomBytes, UnicodeClass, GuidString, AccessResult, DwSize, ReaderType, TimerService, OnStopped, RewritePath,
			HscalespinBlue, SnException, NameLabel, NoInlining, CorEval, ImplicitRole, BindingModes, Basename, SchedName, LastTop,
			ParentFactory, AssemblyLinked, Softness, Subject, Dimension, JoinInner, Event7commit, ErrMsgFormat, CONCAT, Lexical,
			FileSearches, SigBlob, PixClose, Pinned, TableClient, BrokerRaw, DeltaLineEnd, GreaterEqual, CountryRow, Country,
			ExcludeDays, LetKeywordRole, StackTraces, NonceStore, Widgets, HintedFields, Aliases, ClientSecret, ThreadRandom, HeightTree,
			IsAbstract, Doers, ItemChanged, Cookietype, ProxyDefault, MethodMap, SymReader, Diamond };
}
