/*
 * Wraps a list of LeafLong items and tracks two flags: DbPathJson is set by sorting with LoopSym
 * and cleared by ReturnWorkItem, while every add, insert, replace, sort or index removal sets
 * ExpiryDate. Describe and BuildAndQuery pass the same arguments to each item in index order.
 */
namespace FlexCel.XlsAdapter
{
	using System;
	using System.Collections.Generic;
	internal class MvxApplicable<T> where T : LeafLong
	{
		 protected  List<T> TypeRole;
		 protected  IComparer<T> LoopSym;
		 protected  bool DbPathJson;
		 protected  bool ExpiryDate;

		 internal MvxApplicable()
		 {
			 DbPathJson = false;
			 TypeRole = new List<T>();
		 }

		 internal void ReturnWorkItem(T TileWidth)
		 {
			 TypeRole.Add(TileWidth);
			 // An append can break the sort order, so the sorted flag is dropped.
			 DbPathJson = false;
			 ExpiryDate = true;
		 }

		 internal void MapAliases(int TargetType, T TopExpression)
		 {
			 TypeRole.Insert(TargetType, TopExpression);
			 ExpiryDate = true;
		 }

		 protected void ChangeLinePart(T Fingerprint, int ActiveText)
		 {
			 TypeRole[ActiveText] = Fingerprint;
			 ExpiryDate = true;
		 }

		 /// <summary>
		 /// Setting goes through ChangeLinePart, so a replacement also marks the list changed.
		 /// </summary>
		 internal T this[int ModifierType]
		 {
			 get { return TypeRole[ModifierType]; }
			 set
			 {
				 ChangeLinePart(value, ModifierType);
			 }
		 }

		 internal int LastCallToGo
		 {
			 get { return TypeRole.Count; }
		 }

		 internal void Describe(FlexCel.Core.TXlsCellRange MapValue, int Transient, int MaxRedirects, DomainBase OpenFileImpl, bool FSyncTrue)
		 {
			 for (int i = 0; i < LastCallToGo; i++)
			 {
				 T Item = this[i];
				 Item.ResolveSubs(MapValue, Transient, MaxRedirects, OpenFileImpl, FSyncTrue);
			 }
		 }

		 internal void BuildAndQuery(FlexCel.Core.TXlsCellRange OffsetWidth, int DateTimeN, int RememberMe, DomainBase StatusLine)
		 {
			 for (int i = 0; i < LastCallToGo; i++)
			 {
				 T Item = this[i];
				 Item.BuildAttribute(OffsetWidth, DateTimeN, RememberMe, StatusLine);
			 }
		 }


		 internal void InsertReadable()
		 {
			 // A null LoopSym makes List.Sort use the default comparer for T.
			 TypeRole.Sort(LoopSym);
			 DbPathJson = true;
			 ExpiryDate = true;
		 }

		 internal void TestOrNull(int OtherMethods)
		 {
			 TypeRole.RemoveAt(OtherMethods);
			 ExpiryDate = true;
		 }

		 internal void TestComplement(T LastMessage)
		 {
			 // Like the other changes, sets the changed flag.
			 if (TypeRole.Remove(LastMessage)) ExpiryDate = true;
		 }
	}
}
