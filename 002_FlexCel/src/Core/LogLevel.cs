/*
 * Integer hash helpers. Report2 scrambles one int with xor-shifts and multiplies, and TestDistinct
 * folds two ints into one. The fixed-arity overloads nest TestDistinct calls so a group of values
 * yields one hash, and BuildGraph and TestReplaceAll do the same for arrays and objects.
 * Arithmetic is unchecked, so products wrap rather than throw.
 */
using System.Buffers;

namespace FlexCel.Core
{
	internal static class LogLevel
	{
        /// <summary>
        /// Nineteen primes, chosen by RedrawAll with an index taken modulo the table length.
        /// </summary>
        private static readonly int[] NullValue = { 23, 47, 53, 59, 61, 67, 71, 73, 79, 83, 89, 97, 101, 103, 107, 109, 113, 127, 131 };

		internal static int Report2(int Pipeline)
		{
			unchecked
			{

				// >>> is an unsigned shift, so zeros fill the top bits even for negative inputs;
				// each multiply keeps only the low 32 bits.
				var RowTop = (Pipeline ^ (Pipeline >>> 16)) * (int)0x7feb352dU;
				var FloatingDistanceFromTop = (RowTop ^ (RowTop >>> 15)) * (int)0x846ca68bU;
				return FloatingDistanceFromTop ^ (FloatingDistanceFromTop >>> 16);
			}
		}

		
		/// <summary>
		/// Not symmetric: only the first mixed value is rotated left by 5 and added to itself, so
		/// swapping the arguments generally changes the result.
		/// </summary>
		internal static int TestDistinct(int ContinueToken, int ServerInstance)
		{
			unchecked
			{
				var TenantIds = Report2(ContinueToken);
				var PrimaryTenantId = Report2(ServerInstance);

				return (((TenantIds << 5) | (TenantIds >>> 27)) + TenantIds) ^ PrimaryTenantId;
			
			}
		}

		/// <summary>
		/// Combines from the left, while GetIdGenerator and InfoMessage nest from the right. The
		/// same values therefore hash differently through different overloads.
		/// </summary>
		internal static int GetFirst(int Previous, int RotationY, int PushedToken)
		{
			return TestDistinct(TestDistinct(Previous, RotationY), PushedToken);
		}
		/// <summary>
		/// Balanced: each pair is combined first, then the two pair hashes. DeleteEvent, CanDelete,
		/// ToMont, AddEffect, Method and ToRegex split their arguments and reuse these smaller
		/// overloads on each part.
		/// </summary>
		internal static int ParseOnes(int IsFromFile, int IgnoreProxy, int StaticProperty, int IsFatalEnabled) 
		{
			return TestDistinct(
				TestDistinct(IsFromFile, IgnoreProxy),
				TestDistinct(StaticProperty, IsFatalEnabled));
		}
		internal static int GetIdGenerator(int Values2, int ShowEndOfLine, int DepartureTime, int StoreColor, int CurrentContent) 
		{
			return TestDistinct(Values2,
				TestDistinct(ShowEndOfLine, 
				TestDistinct(DepartureTime,
				TestDistinct(StoreColor, CurrentContent))));
		}

