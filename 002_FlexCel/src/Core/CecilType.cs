namespace FlexCel.Core
{
	/// <summary>
	/// Caches per-range lookup results, keyed by the six range values, with one value-to-int table
	/// and one fallback int per key.
	/// </summary>
	[Alias("Object", "TFormulaValue")]
	internal class CecilType
	{
		private readonly System.Collections.Generic.Dictionary<MemberAccess, FileType> Operator = new System.Collections.Generic.Dictionary<MemberAccess, FileType>();

		/// <summary>
		/// Returns false with IsLoaded -1 when the value is null, the key has no entry, or the
		/// value was never stored under that key.
		/// </summary>
		internal bool Nonnegative(int NextChar, int Abstract, int WasSuccessful, int StartDate, int MsGraphToken, object CodeValue2, bool Usings, out int IsLoaded)
		{
			IsLoaded = -1;
			if (CodeValue2 == null) return false;
			var assembly = default(FileType);
			if (!Operator.TryGetValue(new MemberAccess(NextChar, Abstract, WasSuccessful, StartDate, MsGraphToken, Usings), out assembly)) return false;
			return assembly.ImageBlobId.TryGetValue(CodeValue2, out IsLoaded);
		}

		internal int DoDecompile(int TypeDefinition, int Verbose, int WelcomeAboard, int Geography, int UsageTypes, bool FloatGlobalId, int TrimWhiteSpace)
		{
			var type = default(FileType);
			// With no entry for the key, the caller's TrimWhiteSpace is returned as the default.
			if (!Operator.TryGetValue(new MemberAccess(TypeDefinition, Verbose, WelcomeAboard, Geography, UsageTypes, FloatGlobalId), out type)) return TrimWhiteSpace;
			return type.IListOfT;
		}

		internal object ForEachFormat(int SecondaryColor, int MainBus, int SubValue, int InnerStream, int DateTimeN, bool TestStreamName, object Unfold, bool NextStatement, out int NameList)
		{
			var data = default(FileType);
			var response = new MemberAccess(SecondaryColor, MainBus, SubValue, InnerStream, DateTimeN, TestStreamName);
			// On a miss NameList is -1 and null is returned, matching the miss result of
			// Nonnegative.
			if (Operator.TryGetValue(response, out data)) return data.CloseHandle(Unfold, NextStatement, out NameList);
			NameList = -1;
			return null;
		}

		internal void TestLengthNine(int WaitQueueSize, int InnerFormat, int SubFlowMode, int BusyTimeout, int Distinct, bool SendQueueSize, int SomeOtherValue, object Derived, int ExternalHttpIp, bool TrueExpression)
		{
			if (Derived == null) return;
			// Ranges spanning fewer than 5 between InnerFormat and BusyTimeout are not cached;
			// checked makes an overflowing difference throw instead of wrapping.
			if (checked(BusyTimeout - InnerFormat) < 5) return;

			FileType type;
			var response = new MemberAccess(WaitQueueSize, InnerFormat, SubFlowMode, BusyTimeout, Distinct, SendQueueSize);
			if (!Operator.TryGetValue(response, out type))
			{
				type = new FileType(InnerFormat, TrueExpression);
				Operator[response] = type;
			}
			// The first int stored for a value wins; later stores for the same value do not
			// overwrite it, while IListOfT is always replaced.
			if (!type.ImageBlobId.ContainsKey(Derived)) type.ImageBlobId[Derived] = SomeOtherValue;
			type.IListOfT = ExternalHttpIp;
			// A range a sorted search keeps sorted lists for gets them for every cell stored, also by an exact search
			// (that moves IListOfT on, so a later sorted search takes the lists as holding those cells).
			if (type.ExitCallback()) type.WriteSchema(Derived, SomeOtherValue);
		}

		internal void PauseJobs(int DebuggerCore, int ObjectsToParse, int ArrayRank, int AllStreams, int OutlineWidth, bool QueryUri)
		{
			FileType type;

			MemberAccess key = new MemberAccess(DebuggerCore, ObjectsToParse, ArrayRank, AllStreams, OutlineWidth, QueryUri);
			if (Operator.TryGetValue(key, out type))
			{
				// The entry is dropped from the dictionary only when GetCompileUnit reports false.
				if (!type.ExitCallback())
					Operator.Remove(key);
			}
		}
	}
}
