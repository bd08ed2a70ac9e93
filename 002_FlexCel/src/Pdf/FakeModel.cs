/*
 * Writes the structure tree root and its two companion objects. GetByInput allocates the root id
 * through TraceMessage, which FakeOutputNode also uses as the parent of top-level elements. It
 * writes the K kids gathered by AcceptJson, reserves ids for the parent tree and the role map, and
 * closes the root. It then writes the parent tree as a Nums array and the role map through the
 * IPdfTagActions callback. Elements therefore have to be registered through AcceptJson before
 * GetByInput runs.
 */
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
	#region TaggerProvider
	internal class FakeModel
	{
		#region Writing Functions
		public void GetByInput(Int32JsonToken RequestedScope, ReadOnlySet NumJobsFired, UsersSample Libexec, IPdfTagActions ShowEmails)
		{
			RequestedScope.NotExists(NumJobsFired);

			TraceMessage(NumJobsFired);
			CaptureProxy.IanaToWindows(NumJobsFired, RequestedScope, IsFatalEnabled);
			TypePair.GetMethodProps(RequestedScope);
			InsertNonce(RequestedScope, YuiLoaderHttps);

			int st = NumJobsFired.BeforeStart();
			// The next key is one past CreateService, so new parent tree keys do not collide with
			// existing ones.
			CompleteChunk(RequestedScope, NumJobsFired, st, Libexec.CreateService + 1);
			int pt = NumJobsFired.BeforeStart();
			CreateBindData(RequestedScope, NumJobsFired, pt);

			TypePair.DoFind(RequestedScope, TPdfToken.TypeName, TPdfToken.StructTreeRootName);
			TypePair.SetMaxScan(RequestedScope);
			CaptureProxy.TestSave(RequestedScope);
			OnPaste(RequestedScope, NumJobsFired, st, Libexec);

			FillDictionary(RequestedScope, NumJobsFired, pt, ShowEmails);

			RequestedScope.GetJsonText(NumJobsFired);
		}

		/// <summary>
		/// Writes /K followed by a single reference for one id, or by an array for several. A null
		/// or empty sequence writes nothing. The loop writes each id one step late, so the last id
		/// is written after the loop. For example, [5] gives "/K " followed by the reference to 5,
		/// and [5,7] gives /K[ followed by references 5 and 7 and then ].
		/// </summary>
		internal static void InsertNonce(Int32JsonToken MapBsonArrayTo, IEnumerable<int> AppliesTo)
		{
			if (AppliesTo == null) return;

			int i = 0;
			int p = 0;

			foreach (int k in AppliesTo)
			{
				if (i == 0) CurrentChain.TryGetMethod(MapBsonArrayTo, TPdfTokens.GetString(TPdfToken.KName));
				if (i > 0)
				{
					if (i == 1) CurrentChain.TryGetMethod(MapBsonArrayTo, TPdfTokens.GetString(TPdfToken.OpenArray));
					CurrentChain.TestSelectMany(MapBsonArrayTo, CaptureProxy.OnDeleteLine(p));
				}
				p = k;
				i++;
			}

			if (i == 1) CurrentChain.TryGetMethod(MapBsonArrayTo, " ");
			if (i > 0) CurrentChain.TryGetMethod(MapBsonArrayTo, CaptureProxy.OnDeleteLine(p));

			if (i > 1) CurrentChain.TryGetMethod(MapBsonArrayTo, TPdfTokens.GetString(TPdfToken.CloseArray));
		}

		private void CompleteChunk(Int32JsonToken IfMatchETag, ReadOnlySet SubFlowMode, int OAuthTokens, int HasWidget)
		{
			TypePair.GetModuleList(IfMatchETag, TPdfToken.ParentTreeName, CaptureProxy.OnDeleteLine(OAuthTokens));
			TypePair.ParseIndexer(IfMatchETag, TPdfToken.ParentTreeNextKeyName, HasWidget);
		}

		private void OnPaste(Int32JsonToken Quoting, ReadOnlySet OmitRootObject, int Int32N, UsersSample LoggingRules)
		{
			CaptureProxy.IanaToWindows(OmitRootObject, Quoting, Int32N);
			TypePair.GetMethodProps(Quoting);

			CurrentChain.TryGetMethod(Quoting, TPdfTokens.GetString(TPdfToken.NumsName));
			CurrentChain.TryGetMethod(Quoting, TPdfTokens.GetString(TPdfToken.OpenArray));
			// Entries with a negative key or a negative object are skipped, so gaps in UsersSample
			// leave no Nums entry.
			for (int i = 0; i < LoggingRules.FacebookName; i++)
			{
				VNodeFSM r = LoggingRules[i];
				if (r.UrlElement >= 0 && r.FieldRVAs >= 0)
				{
					CurrentChain.TryGetMethod(Quoting, r.UrlElement.ToString(CultureInfo.InvariantCulture) + " ");
					CurrentChain.TestSelectMany(Quoting, CaptureProxy.OnDeleteLine(r.FieldRVAs));
				}
			}
			CurrentChain.TryGetMethod(Quoting, TPdfTokens.GetString(TPdfToken.CloseArray));
			TypePair.SetMaxScan(Quoting);
			CaptureProxy.TestSave(Quoting);
		}

		private void CreateBindData(Int32JsonToken BodyHandler, ReadOnlySet BirthDay, int GetName)
		{
			TypePair.GetModuleList(BodyHandler, TPdfToken.RoleMapName, CaptureProxy.OnDeleteLine(GetName));
		}

		private void FillDictionary(Int32JsonToken PortType, ReadOnlySet Finders, int IsCompiling, IPdfTagActions WhileToken)
		{
			CaptureProxy.IanaToWindows(Finders, PortType, IsCompiling);
			TypePair.GetMethodProps(PortType);

			WhileToken.DefineRoles(new Foreach(PortType));

			TypePair.SetMaxScan(PortType);
			CaptureProxy.TestSave(PortType);
		}

		#endregion

		/// <summary>
		/// Allocates the root id on first call (-1 means unset) and returns the same id on every
		/// later call.
		/// </summary>
		internal int TraceMessage(ReadOnlySet CallbackUri)
		{
			if (IsFatalEnabled < 0) IsFatalEnabled = CallbackUri.BeforeStart();
			return IsFatalEnabled;
		}

		int IsFatalEnabled = -1;
		#region IPdfTagger
		/// <summary>
		/// Ids of top-level elements, in the order AcceptJson received them. InsertNonce writes
		/// them as the root's K.
		/// </summary>
		List<int> YuiLoaderHttps = new List<int>();

		internal void AcceptJson(int VisualTop)
		{
			YuiLoaderHttps.Add(VisualTop);
		}
		#endregion
	}
	#endregion
}