		internal static int DeleteEvent(int AreaUrl, int RangeStop, int SeatInfo, int ReadOnlyProxy, int Packages, int Dependencies) 
		{
			return TestDistinct(
				ParseOnes(AreaUrl, RangeStop, SeatInfo, ReadOnlyProxy),
				TestDistinct(Packages, Dependencies));
		}
		internal static int InfoMessage(
			int Lastname, int TextEffects, int LengthLength, int ObjectIdValue, int FlowDirection, int Numbers, int SpaRoom9)
		{
			return TestDistinct(Lastname,
				TestDistinct(TextEffects,
				TestDistinct(LengthLength,
				TestDistinct(ObjectIdValue,
				TestDistinct(FlowDirection, 
				TestDistinct(Numbers, SpaRoom9))))));
		}
		internal static int CanDelete(
			int StartCalled, int Function, int UpdateMillis, int LBraceToken, int TableName, int RequestHeaders, int HoistedVariant, int SimpleVersion)
		{
			return TestDistinct(
				ParseOnes(StartCalled, Function, UpdateMillis, LBraceToken),
				ParseOnes(TableName, RequestHeaders, HoistedVariant, SimpleVersion));
		}
		internal static int ToMont(
			int HttpMethod, int DoIndent, int Sparkplugs, int DebugModule, int MessageLength, int CopyId, int Handle, int JumpOrigins, int DialogType, int Whitespace)
		{
			return TestDistinct(
				GetIdGenerator(HttpMethod, DoIndent, Sparkplugs, DebugModule, MessageLength),
				GetIdGenerator(CopyId, Handle, JumpOrigins, DialogType, Whitespace));
		}
		internal static int AddEffect(
			int EncodeMessage, int AdjustDuration, int IsIterator, int UnderlyingName, int AfterRequest, int SessionType, int PersistIfNull,
			int ResetEmailSent, int RootElement, int UseInlinePath, int IsWildcard, int RequiredInput, int OnSerialized)
		{
			return TestDistinct(
				InfoMessage(EncodeMessage, AdjustDuration, IsIterator, UnderlyingName, AfterRequest, SessionType, PersistIfNull),
				DeleteEvent(ResetEmailSent, RootElement, UseInlinePath, IsWildcard, RequiredInput, OnSerialized));
		}
		internal static int Method(
			int FalseBool, int Calendarname, int LetKeyword, int SmtpServer, int LogsDir, int Cookies, int Command2,
			int SomeStrings, int InitString, int MobilePhone, int SpaSwedish, int MethodInfos, int IsAddOn, int GroupType)								 
		{
			return TestDistinct(
				InfoMessage(FalseBool, Calendarname, LetKeyword, SmtpServer, LogsDir, Cookies, Command2),
				InfoMessage(SomeStrings, InitString, MobilePhone, SpaSwedish, MethodInfos, IsAddOn, GroupType));
		}
		internal static int ToRegex(int OriginalBar, int CanEvaluate, int CreatedDate, int PropertyMaps, int ObjectCount, int PaddingRight, int IsTraceEnabled, int Iterators, int Exporter, int Members, int ValueAsInt, int AppContainer, int IDontWork, int UserStateId, int MojeIme, int FileName, int Extrainfo, int ViewDispatcher, int DataUnitType, int CssResponse)
		{
			return TestDistinct(
				ToMont(OriginalBar, CanEvaluate, CreatedDate, PropertyMaps, ObjectCount, PaddingRight, IsTraceEnabled, Iterators, Exporter, Members),
				ToMont(ValueAsInt, AppContainer, IDontWork, UserStateId, MojeIme, FileName, Extrainfo, ViewDispatcher, DataUnitType, CssResponse));
		}

		/// <summary>
		/// Folds from a seed of 0, so an empty array gives 0 and the first element still passes
		/// through TestDistinct(0, x).
		/// </summary>
		internal static int BuildGraph(int[] AssemblyId)
		{
			int Result = 0;

			for (int i = 0; i < AssemblyId.Length; i ++)
			{
				Result = TestDistinct(Result, AssemblyId[i]); 
			}

			return Result;

		}

		/// <summary>
		/// NullByteArray 20 picks index 20 % 19 = 1, so the result is ItemType * 47 + Matchers.
		/// NullByteArray must be non-negative, since % keeps the sign.
		/// </summary>
		internal static int RedrawAll(int ItemType, int Matchers, int NullByteArray)
		{
			return ItemType * NullValue[NullByteArray % NullValue.Length] + Matchers;
		}

		/// <summary>
		/// A null argument leaves 0 in its slot; every other argument contributes its own
		/// GetHashCode.
		/// </summary>
		internal static int TestReplaceAll(params object[] ProcessName)
		{
			int[] Vals = new int[ProcessName.Length];
			for (int i = 0; i < Vals.Length; i ++)
			{
				object Values = ProcessName[i];
				if (Values != null) Vals[i] = Values.GetHashCode();
			}

			return BuildGraph(Vals);
		}
	}
}
