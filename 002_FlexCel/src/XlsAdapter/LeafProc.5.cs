using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Xml;
using System.Xml.Schema;
using System.Globalization;



#if(FRAMEWORK30 && !COMPACTFRAMEWORK)
using System.Linq;
#endif





namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Xml reader with a writer for unknown items
	/// Needs to keep track of namespaces.
	/// </summary>
	internal partial class LeafProc : StoreResponse
	{


		  

		#region Publics




		#endregion

		#region Privates

		private static bool WriteTables(string NewStartTime)
		{
			return NewStartTime == "t" || NewStartTime == "T" || NewStartTime == "true" || NewStartTime == "True";

		}

        private static bool CtorNullSigner(string FormValues, bool SpaRoom3)
        {
            if (FormValues == null) return SpaRoom3;
            return WriteTables(FormValues);
        }

		private TObjectProperties Substitute14()
		{
			return new TObjectProperties(null, string.Empty, null, new TCropArea(), -1,
				0, 65536, 0,
				true,
				true, 
				false, 
				false, false, false, true, false,
				
                null, //macro
                null, //fmlalink
                null, //tag
				false, //bchecked
				new TObjectTextProperties(),

				false, null, null, false,	//name, lock, format
				true, true, false,
				TTextHorzOverflow.Overflow, TTextVertOverflow.Overflow);

		}
		#endregion


		#region Constructor

		private void CheckTimeout(TObjectType RotationY, TObjectProperties BadExtension, ref Sprite EventLogHTML, QueryScript Bodies)
		{
			if (Intersect.Int32Value) //May be empty. eg. <vml:button v:ext="edit" />
			{ //No children of interest.

				Intersect.UpdateNonce(); //Go to the end of the empty tag.
				return;
			}

			String BoundMembersCount = Intersect.RoundingNeeded();
			
			//Pass the attributes
			if (!Intersect.UpdateNonce()) return;


			TFlxAnchorType AttrIndex = TFlxAnchorType.MoveAndResize;

			String PopObjectCalls = null;

			while (!Intersect.IsWhiteSpace(BoundMembersCount))
			{
				switch (Intersect.DefineType())
				{
					case "urn:schemas-microsoft-com:office:excel:MoveWithCells":
						if (AddExpression()) AttrIndex = TFlxAnchorType.DontMoveAndDontResize;
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:SizeWithCells":
						if (AddExpression())
						{
							if (AttrIndex == TFlxAnchorType.MoveAndResize) AttrIndex = TFlxAnchorType.MoveAndDontResize;
							else AttrIndex = TFlxAnchorType.DontMoveAndDontResize;
						}
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:Anchor":
						PopObjectCalls = Intersect.ReadOpCode();
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:Locked":
						BadExtension.Lock = AddExpression(); //Form control objects cannot be locked.
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:DefaultSize":
						BadExtension.DefaultSize = AddExpression(); 
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:Disabled":
						BadExtension.Disabled = AddExpression(); 
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:PrintObject":
						BadExtension.Print = AddExpression();
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:AutoFill":
						BadExtension.ShadowSize = AddExpression(); 
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:AutoLine":
						BadExtension.AllEndpoints = AddExpression(); 
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:AutoPict":
						BadExtension.Attendees = AddExpression(); 
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:FmlaMacro":
						BadExtension.Macro = Intersect.ReadOpCode();
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:FmlaPict":
						BadExtension.FLinkedFmla = Intersect.ReadOpCode();
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:Camera":
						BadExtension.IsCameraObject = AddExpression(); 
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:TextHAlign":
						BadExtension.FTextProperties.HAlignment = SessionParam();
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:TextVAlign":
						BadExtension.FTextProperties.VAlignment = AfterUninstall();
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:LockText":
						BadExtension.FTextProperties.LockText = AddExpression();
						continue; //no EmitInt


					#region wsSpinButton
					case "urn:schemas-microsoft-com:office:excel:Row":
						EventLogHTML.Albatross = checked(Intersect.InactiveIf() + 1); //FLXCOMPATTO26
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:Column":
						EventLogHTML.GlobalMsgId =  checked(Intersect.InactiveIf() + 1); //FLXCOMPATTO26
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:Checked":
						int rt = Intersect.InactiveIf();
						switch (rt)
						{
							case 1:
								BadExtension.FCheckboxState = TCheckboxState.Checked;
								break;

							case 2:
								BadExtension.FCheckboxState = TCheckboxState.Indeterminate;
								break;
						}

						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:FmlaLink":
					case "urn:schemas-microsoft-com:office:excel:FmlaTxbx":
						BadExtension.FLinkedFmla = Intersect.ReadOpCode();
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:MapOCX":
						GetNamespaces(BadExtension, AddExpression());
						continue; //No EmitInt

					case "urn:schemas-microsoft-com:office:excel:NoThreeD":
					case "urn:schemas-microsoft-com:office:excel:NoThreeD2":
						BadExtension.FIs3D = ! AddExpression();
						continue; //No EmitInt

					case "urn:schemas-microsoft-com:office:excel:FmlaRange":
						if (BadExtension.LoggerFactory == null) BadExtension.LoggerFactory = new TagCache();
						BadExtension.LoggerFactory.DateType = Intersect.ReadOpCode();
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:Val":
						if (BadExtension.IdleWatch == null) BadExtension.IdleWatch = new TSpinProperties();
						BadExtension.IdleWatch.Interface = Intersect.InactiveIf();
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:Min":
						if (BadExtension.IdleWatch == null) BadExtension.IdleWatch = new TSpinProperties();
						BadExtension.IdleWatch.Min = Intersect.InactiveIf();
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:Max":
						if (BadExtension.IdleWatch == null) BadExtension.IdleWatch = new TSpinProperties();
						BadExtension.IdleWatch.Max = Intersect.InactiveIf();
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:Inc":
						if (BadExtension.IdleWatch == null) BadExtension.IdleWatch = new TSpinProperties();
						BadExtension.IdleWatch.Incr = Intersect.InactiveIf();
						continue; //no EmitInt


					case "urn:schemas-microsoft-com:office:excel:Page":
						if (BadExtension.IdleWatch == null) BadExtension.IdleWatch = new TSpinProperties();
						BadExtension.IdleWatch.Page = Intersect.InactiveIf();
						continue; //no EmitInt


					case "urn:schemas-microsoft-com:office:excel:Horiz":
						if (BadExtension.IdleWatch == null) BadExtension.IdleWatch = new TSpinProperties();
						BadExtension.IdleWatch.IsHorizontal = true;
						Intersect.UpdateNonce(); //no value, just empty tag.
						continue;

					#endregion


					#region wsScroll
					case "urn:schemas-microsoft-com:office:excel:DropLines":
						if (BadExtension.LoggerFactory == null) BadExtension.LoggerFactory = new TagCache();
						BadExtension.LoggerFactory.SpaRoom10 = Intersect.InactiveIf();
						continue; //no EmitInt


					case "urn:schemas-microsoft-com:office:excel:Dx":
						if (BadExtension.IdleWatch == null) BadExtension.IdleWatch = new TSpinProperties();
						BadExtension.IdleWatch.Dx = Intersect.InactiveIf();
						continue; //no EmitInt

					#endregion





					#region wsList
					case "urn:schemas-microsoft-com:office:excel:Sel":
						if (BadExtension.LoggerFactory == null) BadExtension.LoggerFactory = new TagCache();
						BadExtension.LoggerFactory.DateTimeN = Intersect.InactiveIf();
						continue; //no EmitInt


					case "urn:schemas-microsoft-com:office:excel:MultiSel":
						if (BadExtension.LoggerFactory == null) BadExtension.LoggerFactory = new TagCache();
						BadExtension.LoggerFactory.EventParsing = InitAttributes(Intersect.ReadOpCode());
						continue; //no EmitInt

					case "urn:schemas-microsoft-com:office:excel:SelType":
						if (BadExtension.LoggerFactory == null) BadExtension.LoggerFactory = new TagCache();
						BadExtension.LoggerFactory.DateTimeField = Route1(Intersect.ReadOpCode());
						continue; //no EmitInt


					#endregion

				}

				//uknown tag
				Intersect.WriteToTargets();				
			}


			if (PopObjectCalls != null)
			{
				string[] Parts = PopObjectCalls.Split(new char[] { ',' });
				if (Parts.Length == 8)
				{
					if (Bodies is TgaHeader)
					{
						const double Resolution = 1;
						//Left, Top, Right, Bottom, DX1, DY1, DX2, DY2
						BadExtension.Anchor = new TClientAnchor
							(true, AttrIndex,
							ValidateCookie(Parts, 2, Resolution), ValidateCookie(Parts, 3, Resolution),
							ValidateCookie(Parts, 0, Resolution), ValidateCookie(Parts, 1, Resolution),
							ValidateCookie(Parts, 6, Resolution), ValidateCookie(Parts, 7, Resolution),
							ValidateCookie(Parts, 4, Resolution), ValidateCookie(Parts, 5, Resolution));
					}
					else
					{

						int ScreenDpi = DefaultExpr.ScreenScaling;

						double Resolution = RotationY == TObjectType.Comment? 1.0: (double)ScreenDpi / 100.0; //comments do not seem to need scaling.

						IRowColSize BogusRowColConnectionString = new FlexCel.Core.StubConnection(DefaultExpr.HeightCorrection, DefaultExpr.WidthCorrection, ScreenDpi, Bodies);

						BadExtension.Anchor = checked(new TClientAnchor(AttrIndex,
							ValidateCookie(Parts, 2, Resolution) + 1, ValidateCookie(Parts, 3, Resolution),
							ValidateCookie(Parts, 0, Resolution) + 1, ValidateCookie(Parts, 1, Resolution),
							ValidateCookie(Parts, 6, Resolution) + 1, ValidateCookie(Parts, 7, Resolution),
							ValidateCookie(Parts, 4, Resolution) + 1, ValidateCookie(Parts, 5, Resolution),
							BogusRowColConnectionString, false));

					}
				}
			}
		}

		internal static bool[] InitAttributes(string PassedModules)
		{
			if (string.IsNullOrEmpty(PassedModules)) return null;

			string[] ModuleDelimiter = PassedModules.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

			if (PassedModules == null || PassedModules.Length == 0) return null;

			List<int> ModuleArray = new List<int>();
			int Max = 0;

            foreach(var ModOpt in ModuleDelimiter)
            {
				int val;
				if (string.IsNullOrEmpty(ModOpt) || !int.TryParse(ModOpt.Trim(), out val)) continue;

				if (val > 0) ModuleArray.Add(val-1);
				if (val > Max) Max = val;
            }

			if (Max == 0) return null;
			bool[] Ret = new bool[Max];

			foreach(int i in ModuleArray)
			{
				Ret[i] = true;
			}
			return Ret;
		}

		private void GetNamespaces(TObjectProperties FullNameCache, bool ImageAlign)
		{
			if (FullNameCache.RightRole == null)
			{
				FullNameCache.RightRole = new TShapeProperties();
				FullNameCache.RightRole.ShapeOptions = new TShapeOptionList();
			}
			//We cannot save OLE objects, so we will not save height. We are using this place to store it just by now.
			FullNameCache.RightRole.Fontsize = ImageAlign;
		}

		private TListBoxSelectionType Route1(string NumericValue)
		{
			switch(NumericValue)
			{
				case "Multi":
					return TListBoxSelectionType.Multi;
				case "Extend":
					return TListBoxSelectionType.Extend;
				default:
					return TListBoxSelectionType.Single;

			}
		}
		private TListBoxSelectionType FloatToInteger(string Translator)
		{
			if (Translator == null) return TListBoxSelectionType.Single;
			switch(Translator)
			{
				case "multi":
					return TListBoxSelectionType.Multi;
				case "extend":
					return TListBoxSelectionType.Extend;
				default:
					return TListBoxSelectionType.Single;

			}
		}

		private TVFlxAlignment AfterUninstall()
		{
			switch(Intersect.ReadOpCode())
			{
				case "Center":
					return TVFlxAlignment.center;
				case "Bottom":
					return TVFlxAlignment.bottom;
				case "Justify":
					return TVFlxAlignment.justify;
				case "Distributed":
					return TVFlxAlignment.distributed;
				default:
					return TVFlxAlignment.top;
			}
		}
		private THFlxAlignment SessionParam()
		{
			switch(Intersect.ReadOpCode())
			{
				case "Center":
					return THFlxAlignment.center;
				case "Right":
					return THFlxAlignment.right;
				case "Justify":
					return THFlxAlignment.justify;
				case "Distributed":
					return THFlxAlignment.distributed;
				default:
					return THFlxAlignment.left;
			}
		}

		private int ValidateCookie(string[] JoinConditions, int MessageCount, double IsListCreated)
		{
			if (string.IsNullOrEmpty(JoinConditions[MessageCount])) return 0;
			int Ret = Convert.ToInt32(JoinConditions[MessageCount].Trim(), CultureInfo.InvariantCulture);

			if (IsListCreated == 1.0) return Ret; 

			return checked((int)Math.Round(Ret / IsListCreated)); 
		}

		private bool AddExpression()
		{
			string Val = Intersect.ReadOpCode();
			return Val != "false" && Val != "f" && Val != "False";
		}

#endregion

		#region Destructor

		#endregion

		private void DumpApiDocs(QueryScript HandlerDef, TextNode PaintBrushes)
		{
			if (HandlerDef == null) return;
			List<String> Parts = Intersect.ArrayLong(TrimToByte.IlStart);
			Intersect.AddImpl();
			foreach (String Def in Parts)
			{
				GenLocal(HandlerDef, Def, PaintBrushes);
			}
			Intersect.SetFontFamily();
		}

		private void GenLocal(QueryScript FriendlyName, String LoginCommand, TextNode HasSymbols)
		{
			Intersect.RenderChildren(LoginCommand, TrimToByte.Scheduled);
			//Pass the attributes
			while (Intersect.UpdateNonce())
			{
				switch (Intersect.DefineType())
				{
					case "comments":
						IsSame(FriendlyName, HasSymbols);
						continue; //no EmitInt
				}
				//else
				//  uknown tag
				Intersect.WriteToTargets();
			}

		}

		private void IsSame(QueryScript ServerVersion, TextNode DebuggerCore)
		{
			if (Intersect.Int32Value) //MAy be empty. eg. <comments xmlns="http://schemas.openxmlformats.org/spreadsheetml/2006/main" />
			{ //No children of interest.

				Intersect.UpdateNonce(); //Go to the end of the empty tag.
				return;
			}

			String BoundMembersCount = Intersect.RoundingNeeded();

			//Pass the attributes
			if (!Intersect.UpdateNonce()) return;

			List<String> AllowNullItems = new List<String>();

			while (!Intersect.IsWhiteSpace(BoundMembersCount))
			{
				switch (Intersect.DefineType())
				{
					case "authors":
						BindGetIndex(AllowNullItems);
						continue; //no EmitInt

					case "commentList":
						GenerateValue(AllowNullItems, ServerVersion, DebuggerCore);
						continue; //no EmitInt

					case "extLst":
						break;
				}
				//else uknown tag
				ServerVersion.TypeInference2.TestAll(new InputNode(Intersect));
			}
		}

		private void BindGetIndex(List<String> AllowNullItems)
		{
			if (Intersect.Int32Value) //May be empty.
			{ //No children of interest.

				Intersect.UpdateNonce(); //Go to the end of the empty tag.
				return;
			}

			String BoundMembersCount = Intersect.RoundingNeeded();

			//Pass the attributes
			if (!Intersect.UpdateNonce()) return;

			while (!Intersect.IsWhiteSpace(BoundMembersCount))
			{
				if (Intersect.DefineType() == "author")
					AllowNullItems.Add(Intersect.ReadOpCode());
				else
					//else uknown tag
					Intersect.WriteToTargets();
			}

		}

		private void GenerateValue(List<String> FaqBlank, QueryScript SymMethod, TextNode ExamplePrefix)
		{
			if (Intersect.Int32Value) //May be empty.
			{ //No children of interest.

				Intersect.UpdateNonce(); //Go to the end of the empty tag.
				return;
			}

			String BoundMembersCount = Intersect.RoundingNeeded();

			//Pass the attributes
			if (!Intersect.UpdateNonce()) return;

			while (!Intersect.IsWhiteSpace(BoundMembersCount))
			{
				if (Intersect.DefineType() == "comment")
					BindTo(FaqBlank, SymMethod, ExamplePrefix);
				else
					//else uknown tag
					Intersect.WriteToTargets();
			}
		}

		private void BindTo(List<String> SetIsSpecified, QueryScript AddressLine1, TextNode RemovedItems)
		{
			TRichString Text = null;
			TCellAddress Cell = Intersect.ImportTypeBase("ref");
			int AuthorId = Intersect.GetAliases("authorId", -1);
			int IdNumber = Intersect.GetAliases("shapeId", -1);

			String Author = null;
			if (AuthorId >= 0 && AuthorId < SetIsSpecified.Count) Author = SetIsSpecified[AuthorId];

			if (Intersect.Int32Value) //May be empty
			{
				//no content

				Intersect.UpdateNonce(); //Go to the end of the empty tag.
			}
			else
			{
				String BoundMembersCount = Intersect.RoundingNeeded();

				//Pass the attributes
				if (Intersect.UpdateNonce())
				{
					while (!Intersect.IsWhiteSpace(BoundMembersCount))
					{
						switch (Intersect.DefineType())
						{
							case "text":
								Text = Intersect.InNamespace(DefaultExpr);
								continue; //no EmitInt

							case "commentPr":
							break; //no EmitInt

						}
						//else
						//  uknown tag
						Intersect.WriteToTargets();
					}
				}
			}

			if (Text != null && Cell != null)
			{
				if (TrimToByte.YieldBlock)
				{
					if (IdNumber >= 0 && !RemovedItems.StateHandler.ContainsKey(IdNumber))
						RemovedItems.StateHandler.Add(IdNumber, new FlexCel.Core.CompileTask(Cell, Text, Author));

				}
				else
				{
					if (RemovedItems.TryGetValue(new Sprite(Cell.Row, Cell.Col), out TObjectProperties Obj))
					{
						checked
						{
							AddressLine1.TypeInference2.FieldTypeOf(Cell.Row - 1, Cell.Col - 1, Text, Author, AddressLine1.Ldsfld, Obj.Dec(), DefaultExpr, AddressLine1, true);
						}
					}
				}
			}
		}

		//***** Links **********
		internal void GetOrDefault(AsyncTagger HasFixedSize, string FormKey)
		{
			Intersect.CheckReshow(FormKey, TrimToByte.Scheduled);
			
			//Pass the attributes
			while (Intersect.UpdateNonce())
			{
				switch(Intersect.DefineType())
				{
					case "externalLink":
						BodyDelegate(HasFixedSize);
						continue; //no EmitInt
				}
				//else
				// uknown tag
				Intersect.WriteToTargets();

			}
		}

		private void BodyDelegate(AsyncTagger RatingsCount)
		{
			if (Intersect.Int32Value) //May be empty. eg. <externalReferences><externalReference r:id="rId3"></externalReference></externalReferences>
			{ //No children of interest.

				Intersect.UpdateNonce(); //Go to the end of the empty tag.
				return;
			}

			String BoundMembersCount = Intersect.RoundingNeeded();
			
			//Pass the attributes
			if (!Intersect.UpdateNonce()) return;
			
			EventPrompt El = null;

			while (!Intersect.IsWhiteSpace(BoundMembersCount))
			{				
				switch (Intersect.DefineType())
				{
					case "externalBook":
						El = GetMax(RatingsCount.PreviousPoint);
						RatingsCount.Issuer.GetTypeToken(El);
						continue; //no EmitInt
					case "oleLink":
						El = AddMarshalInfo();
						RatingsCount.Issuer.GetTypeToken(El);						
						continue; //no EmitInt
					case "ddeLink":
						El = RunTestMethod();
						RatingsCount.Issuer.GetTypeToken(El);						
						continue; //no EmitInt
					//we can later have custom ones.
					case "extLst":
						break;

				}
				if (El != null)
				    El.IsDefined(new InputNode(Intersect));
				else
				    Intersect.WriteToTargets();
			}		
		}

		private EventPrompt GetMax(bool SourceFilePath)
		{
			String Id = Intersect.ShowWidget("id");

			EventPrompt Ret = EventPrompt.SetEndOfFile(OnPostHalt(Id), null);

			if (Intersect.Int32Value) //May be empty. eg. <externalReferences><externalReference r:id="rId3"></externalReference></externalReferences>
			{ //No children of interest.

				Intersect.UpdateNonce(); //Go to the end of the empty tag.
				return Ret;
			}

			String BoundMembersCount = Intersect.RoundingNeeded();

			//Pass the attributes
			if (!Intersect.UpdateNonce()) return Ret;

			while (!Intersect.IsWhiteSpace(BoundMembersCount))
			{
				switch (Intersect.DefineType())
				{
					case "definedNames":
						GetAllServers(Ret);
						break;

					case "sheetDataSet":
						TestBinary(Ret, SourceFilePath);
						break;

					case "sheetNames":
						GetComment(Ret);
						break;

					default:
						Intersect.WriteToTargets(); //no EmitInt
						break;

				}
			}

			return Ret;

		}

		private string OnPostHalt(string InDocument)
		{
			String Ret = Intersect.FindTypeMap(InDocument);

			if (Ret.StartsWith("file:///", StringComparison.Ordinal)) Ret = Ret.Substring("file:///".Length);
			return Uri.UnescapeDataString(Ret);
		}


		private void GetAllServers(EventPrompt CancelAdjust)
		{
			if (Intersect.Int32Value) //May be empty. 
			{ //No children of interest.

				Intersect.UpdateNonce(); //Go to the end of the empty tag.
				return;
			}
			String BoundMembersCount = Intersect.RoundingNeeded();
			//Pass the attributes
			if (!Intersect.UpdateNonce()) return;

			while (!Intersect.IsWhiteSpace(BoundMembersCount))
			{
				switch (Intersect.DefineType())
				{
					case "definedName":
						CancelAdjust.ForData(ConnectionEx.AsCharacter(checked(Intersect.GetAliases("sheetId", -1) + 1), Intersect.MapCreator("name")));
						Intersect.EmitInt();
						break;

					default:
						Intersect.WriteToTargets(); //no EmitInt
						break;
				}
			}
		}

		private void TestBinary(EventPrompt IsUnpausing, bool LocalName)
		{
			if (Intersect.Int32Value) //May be empty. 
			{ //No children of interest.

				Intersect.UpdateNonce(); //Go to the end of the empty tag.
				return;
			}
			String BoundMembersCount = Intersect.RoundingNeeded();
			//Pass the attributes
			if (!Intersect.UpdateNonce()) return;


			while (!Intersect.IsWhiteSpace(BoundMembersCount))
			{
				switch (Intersect.DefineType())
				{
					case "sheetData":
						StartNew(IsUnpausing, LocalName);
						break;

					default:
						Intersect.WriteToTargets(); 
						break;
				}
			}

		}

		private void StartNew(EventPrompt LockOwners, bool PageCount)
		{
			int SheetId = Intersect.GetAliases("sheetId", -1);

			ProductsModule Data = LockOwners.TestValidate(SheetId);
			if (Data == null)
			{
				Intersect.ArrayBoolean();
				return;
			}

			if (Intersect.Int32Value) //May be empty. 
			{ //No children of interest.

				Intersect.UpdateNonce(); //Go to the end of the empty tag.
				return;
			}

			String BoundMembersCount = Intersect.RoundingNeeded();

			//Pass the attributes
			if (!Intersect.UpdateNonce()) return;

			while (!Intersect.IsWhiteSpace(BoundMembersCount))
			{
				switch (Intersect.DefineType())
				{
					case "row":
						AddEntries(Data, PageCount);
						break;

					default:
						Intersect.WriteToTargets(); //no EmitInt
						break;
				}
			}
		}

		private void AddEntries(ProductsModule OptionOne, bool UploadScript)
		{
			int ByteCount = checked(Intersect.GetAliases("r", 0) - 1);

			if (Intersect.Int32Value) //May be empty. 
			{ //No children of interest.

				Intersect.UpdateNonce(); //Go to the end of the empty tag.
				return;
			}

			String BoundMembersCount = Intersect.RoundingNeeded();
			//Pass the attributes
			if (!Intersect.UpdateNonce()) return;

			int SendCallbacks = -1;

			while (!Intersect.IsWhiteSpace(BoundMembersCount))
			{
				switch (Intersect.DefineType())
				{
					case "cell":
						FeatureSetup(OptionOne, ByteCount, ref SendCallbacks, UploadScript);
						break;

					default:
						Intersect.WriteToTargets();
						break;
				}
			}
		}

		private void FeatureSetup(ProductsModule Member3, int ByteCount, ref int SendCallbacks, bool FontSize)
		{
			String Source = Intersect.MapCreator("r");
			if (Source != null && Source.Trim().Length > 0)
			{
				if (TCellAddress.CalcLevels(Source, 0, true, out SendCallbacks) < 0) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, new object[] { Source });
				SendCallbacks = checked(SendCallbacks - 1);
			}
			else
			{
				SendCallbacks = checked(SendCallbacks + 1);
			}

			String BindingMethod = Intersect.MapCreator("t");

			String BoundMembersCount = Intersect.RoundingNeeded();

			if (Intersect.Int32Value) //May be empty. 
			{ //No children of interest.
				Intersect.UpdateNonce(); //Pass the empty tag;
			}
			else
			{
				if (!Intersect.UpdateNonce()) PartialInvoker.BinaryGcd(XlsErr.ErrExcelInvalid);

				while (!Intersect.IsWhiteSpace(BoundMembersCount))
				{
					if (Intersect.ElementMatch() == "v")
					{
						PayBillDialog Value = TestRgba(Intersect.ReadOpCode(), BindingMethod, FontSize);
						Member3.UnscheduleJobs(ByteCount, SendCallbacks, Value);
					}
					else
						Intersect.ArrayBoolean();
				}
			}
		}

		private static PayBillDialog TestRgba(string ShouldReset, string FeatureArgs, bool LogOnType)
		{
			if (String.IsNullOrEmpty(ShouldReset) && FeatureArgs != "inlineStr")
				return ObjChain1.SpecOpts;

			if (FeatureArgs == null)
			{
				Double NumericVal = Convert.ToDouble(ShouldReset, CultureInfo.InvariantCulture);
				return BasePaintBrush.TranslateSkip(NumericVal)? new BasePaintBrush(NumericVal): new CV_integral(NumericVal);
			}

			if (FeatureArgs.Length == 1)
            {
				char FeatureType = FeatureArgs[0];

				switch(FeatureType)
				{
					case 'b':
						return new OutputReport(FlexCel.Core.ExplainPlan.StubAsset(ShouldReset));
					case 'e':
						return new OutputReport((TFlxFormulaErrorValue)TFormulaMessages.QueueWorkItem(ShouldReset, true));
					case 'd':
						DateTime Dt = Convert.ToDateTime(ShouldReset, CultureInfo.InvariantCulture);
						double DblDt = FlxDateTime.ToOADate(Dt, LogOnType);
						return BasePaintBrush.TranslateSkip(DblDt) ? new BasePaintBrush(DblDt) : new CV_integral(DblDt);

					case 'n':
						Double NumericVal = Convert.ToDouble(ShouldReset, CultureInfo.InvariantCulture);
						return BasePaintBrush.TranslateSkip(NumericVal) ? new BasePaintBrush(NumericVal) : new CV_integral(NumericVal);
					case 's':
					default:
						return null;
				}
			}

			if (FeatureArgs == "str")
			{
				return new FlexCel.Core.EndpointModel(ShouldReset); 
			}

			if (FeatureArgs.Length == 1)
			{
				Double NumericVal = Convert.ToDouble(ShouldReset, CultureInfo.InvariantCulture);
				return BasePaintBrush.TranslateSkip(NumericVal) ? new BasePaintBrush(NumericVal) : new CV_integral(NumericVal);
			}

			return null;

		}

		private void GetComment(EventPrompt SeatName)
		{
			if (Intersect.Int32Value) //May be empty. 
			{ //No children of interest.

				Intersect.UpdateNonce(); //Go to the end of the empty tag.
				return;
			}

			String BoundMembersCount = Intersect.RoundingNeeded();

			//Pass the attributes
			if (!Intersect.UpdateNonce()) return;

			List<String> DefaultMap = new List<String>();

			while (!Intersect.IsWhiteSpace(BoundMembersCount))
			{
				if (Intersect.DefineType() == "sheetName")
				{
					DefaultMap.Add(Intersect.MapCreator("val"));
					Intersect.EmitInt();
				}
				else
					Intersect.WriteToTargets();
			}
			SeatName.TestWriteTo(DefaultMap); //may be null.
		}

		private EventPrompt AddMarshalInfo()
		{
			String Id = Intersect.ShowWidget("id");

			EventPrompt Ret = EventPrompt.TimeFind(Intersect.MapCreator("progId"),  OnPostHalt(Id));

			if (Intersect.Int32Value) //May be empty. 
			{ //No children of interest.

				Intersect.UpdateNonce(); //Go to the end of the empty tag.
				return Ret;
			}

			String BoundMembersCount = Intersect.RoundingNeeded();

			//Pass the attributes
			if (!Intersect.UpdateNonce()) return Ret;

			while (!Intersect.IsWhiteSpace(BoundMembersCount))
			{
				switch (Intersect.DefineType())
				{
					case "oleItems":
						VariadicArgs3b(Ret);
						break;

					default:
						Intersect.WriteToTargets(); //no EmitInt
						break;
				}
			}

			return Ret;
		}

		private void VariadicArgs3b(EventPrompt RequestCount)
		{
			if (Intersect.Int32Value) //May be empty. 
			{ //No children of interest.

				Intersect.UpdateNonce(); //Go to the end of the empty tag.
				return;
			}

			String BoundMembersCount = Intersect.RoundingNeeded();

			//Pass the attributes
			if (!Intersect.UpdateNonce()) return;

			while (!Intersect.IsWhiteSpace(BoundMembersCount))
			{
				switch (Intersect.DefineType())
				{
					case "oleItem":
						RequestCount.ForData(ConnectionEx.StaleQueries(Intersect.MapCreator("name"), 
							Intersect.DefineField("icon", false), 
							Intersect.DefineField("advise", false), 
							Intersect.DefineField("preferPic", false)));
						Intersect.EmitInt();
						break;

					default:
						Intersect.WriteToTargets(); //no EmitInt
						break;
				}
			}
		}

		private EventPrompt RunTestMethod()
		{
			string Serv = Intersect.MapCreator("ddeService");
			string Top = Intersect.MapCreator("ddeTopic");
			
			EventPrompt Ret = EventPrompt.TimeFind(Serv, Top);

			if (Intersect.Int32Value) //May be empty. 
			{ //No children of interest.

				Intersect.UpdateNonce(); //Go to the end of the empty tag.
				return Ret;
			}

			String BoundMembersCount = Intersect.RoundingNeeded();

			//Pass the attributes
			if (!Intersect.UpdateNonce()) return Ret;

			while (!Intersect.IsWhiteSpace(BoundMembersCount))
			{
				switch (Intersect.DefineType())
				{
					case "ddeItems":
						GetRunLength(Ret);
						break;

					default:
						Intersect.WriteToTargets(); //no EmitInt
						break;
				}
			}

			return Ret;
		}

		private void GetRunLength(EventPrompt IsUnsafe)
		{
			if (Intersect.Int32Value) //May be empty. 
			{ //No children of interest.

				Intersect.UpdateNonce(); //Go to the end of the empty tag.
				return;
			}

			String BoundMembersCount = Intersect.RoundingNeeded();
			//Pass the attributes
			if (!Intersect.UpdateNonce()) return;

			while (!Intersect.IsWhiteSpace(BoundMembersCount))
			{
				switch (Intersect.DefineType())
				{
					case "ddeItem":
						IsUnsafe.ForData(ConnectionEx.RemoveBorder(Intersect.MapCreator("name"), 
							Intersect.DefineField("ole", false), 
							Intersect.DefineField("advise", false), 
							Intersect.DefineField("preferPic", false)));
						Intersect.ArrayBoolean();
						break;

					default:
						Intersect.WriteToTargets(); //no EmitInt
						break;
				}
			}
		}




#region Virtual Methods
		internal override void OnDeactivated(DocumentScript HandlerStart, bool FieldHandle)
		{
			RestorePending.MaskGamma(HandlerStart, FieldHandle);
		}

		internal void EvaluateTest2(CommitDecision Int32Property)
		{
			Int32Property.Friendly = new FocusHelper();

			Intersect.OrDefault();

			while (Intersect.UpdateNonce())
			{

				switch (Intersect.DefineType())
				{
					case "coreProperties":
						Deregister(Int32Property);
						continue; //no EmitInt
				}
				//else
				// uknown tag
				Intersect.WriteToTargets();

			}
		}
#endregion
		#region States
	
		#endregion
	}
}
