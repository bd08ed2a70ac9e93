/*
 * Writes a PDF's tagged-structure objects: structure elements, per-page ParentTree arrays, the
 * StructTreeRoot and its RoleMap. InPlaceControl.Prepend is the shared path for every element. An
 * element with no parent (parent <= 0) is added to DerivedPerson's Kids list and gets the root's
 * lazily allocated reference as /P. Prepend then writes the tag name, an optional /Alt and the
 * contents the caller supplies. CSharp542 also records which element owns each mcid, so TestBitmap
 * can emit the page's array later. DerivedPerson.GetCachePath writes the root last, because it
 * needs the complete Kids list and the pages' parent-tree references.
 */
using System;
using Ast = FlexCel.Core.ArraySeq;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct UpsertCommand
	{
		public ushort ReadInsights;
		public ImportFixture NameEscaped;

		/// <summary>
		/// The int overload wraps the number in a new ImportFixture; the other stores the given
		/// ImportFixture as is.
		/// </summary>
		public UpsertCommand(ushort refId, int val)
		{
			ReadInsights = refId;
			NameEscaped = new ImportFixture(val);
		}

		public UpsertCommand(ushort refId, ImportFixture val)
		{
			ReadInsights = refId;
			NameEscaped = val;
		}
	}

	internal struct SparkleKeys
	{
		public readonly string Critical;
		public string HandlePackage;
		public XmlNamespace[] IdProperties;
		public XmlNamespace[] PublicKey;
		public DatabaseInfo SelectMatch;

		public SparkleKeys(string s) 
		{
			Critical = s;
			SelectMatch = GetFlags(s);
			// Only strings flagged by AdHocHandler.M1Async go through LoadState; otherwise
			// HandlePackage is the input unchanged and both arrays are null, so IdProperties and
			// PublicKey are null whenever MinifyOutput is false.
			if ((SelectMatch & DatabaseInfo.RuntimeErrorId) != 0)
				HandlePackage = AdHocHandler.LoadState(s, out IdProperties, out PublicKey);
			else
			{
				HandlePackage = Critical;
				IdProperties = null;
				PublicKey = null;
			}
		}

		public bool OnSerialized 
		{
			get
			{
				return (SelectMatch & DatabaseInfo.OpenIdProvider) != 0; 
			}
		}

		public bool MinifyOutput 
		{
			get
			{
				return (SelectMatch & DatabaseInfo.RuntimeErrorId) != 0;
			}
		}

		/// <summary>
		/// Scans each character, adding OpenIdProvider for any character
		/// InsertedNode.AddPInvokeInfo rejects and RuntimeErrorId for any AdHocHandler.M1Async
		/// accepts; an empty string returns DraggingState.
		/// </summary>
		private static DatabaseInfo GetFlags(string s)
		{
			DatabaseInfo res = DatabaseInfo.DraggingState;
			for (int i = 0; i < s.Length; i++)
			{
				if (!FlexCel.Core.InsertedNode.AddPInvokeInfo(s[i])) res |= DatabaseInfo.OpenIdProvider;
				if (AdHocHandler.M1Async(s[i])) res |= DatabaseInfo.RuntimeErrorId;
				// Once res equals WholeBirthDate the remaining characters are not examined.
				if (res == DatabaseInfo.WholeBirthDate) return res;
			}
			return res;
		}
	}

	/// <summary>
	/// The writer, the token registry and the struct-tree root are passed in by the caller and
	/// shared by every element written through this instance.
	/// </summary>
	internal class InPlaceControl
	{
		[FlexCel.Core.Borrower]
		protected ActivityDay GetNameButton;
		[FlexCel.Core.Borrower]
		protected ModuleWriter Time12Hour;
		[FlexCel.Core.Borrower]
		protected DerivedPerson Rankdir;

		protected InPlaceControl(ModuleWriter writer, ActivityDay tokens, DerivedPerson baseTag)
		{
			Time12Hour = writer;
			GetNameButton = tokens;
			Rankdir = baseTag;
		}
		
		protected void Prepend(int structRef, int parent, string tagName, string altText, System.Action writeContents)
		{
			// Registers the element as a top-level kid before the root exists; GetCachePath reads
			// Kids when it writes the root's /K, so this must happen before GetCachePath runs.
			if (parent <= 0) Rankdir.Export(structRef);
			LogRecordType.InSearch1(GetNameButton, Time12Hour, structRef);
			DefaultSource.Invert(Time12Hour);
			DefaultSource.TestOneMinute(Time12Hour, TPdfToken.TypeName, TPdfToken.StructElemName);

			// SetupFixtures allocates the root reference on first use and returns the same number
			// afterwards, so elements written before the root can already point to it.
			int parentRef = parent <= 0 ? Rankdir.SetupFixtures(GetNameButton) : parent;
			DefaultSource.InitResolver(Time12Hour, TPdfToken.PName, LogRecordType.RemoveBuffer2(parentRef));

			DefaultSource.InitResolver(Time12Hour, TPdfToken.SName, "/" + tagName);

			// A null or empty altText writes no /Alt entry.
			if (!string.IsNullOrEmpty(altText)) DefaultSource.RemoveLine(Time12Hour, TPdfToken.AltName, altText);
			// The callback writes the element-specific entries (/K, and /Pg for content tags) into
			// the same object before it is closed.
			writeContents();

			DefaultSource.ProcessSend(Time12Hour);
			LogRecordType.TestInt64RefId(Time12Hour);
		}

		public int GetObjectIds(int id)
		{
			return GetNameButton.ParseUnicode(id);
		}

		/// <summary>
		/// Child elements go through WriteImage: one kid is written as a bare reference, several
		/// become an array, and null or empty kids write no /K.
		/// </summary>
		public void AddStructTag(int structRef, int parent, System.Collections.Generic.IEnumerable<int> kids, string tagName, string altText)
		{
			Prepend(structRef, parent, tagName, altText, () => {DerivedPerson.WriteImage(Time12Hour, kids);});
		}
	}

	/// <summary>
	/// PageRef is written as /Pg. ParentTree maps each mcid (the list index) to the reference of
	/// the element that owns it, with -1 marking unclaimed slots.
	/// </summary>
	internal class CSharp542 : InPlaceControl, IPdfPageTagger, IPdfTagger
	{
		private readonly int PageRef;
		private readonly System.Collections.Generic.List<int> ParentTree;

		public CSharp542(ModuleWriter writer, ActivityDay tokens, DerivedPerson baseTag, int internalId )
			:base(writer, tokens, baseTag)
		{
			PageRef = internalId;
			ParentTree = new System.Collections.Generic.List<int>();
		}
		
		public void AddContentTag(int structRef, int parent, int mcid, string tagName, string altText)
		{
			Prepend(structRef, parent, tagName, altText, () => 
			{
				DefaultSource.CloneAndSet(Time12Hour, TPdfToken.KName, mcid);
				DefaultSource.InitResolver(Time12Hour, TPdfToken.PgName, LogRecordType.RemoveBuffer2(PageRef));
			});

			// Pads the list up to mcid; e.g. an empty list and mcid 2 adds three -1 slots, and
			// slot 2 then gets structRef.
			for (int i = ParentTree.Count; i <= mcid; i++)
				ParentTree.Add(-1);

			// A repeated mcid overwrites the earlier owner; a negative mcid makes this indexer
			// throw.
			ParentTree[mcid] = structRef;
		}

		/// <summary>
		/// Writes the page's parent-tree array as a new object and returns its reference, or
		/// returns -1 without writing when the page has no content tags; e.g. [-1, 8] gives null
		/// followed by a reference to 8.
		/// </summary>
		internal int TestBitmap()
		{
			if (ParentTree.Count <= 0) return -1;
			int parentTreeRef = GetNameButton.Redefine();
			LogRecordType.InSearch1(GetNameButton, Time12Hour, parentTreeRef);
			ListComparer.GetStartOfRun(Time12Hour, TPdfTokens.GetString(TPdfToken.OpenArray));
			foreach (var a in ParentTree)
			{
				if (a < 0)
					ListComparer.UpdateRelease(Time12Hour, TPdfTokens.GetString(TPdfToken.NullText));
				else 
					LogRecordType.GetRedirect(Time12Hour, a);
			}
			ListComparer.UpdateRelease(Time12Hour, TPdfTokens.GetString(TPdfToken.CloseArray));
			LogRecordType.TestInt64RefId(Time12Hour);

			return parentTreeRef;
		}
	}

	/// <summary>
	/// This class is only used to set the correct Writer and not have to construct a whole ObjRef.
	/// </summary>
	internal class AccessorFn : IPdfRoleTag
	{
		[FlexCel.Core.Borrower]
		private readonly ModuleWriter Writer;

		public AccessorFn(ModuleWriter writer)
		{
			Writer = writer;
		}
		/// <summary>
		/// Called through IPdfTagActions.DefineRoles while the RoleMap is open; e.g.
		/// AddRole("Chart", "Figure") writes "/Chart/Figure", so the name is passed without its
		/// slash.
		/// </summary>
		public void AddRole(string name, string role)
		{
			ListComparer.UpdateRelease(Writer, "/" + name + "/" + role);
		}
	}

	internal class DerivedPerson
	{
		/// <summary>
		/// Stays -1 until SetupFixtures first allocates it.
		/// </summary>
		private int StructTreeRootRef = -1;
		private readonly System.Collections.Generic.List<int> Kids = new System.Collections.Generic.List<int>();

		/// <summary>
		/// Call only after every element is written, because Kids and the pages' parent-tree
		/// entries must be complete.
		/// </summary>
		public void GetCachePath(ModuleWriter writer, ActivityDay tokens, MemberGetter pages, IPdfTagActions actions)
		{
			// ClearItems starts an object-stream buffer (none for PdfVersion v14), and
			// TryHandleCopy at the end flushes it, so the root, ParentTree and RoleMap are batched
			// together.
			writer.ClearItems(tokens);
			SetupFixtures(tokens);
			LogRecordType.InSearch1(tokens, writer, StructTreeRootRef);
			DefaultSource.Invert(writer);

			WriteImage(writer, Kids);

			// ParentTree and RoleMap references are allocated before the root is closed, so the
			// root can point to objects written after it.
			int parentTreeRef = tokens.Redefine();
			// NextKey is one past pages.SlashChar; checked arithmetic throws on overflow rather
			// than wrapping.
			WriteParentTreeRef(writer, tokens, parentTreeRef, checked(pages.SlashChar + 1));

			int roleMapRef = tokens.Redefine();
			WriteRoleMapRef(writer, tokens, roleMapRef);

			DefaultSource.TestOneMinute(writer, TPdfToken.TypeName, TPdfToken.StructTreeRootName);

			DefaultSource.ProcessSend(writer);
			LogRecordType.TestInt64RefId(writer);

			WriteParentTree(writer, tokens, parentTreeRef, pages);
			WriteRoleMap(writer, tokens, roleMapRef, actions);
			writer.TryHandleCopy(tokens);
		}

		/// <summary>
		/// The latest kid is held back in oldValue until the count is known. E.g. {5} writes K,
		/// then " ", then ref 5. {5,7} writes K, the open bracket, ref 5, ref 7 and the close
		/// bracket.
		/// </summary>
		internal static void WriteImage(ModuleWriter writer, System.Collections.Generic.IEnumerable<int> kids)
		{		
			if (kids == null)	return;
			int stage = 0;
			int oldValue = 0;
			foreach (int a in kids)
			{
				if (stage == 0)
				{
					ListComparer.GetStartOfRun(writer, TPdfTokens.GetString(TPdfToken.KName));
				}
				if (stage > 0)
				{
					if (stage == 1) ListComparer.GetStartOfRun(writer, TPdfTokens.GetString(TPdfToken.OpenArray));
					ListComparer.UpdateRelease(writer, LogRecordType.RemoveBuffer2(oldValue));
				}

				oldValue = a;
				stage = checked(stage + 1);
			}
			if (stage == 1) ListComparer.GetStartOfRun(writer, " ");
			if (stage > 0) ListComparer.GetStartOfRun(writer, LogRecordType.RemoveBuffer2(oldValue));
			if (stage > 1) ListComparer.GetStartOfRun(writer, TPdfTokens.GetString(TPdfToken.CloseArray));
		}

		private void WriteParentTreeRef(ModuleWriter writer, ActivityDay tokens, int parentTreeRef, int nextKey)
		{			
			DefaultSource.InitResolver(writer, TPdfToken.ParentTreeName, LogRecordType.RemoveBuffer2(parentTreeRef));
			DefaultSource.CloneAndSet(writer, TPdfToken.ParentTreeNextKeyName, nextKey);
		}

		/// <summary>
		/// Writes a flat /Nums array with one key/reference pair per page, using Ampersand as the
		/// key and FileSystem as the reference; pages where either is negative are skipped.
		/// </summary>
		private void WriteParentTree(ModuleWriter writer, ActivityDay tokens, int parentTreeRef, MemberGetter pages)
		{
			LogRecordType.InSearch1(tokens, writer, parentTreeRef);

			DefaultSource.Invert(writer);

			ListComparer.GetStartOfRun(writer, TPdfTokens.GetString(TPdfToken.NumsName));		//Nums  (array of pairs...)
			ListComparer.GetStartOfRun(writer, TPdfTokens.GetString(TPdfToken.OpenArray));
			for (int i = 0; i < pages.CommitID; i++)
			{
				StatsStorage page = pages[i];
				if (page.Ampersand >= 0 && page.FileSystem >= 0)
				{
					ListComparer.GetStartOfRun(writer, page.Ampersand.ToString(CultureInfo.InvariantCulture) + " ");
					ListComparer.UpdateRelease(writer, LogRecordType.RemoveBuffer2(page.FileSystem));
				}
			}
			ListComparer.GetStartOfRun(writer, TPdfTokens.GetString(TPdfToken.CloseArray));

			DefaultSource.ProcessSend(writer);
			LogRecordType.TestInt64RefId(writer);
		}

		private void WriteRoleMapRef(ModuleWriter writer, ActivityDay tokens, int roleMapRef)
		{
			DefaultSource.InitResolver(writer, TPdfToken.RoleMapName, LogRecordType.RemoveBuffer2(roleMapRef));
		}

		private void WriteRoleMap(ModuleWriter writer, ActivityDay tokens, int roleMapRef, IPdfTagActions actions)
		{
			LogRecordType.InSearch1(tokens, writer, roleMapRef);

			DefaultSource.Invert(writer);

			// All role entries come from the caller; AccessorFn writes each pair straight into
			// this open object.
			actions.DefineRoles(new AccessorFn(writer));

			DefaultSource.ProcessSend(writer);
			LogRecordType.TestInt64RefId(writer);
		}

		internal int SetupFixtures(ActivityDay tokens)
		{
			if (StructTreeRootRef >= 0) return StructTreeRootRef;
			StructTreeRootRef = tokens.Redefine();
			return StructTreeRootRef;
		}

		internal void Export(int kid)
		{
			Kids.Add(kid);
		}
	}

	/// <summary>
	/// Holds an index, a name and an ActionManager kind; Markdown maps the kind to a tag name
	/// through InjectYield.
	/// </summary>
	internal class ShortConstant	
	{
		public readonly int InvalidInput;
		public readonly string FullProperty;
		public readonly FlexCel.Core.ActionManager WordRight;

		public ShortConstant(int index, string name, FlexCel.Core.ActionManager kind)
		{
			InvalidInput = index;
			FullProperty = name;
			WordRight = kind;
		}

		public string Markdown
		{
			get
			{
				return InjectYield(WordRight);
			}
		}

		public static string InjectYield(FlexCel.Core.ActionManager kind)
		{
			// Only CDataName gives "Chart"; every other kind, including values not named in the
			// enum, gives "Figure".
			switch (kind)
			{
				case Core.ActionManager.CDataName:
					return "Chart";

				default:
					return "Figure";
			}
		}
	}
}
