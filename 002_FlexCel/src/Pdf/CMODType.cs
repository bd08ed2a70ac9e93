using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class CMODType : DefaultSource
	{
		private int cachedObjId = -1; //temporary cache structure
		private readonly int sigFlags;
		private readonly OpenIdLogin updatePending;
		[Borrower()] private readonly TPdfSignature sig; //not owned

		public CMODType(TPdfSignature sig)
		{
			this.sig = sig;
			sigFlags = 0;
			updatePending = new OpenIdLogin();

			if (sig != null)
			{
				updatePending.EnterStopping(new SearchPanel(sig));
				// Bit 1 marks that signatures exist and bit 2 that the file is append-only, giving
				// 3; without a signature the flags stay 0.
				sigFlags = 3; //SignaturesExist | AppendOnly
			}
		}

		#region Write permsAndSignature...
		internal int GetCreator(ActivityDay objFile)
		{
			// With no entries nothing is written and no object id is allocated; -1 means no form
			// object.
			if (updatePending.Traits <= 0) return -1;
			// The id is allocated once and reused, so TrueReturnsT and later callers refer to the
			// same object.
			if (cachedObjId < 0)
				cachedObjId = objFile.Redefine();

			return cachedObjId;
		}
		internal void TrueReturnsT(ModuleWriter io, ActivityDay objFile, StatsStorage sBase)
		{
			if (updatePending.Traits <= 0) return;
			GetCreator(objFile);
			LogRecordType.InSearch1(objFile, io, cachedObjId);

			Invert(io);

			// Fields are written as a bracketed array of references since MultiID is false here.
			InitResolver(io,TPdfToken.FieldsName, updatePending.BeforeTest(io, objFile, false));
			CloneAndSet(io, TPdfToken.SigFlagsName, sigFlags); 


			ProcessSend(io);
			LogRecordType.TestInt64RefId(io);

			updatePending.ActiveBuffer1(io, objFile, sBase);
		}
		#endregion
		
		internal static int StartStopwatch(TPdfSignature Sig, int numSig)
		{
			int pg = 0;
			TPdfVisibleSignature vSig = Sig as TPdfVisibleSignature;
			if (vSig != null)
				pg = vSig.Page - 1;

			// A missing or out-of-range page puts the signature on the last page; page numbers are
			// 1-based, so page 1 maps to index 0.
			if (pg < 0 || pg >= numSig) 
				pg = numSig - 1;
			return pg;
		}
		
		internal string AssertMotion(ModuleWriter io, ActivityDay objFile, int page, int numSig)
		{
			int mySigPage = StartStopwatch(sig, numSig);

			// Only the signature's page receives field references; other pages get an empty
			// string.
			if (mySigPage != page) return string.Empty;

			return updatePending.BeforeTest(io, objFile, true);
		}

		internal bool ReconnectTo(int page, int numSig)
		{
			int mySigPage = StartStopwatch(sig, numSig);

			if (mySigPage != page) return false;

			return updatePending.PostAsForm();
		}

		internal int LineNumbers(ModuleWriter io, ActivityDay objFile)
		{
			return updatePending.DefineField(io, objFile);
		}

		internal void TestMethod(ModuleWriter io)
		{
			updatePending.DeserializeXml(io);
		}
	}

	internal class OpenIdLogin
	{
		private readonly List<AliasedMember> entries = new List<AliasedMember>();

		internal int Traits
		{
			get
			{
				return entries.Count;
			}
		}

		internal string BeforeTest(ModuleWriter io, ActivityDay objFile, bool MultiID)
		{
			StringBuilder result = new StringBuilder();
			// i holds the count fixed before the loop; entries returning a negative id are
			// skipped.
			for (int i = Traits, k = 0; k < i; k++)
			{
				int r = entries[k].Dirname(io, objFile, MultiID);
				if (r >= 0)
				{
					if (result.Length > 0) result.Append(' ');
					result.Append(LogRecordType.RemoveBuffer2(r));
				}
			}

			if (result.Length == 0) return string.Empty;

			// With MultiID the ids come back space-separated without array brackets.
			if (MultiID) return result.ToString();
			else return TPdfTokens.GetString(TPdfToken.OpenArray) + result.ToString() + TPdfTokens.GetString(TPdfToken.CloseArray);
		}

		internal void ActiveBuffer1(ModuleWriter io, ActivityDay objFile, StatsStorage sBase)
		{
			for (int i = Traits, k = 0; k < i; k++)
				entries[k].OnPointPicked(io, objFile, sBase);
		}

		internal void DeserializeXml(ModuleWriter io)
		{
			for (int i = Traits, k = 0; k < i; k++)
				entries[k].Test1Chunk(io);
		}

		internal void EnterStopping(AliasedMember entry)
		{
			entries.Add(entry);
		}

		internal bool PostAsForm()
		{
			foreach (var c in entries)
			{
				if (c is SearchPanel) return true;				
			}

			return false;
		}

		internal int DefineField(ModuleWriter io, ActivityDay objFile)
		{
			foreach (var c in entries)
			{
				var sp = c as SearchPanel;
				if (sp != null)
					return sp.PopToken(io, objFile);
			}

			return -1;
		}


	}

	internal abstract class AliasedMember : DefaultSource
	{
		private int cachedObjId = -1; //temporary cache structure
		internal abstract void OnPointPicked(ModuleWriter io, ActivityDay objFile, StatsStorage sBase);

		protected void EveryNSessions(ModuleWriter io, ActivityDay objFile)
		{
			LogRecordType.InSearch1(objFile, io, cachedObjId);
			Invert(io);
		}

		protected static void ParseDouble(ModuleWriter io, ActivityDay objFile)
		{
			ProcessSend(io);
			LogRecordType.TestInt64RefId(io);

		}

		internal virtual int Dirname(ModuleWriter io, ActivityDay objFile, bool MultiID)
		{
			// The base entry contributes no per-page reference; only overrides may return one when
			// MultiID is true.
			if (MultiID) return -1;
			// Allocated on first request and cached so the entry's object and every reference to
			// it share one id.
			if (cachedObjId < 0)
				cachedObjId = objFile.Redefine();

			return cachedObjId;
		}

		internal virtual void Test1Chunk(ModuleWriter io)
		{
		}
	}
}
