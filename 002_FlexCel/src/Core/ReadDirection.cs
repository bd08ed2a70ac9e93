/*
 * Combines integers into hash codes. GetMaxOf scrambles one value and InitLookup merges two. The
 * fixed-arity overloads nest InitLookup in different tree shapes, so results depend on argument
 * order and on which overload is used. DeleteCore folds an array, Except feeds object hashes into
 * it, and OutputNode is a separate prime-weighted mix.
 */
namespace FlexCel.Core
{
    /// <summary>
    /// Helper class to create hash codes.
    /// </summary>
	internal static class ReadDirection
	{
		/// <summary>
		/// Nineteen primes, one of which OutputNode picks with its third argument modulo 19.
		/// </summary>
		private static readonly int[] CurrentSchema = { 23, 47, 53, 59, 61, 67, 71, 73, 79, 83, 89, 97, 101, 103, 107, 109, 113, 127, 131 };

		/// <summary>
		/// Xor-shift and multiply rounds spread each input bit across the result. Unsigned shifts
		/// keep the sign bit from filling in, and 0 maps to 0.
		/// </summary>
		internal static int GetMaxOf(int Greeting)
		{
			int h = (Greeting ^ (int)((uint)Greeting >> 16)) * 2146121005;
			int h2 = (h ^ (int)((uint)h >> 15)) * -2073254261;
			return h2 ^ (int)((uint)h2 >> 16);
		}

		internal static int InitLookup(int IsFreeOfCharge, int IsByteArray)
		{
			int h1 = GetMaxOf(IsFreeOfCharge);
			int h2 = GetMaxOf(IsByteArray);

			// This is (rotate-left(h1, 5) + h1) ^ h2. It is not symmetric, so InitLookup(a, b) and
			// InitLookup(b, a) usually differ.
			return ((h1 << 5) | (int)((uint)h1 >> 27)) + h1 ^ h2 ;
		}

		internal static int SimplePInvoke(int NewLine, int Timezone, int Indices)
		{
			return InitLookup(InitLookup(NewLine, Timezone), Indices);
		}

		/// <summary>
		/// Balanced: the pairs (a, b) and (c, d) are merged first.
		/// </summary>
		internal static int RemoveBehavior(int EndTimeOfDay, int ReleaseNotes, int BufferedEvents, int EventTypes)
		{
			return InitLookup(InitLookup(EndTimeOfDay, ReleaseNotes), InitLookup(BufferedEvents, EventTypes));
		}

		/// <summary>
		/// Right-nested: the last two arguments are merged first.
		/// </summary>
		internal static int GetColorBgra(int CorAppDomain, int Iterators, int Dispatcher, int PropertyMapped, int ForwardEmails)
		{
			return InitLookup(CorAppDomain, InitLookup(Iterators, InitLookup(Dispatcher, InitLookup(PropertyMapped, ForwardEmails))));
		}

		internal static int IsVarArg(int FormId, int ValueToCompare, int StartDate, int Accept, int FooterView, int SomeBoolean)
		{
			return InitLookup(RemoveBehavior(FormId, ValueToCompare, StartDate, Accept), InitLookup(FooterView, SomeBoolean));
		}

		internal static int TrickyCast3(int Rights, int TaskContentML, int RequiredArity, int LastReading, int TotalLength, int DomainWildcard, int Flushes)
		{
			return InitLookup(Rights, InitLookup(TaskContentML, InitLookup(RequiredArity, InitLookup(LastReading, InitLookup(TotalLength, InitLookup(DomainWildcard, Flushes))))));
		}

		internal static int TryHandleCut(int ToExpression, int ReqTimedOut, int TrueExpression, int NeedTime, int LogOnType, int Template, int GlobalReadLock, int ClientSecret)
		{
			return InitLookup(RemoveBehavior(ToExpression, ReqTimedOut, TrueExpression, NeedTime), RemoveBehavior(LogOnType, Template, GlobalReadLock, ClientSecret));
		}

		internal static int ArrayShort(int FormKey, int DummyProp, int Center, int DialogState, int ThreadCount, int InitString, int Annotations, int EventLogHTML, int ErrorsCount, int MockDatabase)
		{
			return InitLookup(GetColorBgra(FormKey, DummyProp, Center, DialogState, ThreadCount), GetColorBgra(InitString, Annotations, EventLogHTML, ErrorsCount, MockDatabase));
		}

		internal static int RequestEvents(int Transition, int Events, int DocumentLine, int ColorReference, int ADouble, int LogOnMode, int PreviewLink, int Binary, int HasError, int ScriptArgs, int Succeeded, int Languages, int MaxPoolSize)
		{
			return InitLookup(TrickyCast3(Transition, Events, DocumentLine, ColorReference, ADouble, LogOnMode, PreviewLink), IsVarArg(Binary, HasError, ScriptArgs, Succeeded, Languages, MaxPoolSize));
		}

		internal static int AddResources(int TwoFactorSms, int SubtypeId, int CacheFilename, int ReferencedType, int ConnectionName, int IsGuid, int IsPrimary, int NeedDuration, int StrokeText, int VenuePage, int BoolPrimitive, int Duration, int TimeFormatDay, int ModifierType)
		{
			return InitLookup(TrickyCast3(TwoFactorSms, SubtypeId, CacheFilename, ReferencedType, ConnectionName, IsGuid, IsPrimary), TrickyCast3(NeedDuration, StrokeText, VenuePage, BoolPrimitive, Duration, TimeFormatDay, ModifierType));
		}

		internal static int GetMsgTypeId(int Param1, int Transport, int Producers, int NullableGuid, int LOGOUT, int ModulesFolder, int EolMarker, int CurrentObject, int EndTimeUtc, int TypeFormat, int IsMethodOwned, int MisfireTime, int ConfigManager, int IndexLocals, int StartsWithAny, int NamespaceToken, int EnableRunAs, int ZoomComboBox, int MainRuleSet, int HardwareId)
		{
			return InitLookup(ArrayShort(Param1, Transport, Producers, NullableGuid, LOGOUT, ModulesFolder, EolMarker, CurrentObject, EndTimeUtc, TypeFormat), ArrayShort(IsMethodOwned, MisfireTime, ConfigManager, IndexLocals, StartsWithAny, NamespaceToken, EnableRunAs, ZoomComboBox, MainRuleSet, HardwareId));
		}

		/// <summary>
		/// An empty array gives 0, and {a} gives InitLookup(0, a), not a.
		/// </summary>
		internal static int DeleteCore(int[] IsPInvokeImpl)
		{
			int res = 0;
			for (int i = 0; i < IsPInvokeImpl.Length; i++)
			{
				res = InitLookup(res, IsPInvokeImpl[i]);
			}
			return res;
		}

		/// <summary>
		/// (10, 3, 20) picks index 1, prime 47, and gives 473. DepartureTime must not be negative,
		/// because % keeps the sign.
		/// </summary>
		internal static int OutputNode(int EndCount, int IsBsonMaxKey, int DepartureTime)
		{
			return (EndCount * CurrentSchema[DepartureTime % CurrentSchema.Length]) + IsBsonMaxKey;
		}

        /// <summary>
        /// A null argument adds 0 to the fold, and value-type arguments are boxed by the params
        /// array.
        /// </summary>
        internal static int Except(params object [] EpochNumber)
        {
            int[] i = new int[EpochNumber.Length];
			for (int j = 0; j < i.Length; j++)
			{
				object elem = EpochNumber[j];
				if (elem != null) i[j] = elem.GetHashCode();
			}
			return DeleteCore(i);

        }
	}
}
