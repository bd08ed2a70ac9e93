using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal class _Default
    {
		internal readonly TUIColor UseCredentials;
		internal readonly double Styles;
		internal readonly CorSymAddrKind SnOmapToSrc;
		internal readonly TUIHatchStyle DebuggerError;
		internal readonly double Serialized;
		internal readonly TUIDashStyle Rebuilder;
		internal readonly TLineCap Ldsfld;
		internal readonly TLineJoin AcceptPoolSize;
		internal readonly TUIColor History;
		internal double[] Namespaces;

		internal _Default(TUIColor MoveTimeSpan, CorSymAddrKind CanRemove, TUIHatchStyle Height, TUIColor LightColor, double DBUserName, TUIDashStyle AcceptChanges, TLineCap LeftMargins, TLineJoin InQueryString, double SeatTypeId, double[] PluralName)
		{
			this.UseCredentials = MoveTimeSpan;
			this.DebuggerError = Height;
			this.History = LightColor;
			this.Styles = DBUserName;
			this.SnOmapToSrc = CanRemove;
			this.Rebuilder = AcceptChanges;
			this.Ldsfld = LeftMargins;
			this.AcceptPoolSize = InQueryString;
			this.Serialized = SeatTypeId;
			// The array is cloned, so later changes to the caller's array don't affect this
			// object.
			this.Namespaces = (double[])PluralName.Clone();
		}
	}

	/// <summary>
	/// Base class for tags written as structure elements.
	/// </summary>
	internal class OrderLineDto
	{
		#region Variables
		[Borrower]
		protected ArraySeq_bool OneTime;
		[Borrower]
		protected SimpleObjectC Assemblies;
		[Borrower]
		protected GenericImpl QueryUri;
		#endregion

		#region Creation
		/// <summary>
		/// Constructor used internally while exporting to PDF.
		/// </summary>
		/// <param name="ScanAndOrder">Internal. Do not use.</param>
		/// <param name="CssResponse">Internal. Do not use.</param>
		/// <param name="IntoIdentifier">Internal. Do not use</param>
		protected OrderLineDto(SimpleObjectC ScanAndOrder, ArraySeq_bool CssResponse, GenericImpl IntoIdentifier)
			: base()
		{
			Assemblies = ScanAndOrder;
			OneTime = CssResponse;
			QueryUri = IntoIdentifier;
		}
		#endregion

		#region Methods
		//This method does not put a K to the dictionary, it needs to be done by derived classes.
		/// <summary>
		/// Writes the fields common to all structure elements.
		/// </summary>
		/// <param name="IsPositive">Object id of this element.</param>
		/// <param name="SmallThumbnail">Parent key for this element. If zero or negative, the element is added to the root, and the root key is used.</param>
		/// <param name="IsDisplayClass">Structure type of this element.</param>
		/// <param name="InLock">Alternate text for the element. If empty, no alternate text will be added.</param>
		/// <param name="Rulers">Method to be invoked to write the non common entries of this element.</param>
		protected void DoneAsync(int IsPositive, int SmallThumbnail, string IsDisplayClass, string InLock, Action Rulers)
		{
			// Elements with no parent key are listed as children of the root, and get the root's
			// key below.
			if (SmallThumbnail <= 0) QueryUri.CommitAll(IsPositive);

			CV_fldattr.SetIsChecked(OneTime, Assemblies, IsPositive); //tag dict obj ref
			ReplayStorage.InferWithType(Assemblies);
			ReplayStorage.CreateEventA(Assemblies, TPdfToken.TypeName, TPdfToken.StructElemName); //Tag.

			int npk = SmallThumbnail <= 0 ? QueryUri.OnDragEnter(OneTime) : SmallThumbnail;
			ReplayStorage.ShowNodes(Assemblies, TPdfToken.PName, CV_fldattr.GetNextBatch(npk)); //Parent Key
			ReplayStorage.ShowNodes(Assemblies, TPdfToken.SName, "/" + IsDisplayClass); //Structure type

			if (!string.IsNullOrEmpty(InLock)) ReplayStorage.DeleteCalendar(Assemblies, TPdfToken.AltName, InLock);

			// The callback writes the element-specific entries, including K, before the dictionary
			// is closed.
			Rulers.Invoke();

			ReplayStorage.ForwardEmail(Assemblies);
			CV_fldattr.TestBookmark(Assemblies);
		}

		public int GetObjectIds(int ResponseFlags)
		{
			return OneTime.Split1(ResponseFlags);
		}

		/// <summary>
		/// Writes a structure element with its children.
		/// </summary>
		/// <param name="IsSized">Object id of this element.</param>
		/// <param name="RogueProperty">Parent key for this element. If zero or negative, the element is added to the root, and the root key is used.</param>
		/// <param name="Saturation">Object ids of the children of this element. Can be null.</param>
		/// <param name="LastYYValue">Structure type of this element.</param>
		/// <param name="AdapterType">Alternate text for the element. If empty, no alternate text will be added.</param>
		public void AddStructTag(int IsSized, int RogueProperty, System.Collections.Generic.IEnumerable<int> Saturation, string LastYYValue, string AdapterType)
		{
			DoneAsync(IsSized, RogueProperty, LastYYValue, AdapterType,
			() =>
			{
				GenericImpl.IndexedCall(Assemblies, Saturation);
			});
		}
        #endregion
    }

	/// <summary>
	/// Base class for elements that have a content on a page and can be part of the MCID tree.
	/// </summary>
	internal class CalendarEvent: OrderLineDto, IPdfPageTagger {
		#region Variables
		private readonly int IfKeywordRole;
		private readonly List<int>EndTimeUtc;
		#endregion

		/// <summary>
		/// Constructor used internally while exporting to PDF.
		/// </summary>
		/// <param name="RemoveDevices">Internal. Do not use.</param>
		/// <param name="IdMemberMap">Internal. Do not use.</param>
		/// <param name="FavoriteFlavor">Internal. Do not use</param>
		/// <param name="Resident">Internal. Do not use</param>
		public CalendarEvent(SimpleObjectC RemoveDevices, ArraySeq_bool IdMemberMap, GenericImpl FavoriteFlavor, int Resident)
			: base(RemoveDevices, IdMemberMap, FavoriteFlavor)
		{
			IfKeywordRole = Resident;
			EndTimeUtc = new List<int>();
		}

        /// <summary>
        /// Writes a structure element for a marked content in a page.
        /// </summary>
        /// <param name="RecoveryResult">Object id of this element.</param>
        /// <param name="InferredType">Parent key for this element. If zero or negative, the element is added to the root, and the root key is used.</param>
        /// <param name="AsOfUtc">MCID of the marked content in the page.</param>
        /// <param name="EndDateTime">Structure type of this element.</param>
        /// <param name="Param1">Alternate text for the element. If empty, no alternate text will be added.</param>
		public void AddContentTag(int RecoveryResult, int InferredType, int AsOfUtc, string EndDateTime, string Param1)
		{
			DoneAsync(RecoveryResult, InferredType, EndDateTime, Param1,
			() =>
			{
				ReplayStorage.MultiLanguage(Assemblies, TPdfToken.KName, AsOfUtc);
				ReplayStorage.ShowNodes(Assemblies, TPdfToken.PgName, CV_fldattr.GetNextBatch(IfKeywordRole)); //Pg.
			});

			// Missing MCIDs are filled with -1 and later written as null, so the list stays
			// indexable by MCID.
			for (int i = EndTimeUtc.Count; i <= AsOfUtc; i++) EndTimeUtc.Add(-1);
			EndTimeUtc[AsOfUtc] = RecoveryResult;
		}


		/// <summary>
		/// Writes the array with the structure elements of every MCID in the page, and returns its object id, or -1 if there are none.
		/// </summary>
		internal int ReadLineInfo()
		{
			// A page with no marked content has no array, and -1 tells the caller so.
			if (EndTimeUtc.Count <= 0) return -1;

			int cur = OneTime.VerifyToken();
			CV_fldattr.SetIsChecked(OneTime, Assemblies, cur);

			TableItem.Authenticate(Assemblies, TPdfTokens.GetString(TPdfToken.OpenArray));
			foreach (int c in EndTimeUtc)
			{
				if (c < 0) TableItem.FindModelType(Assemblies, TPdfTokens.GetString(TPdfToken.NullText));
				else CV_fldattr.GetViewSource(Assemblies, c);
			}
			TableItem.FindModelType(Assemblies, TPdfTokens.GetString(TPdfToken.CloseArray));
			CV_fldattr.TestBookmark(Assemblies);

			return cur;
		}
	}

	/// <summary>
	/// Class used to write entries in the role map.
	/// </summary>
	internal class DiscardedSym : IPdfRoleTag
    {
        #region Variables
        [Borrower]
        private readonly SimpleObjectC DataScopeUris;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ViewportHeight">Internal. Do not use.</param>
        public DiscardedSym(SimpleObjectC ViewportHeight)
		{
			DataScopeUris = ViewportHeight;
		}

		/// <summary>
		/// Writes a RoleMap Dictionary entry.
		/// </summary>
		/// <param name="IsDefaultPort">Name of the custom structure type.</param>
		/// <param name="Jobgroup">Name of the standard structure type it maps to.</param>
		public void AddRole(string IsDefaultPort, string Jobgroup)
		{
			TableItem.FindModelType(DataScopeUris, "/" + IsDefaultPort + "/" + Jobgroup);
		}
	}

	internal class GenericImpl
    {
		#region Methods
		/// <summary>
		/// Internal. Do not use.
		/// </summary>
		/// <param name="AccessorFirst"></param>
		/// <param name="AllNodes"></param>
		/// <param name="IsPreserveSig"></param>
		/// <param name="Relevant"></param>
		public void GetCallee(SimpleObjectC AccessorFirst, ArraySeq_bool AllNodes, GROUP_AFFINITY IsPreserveSig, IPdfTagActions Relevant)
        {
			AccessorFirst.ExecuteAsGet(AllNodes);

			// Makes sure the root has an object id before its own object is started.
			OnDragEnter(AllNodes);

			CV_fldattr.SetIsChecked(AllNodes, AccessorFirst, GenericMask); //StructTreeRoot
			ReplayStorage.InferWithType(AccessorFirst);
			IndexedCall(AccessorFirst, EventsXml);

			//ParentTree
			int newParentTreeId = AllNodes.VerifyToken();
			// The next key is one past the highest key in use.
			LocateView(AccessorFirst, AllNodes, newParentTreeId, IsPreserveSig.SettingMatcher + 1);

			//RoleMap
			int rolemap = AllNodes.VerifyToken();
			CanStart(AccessorFirst, AllNodes, rolemap);

			ReplayStorage.CreateEventA(AccessorFirst, TPdfToken.TypeName, TPdfToken.StructTreeRootName); //StructTreeRoot
			ReplayStorage.ForwardEmail(AccessorFirst);
			CV_fldattr.TestBookmark(AccessorFirst);

			// The parent tree and role map objects are written only after the root dictionary is
			// closed, because the root only references them.
			OnFrameLeave(AccessorFirst, AllNodes, newParentTreeId, IsPreserveSig);
			SaveTaskAsync(AccessorFirst, AllNodes, rolemap, Relevant);

			AccessorFirst.CheckField(AllNodes);
		}

		/// <summary>
		/// With no children, K is left out. One child is written as a single reference, and two or
		/// more as an array.
		/// </summary>
		internal static void IndexedCall(SimpleObjectC AStringArray, IEnumerable<int> TypeResolver)
		{
			if (TypeResolver == null) return;
			int count = 0;
			int prev = 0;

			foreach (int c in TypeResolver)
			{
				if (count == 0) TableItem.Authenticate(AStringArray, TPdfTokens.GetString(TPdfToken.KName));
				if (count > 0)
				{
					if (count == 1) TableItem.Authenticate(AStringArray, TPdfTokens.GetString(TPdfToken.OpenArray));
					// Each reference is written one step late, so the last one can be written
					// after the loop, which then knows whether to close the array.
					TableItem.FindModelType(AStringArray, CV_fldattr.GetNextBatch(prev));
				}

				prev = c;
				count++;
			}
			if (count == 1) TableItem.Authenticate(AStringArray, " ");
			if (count > 0) TableItem.Authenticate(AStringArray, CV_fldattr.GetNextBatch(prev));
			if (count > 1) TableItem.Authenticate(AStringArray, TPdfTokens.GetString(TPdfToken.CloseArray));
		}

		private void LocateView(SimpleObjectC SecondId, ArraySeq_bool LastDocument, int ParentControl, int DispatchIntent)
        {
			ReplayStorage.ShowNodes(SecondId, TPdfToken.ParentTreeName, CV_fldattr.GetNextBatch(ParentControl));
			ReplayStorage.MultiLanguage(SecondId, TPdfToken.ParentTreeNextKeyName, DispatchIntent); //ParentTreeNextKey
		}

		private void OnFrameLeave(SimpleObjectC ExtraData, ArraySeq_bool MaxBatchSize, int IsEndTag, GROUP_AFFINITY IsHideBySig)
		{
			CV_fldattr.SetIsChecked(MaxBatchSize, ExtraData, IsEndTag); //ParentTree
			ReplayStorage.InferWithType(ExtraData);
			TableItem.Authenticate(ExtraData, TPdfTokens.GetString(TPdfToken.NumsName));
			
			TableItem.Authenticate(ExtraData, TPdfTokens.GetString(TPdfToken.OpenArray));
			for (int i = 0; i < IsHideBySig.NamespaceUri; i++)
			{
				FakePolicy1 k = IsHideBySig[i];
				// Entries with a negative key or object id are skipped.
				if (k.NestedFamily >= 0 && k.IdConvention >= 0)
				{
					TableItem.Authenticate(ExtraData, k.NestedFamily.ToString(CultureInfo.InvariantCulture) + " ");
					TableItem.FindModelType(ExtraData, CV_fldattr.GetNextBatch(k.IdConvention));
				}
			}
			TableItem.Authenticate(ExtraData, TPdfTokens.GetString(TPdfToken.CloseArray));
			ReplayStorage.ForwardEmail(ExtraData);
			CV_fldattr.TestBookmark(ExtraData);
		}

		private void CanStart(SimpleObjectC ChildProperty, ArraySeq_bool OutlineWidth, int Updated)
		{
			ReplayStorage.ShowNodes(ChildProperty, TPdfToken.RoleMapName, CV_fldattr.GetNextBatch(Updated)); //RoleMap
		}

		private void SaveTaskAsync(SimpleObjectC KeystoreName, ArraySeq_bool OfType, int Symmetry, IPdfTagActions UnexpectedType)
		{
			CV_fldattr.SetIsChecked(OfType, KeystoreName, Symmetry); //RoleMap
			ReplayStorage.InferWithType(KeystoreName);
			UnexpectedType.DefineRoles(new DiscardedSym(KeystoreName));
			ReplayStorage.ForwardEmail(KeystoreName);
			CV_fldattr.TestBookmark(KeystoreName);

		}
		#endregion

		#region Variables
		internal int OnDragEnter(ArraySeq_bool HasMethods)
		{
			// The root's object id is allocated once, on first request, and reused after that.
			if (GenericMask < 0) GenericMask = HasMethods.VerifyToken();
			return GenericMask;
		}

		internal void CommitAll(int Reviews)
		{
			EventsXml.Add(Reviews);
		}
		private int GenericMask = -1;
		private readonly List<int> EventsXml = new List<int>();

		#endregion

	}

	/// <summary>
	/// Tools to write marked content operators on a PDF content stream
	/// </summary>
	internal static class LongLiteral
    {
		/// <summary>
		/// Writes the operator that starts a marked content.
		/// </summary>
		/// <param name="EntireSurface">Internal. Do not use</param>
		/// <param name="ItemIdPrompt">Tag of the marked content.</param>
		/// <param name="LargeImage">MCID of the marked content. Won't be added if it is negative.</param>
		/// <param name="Editor">Extra properties for the marked content. Won't be added if it is empty or null.</param>
		internal static void Route5(SimpleObjectC EntireSurface, string ItemIdPrompt, int LargeImage, string Editor)
        {
			TableItem.Authenticate(EntireSurface, "/" + ItemIdPrompt);

			// A property dictionary is written only when there is an MCID or extra properties.
			// Otherwise just the tag name comes before BMC.
			if (LargeImage >= 0 || !string.IsNullOrEmpty(Editor))
				ReplayStorage.InferWithType(EntireSurface);

			if (LargeImage >= 0)
            {
				TableItem.Authenticate(EntireSurface, TPdfTokens.GetString(TPdfToken.MCIDName));
				TableItem.Authenticate(EntireSurface, " ");
				TableItem.Authenticate(EntireSurface, LargeImage.ToString(CultureInfo.InvariantCulture));
            }

            if (!string.IsNullOrEmpty(Editor))
				TableItem.Authenticate(EntireSurface, Editor);

			if (LargeImage >= 0 || !string.IsNullOrEmpty(Editor))
				ReplayStorage.ForwardEmail(EntireSurface);

			if (LargeImage >= 0 || !string.IsNullOrEmpty(Editor))
				TableItem.FindModelType(EntireSurface, TPdfTokens.GetString(TPdfToken.CommandBDC));
			else
				TableItem.FindModelType(EntireSurface, " BMC");
		}

		/// <summary>
		/// Writes the operator that ends a marked content.
		/// </summary>
		/// <param name="Denominator">Internal. Do not use</param>
		internal static void FillDefaults(SimpleObjectC Denominator)
		{
			TableItem.FindModelType(Denominator, TPdfTokens.GetString(TPdfToken.CommandEMC));
		}
	}

}
