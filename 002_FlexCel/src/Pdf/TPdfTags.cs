/*
 * Writes the PDF structure tree for tagged output. SimpleVariable writes one /StructElem object
 * per tag and links it to a parent, or to the root held by DerivedNew. MySpecificDto also records,
 * for its page, which element owns each marked-content id, and emits that mapping as an array.
 * DerivedNew allocates the root's object number lazily and collects the top-level kids. Its
 * GetAttribute method then writes the root, the parent tree with /Nums, and the role map filled
 * through MvxTraceLevel. Root-level elements must be written before GetAttribute, or their ids are
 * missing from its /K list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;

using System.Runtime.CompilerServices;

namespace FlexCel.Pdf
{
    #region SimpleVariable
	internal class SimpleVariable
	{
		[Borrower]
		protected PopType Resource0;
		[Borrower]
		protected SecondChrome LastAsArray;
		[Borrower]
		protected DerivedNew FindClose;

		protected SimpleVariable(SecondChrome tokenizer, PopType tokenWriter, DerivedNew x)
		{
			this.LastAsArray = tokenizer;
			this.Resource0 = tokenWriter;
			this.FindClose = x;
		}

		/// <summary>
		/// Writes object labelTextId as a /StructElem. A parentId of zero or less means the element
		/// hangs off the tree root: it is added to the root's kids and /P points to the root id,
		/// which is allocated on first need. writeContent runs inside the open dictionary to add
		/// the keys specific to each kind of element.
		/// </summary>
		protected void LogActivity(int labelTextId, int parentId, string name, string name2, Action writeContent)
		{
			if (parentId <= 0)
				FindClose.PutAsString(labelTextId);

			BodyExpr.ErrorMessage4(Resource0, LastAsArray, labelTextId);
			NLogApiMerger.GetTokenSecret(LastAsArray);
			NLogApiMerger.HandleCreated(LastAsArray, TPdfToken.TypeName, TPdfToken.StructElemName);

			int parentTokenId = parentId <= 0 ? FindClose.InAnyState(Resource0) : parentId;

			NLogApiMerger.Intercept(LastAsArray, TPdfToken.PName, BodyExpr.NameContains(parentTokenId));
			// name is written after a slash, so it must be given without one.
			NLogApiMerger.Intercept(LastAsArray, TPdfToken.SName, "/" + name);

			// /Alt is omitted for a null or empty name2.
			if (!String.IsNullOrEmpty(name2))
				NLogApiMerger.ScanGetter(LastAsArray, TPdfToken.AltName, name2);

			writeContent();

			NLogApiMerger.AddFieldLayout(LastAsArray);
			BodyExpr.SetUnchecked(LastAsArray);
		}

		public int GetObjectIds(int state)
		{
			return Resource0.ConsoleOutTest(state);
		}

		/// <summary>
		/// Element whose /K lists other element object numbers rather than marked content; null
		/// kids writes no /K.
		/// </summary>
		public void AddStructTag(int state, int parentId, IEnumerable<int> kids, string name, string name2)
		{
			LogActivity(state, parentId, name, name2, delegate()
			{
				DerivedNew.CreateAbout(LastAsArray, kids);
			});
		}
	}
	#endregion

    #region PdfTagger
	/// <summary>
	/// Tagger for one page; ParentBlock is that page's object number, written as /Pg.
	/// </summary>
	internal class MySpecificDto : SimpleVariable, IPdfPageTagger, IPdfTagger
	{
		private readonly int ParentBlock;
		
		/// <summary>
		/// Indexed by marked-content id; each slot holds the object number of the element that owns
		/// the id, or -1 for ids never tagged.
		/// </summary>
		private readonly List<int> Preparing = new List<int>();

		public MySpecificDto(SecondChrome tokenizer, PopType tokenWriter, DerivedNew x, int parentBlock)
			: base(tokenizer, tokenWriter, x)
		{
			this.ParentBlock = parentBlock;
		}
		public void AddContentTag(int state, int parentId, int mcId, string name, string name2)
		{
			LogActivity(state, parentId, name, name2, delegate()
			{
				NLogApiMerger.SetEnd(LastAsArray, TPdfToken.KName, mcId);
				NLogApiMerger.Intercept(LastAsArray, TPdfToken.PgName, BodyExpr.NameContains(ParentBlock));
			});

			// Grows the list with -1 so that index mcId exists; e.g. ids 0 and 3 tagged as objects
			// 20 and 21 leave [20, -1, -1, 21].
			for (int i = Preparing.Count; i <= mcId; i++)
			{
				Preparing.Add(-1);
			}
			Preparing[mcId] = state;
		}



		/// <summary>
		/// Writes a new object holding the array built from Preparing, with null for unused ids,
		/// and returns its number; returns -1 without writing when nothing on the page was tagged.
		/// </summary>
		internal int CheckExponent()
		{
			if (Preparing.Count <= 0)
				return -1;

			int ret = Resource0.TestFunctions();
			BodyExpr.ErrorMessage4(Resource0, LastAsArray, ret);

			HtmlOptions.ClearHandlers(LastAsArray, TPdfTokens.GetString(TPdfToken.OpenArray));

			foreach (int w in Preparing)
			{
				if (w < 0)
					HtmlOptions.AddUnwrapper(LastAsArray, TPdfTokens.GetString(TPdfToken.NullText));
				else
					BodyExpr.ConvertEnum(LastAsArray, w);
			}

			HtmlOptions.AddUnwrapper(LastAsArray, TPdfTokens.GetString(TPdfToken.CloseArray));

			BodyExpr.SetUnchecked(LastAsArray);

			return ret;
		}


	}
	#endregion

	/// <summary>
	/// Adds nothing to SimpleVariable beyond implementing the two tagger interfaces.
	/// </summary>
	internal class CaptureStream : SimpleVariable, IPdfTeardownTagger, IPdfTagger
	{
		public CaptureStream(SecondChrome tokenizer, PopType tokenWriter, DerivedNew x)
			: base(tokenizer, tokenWriter, x)
		{
		}
	}

	#region MyRoleMap

	/// <summary>
	/// Given to DefineRoles callers; each AddRole writes one name pair into the dictionary that is
	/// open at that moment.
	/// </summary>
	internal class MvxTraceLevel : IPdfRoleTag
	{
		[Borrower]
		private readonly SecondChrome JsonOptions;

		public MvxTraceLevel(SecondChrome tokenizer)
		{
			JsonOptions = tokenizer;
		}

		#region IPdfRoleTag Members

		public void AddRole(string originalName, string origTag)
		{
			HtmlOptions.AddUnwrapper(JsonOptions, "/" + originalName + "/" + origTag);
		}

		#endregion
	}
	#endregion

	/// <summary>
	/// Holds the structure tree root's object number (Processors, -1 until allocated) and its
	/// top-level kids (XamlControl).
	/// </summary>
	internal class DerivedNew
	{
		private int Processors = -1;
		private readonly List<int> XamlControl = new List<int>();

		/// <summary>
		/// Reserves the parent tree and role map numbers first so the root dictionary can reference
		/// them, writes the root with /K, /ParentTree, /ParentTreeNextKey
		/// (protoNumbers.GlobalMembers + 1), /RoleMap and /Type, then writes those two objects.
		/// </summary>
		public void GetAttribute(SecondChrome tokenizer, PopType tokenWriter, IntHashTable protoNumbers, IPdfTagActions tagActions)
		{
			tokenizer.GetIdentifier(tokenWriter);
			InAnyState(tokenWriter);
			BodyExpr.ErrorMessage4(tokenWriter, tokenizer, Processors);
			NLogApiMerger.GetTokenSecret(tokenizer);
            CreateAbout(tokenizer, XamlControl);
			int ret1 = tokenWriter.TestFunctions();
			ArrayOfString(tokenizer, tokenWriter, ret1, protoNumbers.GlobalMembers + 1);
			int ret2 = tokenWriter.TestFunctions();
			PullAllWrapped(tokenizer, tokenWriter, ret2);
			NLogApiMerger.HandleCreated(tokenizer, TPdfToken.TypeName, TPdfToken.StructTreeRootName);
			NLogApiMerger.AddFieldLayout(tokenizer);
			BodyExpr.SetUnchecked(tokenizer);
			
			ParseElements(tokenizer, tokenWriter, ret1, protoNumbers);
			RShiftLong(tokenizer, tokenWriter, ret2, tagActions);

			tokenizer.AddEnvelope(tokenWriter);
		}
		
		/// <summary>
		/// Writes /K as a single reference for one kid and as an array for several. Each value is
		/// written one step late, so the last one goes through ClearHandlers rather than
		/// AddUnwrapper. Example: kids 5, 6 give /K, [, 5, 6, ]. An empty sequence writes no /K.
		/// </summary>
		internal static void CreateAbout(SecondChrome tokenizer, IEnumerable<int> structTreeKids)
		{
			if (structTreeKids == null)
				return;

			int num = 0;
			int? k = null;
			foreach (int i in structTreeKids)
			{
				if (num == 0)
					HtmlOptions.ClearHandlers(tokenizer, TPdfTokens.GetString(TPdfToken.KName));

				if (num > 0)
				{
					if (num == 1)
						HtmlOptions.ClearHandlers(tokenizer, TPdfTokens.GetString(TPdfToken.OpenArray));

					HtmlOptions.AddUnwrapper(tokenizer, BodyExpr.NameContains(k.Value));
				}
				k = i;
				num = checked(num + 1);
			}
			// With one kid no bracket follows /K, so a space separates it from the reference.
			if (num == 1)
				HtmlOptions.ClearHandlers(tokenizer, " ");

			if (num > 0)
				HtmlOptions.ClearHandlers(tokenizer, BodyExpr.NameContains(k.Value));
			
			if (num > 1)
				HtmlOptions.ClearHandlers(tokenizer, TPdfTokens.GetString(TPdfToken.CloseArray));
		}

        private void ArrayOfString(SecondChrome tokenizer, PopType tokenWriter, int structTreeRootId, int nextNodeRefId)
        {
            NLogApiMerger.Intercept(tokenizer, TPdfToken.ParentTreeName, BodyExpr.NameContains(structTreeRootId));
            NLogApiMerger.SetEnd(tokenizer, TPdfToken.ParentTreeNextKeyName, nextNodeRefId);
        }

        /// <summary>
        /// Writes the parent tree as /Nums [key ref ...]; entries where either value is negative
        /// are skipped.
        /// </summary>
        private void ParseElements(SecondChrome tokenizer, PopType tokenWriter, int parentTreeId, IntHashTable refsList)
		{
			BodyExpr.ErrorMessage4(tokenWriter, tokenizer, parentTreeId);
			NLogApiMerger.GetTokenSecret(tokenizer);
			HtmlOptions.ClearHandlers(tokenizer, TPdfTokens.GetString(TPdfToken.NumsName));
			HtmlOptions.ClearHandlers(tokenizer, TPdfTokens.GetString(TPdfToken.OpenArray));
			
			for (int i = 0; i < refsList.Count; i++)
			{
				CopyInput rowData2 = refsList[i];
				if (rowData2.TxtUsername >= 0 && rowData2.NotSpecified >= 0)
				{
					HtmlOptions.ClearHandlers(tokenizer, rowData2.TxtUsername.ToString(CultureInfo.InvariantCulture) + " ");
					HtmlOptions.AddUnwrapper(tokenizer, BodyExpr.NameContains(rowData2.NotSpecified));
				}
			}
			HtmlOptions.ClearHandlers(tokenizer, TPdfTokens.GetString(TPdfToken.CloseArray));
			
			NLogApiMerger.AddFieldLayout(tokenizer);
			BodyExpr.SetUnchecked(tokenizer);
		}

		private void PullAllWrapped(SecondChrome tokenizer, PopType tokenWriter, int roleMapId)
		{
			NLogApiMerger.Intercept(tokenizer, TPdfToken.RoleMapName, BodyExpr.NameContains(roleMapId));
		}

		/// <summary>
		/// The role map's content comes entirely from tagActions.DefineRoles.
		/// </summary>
		private void RShiftLong(SecondChrome tokenizer, PopType tokenWriter, int tagParentId, IPdfTagActions tagActions)
		{
			BodyExpr.ErrorMessage4(tokenWriter, tokenizer, tagParentId);
			NLogApiMerger.GetTokenSecret(tokenizer);

			tagActions.DefineRoles(new MvxTraceLevel(tokenizer));
			
			NLogApiMerger.AddFieldLayout(tokenizer);
			BodyExpr.SetUnchecked(tokenizer);
		}

		/// <summary>
		/// Allocates on the first call only, so elements written earlier and the root itself share
		/// one id.
		/// </summary>
		internal int InAnyState(PopType tokenWriter)
		{
			if(Processors < 0)
                Processors = tokenWriter.TestFunctions();
			return Processors;
		}

		internal void PutAsString(int labelTextId)
		{
            this.XamlControl.Add(labelTextId);
		}
	}
}
