/*
 * GeneralAdorner is the base for objects that keep an element's attributes plus a list of
 * FindAllByTask children, the base for those children. CompleteItem captures attributes when
 * reading, and GetEnumNameMap writes them back along with the children. The other methods forward
 * their arguments to each non-null child's virtual hook, which does nothing unless overridden.
 * InsertMany clones through the SumOfQueries factory.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	#region XlsxMetadataObjectCore
	internal abstract class GeneralAdorner<T> where T: FindAllByTask
	{
		/// <summary>
		/// Null until CompleteItem runs; GetEnumNameMap writes nothing while it is null.
		/// </summary>
		private TXlsxAttribute[] RequestRefuse;
		protected System.Collections.Generic.List<T> ReqParms;

		internal abstract long TheGuid1 { get; }

		internal abstract GeneralAdorner<T> SumOfQueries();


		protected GeneralAdorner()
		{
			ReqParms = new List<T>();
		}

		protected void CompleteItem(NodeData CultureName, bool DataPath)
		{
			List<TXlsxAttribute> at = new List<TXlsxAttribute>();

			if (DataPath)
				at.Add(new TXlsxAttribute("", "invalid", "true", ""));

			foreach (TXlsxAttribute o in CultureName.SameSign())
			{
				// Drops id, invalid, refreshOnLoad and upgradeOnRefresh. When writing, invalid
				// returns only through DataPath, and the last two only when ErrorImagePath is set.
				if (o.Rotate180 != "id" && o.Rotate180 != "invalid" && o.Rotate180 != "refreshOnLoad" && o.Rotate180 != "upgradeOnRefresh")
					at.Add(o);
			}

			RequestRefuse = at.ToArray();
			
		}

		internal void GetEnumNameMap(MethodInput SpaceAsPlus, string DoubleProperty, bool ErrorImagePath)
		
		{
			if (RequestRefuse == null) return;

			SpaceAsPlus.CloseAsync(DoubleProperty, true);
			foreach (TXlsxAttribute o in RequestRefuse)
			{
				// Attributes in the xmlns namespace are skipped, and cacheId is written from
				// TheGuid1 rather than from the stored value.
				if (o.ReturnVariable == "http://www.w3.org/2000/xmlns/") continue;
				if (o.Rotate180 == "cacheId")
					SpaceAsPlus.AddSourceFile("cacheId",TheGuid1);
				else
					SpaceAsPlus.InitObj2(o.GetPointer, o.ReturnVariable, o.Rotate180, o.CtorCache);
			}

			if (ErrorImagePath)
			{
				SpaceAsPlus.ScanAssemblyOf("refreshOnLoad", true);
				SpaceAsPlus.ScanAssemblyOf("upgradeOnRefresh", true);
			}

			foreach (T am in ReqParms)
			{
				am.WriteMetadata(SpaceAsPlus);
			}

			SpaceAsPlus.PrepareCommand();
		}
		internal void MapWithRemap2(FlexCel.Core.TXlsCellRange DeletedCount, int ExceptionCode, int Jobgroup, MvxImageCache XrdsUrl)
		
		{
			for (int i = 0; i < ReqParms.Count; i++)
			{
				T am = ReqParms[i];
				if (am == null) continue;

				am.WriteTables(DeletedCount, ExceptionCode, Jobgroup, XrdsUrl);
			}
		}

		internal void AddParent(FlexCel.Core.TXlsCellRange IDoWork, int IsAttribute, int SpaPackage2, MvxImageCache WhitelistHosts)
		
		{
			for (int i = 0; i < ReqParms.Count; i++)
			{
				T am = ReqParms[i];
				if (am == null) continue;

				am.NotifyClosed(IDoWork, IsAttribute, SpaPackage2, WhitelistHosts);
			}
		}

		internal void VisitMember(string TheString1, string RenewalDate)
		{
			for (int i = 0; i < ReqParms.Count; i++)
			{
				T am = ReqParms[i];
				if (am == null) continue;

				am.ArrangeCore(TheString1, RenewalDate);
			}
		}

		internal void CreateIterator(int ClosingBracket, int MaxBatchSize, GcStats EnumBraceStyle)
		
		{
			for (int i = 0; i < ReqParms.Count; i++)
			{
				T am = ReqParms[i];
				if (am == null) continue;

				am.RemoveDotSlash(ClosingBracket, MaxBatchSize, EnumBraceStyle);
			}

		}

		internal virtual GeneralAdorner<T> InsertMany(MvxImageCache JobInstance)
		{
			GeneralAdorner<T> result = SumOfQueries();
			for (int i = 0; i < ReqParms.Count; i++)
			{
				T am = ReqParms[i];
				if (am == null) continue;

				// Children are copied through Shortie.GetOperator; null children are dropped
				// rather than kept as nulls.
				result.ReqParms.Add((T)(object)Shortie.GetOperator(am, JobInstance));
			}


			if (RequestRefuse != null)
			{
				// Copied into a new array with the same elements, so replacing an entry in one
				// array leaves the other unchanged.
				result.RequestRefuse = new TXlsxAttribute[RequestRefuse.Length];
				for (int i = 0; i < RequestRefuse.Length; i++)
					result.RequestRefuse[i] = RequestRefuse[i];

			}
			return result;
		}
	}

	internal class FindAllByTask: Customer
	{
		internal FindAllByTask(NodeData ConceptId)
			: base (ConceptId)
		{
		}

		internal virtual void WriteMetadata(MethodInput ChunkNumber)
		{
			// The default writing goes through AddScriptlet; subclasses override it to change
			// this.
			AddScriptlet(ChunkNumber);
		}
		internal virtual void WriteTables(FlexCel.Core.TXlsCellRange TestLogger, int AnotherValue, int DequeueCount, MvxImageCache ADateTime)
		{}
		internal virtual void NotifyClosed(FlexCel.Core.TXlsCellRange VisualElement, int SkipDbVerify, int AdminDistrict, MvxImageCache TextSnapshot)
		{}
		internal virtual void ArrangeCore(string IsLinkMetaData, string IgnoreFailures)
		{}

		internal virtual void RemoveDotSlash(int NickNames, int ExcludePaths, GcStats Localities)
		{}
	}
	#endregion

}
