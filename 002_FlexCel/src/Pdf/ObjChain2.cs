/*
 * Collects the resources a page or form uses and writes them out as one resources entry. Fonts are
 * stored by name. Each other kind of resource goes into its own list, kept sorted and free of
 * duplicates. JValueAddition then hands each collection to DockPosition between
 * MemberAccess.EnsurePositive and StartComment.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ObjChain2
	{
		private MvxBinding Images = new MvxBinding();
		private List<StringUtils> Converters = new List<StringUtils>();
		private List<MongoDefaults> SpaPath = new List<MongoDefaults>();
		private List<Midpoint> FontDataPttypes = new List<Midpoint>();
		private List<NoopLogger> BuiltNamespace = new List<NoopLogger>();
		private List<WindowCommands> SqlDb = new List<WindowCommands>();
		private List<ClaimsRequest> Attributes = new List<ClaimsRequest>();

		public void AddMembers(string nm, MySubSource fn)
		{
			Images[nm] = fn;
		}

		internal void BindConvert(StringUtils cv)
		{
			// A null comparer means the element type's default comparison is used. A negative
			// result is the complement of the insertion point, so ~ix keeps the list in ascending
			// order. An item that compares equal to an existing one is not added.
			int ix = Converters.BinarySearch(0, Converters.Count, cv, null);
			if (ix < 0) Converters.Insert(~ix, cv);
		}

		internal void GuessAstType(MongoDefaults d)
		{
			int ix = SpaPath.BinarySearch(0, SpaPath.Count, d, null);
			if (ix < 0) SpaPath.Insert(~ix, d);
		}

		internal void AddAssets(Midpoint e)
		{
			int ix = FontDataPttypes.BinarySearch(0, FontDataPttypes.Count, e, null);
			if (ix < 0) FontDataPttypes.Insert(~ix, e);
		}

		internal void ImportMethod(NoopLogger d)
		{
			int ix = BuiltNamespace.BinarySearch(0, BuiltNamespace.Count, d, null);
			if (ix < 0) BuiltNamespace.Insert(~ix, d);
		}

		internal void GetArgArray(ClaimsRequest ed)
		{
			int ix = Attributes.BinarySearch(0, Attributes.Count, ed, null);
			if (ix < 0) Attributes.Insert(~ix, ed);
		}

		internal void GetSubSystem(WindowCommands ex)
		{
			int ix = SqlDb.BinarySearch(0, SqlDb.Count, ex, 
				null);
			if (ix < 0) SqlDb.Insert(~ix, ex);
		}

		/// <summary>
		/// xObjectNum is passed by reference so GlobalSelector can advance the caller's numbering
		/// while it writes these three lists.
		/// </summary>
		internal void JValueAddition(FloatParser s, ReadingMode ap, ref int xObjectNum)
		{
			LineCurveTool.RemoveChild(s, Output1.FullUrl(TPdfToken.ResourcesName));
			MemberAccess.EnsurePositive(s);
			DockPosition.GetIDList(s, ap, Images);
			DockPosition.OneToMany(s, ap, Converters);
			DockPosition.GlobalSelector(s, ap, SpaPath, FontDataPttypes, BuiltNamespace, ref xObjectNum);
			DockPosition.InitSocket(s, ap, Attributes);
			MemberAccess.StartComment(s);
		}

	}

}
