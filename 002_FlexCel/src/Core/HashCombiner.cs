/*
 * Mixes 32-bit integers and folds them into one hash code. SetProcedures scrambles a single value
 * with xor-shifts and multiplies. FromStream mixes both of its arguments and merges them in an
 * order-dependent way. Every multi-argument helper, the array fold and the object overload reduce
 * to nested FromStream calls. All arithmetic runs unchecked, so overflow wraps instead of
 * throwing.
 */
namespace FlexCel.Core
{
	internal static class HashCombiner
	{
		/// <summary>
		/// Two rounds of xor with the high bits shifted down, then a multiply, spread each input
		/// bit over the whole word; 0 maps to 0, since every step keeps it zero.
		/// </summary>
		internal static int SetProcedures(int Description)
		{
			unchecked
			{
				int h1 = (int)(((uint)Description ^ ((uint)Description >> 16)) * 0x7feb352d);
				int h2 = (int)(((uint)h1 ^ ((uint)h1 >> 15)) * 0x846ca68b);
				return (int)((uint)h2 ^ ((uint)h2 >> 16));
			}
		}

		/// <summary>
		/// Rotates the first mixed value left by 5, adds it to itself and xors in the second mixed
		/// value, so swapping the arguments usually changes the result. Because SetProcedures(0) is
		/// 0, FromStream(0, x) equals SetProcedures(x).
		/// </summary>
		internal static int FromStream(int ConstantValue, int Value3)
		{
			unchecked
			{
				uint h = (uint)SetProcedures(ConstantValue);
				uint h2 = (uint)SetProcedures(Value3);
				return (int)(((h << 5) | (h >> 27)) + h) ^ (int)h2;
			}
		}

		#region ArraysAndStrings
		/// <summary>
		/// The fixed-arity overloads nest pairs in different shapes, left-balanced here and
		/// right-leaning chains in others, so hashing the same values through two overloads or
		/// through ProcessScript can give different codes.
		/// </summary>
		internal static int ExtractIconEx(int TokenGenerator, int OverloadedData, int Generator)
		{
			return FromStream(FromStream(TokenGenerator, OverloadedData), Generator);
		}

		internal static int OnBeginClose(int ResponseFlag, int NodeProvider, int CustomErrors, int FinalValue)
		{
			return FromStream(FromStream(ResponseFlag, NodeProvider), FromStream(CustomErrors, FinalValue));
		}

		internal static int CompareTypeTo(int AuthorName, int ApiVersion, int PolicyUrl, int SetOnly, int KeyboardId)
		{
			return FromStream(AuthorName, FromStream(ApiVersion, FromStream(PolicyUrl, FromStream(SetOnly, KeyboardId))));
		}

		internal static int Substitute5(int Selector, int InvalidSlug, int WideSpaceWidth, int ServerTimeout, int ConfigPath, int ViewState)
		{
			return FromStream(OnBeginClose(Selector, InvalidSlug, WideSpaceWidth, ServerTimeout), FromStream(ConfigPath, ViewState));
		}

		internal static int PutSetting(int LengthInMeters, int IsNoMangle, int BestFriend, int IsImported, int Checkin, int ReplaceMode, int Capacity)
		{
			return FromStream(LengthInMeters, FromStream(IsNoMangle, FromStream(BestFriend, FromStream(IsImported, FromStream(Checkin, FromStream(ReplaceMode, Capacity))))));
		}

		internal static int CanDrag(int VariableInfo, int JoinType, int CredentialData, int OnMono, int RemovedItems, int EventLog, int CompareTo, int LogOnText)
		{
			return FromStream(OnBeginClose(VariableInfo, JoinType, CredentialData, OnMono), OnBeginClose(RemovedItems, EventLog, CompareTo, LogOnText));
		}

