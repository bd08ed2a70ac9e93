/*
 * Holds a three-level table of CFlagSym values and an array of DbUtil records. The setup methods
 * build them in order: Switches, ServerStatus, GetParser, DefineEvent and LayerPush. CreationImpl
 * maps two RestClient values through WriteShort and RightParen and uses the results, together with
 * the current Property, to pick a table entry. It then applies that entry against the DbUtil
 * record's own CFlagSym. Each index is range-checked, and a failed check returns false.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region Class FindsEntity
	internal class FindsEntity : AttributedNode
	{
		public AssignableExpr RightParen;
		public AssignableExpr WriteShort;
		DbUtil[] Messaging;
		/// <summary>
		/// Indexed as [WriteShort result][Property.RequestFormat][DbUtil.Padlock]. ServerStatus and
		/// GetParser must create the inner arrays before DefineEvent fills them.
		/// </summary>
		CFlagSym[][][] InvalidMillis;
		internal void Switches(int Lightness) { InvalidMillis = new CFlagSym[Lightness][][]; }
		internal void ServerStatus(int AddedItems, int Schemas) { InvalidMillis[AddedItems] = new CFlagSym[Schemas][]; }
		internal void GetParser(int ClientApp, int GuidProperty, int XamlSource) { InvalidMillis[ClientApp][GuidProperty] = new CFlagSym[XamlSource]; }
		internal void DefineEvent(int ErrorSubcode, int CurrentSchemas, int HttpEndPoint, CFlagSym ValueIndexes) { InvalidMillis[ErrorSubcode][CurrentSchemas][HttpEndPoint] = ValueIndexes; }
		internal void LayerPush(DbUtil[] EmittedEvents) { Messaging = EmittedEvents; }
		#region Overrides
		public override bool CreationImpl(RestClient EventDate, BadJob1 Signum, Int32 Extensions, Int32[] DefaultPoint, Int32 KeepDragging, SparkleGit SortBy, UInt16 Errors)
		{
			//call all of the case statements, on the variable, and on the plus info index.
			int pos;
			// When AddAlias fails, this node does not match. On success, the value at pos selects
			// the first table level.
			if (!EventDate.AddAlias(SortBy, 8, out pos)) return false;

			int addinIndex = WriteShort.TestFreeze(EventDate.OddPow(pos));
			if (addinIndex < 0 || addinIndex >= InvalidMillis.Length) return false;

			int appIndex = RightParen.TestFreeze(EventDate.OddPow(0));
			if (appIndex < 0 || appIndex >= Messaging.Length) return false;

			UInt16 addInId = Messaging[appIndex].Padlock;
			Property pt = EventDate.IsAccessible(0);
			if (pt.RequestFormat < 0 || pt.RequestFormat >= InvalidMillis[addinIndex].Length) return false;

			if (addInId >= InvalidMillis[addinIndex][pt.RequestFormat].Length) return false;
			CFlagSym rowVersion = InvalidMillis[addinIndex][pt.RequestFormat][(int)addInId];
			CFlagSym spVersion = Messaging[appIndex].Allocation;

			rowVersion.HasBookmark(spVersion, EventDate, PersistentList.AddUnwrapper(EventDate.OddPow(pos), DefaultPoint), KeepDragging, pos);

			return true;

		}
		#endregion
	}
	#endregion
}
