/*
 * Keeps nested lists of XML-backed entries and passes calls down through them. CV_pmtype holds
 * Base64Helpers items, and each item holds QueryClause children plus a filtered attribute array.
 * Each forwarding method on CV_pmtype calls a method on every non-null item, which calls a virtual
 * hook on every non-null child; for example, CamelCaseMatch reaches Uninstall and then Supervise.
 * Copies follow the same path: EmitCleanup asks each item for CommandRan3, which builds an empty
 * instance through ExcludeMethods and converts each child. RestResponse adds an index by IsLiteral
 * and flag-based pruning on top of the inherited list.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using System.Reflection;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	#region TmyClass
	[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
	internal class BindingMixins: Scanline
    {
		#region Register

        internal BindingMixins(int APIToken, byte[] ClientApp, ReaderChoice DesiredHeight)
            : base(APIToken, ClientApp, DesiredHeight)
        {
		}

		#endregion

	}
	#endregion

	internal class AdapterBase: List<FamilyDetails>
    {
        public AdapterBase()
        {
        }
    }
	#region TmyClass
	/// <summary>
	/// Owns one list of items, created in the constructor and exposed through FSyncTrue, so callers
	/// and subclasses add and remove items directly on it.
	/// </summary>
	[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    internal class CV_pmtype<K, T>
        where K : QueryClause
        where T : Base64Helpers<K>
    {
        #region Fields

        private readonly List<T> ClaimedXri;

        #endregion

        #region Register

        internal CV_pmtype()
        {
            ClaimedXri = new List<T>();
		}

		#endregion

		#region Properties

		internal System.Collections.Generic.List<T> FSyncTrue { get { return ClaimedXri; } }

		#endregion

		#region Methods

		internal void CamelCaseMatch(TXlsCellRange PrivateWrite, int TypeCharacter, int VirtualMember, FooLayout ViewportWidth)
		{
			for (int i = 0; i < FSyncTrue.Count; i++)
			{
				T item = FSyncTrue[i];
				if (item != null) item.Uninstall(PrivateWrite,TypeCharacter,VirtualMember,ViewportWidth);
				
			}
		}

		internal void GetAcl(TXlsCellRange RangeStop, int BackgroundFill, int StateReason, FooLayout OmitRootObject)
		{
			for (int i = 0; i < FSyncTrue.Count; i++)
			{
				T item = FSyncTrue[i];
				if (item != null) item.GetConstructor(RangeStop,BackgroundFill,StateReason,OmitRootObject);

			}
		}
		
        internal void ConvertCall(string OnlyFor, string HasCookies)
        {
            for (int i = 0; i < FSyncTrue.Count; i++)
            {
                T item = FSyncTrue[i];
				if (item != null) item.FindNodeByPath(OnlyFor, HasCookies);

            }
        }

        internal void ParseScript(int AllowedMethods, int Values5, ActionEndpoint DeclaredKeys)
        {
            for (int i = 0; i < FSyncTrue.Count; i++)
            {
                T item = FSyncTrue[i];
				if (item != null) item.CanAccess(AllowedMethods, Values5, DeclaredKeys);

            }
        }

		/// <summary>
		/// Appends converted copies to TopExpression and leaves this list unchanged; null entries
		/// are copied as null.
		/// </summary>
		internal virtual void EmitCleanup(CV_pmtype<K, T> TopExpression, FooLayout EqualsKeyword)
		{
			for (int i = 0; i < ClaimedXri.Count; i++)
			{
                // Each copy comes from CommandRan3 and is cast back to T, so an override of
                // CommandRan3 must return an instance of T or the cast throws
                // InvalidCastException.
                TopExpression.ClaimedXri.Add(ClaimedXri[i] == null ? default(T) : (T)ClaimedXri[i].CommandRan3(EqualsKeyword));
			}
		}
		#endregion

	}
	#endregion

	/// <summary>
	/// Subclasses supply IsLiteral, which is written in place of the stored cacheId, and
	/// ExcludeMethods, which CommandRan3 uses to make an empty copy of the right type.
	/// </summary>
	internal abstract class Base64Helpers<T> where T : QueryClause
    {
		private TXlsxAttribute[] Paintcan;

		protected List<T> Awaiters;

		internal abstract long IsLiteral { get; }

		internal abstract Base64Helpers<T> ExcludeMethods();

        protected Base64Helpers()
        {
            Awaiters = new List<T>();
        }


		/// <summary>
		/// The attribute "invalid" is only ever the one added from IsAvailable, placed first, and
		/// the two refresh attributes only come from SkipPhrases in MiDarkPurple. Example: source
		/// attributes id, name and refreshOnLoad with IsAvailable false keep just name.
		/// </summary>
		protected void GetIdMember(TXlsxValueAxis AmountChanged, bool IsAvailable)
		{

			List<TXlsxAttribute> attributes = new List<TXlsxAttribute>();

			if (IsAvailable) attributes.Add(new TXlsxAttribute("", "invalid", "true", ""));

			foreach (TXlsxAttribute t in AmountChanged.TryProcess())
			{
				if (t.Variance != "id" && t.Variance != "invalid" && t.Variance != "refreshOnLoad" && t.Variance != "upgradeOnRefresh") attributes.Add(t);
			}

			Paintcan = attributes.ToArray();
		}


        /// <summary>
        /// Writes nothing if GetIdMember was never called. Otherwise attributes in the xmlns
        /// namespace are skipped, and every child is written after all attributes and before the
        /// final SetChildByRole call.
        /// </summary>
        internal void MiDarkPurple(StatController VerticalRuler, string LocalVarToken, bool SkipPhrases)
		{
			if (Paintcan == null) return;

			VerticalRuler.ReadAndResolve(LocalVarToken, true);

			foreach(TXlsxAttribute att in Paintcan)
			{
				if (att.Label1 != "http://www.w3.org/2000/xmlns/")
				{
					if (att.Variance == "cacheId") VerticalRuler.BodyAsXml("cacheId", IsLiteral);
					else VerticalRuler.DelayedRaise(att.StatementStart, att.Label1, att.Variance, att.Steppers);
				}
			}

			if (SkipPhrases)
			{
				VerticalRuler.GetSection("refreshOnLoad", true);
				VerticalRuler.GetSection("upgradeOnRefresh", true);
			}

			foreach (T d in Awaiters)
			{
				d.RefreshPad(VerticalRuler);
			}

			VerticalRuler.SetChildByRole();
		}

		internal void Uninstall(TXlsCellRange IndentLengths, int WindowTitle, int UserStackFrame, FooLayout WriterList)
		{
			for (int i = 0; i < Awaiters.Count; i++)
			{
				T item = Awaiters[i];
				if (item != null) item.Supervise(IndentLengths,WindowTitle,UserStackFrame,WriterList);

			}
		}
		
		internal void GetConstructor(TXlsCellRange InnerValidator, int MessageCounter, int TokenStoreData, FooLayout ExtraElements)
		{
			for (int i = 0; i < Awaiters.Count; i++)
			{
				T item = Awaiters[i];
				if (item != null) item.GetXmlContents(InnerValidator,MessageCounter,TokenStoreData,ExtraElements);

			}
		}

        internal void FindNodeByPath(string SitePrecedence, string OptionFlags)
        {
            for (int i = 0; i < Awaiters.Count; i++)
            {
                T item = Awaiters[i];
				if (item != null) item.GetSchemaTable(SitePrecedence, OptionFlags);

            }
        }


        internal void CanAccess(int TypeAttr, int PathInfo, ActionEndpoint Booking)
        {
            for (int i = 0; i < Awaiters.Count; i++)
            {
                T item = Awaiters[i];
				if (item != null) item.ToLocalTime(TypeAttr, PathInfo, Booking);

            }
        }

        /// <summary>
        /// Null children are dropped from the copy rather than kept as null. The attributes go into
        /// a new array, so changing entries in one array doesn't touch the other; if Paintcan is
        /// null, the copy's field stays as ExcludeMethods left it.
        /// </summary>
        internal virtual Base64Helpers<T> CommandRan3(FooLayout ErrorMessages)
		{
			Base64Helpers<T> Result = ExcludeMethods();

			for(int i=0; i< Awaiters.Count; i++)
			{
				T item = Awaiters[i];
                if (item != null) Result.Awaiters.Add((T)MvxSetupState.TestIndexOf(item, ErrorMessages));
			}

			if (Paintcan != null)
			{
				Result.Paintcan = new TXlsxAttribute[Paintcan.Length];
				for(int i=0; i< Paintcan.Length; i++)
				{
						Result.Paintcan[i]=Paintcan[i];
				}
			}
	
			return Result;
		}

	}

    #region TmyInterface
    /// <summary>
    /// RefreshPad writes a child through PagedQuery. The other four virtuals do nothing here, so a
    /// child that doesn't override them ignores the calls forwarded by Base64Helpers.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    internal class QueryClause: XmlBamlReader
    {
        #region Interface

        internal QueryClause(TXlsxValueAxis IsAlive)
            : base(IsAlive)
        {
        }


		internal virtual void RefreshPad(StatController IsPrimaryBlob)
        {
			PagedQuery(IsPrimaryBlob);
        }

		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "To be used in inherited classes")]
		internal virtual void Supervise(TXlsCellRange YieldToken, int OuterSelector, int IsExplicit, FooLayout SecureTcpPort)
		{
		}

		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "To be used in inherited classes")]
		internal virtual void GetXmlContents(TXlsCellRange HandlerDef, int GREETING, int MetaReadRole, FooLayout NextCommandId)
		{
		}

		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "To be used in inherited classes")]
		internal virtual void GetSchemaTable(string RParToken, string Projects)
        {
        }

		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "To be used in inherited classes")]
		internal virtual void ToLocalTime(int Customer, int SessionType, ActionEndpoint ShowMinButton)
        {
        }
        #endregion
    }
    #endregion
	#region TmyStream

    /// <summary>
    /// Items live both in the inherited list, in insertion order, and in BlockIdPrefix keyed by
    /// IsLiteral for FindHandle.
    /// </summary>
    internal class RestResponse : CV_pmtype<DataApi, FakeInputModel>
    {

		#region Fields

        private readonly Dictionary<long, FakeInputModel> BlockIdPrefix;

		#endregion

		#region Register

        internal RestResponse()
		{
            BlockIdPrefix = new Dictionary<long, FakeInputModel>();

		}
        #endregion
        #region Methods

		
		/// <summary>
		/// A second item with the same IsLiteral replaces the first in BlockIdPrefix, while both
		/// stay in the list.
		/// </summary>
		internal void AssertMentions(TXlsxValueAxis InstructFile, bool SubJoinQuery)
        {
            FakeInputModel Fake = FakeInputModel.HttpGetAsync(InstructFile);
            if (SubJoinQuery)
                Fake.Event4 = true;
            else
                Fake.ServerLock = true;


            FSyncTrue.Add(Fake);
            BlockIdPrefix[Fake.IsLiteral] = Fake;
        }

        /// <summary>
        /// Walks backwards so that RemoveAt doesn't shift items not yet visited. Items with Event4
        /// always stay; items with AdditionMask stay once and have that flag cleared. Example: A
        /// (AdditionMask), B (Event4) and C (neither) leave A with AdditionMask false, plus B; a
        /// second call also removes A. Only the list is pruned, and BlockIdPrefix keeps its
        /// entries.
        /// </summary>
        internal void DeleteMin()
        {
            for (int i = FSyncTrue.Count - 1; i >= 0; i--)
            {
                if (FSyncTrue[i].AdditionMask || FSyncTrue[i].Event4) FSyncTrue[i].AdditionMask = false;
                else FSyncTrue.RemoveAt(i);

            }
        }


		internal FakeInputModel FindHandle(long InitCount)
        {
            FakeInputModel Result;
            // Unknown keys give null instead of throwing.
            if (!BlockIdPrefix.TryGetValue(InitCount, out Result)) return null;
            return Result;
        }
		#endregion
		#region Properties

        internal int PassedModules { get { return FSyncTrue.Count; } }

        #endregion
    }

	#endregion

}
