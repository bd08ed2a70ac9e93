/*
 * Holds a record body in IsWarnEnabled and builds, tests, reads and edits it. The static factories
 * assemble bodies from encoded strings, and properties such as ArrayProperty, ServiceUris and
 * Interceptor inspect the leading fields. Paths are stored in an encoded form made by TextInput,
 * with characters 1 to 4 marking drive or share, root, separator and parent folder, and
 * GetMethodsImpl turns them back into readable paths. Entries are read one after another by
 * MongoException constructors sharing a ref position that starts at offset 2, so reaching the n-th
 * entry means parsing every entry before it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal class DBSemaphore: InPlaceControl 
	{
		internal FloodTool CharSetAuto;
		internal Balancing DefaultCodecs;

		internal CombinerFunc OutputPolicy;

		/// <summary>
		/// Starts with an empty DefaultCodecs list, which the copy, write and size overrides below
		/// combine with the base record.
		/// </summary>
		internal DBSemaphore(int IsInProgress, byte[] FontSize, Facebook ResultType): base(IsInProgress, FontSize, ResultType)
		{
			DefaultCodecs = new Balancing();
		}

		/// <summary>
		/// The body is 4 bytes: two bytes of LastYYValue in BitConverter's order, then 0x01, 0x04.
		/// Read as a little-endian ushort, that last pair is 1025, the value ArrayProperty expects
		/// at offset 2.
		/// </summary>
		internal DBSemaphore(int LastYYValue): this (0x1AE, null, null)
		{
			byte[] Recneg16 = BitConverter.GetBytes((ushort)LastYYValue);
			byte[] Bts = new byte[] {Recneg16[0], Recneg16[1], 0x01, 0x04};
			IsWarnEnabled = Bts;
		}

		internal static DBSemaphore RunDecodeTest()
		{
			// The bytes at offsets 2 and 3 are 0x01, 0x3A, which read as a little-endian ushort
			// give 0x3A01, the value ServiceUris tests.
			return new DBSemaphore(0x1AE, new byte[] {0x01, 0x00, 0x01, 0x3A}, null);
		}
		/// <summary>
		/// Body layout is a 2-byte field, then CausesDirty encoded by TextInput, then ResponseFlag
		/// after SumOfQueries when it is non-empty. The first field holds 0 when ResponseFlag is
		/// null or empty and 1 otherwise.
		/// </summary>
		internal static DBSemaphore OnDomainUnload(string CausesDirty, string ResponseFlag)
		{
			MongoException Exc1 = new MongoException(MvxStoreSetup.CurrentNSVar, TextInput(CausesDirty), null, false);

			bool Empty = string.IsNullOrEmpty(ResponseFlag);
			MongoException Exc2 = null;
			int Length2 = 0;
			if (!Empty)
			{
				ResponseFlag = BraceForcement.SumOfQueries(ResponseFlag);
				Exc2 = new MongoException(MvxStoreSetup.CurrentNSVar, ResponseFlag, null, false);
				Length2 = Exc2.PutDefault();
			}

			// Length2 stays 0 when ResponseFlag is empty, so the array holds only the 2-byte field
			// and the first string.
			byte[] Bodr = new byte[2 + Exc1.PutDefault() + Length2];

			if (Empty) FlexCel.Core.HexFixture.OnLeaveScript(Bodr, 0, 0);
			else FlexCel.Core.HexFixture.OnLeaveScript(Bodr, 0, 1);

			Exc1.GetImageUrl(Bodr, 2);

			if (Exc2 != null) Exc2.GetImageUrl(Bodr, 2 + Exc1.PutDefault());

			return new DBSemaphore(0x1AE, Bodr, null);
		}
		/// <summary>
		/// Joins Passives and the encoded path with '\x03' into a single string, so Interceptor can
		/// later split them at the first '\x03'. The first two bytes are left zero.
		/// </summary>
		internal static DBSemaphore EditHsl(string Passives, string GitRepoRoot)
		{
			MongoException Exc = new MongoException(MvxStoreSetup.CurrentNSVar, Passives + '\x03' + TextInput(GitRepoRoot), null, false);
			byte[] Bodr = new byte[2 + Exc.PutDefault()];
			Exc.GetImageUrl(Bodr, 2);
			return new DBSemaphore(0x1AE, Bodr, null);
		}
		/// <summary>
		/// True only for the 4-byte shape the int constructor builds.
		/// </summary>
		internal bool ArrayProperty
		{
			get
			{
				return (IsWarnEnabled.Length == 4 && ProcessConnect(2) == 1025);
			}
		}
		internal bool ServiceUris
		{
			get
			{
				return (IsWarnEnabled.Length == 4 && ProcessConnect(2) == 0x3A01);
			}
		}
		internal string Interceptor
		{
			get
			{
				int St = ProcessConnect(2);
				if (St < 1 || St > 255) return null;
				if (ProcessConnect(0) != 0) return null;

				string DefNamespacePrefix;
				long xOffsetXX;
				QueueStats.EmitEquality(true, IsWarnEnabled, 4, true, St, out DefNamespacePrefix, out xOffsetXX);
				if (DefNamespacePrefix == null || DefNamespacePrefix.Length < 1 || DefNamespacePrefix[0] < 3) return null;

				int nm = DefNamespacePrefix.IndexOf('\x03');
				if (nm < 0) return DefNamespacePrefix;

				string val2 = DefNamespacePrefix.Substring(0, nm);

				string pt = string.Empty;
				if (nm + 1 < DefNamespacePrefix.Length)
				{
					pt = DefNamespacePrefix.Substring(nm + 1);
					if (pt.Length > 1)
					{
						switch ((int)pt[0])
						{
							case 0://empty name, relative.
							case 2://name is in pt[1], relative.
								pt = string.Empty;
								break;
							case 1://full path is in pt[1].
								pt = GetMethodsImpl(pt.Substring(1));
								break;
						}
					}
				}

				if (!string.IsNullOrEmpty(pt) && pt.IndexOf("\\", StringComparison.Ordinal) >= 0) pt = "file:///" + pt;
				return val2 + '\x03' + pt;
			}
		}

		/// <summary>
		/// Throws for any body ArrayProperty rejects, then passes TokenIssuer to IndentLines for
		/// offset 0, with 65530 as the limit and ErrTooManySheets as the error.
		/// </summary>
		internal void FormatList(int TokenIssuer)
		{
			if (!ArrayProperty) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

			DtoChildObject.IndentLines(IsWarnEnabled, 0, TokenIssuer, 65530, XlsErr.ErrTooManySheets);
		}

		

		/// <summary>
		/// The #REF! text passes through unchanged, and a blank input gives "\0". Example:
		/// "C:\dir\x.xls" matches the drive case, so "\x01C" is appended and three characters are
		/// skipped. "dir\x.xls" then becomes "dir\x03x.xls", giving "\x01\x01Cdir\x03x.xls". A bare
		/// file name yields "\x01" plus the name.
		/// </summary>
		private static string TextInput(string WrappedTarget)
		{
			if (string.Equals(WrappedTarget, TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef), StringComparison.Ordinal)) return WrappedTarget;

			StringBuilder Dsr = new StringBuilder();
			Dsr.Append('\x01');

			if (WrappedTarget == null || WrappedTarget.Trim().Length == 0) return "\0";

			string FileName = Path.GetFileName(WrappedTarget);
			string FilePath = Path.GetDirectoryName(WrappedTarget);

			if (FilePath == null || FilePath.Trim().Length == 0) return "\x01" + FileName;

			FilePath = Path.Combine(FilePath, FileName);
			int Offset = 0;

			// A UNC path is marked "\x01@", a drive path "\x01" plus its letter, and a path rooted
			// without a drive "\x02". Offset counts how many leading characters these markers
			// replace.
			if (FilePath.StartsWith(@"\\", StringComparison.Ordinal))
			{
				Dsr.Append('\x01');
				Dsr.Append('@');
				Offset += 2;
			}
			else if (FilePath.Length >= 2 && FilePath[1] == ':') //testing for just one letter to see if it is "C:\" and to avoid exception if it is just "C:" (relative to active folder in C).
			{
				Dsr.Append('\x01');
				Dsr.Append(FilePath[0]);
				Offset += 2;

				if (FilePath.Length >= 3 && FilePath[2] == '\\') Offset ++;
			}
			else if (FilePath.Length >= 1 && FilePath[0] == '\\')
			{
				Dsr.Append('\x02');
				Offset ++;
			}

			FilePath = FilePath.Substring(Offset);

			// "..\" must be replaced before single backslashes. Otherwise its backslash would
			// already be '\x03' and the pattern would no longer match.
			FilePath = FilePath.Replace(@"..\", "\x04");
			FilePath = FilePath.Replace("\\", "\x03");
			Dsr.Append(FilePath);

			return Dsr.ToString();
		}

		/// <summary>
		/// Reverses TextInput: "\x01@" gives "\\", '\x01' plus a letter gives letter, ':' and '\',
		/// '\x02' and '\x03' give '\', and '\x04' gives "..\". Any other character below 32 is
		/// dropped.
		/// </summary>
		private static string GetMethodsImpl(string PrivateBinPath)
		{
			StringBuilder NetProperties = new StringBuilder(PrivateBinPath.Length * 2);

			for (int i = 0; i < PrivateBinPath.Length; i++)
			{
				if (PrivateBinPath[i] == 1)
				{
					i++;
					if (PrivateBinPath[i] == '@') 
					{
						NetProperties.Append(@"\\");
					}
					else
					{
						NetProperties.Append(PrivateBinPath[i]);
						NetProperties.Append(':');
						NetProperties.Append(@"\");		
					}
				}
				else if (PrivateBinPath[i] == 2)
				{
					NetProperties.Append(@"\");
				}
				else if (PrivateBinPath[i] == 3)
				{
					NetProperties.Append(@"\");
				}
				else if (PrivateBinPath[i] == 4)
				{
					NetProperties.Append(@"..\");						
				}
				else if (PrivateBinPath[i] >= 32) //invalid characters are 1 to 31
				{
					NetProperties.Append(PrivateBinPath[i]);
				}
			}

			return NetProperties.ToString();
		}

		/// <summary>
		/// Returns empty for the two 4-byte special shapes. Otherwise it reads the entry at offset
		/// 2: marker 1 is decoded to a readable path, markers 0 and 2 give empty, and anything else
		/// comes back as stored.
		/// </summary>
		internal string Detach()
		{
			if (ArrayProperty || ServiceUris) return String.Empty;
			InPlaceControl RequestHooks = this;
			int tempi = 2;
			string tempStr = new MongoException(MvxStoreSetup.CurrentNSVar, ref RequestHooks, ref tempi).RenderControl;

			if (tempStr.Length > 0)
			{
				if (tempStr[0] == 0) tempStr = string.Empty;
				else if (tempStr[0] == 1) tempStr = GetMethodsImpl(tempStr.Substring(1));
				else if (tempStr[0] == 2) tempStr = string.Empty;
			}

			return tempStr;
		}


		internal void RunAnimateHide(string FixedInstances)
		{
			if (string.IsNullOrEmpty(FixedInstances)) XlsMessages.ThrowException(XlsErr.ErrStringEmpty, "SetLink");
			// The 255 limit is checked after encoding, so it applies to the encoded length, which
			// can differ from the input's.
			FixedInstances = TextInput(FixedInstances);
			if (FixedInstances.Length > 255) XlsMessages.ThrowException(XlsErr.ErrStringTooLong, FixedInstances, 255);

			// These cases return silently, leaving the body unchanged.
			if (ArrayProperty || ServiceUris || IsWarnEnabled.Length <= 4) return;
			int St = ProcessConnect(2);
			if (St < 1 || St > 255) return;
			int Ln = (int)QueueStats.AsSubstitute(true, IsWarnEnabled, 2, false, 0);

			MongoException Exc = new MongoException(MvxStoreSetup.CurrentNSVar, FixedInstances, null, false);
			int lSt = Exc.PutDefault();
			
			// Replaces the Ln bytes after offset 2 with the new string and keeps the first two
			// bytes and the tail. Example: a 30-byte body with Ln 10 and a 14-byte string gives 34
			// bytes, made of 2 + 14 + 18.
			byte[] Bod = new byte[(IsWarnEnabled.Length - Ln) + lSt];
			Array.Copy(IsWarnEnabled, 0, Bod, 0, 2);
			Exc.GetImageUrl(Bod, 2);
			Array.Copy(IsWarnEnabled, 2 + Ln, Bod, 2 + lSt, IsWarnEnabled.Length - Ln - 2);
			
			IsWarnEnabled = Bod;
		}

		internal int GetOSThreadId()
		{
			return ProcessConnect(0);
		}

		/// <summary>
		/// Returns the TimeDelta-th name, zero-based, or #REF! when TimeDelta is negative or past
		/// the count. Bodies marked 1025 take names from ThreadStack instead of the body.
		/// </summary>
		internal string TestEditRed(int TimeDelta, GoogleConsumer ThreadStack)
		{
			if (TimeDelta < 0) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef); //don't throw an argument out of bounds exception, just return #REF!.
			if (ProcessConnect(2) == 1025) //compact format
			{
				if (TimeDelta >= ThreadStack.LocalName) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);

				return ThreadStack.IsPlural(TimeDelta);
			}

			int Count = ProcessConnect(0);
			if (TimeDelta >= Count) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);

			InPlaceControl RequestHooks = this;

			try
			{
				int nPos = 2;
				// Each constructor advances nPos past one entry. The loop reads TimeDelta + 1
				// entries and the next one is returned, so the first entry after offset 2 is never
				// returned as a name.
				for (int i = 0; i <= TimeDelta; i++)
				{
					MongoException ReqStream = new MongoException(MvxStoreSetup.CurrentNSVar, ref RequestHooks, ref nPos);
				}

				return new MongoException(MvxStoreSetup.CurrentNSVar, ref RequestHooks, ref nPos).RenderControl;
			}
			catch (Exception e)
			{
				// Parse errors are rethrown unless recovery mode is on. In recovery mode a trace
				// entry with the one-based index may be logged, and "INVALID" is returned in place
				// of the name.
				if (!ThreadStack.IncludeNdc.RecoveryMode) throw;
				if (FlexCelTrace.HasVariables) FlexCelTrace.TestNotEquals(new TRecoveryInvalidNameError(XlsMessages.GetString(XlsErr.RecoveryInvalidName), ThreadStack.IncludeNdc.ActiveFileName, TimeDelta + 1, e.Message));
				
				return "INVALID";
			}
		}

		/// <summary>
		/// A null or empty list leaves the body unchanged. All strings are encoded first so their
		/// total size is known, allowing one allocation.
		/// </summary>
		internal void ApplyNavigator(List<string> StartTag)
		{
			if (StartTag == null || StartTag.Count == 0) return;

			int lSt = 0;
			MongoException[] Exc = null;
			Exc = new MongoException[StartTag.Count];

			for (int i = 0; i < StartTag.Count; i++)
			{
				string Str = BraceForcement.SumOfQueries(StartTag[i]);
				Exc[i] = new MongoException(MvxStoreSetup.CurrentNSVar, Str, null, false);
				lSt += Exc[i].PutDefault();
			}

			byte[] Bod = new byte[IsWarnEnabled.Length + lSt];
			Array.Copy(IsWarnEnabled, 0, Bod, 0, IsWarnEnabled.Length);

			// StartTag.Count is passed to IndentLines for the count at offset 0, with 65530 as its
			// limit.
			DtoChildObject.IndentLines(Bod, 0, StartTag.Count, 65530, XlsErr.ErrTooManySheets);

			int Start = IsWarnEnabled.Length;
			foreach (MongoException Ex in Exc)
			{
				Ex.GetImageUrl(Bod, Start);
				Start += Ex.PutDefault();
			}

			IsWarnEnabled = Bod;
		}

		/// <summary>
		/// Returns the zero-based index of an entry matching the name, compared ordinally and
		/// ignoring case after SumOfQueries. If none matches, the name is appended and the old
		/// count is returned as its index: with Count 3 and no match, it becomes the fourth entry
		/// and 3 is returned. A null or empty name returns 0xFFFE.
		/// </summary>
		internal int TestFindType(string PreviousTool)
		{
			int Ret = 0xFFFE; //error.
			if (PreviousTool == null || PreviousTool.Length == 0) return Ret;
			PreviousTool = BraceForcement.SumOfQueries(PreviousTool);

			int Count = ProcessConnect(0 /*count*/);

			int tempi = 2;
			InPlaceControl RequestHooks = this;
			for (int i = 0; i <= Count; i++)
			{
				MongoException ReqStream = new MongoException(MvxStoreSetup.CurrentNSVar, ref RequestHooks, ref tempi);
				if (i != 0 && string.Equals(PreviousTool, ReqStream.RenderControl, StringComparison.OrdinalIgnoreCase)) { Ret = i - 1; break; } //i = 0 is count, so start at 1
			}

			if (Ret != 0xFFFE) return Ret;

			//Add extern anyway.

			MongoException Exc = new MongoException(MvxStoreSetup.CurrentNSVar, PreviousTool, null, false);
			byte[] Bod = new byte[IsWarnEnabled.Length + Exc.PutDefault()];
			Array.Copy(IsWarnEnabled, 0, Bod, 0, IsWarnEnabled.Length);
			Exc.GetImageUrl(Bod, IsWarnEnabled.Length);
			IsWarnEnabled = Bod;

			DtoChildObject.IndentLines(IsWarnEnabled, 0, 1, int.MaxValue, XlsErr.ErrTooManyEntries);
			return Count; //we added one before. Gives the same result as doing ProcessConnect again
		}

		internal void BlockAndBail(FoeList CorModule2)
		{
			DefaultCodecs.IListRemoveAt(CorModule2);
		}

		internal void IsPathRooted(ChunkedSeq ShowSpaces)
		{
			FloodTool.SaveStreamHead(ref CharSetAuto, ShowSpaces);
		}

		/// <summary>
		/// DefaultCodecs is given a new list filled by GoToFile2, so the copy does not share this
		/// list object.
		/// </summary>
		protected override OrderDtoString ASeqIEnumWorks(TConditionalFormatList IsRecurContext)
		{
			DBSemaphore Copy = (DBSemaphore)base.ASeqIEnumWorks(IsRecurContext);

			Copy.DefaultCodecs = new Balancing();
			Copy.DefaultCodecs.GoToFile2(DefaultCodecs, IsRecurContext);
			return Copy;
		}

		/// <summary>
		/// AddRange and OnToolAdded below must stay in step: both cover the base record plus
		/// DefaultCodecs.
		/// </summary>
		internal override void AddRange(OemSymbol Object2, LogEnabler HasPInvokeInfo, int FullNameCache)
		{
			base.AddRange(Object2, HasPInvokeInfo, FullNameCache);
			DefaultCodecs.CreateWithTag(Object2, HasPInvokeInfo, FullNameCache);
		}
		internal override int OnToolAdded()
		{
			return base.OnToolAdded() + (int)(DefaultCodecs.HasOutModifier);
		}
		internal override int SetFlag()
		{
			int Ret = base.SetFlag();
			for (int i = 0; i < DefaultCodecs.PropertyList; i++) Ret += DefaultCodecs[i].SetFlag();
			return Ret;
		}

		/// <summary>
		/// False for ArrayProperty bodies, or when both Interceptor and Detach yield nothing.
		/// </summary>
		internal bool MoveSelection()
		{
			if (ArrayProperty) return false;
			if (string.IsNullOrEmpty(Interceptor) && string.IsNullOrEmpty(Detach())) return false;

			return true;

		}

		internal RefTypeExpr TestBeginArray(int IsOverride)
		{
			// OutputPolicy is created on first use.
			if (OutputPolicy == null)
				OutputPolicy = new CombinerFunc();

			return OutputPolicy.Standby(IsOverride);
		}
	}
}