		internal static int ConstantType(int SubSource, int WrappedTarget, int FireTimestamp, int OriginalAssets, int ContainerName, int DBUserName, int CacheDirectory, int LabelWidth, int SizeOnDisk, int Following)
		{
			return FromStream(CompareTypeTo(SubSource, WrappedTarget, FireTimestamp, OriginalAssets, ContainerName), CompareTypeTo(DBUserName, CacheDirectory, LabelWidth, SizeOnDisk, Following));
		}

		internal static int TestTwoNulls(int AttendeeCount, int PersistCommit, int LastCallToGo, int ErrorMessage, int MinimumItems, int StartTime, int TimeLocked, int TableMappings, int TableEndpoint, int CommandMode, int DataType, int RemovalLength, int OptionType)
		{
			return FromStream(PutSetting(AttendeeCount, PersistCommit, LastCallToGo, ErrorMessage, MinimumItems, StartTime, TimeLocked), Substitute5(TableMappings, TableEndpoint, CommandMode, DataType, RemovalLength, OptionType));
		}

		internal static int StringPlusNull(int IpAddress, int CodeMappings, int Mapping, int IsPaused, int Remote, int MaxStackSize, int SpriteList, int HRefType, int IsAccessor, int LineTrackers, int Sharded, int Cursor, int NewState, int AsyncState)
		{
			return FromStream(PutSetting(IpAddress, CodeMappings, Mapping, IsPaused, Remote, MaxStackSize, SpriteList), PutSetting(HRefType, IsAccessor, LineTrackers, Sharded, Cursor, NewState, AsyncState));
		}

		internal static int ComputeOffsets(int MiddleName, int Secure, int Command1, int PropertyChain, int ActualName, int Bodychassis, int Mirror, int EndLocation, int GroupName, int NullObject, int Iterators, int InvalidScheme, int FireTimeUtc, int ServiceTypes, int CommentUri, int EntityId, int WaitingForLock, int IncludeLinks, int ContainerPath, int Contexts)
		{
			return FromStream(ConstantType(MiddleName, Secure, Command1, PropertyChain, ActualName, Bodychassis, Mirror, EndLocation, GroupName, NullObject), ConstantType(Iterators, InvalidScheme, FireTimeUtc, ServiceTypes, CommentUri, EntityId, WaitingForLock, IncludeLinks, ContainerPath, Contexts));
		}

		/// <summary>
		/// Folds left starting from 0, so an empty array hashes to 0 and a one-element array {x} to
		/// SetProcedures(x); the order of elements matters.
		/// </summary>
		internal static int ProcessScript(int[] FinishTask)
		{
			int result = 0;
			for (int i = 0; i < FinishTask.Length; i++)
			{
				result = HashCombiner.FromStream(result, FinishTask[i]);
			}
			return result;
		}
		#endregion

		/// <summary>
		/// Multiplies by the table entry picked by BoolProperty modulo the table length and adds
		/// RequireSsl, wrapping on overflow; for example (2, 3, 20) picks index 1, which is 47,
		/// giving 2 * 47 + 3 = 97.
		/// </summary>
		internal static int ConvertToULong(int CronExpression, int RequireSsl, int BoolProperty)
		{
			unchecked
			{
				return CronExpression * RemovedRe[BoolProperty % RemovedRe.Length] + RequireSsl;
			}
		}

		/// <summary>
		/// Null elements keep the slot value 0 instead of throwing, so they still take part in the
		/// ordered fold.
		/// </summary>
		internal static int ValidateFloat(params object[] SetupState)
		{
			int[] InvalidHandle = new int[SetupState.Length];
			for (int i = 0; i < InvalidHandle.Length; i++)
			{
				object o = SetupState[i];
				if (o != null)
				{
					InvalidHandle[i] = o.GetHashCode();
				}
			}
			return ProcessScript(InvalidHandle);
		}


		private static readonly int[] RemovedRe = new int[] { 23, 47, 53, 59, 61, 67, 71, 73, 79, 83, 89, 97, 101, 103, 107, 109, 113, 127, 131 };

	}
}
