/*
 * Keeps pivot cache definitions read from an xlsx package so they can be copied and written back,
 * with each cache's attributes held as read and most of its child elements kept unparsed.
 * ObjectPool fills itself through TestObjectId, which has ReduceProduct parse one definition into
 * a KVPair of attributes and FixtureData children, then indexes the result by cacheId. The
 * BundlesHelper and KVPair walkers pass range, copy and name-usage calls down to every non-null
 * child through the NullIdChecker hooks. FindOrder and AssertInBounds build copies, and
 * GetDriveRoots writes one entry's element from its stored attributes and children.
 */
using FlexCel.Core;
using System.Collections.Generic;
using FlexCel.Pdf;
using System.Security.Cryptography;
using System.Linq;
using FlexCel.Render;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	#region Bundles Helpers
	/// <summary>
	/// Ordered list of entries where each bulk operation calls the matching KVPair method on every
	/// non-null member, in list order.
	/// </summary>
	internal class BundlesHelper<K, T> where K:NullIdChecker
		where T:KVPair<K>
	{
		/// <summary>
		/// May hold null slots; every walker skips them, and FindOrder copies them as nulls so
		/// positions stay aligned.
		/// </summary>
		private readonly List<T> members;

		internal BundlesHelper()
		{
			members = new List<T>();	
		}

		internal List<T> Members
		{
			get { return members; }
		}

		/// <summary>The entries (<see cref="Members"/>), under the name the xlsx writer reads them by.</summary>
		internal List<T> tf6eb837301054af29111e7e53b4782a6 => Members;

		/// <summary>
		/// The four walkers below differ only in which KVPair method they call, and each passes its
		/// arguments through unchanged.
		/// </summary>
		internal void CompareAge(TXlsCellRange order, int builderInstance, int nextInsequence, TCopyContext o)
		{
			for (int i = 0; i < Members.Count; i++)
			{
				T t = Members[i];
				if (t != null)
				{
					t.Replace5(order, builderInstance, nextInsequence, o);
				}
			}
		}
		internal void BoundaryIsNull(TXlsCellRange config, int stubsrc, int provider, TCopyContext stepSubst)
		{
			for (int i = 0; i < Members.Count; i++)
			{
				T t = Members[i];
				if (t != null)
				{
					t.CloseDocument(config, stubsrc, provider, stepSubst);
				}
			}
		}

        internal void CompileFile(string isList, string catTest)
        {
            for (int i = 0; i < Members.Count; i++)
            {
                T t = Members[i];
                if (t != null)
                {
                    t.ReadCurrent(isList, catTest);
                }
            }
        }
        /// <summary>
        /// Appends copies to protoFields rather than replacing its content, so copying into a
        /// non-empty helper keeps the entries already there ahead of the new ones.
        /// </summary>
        internal virtual void FindOrder(BundlesHelper<K, T> protoFields, TCopyContext oauth)
		{
			for (int i = 0; i < members.Count; i++)
			{
				// A null slot is copied as default(T), which keeps the index of every later entry
				// the same in the target.
				protoFields.members.Add(members[i] == null ? default(T) : (T)(members[i].AssertInBounds(oauth)));
			}
		}
		internal void BindBlob(int byaGames, int xdx, TNameUsageMap orgNode)
		{
			for (int i = 0; i < Members.Count; i++)
			{
				T t = Members[i];
				if (t != null)
				{
					t.PutIfAbsent(byaGames, xdx, orgNode);
				}
			}
		}
	}
	#endregion

	#region KeyValue
	/// <summary>
	/// One stored element: its attribute array, filled by GetMemberType, plus a list of child
	/// elements of type T that are written and copied with it.
	/// </summary>
	internal abstract class KVPair<T> where T:NullIdChecker
	{
		/// <summary>
		/// Stays null until GetMemberType runs; GetDriveRoots writes nothing while it is null.
		/// </summary>
		private TXlsxAttribute[] members;
		/// <summary>
		/// Child elements in reading order, which is also the order GetDriveRoots writes them in.
		/// </summary>
		protected List<T> builder;

		internal abstract long Id{ get;}

		internal abstract KVPair<T> GetMetaInfo();

		protected KVPair()
		{
			builder = new List<T>();
		}

		/// <summary>
		/// Captures the reader's current attributes, leaving out id, invalid, refreshOnLoad and
		/// upgradeOnRefresh, so only values not regenerated on writing are kept.
		/// </summary>
		protected void GetMemberType(TOpenXmlReader match, bool strict)
		{
			List<TXlsxAttribute> result = new List<TXlsxAttribute> ();
			// With strict set, the stored list begins with invalid="true", so every element read
			// this way is written back carrying that flag.
			if (strict)
			{
				result.Add(new TXlsxAttribute("", "invalid", "true", ""));
			}

			foreach (TXlsxAttribute attr in match.GetResults())
			{
				if (attr.Child1 == "id" || attr.Child1 == "invalid" || attr.Child1 == "refreshOnLoad" || attr.Child1 == "upgradeOnRefresh")
				{
					continue;
				}
				result.Add(attr);
			}
			this.members = result.ToArray();
		}

		/// <summary>
		/// Writes the element named install from stored state; the needsUpgrade flag alone decides
		/// whether refreshOnLoad and upgradeOnRefresh are written, since both were dropped on
		/// reading.
		/// </summary>
		internal void GetDriveRoots(TOpenXmlWriter i, string install, bool needsUpgrade)
		{
			if (members == null)
			{
				return;
			}
			i.UnboundType(install, true);
			foreach (TXlsxAttribute a in members)
			{
				// Namespace declarations are skipped here because the writer emits its own.
				if (a.LineFeed == "http://www.w3.org/2000/xmlns/")
				{
					continue;
				}
				// The stored cacheId value is ignored and Id is written in its place, so a copy
				// with a changed cacheId writes its own number.
				if (a.Child1 == "cacheId")
				{
					i.CreateForm("cacheId", Id);
					continue;
				}
				i.ODataStyleUrl(a.NetModule, a.LineFeed, a.Child1, a.Declined);
			}

			// Both flags are written as true together, never one without the other.
			if (needsUpgrade)
			{
				i.ClassStart("refreshOnLoad", true);
				i.ClassStart("upgradeOnRefresh", true);
			}

			// Children are written after all attributes, in list order.
			foreach (T t in builder)
			{
				t.TestVarType(i);
			}

			i.GetLocals();
		}

		internal void Replace5(TXlsCellRange order, int builderInstance, int nextInsequence, TCopyContext o)
		{
			for (int i = 0; i < builder.Count; i++)
			{
				T t = builder[i];
				if (t != null)
				{
					t.StartService(order, builderInstance, nextInsequence, o);
				}
			}
		}
		internal void CloseDocument(TXlsCellRange config, int stubsrc, int provider, TCopyContext stepSubst)
		{
			for (int i = 0; i < builder.Count; i++)
			{
				T t = builder[i];
				if (t != null)
				{
					t.CombineFilters(config, stubsrc, provider, stepSubst);
				}
			}
		}

        internal void ReadCurrent(string isList, string catTest)
        {
            for (int i = 0; i < builder.Count; i++)
            {
                T t = builder[i];
                if (t != null)
                {
                    t.CloseTarget(isList, catTest);
                }
            }
        }
        internal void PutIfAbsent(int byaGames, int xdx, TNameUsageMap orgNode)
		{
			for (int i = 0; i < builder.Count; i++)
			{
				T t = builder[i];
				if (t != null)
				{
					t.CleanUpName(byaGames, xdx, orgNode);
				}
			}
		}
		/// <summary>
		/// GetMetaInfo supplies an empty instance of the derived type, which is then filled with
		/// copies of the children and a new attribute array holding the same TXlsxAttribute
		/// elements.
		/// </summary>
		internal virtual KVPair<T> AssertInBounds(TCopyContext oauth)
		{
			KVPair<T> result = GetMetaInfo();
			for (int i = 0; i < builder.Count; i++)
			{
				T t = builder[i];
				if (t != null)
				{
					// Children are copied through CopyOrNull with the same workflow object, so
					// the copy does not share child instances with this object.
					result.builder.Add((T)(TBaseRecord.CopyOrNull(t, oauth)));
				}
			}

			// A null attribute array stays null in the copy, so the copy also writes nothing.
			if (members != null)
			{
				result.members = new TXlsxAttribute[members.Length];
				for (int i = 0; i < members.Length; i++)
				{
					result.members[i] = members[i];
				}
			}
			return result;
		}
	}
	#endregion

	#region NullIdChecker
	/// <summary>
	/// Base for child elements: it keeps the element as read and writes it back through
	/// SaveSettings, and its four range, copy and name hooks do nothing unless a subclass overrides
	/// them.
	/// </summary>
	internal class NullIdChecker : TKeptXmlElement
	{
		internal NullIdChecker(TOpenXmlReader c) : base (c)
		{

		}

		internal virtual void TestVarType(TOpenXmlWriter i)
		{
			SaveSettings(i);
		}

		internal virtual void StartService(TXlsCellRange order, int builderInstance, int nextInsequence, TCopyContext o)
		{

		}
		internal virtual void CombineFilters(TXlsCellRange config, int stubsrc, int provider, TCopyContext stepSubst)
		{

		}
		internal virtual void CloseTarget(string isList, string catTest)
		{

		}
		internal virtual void CleanUpName(int byaGames, int xdx, TNameUsageMap orgNode)
		{

		}
	}

	#endregion

	/// <summary>
	/// Pivot caches of a workbook in reading order, together with a lookup from cacheId to cache.
	/// </summary>
	internal class ObjectPool : BundlesHelper<FixtureData, ReduceProduct>
	{
		/// <summary>
		/// Maps cacheId to cache; a later cache with the same id replaces the earlier one here, but
		/// both stay in Members.
		/// </summary>
		private readonly Dictionary<long, ReduceProduct> caches;

		internal ObjectPool() : base()
		{
			caches = new Dictionary<long, ReduceProduct>();
		}

		/// <summary>
		/// connections picks the workbook list the cache came from: true marks it refreshOnLoad,
		/// false marks it upgradeOnRefresh.
		/// </summary>
		internal void TestObjectId(TOpenXmlReader m, bool connections)
		{
			ReduceProduct p = ReduceProduct.MaybeInit(m);
			if (connections)
			{
				p.refreshOnLoad = true;
			}
			else
			{
				p.upgradeOnRefresh = true;
			}

			this.Members.Add(p);
			// Indexer assignment, so a repeated id overwrites the entry instead of throwing.
			caches[p.Id] = p;
		}

		/// <summary>
		/// Keeps only caches marked includeSharePath or refreshOnLoad, and clears includeSharePath
		/// on each one it keeps, so a second call drops caches kept only by that mark.
		/// </summary>
		internal void MoveCaretRight()
		{
			//Iterate backwards to avoid dealing with skipping items.
			for (int i = Members.Count - 1; i >= 0; i--)
			{
				// Example: a cache with includeSharePath false and refreshOnLoad false is removed,
				// while one with only includeSharePath set survives this call with the mark
				// cleared.
				if (Members[i].includeSharePath || Members[i].refreshOnLoad)
				{
					Members[i].includeSharePath = false;
					continue;
				}
				Members.RemoveAt(i);
			}
		}

		/// <summary>
		/// After the base copy, the caches appended to the target are also registered in the
		/// target's id lookup.
		/// </summary>
		internal override void FindOrder(BundlesHelper<FixtureData, ReduceProduct> protoFields, TCopyContext oauth)
		{
			// Recorded before copying so only the entries added by this call are indexed; with 2
			// existing entries and 3 copied, indexes 2 to 4 are registered.
			int start = protoFields.Members.Count;
			base.FindOrder(protoFields, oauth);
			ObjectPool target = protoFields as ObjectPool;
			if (target == null)
			{
				return;
			}
			for (int i = start; i < target.Members.Count; i++)
			{
				target.caches[target.Members[i].Id] = target.Members[i];
			}
		}

		/// <summary>
		/// Returns null when no cache with that id was read or copied in.
		/// </summary>
		internal ReduceProduct RegisterTypes(long id)
		{
			ReduceProduct p;
			if (!caches.TryGetValue(id, out p))
			{
				return null;
			}
			return p;
		}

		internal int Count1
		{
			get { return Members.Count; }
		}

		/// <summary>The number of caches, as the xlsx writer counts the pivotCaches it writes.</summary>
		internal int p8aafbf061e74476db1e59441889b325b
		{
			get { return Members.Count; }
		}

		/// <summary>The caches in the order they were read, as the xlsx writer walks them by index.</summary>
		internal ReduceProduct[] RtlMarkup
		{
			get { return Members.ToArray(); }
		}

	}

	/// <summary>
	/// One pivot cache: cacheId, the part name it is written under, and the marks that decide which
	/// workbook lists it appears in.
	/// </summary>
	internal sealed class ReduceProduct : KVPair<FixtureData>
	{
		internal string cacheName;
		private long cacheId;
		public bool includeSharePath;
		public bool refreshOnLoad;
		public bool upgradeOnRefresh;

		internal override KVPair<FixtureData> GetMetaInfo()
		{
			return new ReduceProduct();
		}

		/// <summary>
		/// cacheId defaults to -1 when the attribute is absent, and the definition is read through
		/// the element's id attribute before the reader's selection is cleared.
		/// </summary>
		internal static ReduceProduct MaybeInit(TOpenXmlReader p)
		{
			ReduceProduct result =new ReduceProduct(){cacheId = p.FindFiles("cacheId", -1)};
			result.CustomMarshal1(p, p.GetNextElement("id"));
			p.ClearSelection();
			return result;
		}

		internal override long Id
		{
			get { return cacheId; }
		}

		#region Members under the names the xlsx writer uses
		/// <summary>The cacheId (<see cref="Id"/>) written in the pivotCache element of the workbook.</summary>
		internal long u9bb82105f0894ff6a6188f5c96fb3a58 => Id;

		/// <summary>The name of the pivotCacheDefinition part the cache is written to (<see cref="cacheName"/>), set when the
		/// workbook lists it and read when the part and the pivot tables that use it are written.</summary>
		internal string b67919495d3934236a83b8c84eab016c1 { get { return cacheName; } set { cacheName = value; } }

		/// <summary>The part name (<see cref="cacheName"/>), under the name the content types writer reads it by.</summary>
		internal string HdrId => cacheName;

		/// <summary>True when the cache was listed in the timelineCachePivotCaches of the workbook (<see cref="refreshOnLoad"/>).</summary>
		internal bool nb257cf95cd994238bbb703f8f8b6e73d => refreshOnLoad;

		/// <summary>True when the cache was listed in the pivotCaches of the workbook (<see cref="upgradeOnRefresh"/>).</summary>
		internal bool wb355a0beafde4dacb69714dc3728951b => upgradeOnRefresh;

		/// <summary>True for a cache of the timelineCachePivotCaches (<see cref="refreshOnLoad"/>): the content types
		/// writer lists these after the ordinary caches and those of the extensions, the order the workbook lists them in.</summary>
		internal bool ContainsItems => refreshOnLoad;
		#endregion

		/// <summary>
		/// Walks the elements reached through contentclicked and parses only pivotCacheDefinition;
		/// every other element is passed to XmlAndJson.
		/// </summary>
		internal void CustomMarshal1(TOpenXmlReader m, string contentclicked)
		{
			m.OneWayBind(contentclicked, m.QueryClause.TestModelJson, false);

			while (m.CreateFrom())
			{
				if (m.OpenIdSelector() == "pivotCacheDefinition")
				{
					this.MDCTest2(m);
				}
				else
				{
					m.XmlAndJson();
				}
			}

			m.DoAsPostAsync();
		}

		/// <summary>
		/// The reader's current element here is pivotCacheDefinition, and its attributes are stored
		/// with the invalid flag prepended.
		/// </summary>
		private void MDCTest2(TOpenXmlReader n)
		{
			GetMemberType(n, true);

			// An element with no content has no children to read, so the reader is just advanced
			// past it.
			if (n.SkipRoot1k)
			{
				n.CreateFrom();
				return;
			}

			// The token is taken before moving to the first child so UpdateTab can recognise the
			// matching end.
			string resp = n.PopToken();
			if (!n.CreateFrom())
			{
				return;
			}

			while (!n.UpdateTab(resp)) //out to pivotCacheDefinition
			{
				switch (n.OpenIdSelector())
				{
					case "cacheSource":
						GetAuthToken(n);
						continue;
					case "cacheFields":
					case "cacheHierarchies":
					case "kpis":
					case "maps":
					case "tupleCache":
					case "dimensions":
					case "calculatedItems":
					case "calculatedMembers":
					case "measureGroups":
					case "extLst":
					// The listed cases share the default branch, so every child other than
					// cacheSource is kept as read, in order, as FixtureData.
					default:
						builder.Add(new FixtureData(n));
						continue;
				}
			}
		}

		/// <summary>
		/// A cacheSource of type external is kept whole as read; any other type is parsed into a
		/// TPivotCacheSource so its consolidation and worksheet source can be handled.
		/// </summary>
		private void GetAuthToken(TOpenXmlReader u)
		{
			string loadInfo = u.GetAttribute("type");
			if (loadInfo == "external")
			{
				builder.Add(new FixtureData(u));
				return;
			}

			// An empty non-external cacheSource is skipped, so no source child is added for it.
			if (u.SkipRoot1k)
			{
				u.CreateFrom();
				return;
			}

			string trailingComment = u.PopToken();
			// connectionId is -1 when the attribute is absent.
			long connectionId = u.FindFiles("connectionId", -1);
			if (!u.CreateFrom())
			{
				return;
			}

			// Added before its children are read, so the source keeps its place ahead of any later
			// pivotCacheDefinition children.
			TPivotCacheSource cacheSource = new TPivotCacheSource(loadInfo, connectionId);
			this.builder.Add(cacheSource);

			while (!u.UpdateTab(trailingComment)) //out to cacheSource
			{
				switch (u.OpenIdSelector())
				{
					case "consolidation":
						SubClassesAre(u, cacheSource);
						continue;
					case "worksheetSource":
						EnqueueEvents(u, cacheSource);
						continue;
					case "extLst":
					default:
						// Children other than consolidation and worksheetSource are kept as read
						// in the source's own list.
						TKeptXmlElementList.ForProperty(ref cacheSource.__nScreenMatch, new TKeptXmlElement(u));
						continue;
				}
			}
		}

		private void SubClassesAre(TOpenXmlReader k, TPivotCacheSource c)
		{
			c._metaRequestClass = new RequestTrace();
			c._metaRequestClass.CleanUp(k);
		}

		private void EnqueueEvents(TOpenXmlReader o, TPivotCacheSource captureAdal)
		{
			captureAdal._config = new TPivotWorksheetSource();
			captureAdal._config.AddSource(o);
		}

		internal override KVPair<FixtureData> AssertInBounds(TCopyContext oauth)
		{
			ReduceProduct result = (ReduceProduct)base.AssertInBounds(oauth);
			// includeSharePath, cacheId, refreshOnLoad and upgradeOnRefresh are copied separately
			// because the base copy carries only attributes and children.
			result.includeSharePath = includeSharePath;
			result.cacheId = cacheId;
			result.refreshOnLoad = refreshOnLoad;
			result.upgradeOnRefresh = upgradeOnRefresh;
			return result;
		}
	}

    /// <summary>
    /// Child element kept exactly as read and written back through the NullIdChecker behaviour,
    /// with no parsing of its own.
    /// </summary>
    internal class FixtureData : NullIdChecker
    {
		internal FixtureData(TOpenXmlReader t) : base (t)
		{

		}
	}
}
