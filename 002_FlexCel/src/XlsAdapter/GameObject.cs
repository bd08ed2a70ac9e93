/*
 * Reads one cached object from NodeData and keeps what it found. TheGuid1 comes from the "cacheId"
 * attribute, or -1 if it is absent. The "pivotCacheDefinition" element's attributes go to
 * CompleteItem, and its children become ReqParms entries. AsBytes drives the read through
 * MakeActivity, OutputXml and AlertAll, and InsertMany clones the result.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region ArgumentMetadata
	internal sealed  class GameObject: GeneralAdorner<TwilioCallList>
	{
		internal string REFVALUE;
		private long ImportCss;

		/// <summary>
		/// ColorFunction sets ClassSym or TypeArgument when loading, and tests PreviousCount and
		/// TypeArgument when pruning.
		/// </summary>
		public bool PreviousCount;
		public bool ClassSym;
		public bool TypeArgument;

		internal override GeneralAdorner<TwilioCallList> SumOfQueries()
		{
			return new GameObject();
		}

		internal static GameObject AsBytes(NodeData PurgingStorage)
		
		{
			GameObject me  = new GameObject
							{
								ImportCss = PurgingStorage.CanConvertFrom("cacheId", -1)
							};

			// The "id" value read here goes to LogEventTypes, and WriteLeb128 runs only after
			// MakeActivity returns.
			me.MakeActivity(PurgingStorage, PurgingStorage.CheckNext("id"));
			PurgingStorage.WriteLeb128();
			return me;
		}

		internal override long TheGuid1
		{
			get { return ImportCss; }
		}

		internal void MakeActivity(NodeData OmitRootObject, string TheInt2)
		{
			OmitRootObject.LogEventTypes(TheInt2, OmitRootObject.PreActions.TypeMode, false);

			// Only children named "pivotCacheDefinition" are parsed; every other child goes to
			// AppendCSS.
			while (OmitRootObject.AddKeyword())
			{
				if (OmitRootObject.CreateLookupY() == "pivotCacheDefinition")
					OutputXml(OmitRootObject);
				else
					OmitRootObject.AppendCSS();
			}

			OmitRootObject.PrepareRequest();
		}


		private void OutputXml(NodeData LocalVarToken)
		{
			// Attributes are captured first, with an extra invalid="true" attribute placed in
			// front.
			CompleteItem(LocalVarToken, true);

			// If ShowSpinner is set, no child is read: the reader advances once and no ReqParms
			// entry is made.
			if (LocalVarToken.ShowSpinner)
			{
				LocalVarToken.AddKeyword();
				return;
			}

			string RecordDepth = LocalVarToken.CtorBadXri();

			if (!LocalVarToken.AddKeyword()) return;

			// Reads children until AddMembers reports the depth saved above. Only "cacheSource"
			// gets its own parsing; every other name, listed or not, is kept whole as a
			// TwilioCallList.
			while (!LocalVarToken.AddMembers(RecordDepth))
			{
				switch (LocalVarToken.CreateLookupY())
				{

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
					default:
						ReqParms.Add(new TwilioCallList(LocalVarToken));
						break;

					case "cacheSource":
						AlertAll(LocalVarToken);
						break;

				}
			}
		}


		private void AlertAll(NodeData CardText)
		{

			string AnyType = CardText.GetAttribute("type");

			// An external source is kept whole, and none of its children are parsed.
			if (AnyType == "external")
			{
				ReqParms.Add(new TwilioCallList(CardText));
				return;
			}


			if (CardText.ShowSpinner)
			{
				CardText.AddKeyword();
				return;
			}

			string MasterRecord = CardText.CtorBadXri();
			long ConnectionId = CardText.CanConvertFrom("connectionId", -1);

			// If the reader cannot advance, no KeyMapping is added at all.
			if (!CardText.AddKeyword()) return;

			KeyMapping SourceMain = new KeyMapping(AnyType, ConnectionId);
			ReqParms.Add(SourceMain);

			while (!CardText.AddMembers(MasterRecord))
			{
				switch (CardText.CreateLookupY())
				{
					case "consolidation":
						TestBitmap(CardText, SourceMain);
						break;

					case "worksheetSource":
						HexDigit(CardText, SourceMain);
						break;

					case "extLst":
					default:
						// Unrecognised children, including extLst, are appended to Aspect34 as
						// generic Customer nodes.
						ThreadScope.CtorNullType(ref SourceMain.Aspect34, new Customer(CardText));
						break;

				}
			}

		}

		private void TestBitmap(NodeData RenderResult, KeyMapping ExampleText)
		{
			ExampleText.BuiltInNumber = new DoNext();
			ExampleText.BuiltInNumber.StringAndNull(RenderResult);
		}

		private void HexDigit(NodeData GuidId, KeyMapping Encyclopedia)
		{
			Encyclopedia.StartXPos = new FlushFn();
			Encyclopedia.StartXPos.DivideTest(GuidId);
		}

		internal override GeneralAdorner<TwilioCallList> InsertMany(MvxImageCache HomePath)
		
		{
			// The base copy brings the children and attributes. PreviousCount is carried over,
			// while ClassSym and TypeArgument stay false in the copy.
			GameObject cs = (GameObject)base.InsertMany(HomePath);
			cs.PreviousCount = PreviousCount;
			return cs;
		}
	}
	#endregion
}
