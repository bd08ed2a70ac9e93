/*
 * Builds the PDF AcroForm dictionary for a document that may carry a signature. TAcroForm holds
 * the flags and an OpenIdLogin list of field entries, which gets a SearchPanel only when a
 * signature is given. WriteForm writes the form object with its Fields array and SigFlags, then
 * lets each entry write its own object. Per-page calls return field references and signature-panel
 * checks only for the page chosen by GetSignaturePage. AliasedMember is the base for entries and
 * allocates each object id once, so references and object bodies agree.
 */
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class TAcroForm
	{
		private int cachedObjId = -1; //temporary cache structure
		private readonly int sigFlags;
		private readonly OpenIdLogin updatePending;
		[Borrower()] private readonly TPdfSignature sig; //not owned

		public TAcroForm(TPdfSignature sig)
		{
			this.sig = sig;
			sigFlags = 0;
			updatePending = new OpenIdLogin();

			if (sig != null)
			{
				updatePending.EnterStopping(new SearchPanel(sig));
				sigFlags = 3; //SignaturesExist | AppendOnly
			}
		}

		#region Write permsAndSignature...
		internal int GetObjId(PdfWriter objFile)
		{
			// Returns -1 when there are no entries, so no form object is allocated or written.
			if (updatePending.Traits <= 0) return -1;
			// The id is allocated once and reused, so WriteForm and later callers refer to the
			// same object.
			if (cachedObjId < 0)
				cachedObjId = objFile.NextObj();

			return cachedObjId;
		}
		internal void WriteForm(PdfStream io, PdfWriter objFile, int sBase)
		{
			if (updatePending.Traits <= 0) return;
			// Makes sure the id exists before BeginObj uses cachedObjId.
			GetObjId(objFile);
			ObjectWriter.BeginObj(objFile, io, cachedObjId);

			PdfDict.WriteStart(io);

			// Asking for the references allocates each entry's id before ActiveBuffer1 writes the
			// entry objects under those ids.
			PdfDict.WriteProp(io, TPdfToken.FieldsName, updatePending.BeforeTest(io, objFile, false));
			PdfDict.WriteIntProp(io, TPdfToken.SigFlagsName, sigFlags); 


			PdfDict.WriteEnd(io);
			ObjectWriter.EndObj(io);

			updatePending.ActiveBuffer1(io, objFile, sBase);
		}
		#endregion
		
		/// <summary>
		/// Turns a visible signature's 1-based page into a 0-based one, uses 0 otherwise, and
		/// clamps out-of-range pages to the last. Example: numSig 3 with Page 5 gives 4, clamped to
		/// 2; Page 0 gives -1, also clamped to 2.
		/// </summary>
		internal static int GetSignaturePage(TPdfSignature Sig, int numSig)
		{
			int pg = 0;
			TPdfVisibleSignature vSig = Sig as TPdfVisibleSignature;
			if (vSig != null)
				pg = vSig.Page - 1;

			if (pg < 0 || pg >= numSig) 
				pg = numSig - 1;
			return pg;
		}
		
		internal string GetPageFields(PdfStream io, PdfWriter objFile, int page, int numSig)
		{
			int mySigPage = GetSignaturePage(sig, numSig);

			// Only the signature page lists the field references, space-separated and without
			// brackets.
			if (mySigPage != page) return string.Empty;

			return updatePending.BeforeTest(io, objFile, true);
		}

		internal bool ReconnectTo(int page, int numSig)
		{
			int mySigPage = GetSignaturePage(sig, numSig);

			if (mySigPage != page) return false;

			return updatePending.PostAsForm();
		}

		internal int LineNumbers(PdfStream io, PdfWriter objFile)
		{
			return updatePending.DefineField(io, objFile);
		}

		internal void TestMethod(PdfStream io)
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

		/// <summary>
		/// Joins the references of entries whose Dirname is not negative. Returns an empty string
		/// when none qualify, a bare list when MultiID is set, and otherwise a list wrapped in
		/// array tokens.
		/// </summary>
		internal string BeforeTest(PdfStream io, PdfWriter objFile, bool MultiID)
		{
			StringBuilder result = new StringBuilder();
			for (int i = Traits, k = 0; k < i; k++)
			{
				int r = entries[k].Dirname(io, objFile, MultiID);
				if (r >= 0)
				{
					if (result.Length > 0) result.Append(' ');
					result.Append(ObjectWriter.GetReference(r));
				}
			}

			if (result.Length == 0) return string.Empty;

			if (MultiID) return result.ToString();
			else return TPdfTokens.GetString(TPdfToken.OpenArray) + result.ToString() + TPdfTokens.GetString(TPdfToken.CloseArray);
		}

		internal void ActiveBuffer1(PdfStream io, PdfWriter objFile, int sBase)
		{
			for (int i = Traits, k = 0; k < i; k++)
				entries[k].OnPointPicked(io, objFile, sBase);
		}

		internal void DeserializeXml(PdfStream io)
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

		/// <summary>
		/// Only the first SearchPanel is used; returns -1 when there is none.
		/// </summary>
		internal int DefineField(PdfStream io, PdfWriter objFile)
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

	/// <summary>
	/// Base for form entries; subclasses write their objects between EveryNSessions and
	/// ParseDouble.
	/// </summary>
	internal abstract class AliasedMember
	{
		private int cachedObjId = -1; //temporary cache structure
		internal abstract void OnPointPicked(PdfStream io, PdfWriter objFile, int sBase);

		protected void EveryNSessions(PdfStream io, PdfWriter objFile)
		{
			// Uses the id allocated by Dirname; if Dirname was never called, cachedObjId is still
			// -1.
			ObjectWriter.BeginObj(objFile, io, cachedObjId);
			PdfDict.WriteStart(io);
		}

		protected static void ParseDouble(PdfStream io, PdfWriter objFile)
		{
			PdfDict.WriteEnd(io);
			ObjectWriter.EndObj(io);

		}

		/// <summary>
		/// With MultiID set, the base class returns -1, leaving the entry out of per-page lists;
		/// otherwise the id is allocated on the first call and reused.
		/// </summary>
		internal virtual int Dirname(PdfStream io, PdfWriter objFile, bool MultiID)
		{
			if (MultiID) return -1;
			if (cachedObjId < 0)
				cachedObjId = objFile.NextObj();

			return cachedObjId;
		}

		internal virtual void Test1Chunk(PdfStream io)
		{
		}
	}
}
