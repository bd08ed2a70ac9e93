/*
 * Declares an internal enum of 67 members with implicit int values 0 to 66.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	using FlexCel.Core;

	internal enum LookupTable
	{
		/// <summary>
		/// Values follow position, so LastPayload is 0 and MoveAllForward is 66, and inserting or
		/// reordering members shifts the number of every later member for any code that casts or
		/// stores them as ints.
		/// </summary>
		LastPayload, RawImports, TargetObject, MaxPossibleAge, FieldName, StringField4, BodyRegion, Resizing, NoBuffering, InstanceExpr, FieldLayouts, LogsDefault, IsGeneric, Pascal, NFileIndexHigh, Floating, ConstKey, RelyingParty, SuperTypes, TypeRef, Fexpr, DbPath, PointerHover, GlobalMarkC, Canvas, TheBinder, SelectClause, Acquired, CachePosition, TestClass, VisualChild, NodeSize, BitwiseOrRole, ThrowOnStop, CodeRVA, RedirectMethod, NoSpec, MethodGroup, CurrentToken, Change, Exterior, RequestData, LongPrimitiveN, Ldsfld, RequestTokens, Scanner, StatusCode, DetailColumn, ForcedBreak, ScrollExtent, ExpandedButton, GrfMode, SavedCulture, VersionField, StringObj, IsLeaf, SnException, Openid, Labels, Converters, Bottle, InstanceSeed, InputDatabase, LeftNullLifted, ReadInt, TopLevel, MoveAllForward
	}
}
