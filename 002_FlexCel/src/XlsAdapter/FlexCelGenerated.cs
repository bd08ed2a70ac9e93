/*
 * ProjectsSample reads an object record from DirtyBaseText at fixed offsets. It takes the object
 * kind from offset 4, the anchor flags from byte 8 and eight anchor values through GetThisValue,
 * and OnNextFork combines them into a TClientAnchor. Later fields move with the record:
 * InExpression (from byte 30) and Fullscreen shift where RunUpgrade looks, and GenAccess reads a
 * string for pictures. HookProc holds a ProjectsSample, builds image properties from its anchor
 * and name, and rebuilds image bytes from its own data plus blocks chained through Loadsize.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ProjectsSample : OAuthToken
	{
		[Borrower]
		internal ExcelFile LastMessages;
		internal System.Text.Encoding Modulo;
		internal ProjectsSample( byte[] RouteLength,  ExcelFile ReferenceList, DebuggerObject CodeString,  System.Text.Encoding Object2)
			: base(93, RouteLength ,  CodeString)
		{
			LastMessages = ReferenceList; 
			Modulo = Object2; 
		}

		/// <summary>
		/// Maps the UInt16 at offset 4 of DirtyBaseText to an object kind. Value 10 has no case, so
		/// it falls to Undefined, as does any value above 20; GenAccess and RunUpgrade go on only
		/// when this gives Picture.
		/// </summary>
		internal TObjectType Test3655Case4()
		{
			switch (FlexCel.Core.ByteArrayOps.GetUInt16( DirtyBaseText ,  4)  )
			{
				case 0: return TObjectType.Group;
				case 1: return TObjectType.Line;

				case 2: return TObjectType.Rectangle;
				case 3: return TObjectType.Oval;

				case 4: return TObjectType.Arc;
				case 5: return TObjectType.Chart;
				case 6: return TObjectType.Text;
				case 7: return TObjectType.Button;

				case 8: return TObjectType.Picture;
				case 9: return TObjectType.Polygon;

				case 11: return TObjectType.CheckBox;
				case 12: return TObjectType.OptionButton;
				case 13: return TObjectType.EditBox;
				case 14: return TObjectType.Label;
				case 15: return TObjectType.DialogBox;
				case 16: return TObjectType.Spinner;
				case 17: return TObjectType.ScrollBar;
				case 18: return TObjectType.ListBox;
				case 19: return TObjectType.GroupBox;
				case 20: return TObjectType.ComboBox;
				default:
					return TObjectType.Undefined;
			}
		}

		public  TClientAnchor OnNextFork()
		{
			// Arguments follow the constructor's order, not offset order: the anchor type, then
			// the values at offsets 14, 16, 10, 12, 22, 24, 18 and 20.
			return new  TClientAnchor(TimeFormatDays, CanDragDrop, StartTag, OnErrorHook, NaughtyStuff, PropertyFunc, MethodCall, InputCount, ContextInfo);
		}


		#region Formatos
		public TFlxAnchorType TimeFormatDays
		{
			get
			{
				// Bits 1 and 2 of byte 8 pick the anchor type. Both bits set gives MoveAndResize,
				// only one of them gives MoveAndDontResize, and neither gives
				// DontMoveAndDontResize.
				bool Flag5 = (DirtyBaseText[8] & 2) != 0;
				bool Flag11 = (DirtyBaseText[8] & 4) != 0;
				if (Flag5)
				{
					if (!Flag11) return TFlxAnchorType.MoveAndDontResize;
					return TFlxAnchorType.MoveAndResize;
				}

				if (Flag11)

				{
					return TFlxAnchorType.MoveAndDontResize;
				}
				else
				{
					return TFlxAnchorType.DontMoveAndDontResize;
				}
			}
		}


		public int CanDragDrop
		{
			get
			{

				return GetThisValue( 14 ); 
			}
		}

		public int StartTag
		{
			get
			{
				return GetThisValue( 16 );
			}
		}

		public int OnErrorHook
		{
			get
			{
				return  GetThisValue( 10 ); 
			}
		}

		public int NaughtyStuff
		{
			get
			{
				return GetThisValue( 12 ); 
			}
		}

		public int PropertyFunc
		{
			get


			{
				return  GetThisValue( 22 ) ;
			}
		}

		public int MethodCall
		{
			get
			{
				return GetThisValue( 24 ); 
			}
		}

		public int InputCount
		{
			get
			{
				return GetThisValue(18 ); 
			}
		}

		public int ContextInfo
		{
			get
			{
				return  GetThisValue( 20 );  
			}
		}

		public TObjectProperties Formats
		{
			get
			{
				return new TObjectProperties(OnNextFork() ); 
			}
		}

		public int Fullscreen
		{
			get
			{
				// Records of 26 bytes or fewer have no value here and count as zero, which leaves
				// the offsets used by RunUpgrade unshifted.
				if (DirtyBaseText.Length <= 26) return 0;
				return GetThisValue( 26 ); 
			}
		}


		public int NotNullOne
		{
			get
			{
				int Numero = 50;
				if (DirtyBaseText.Length <= Numero) return 0;
				return GetThisValue(Numero);
			}
		}

		public int SpaWaxing
		{
			get
			{
				// The single byte at 60 is read only when InExpression is nonzero; otherwise the
				// result is zero and GenAccess returns null.
				if (InExpression == 0) return 0;
				if (DirtyBaseText.Length <= 60) return 0;
				return DirtyBaseText[ 60 ];
			}
		}
		#endregion


		public int InExpression
		{
			get
			{


				// Turns byte 30 into a size: 0 or a short record gives 0, and 1 gives 4. Higher
				// values round down to even and add 2, so 5 gives 2 + 4 = 6 and 6 gives 8.
				if (DirtyBaseText.Length <= 30 || DirtyBaseText[30] == 0) return 0;
				if (DirtyBaseText[30] == 1) return 4;
				return checked(2 + DirtyBaseText[30] / 2 * 2);
			}
		}


		public string GenAccess( System.Text.Encoding SmtpPort,int IsSuccess)
		{


			// An IsSuccess below 5 or a non-picture object yields null; otherwise the string
			// starts at offset 61 and spans SpaWaxing bytes.
			if (IsSuccess < 5) return null;
			if (Test3655Case4() != TObjectType.Picture)
				return null;
			if  (SpaWaxing <= 0) return null;
			return  HomeModule.BucketSort(false, DirtyBaseText, 61, SpaWaxing, SmtpPort);
		}


		public WValue RunUpgrade( System.Text.Encoding WarningsCount,int RootVisual,IndexMap IsManaged, EmailAdapter DbType, TimeConverter UrlPrefix,SomeClass SourceContext)
		{
			if (Test3655Case4() != TObjectType.Picture) return null;
			// Below 5 the value comes from the byte-59 index into IsManaged instead of being
			// parsed from the record.
			if (RootVisual < 5) return GetMember(IsManaged);
			if (  NotNullOne <= 0   ) return null;

			// Both positions shift by InExpression plus Fullscreen; with 6 and 10, the length is
			// read at offset 76 and the data starts at 82.
			return checked(OnLoaded(66 + InExpression + Fullscreen, GetThisValue(60 + InExpression + Fullscreen), WarningsCount,RootVisual, IsManaged, DbType,  UrlPrefix, SourceContext));
		}

		private WValue GetMember(IndexMap Gearboxratios)
		{

			if (DirtyBaseText.Length < 60) return null;
			// Byte 59 is one-based, so 0 becomes -1 and is rejected below, along with any index at
			// or past RestCMD.
			int Numero = checked(DirtyBaseText[59] - 1);

			if (Numero < 0 || Numero >= Gearboxratios.RestCMD) return null;



			FakePolicy Clausula = Gearboxratios[ Numero ];
			if (Clausula == null  || Clausula.ResultFoo == null ) return null;
			// When RequiresSSL has at least two bytes and starts with 1, ResultFoo's value is
			// returned; otherwise the result refers to the entry by its one-based number.
			if (Clausula.RequiresSSL != null && Clausula.RequiresSSL.Length > 1 && Clausula.RequiresSSL[0] == 1)
				return new WValue(  Clausula.ResultFoo.ReadAssembly() );
			return new WValue(new BaseClass(new CheckIdWindow[] { new FlexCel.Core.ColorFunction(SortHelpers.GotoStatements, checked(Numero + 1)) }));
		}


		private WValue OnLoaded( int BundleState, int SignReturnTo, System.Text.Encoding Occupied, int IsInt64,IndexMap LanguageVendor, EmailAdapter DisposeCalled, TimeConverter IsOver9000, SomeClass Departures)
		{


			EventCall In = new EventCall();
			// Parses DirtyBaseText from BundleState up to BundleState + SignReturnTo with the
			// given encoding.
			In.AccessDenied( DirtyBaseText,BundleState, checked(BundleState + SignReturnTo), IsOver9000,Departures, ExpandCssUrls.SavedIdx, Occupied, IsInt64, false);

			int Numero = In.UpVotes;

			// The first eight bytes are reserved: WithAnnotation fills the buffer from offset 8,
			// and bytes 4 to 7 stay zero.
			byte[] Lines = new byte[checked(8 + Numero)];
			In.WithAnnotation(Lines, 8);

			int Numero1 = checked(Numero - In.Deletions);

			// The same count, UpVotes minus Deletions, goes into both of the first two UInt16
			// slots.
			FlexCel.Core.ByteArrayOps.SetUInt16(Lines, 0, Numero1);
			FlexCel.Core.ByteArrayOps.SetUInt16(Lines, 2, Numero1);

			int Modulo = 0;
			return new WValue(Lines, ref Modulo, LanguageVendor, DisposeCalled);
		}
		}

	internal class HookProc : OAuthToken
	{
		internal ProjectsSample Bookmark;

		internal HookProc(byte[] SubJoinQuery, ProjectsSample MethodFlags, DebuggerObject SmallThumbnail)
			: base(127, SubJoinQuery , SmallThumbnail)
		{
			Bookmark = MethodFlags; 
		}


		/// <summary>
		/// CurrentPolicy becomes GenAccess's IsSuccess, so values below 5 give a null name;
		/// MergePolicy only sets IsCameraObject.
		/// </summary>
		internal TBaseImageProperties GetTemplate(System.Text.Encoding HttpResponse, bool MergePolicy, int CurrentPolicy)
		{
			return new TImageProperties(Bookmark.OnNextFork(),null, Bookmark.GenAccess( HttpResponse, CurrentPolicy)){IsCameraObject = MergePolicy  } ;
		}


		internal TXlsImgType ClassFinish()
		{
			// A 2 at offset 0 means WMF only if the value at offset 2 is 1, and a 9 means PNG;
			// anything else is Unknown.
			int Numero = GetThisValue(0);
			if (Numero == 2)
			{
				if (GetThisValue(2) == 1)
					return TXlsImgType.Wmf;
			}
			else if (  Numero == 9) return TXlsImgType.Png;
			return TXlsImgType.Unknown;
		}

		internal byte[] ReadBackward()
		{
			if (ClassFinish() == TXlsImgType.Png)
			{
				// The PNG branch decodes the assembled stream and re-encodes it as PNG. It returns
				// null when decoding gives no image.
				using (System.IO.MemoryStream Bound = GetLanguage(true))
				{
					Bound.Position = 0;
					using (TUIImage Image = TUIImage.FromStream(Bound))
					{
						if (Image == null) return null;
						using (System.IO.MemoryStream Localizable = new System.IO.MemoryStream())
						{
							Image.Save(Localizable, TXlsImgType.Png);
							return Localizable.ToArray();
						}
					}
				}
			}
			else if (ClassFinish() == TXlsImgType.Wmf)
			{
				// WMF bytes are returned as stored, with no header: from offset 16 onward,
				// followed by any chained blocks.
				using (System.IO.MemoryStream PackageTypes = GetLanguage(false))
				{
					return PackageTypes.ToArray();
				}
			}
			else return null;
		}

		private System.IO.MemoryStream GetLanguage(bool MasterName)
		{
			// The value at offset 4 plus 14 becomes the UInt32 written at offset 2 of the 14-byte
			// header, after its fixed UInt16.
			long Numero = GetThisValue(4);
			System.IO.MemoryStream Terminator = new System.IO.MemoryStream();
			if (MasterName)
			{
				byte[] Choices = new byte[14];
				FlexCel.Core.ByteArrayOps.SetUInt16(Choices, 0, 19778);
				FlexCel.Core.ByteArrayOps.SetUInt32(Choices, 2, checked((uint)(14L + Numero)));

				Terminator.Write(Choices, 0, Choices.Length);
			}
            // Output with the header copies this record from offset 8; raw output copies from
            // offset 16.
            int Numero1 = MasterName ? 8 : 16;
            Terminator.Write(DirtyBaseText, Numero1, checked( DirtyBaseText.Length - Numero1) );
			for (DebuggerObject PriorityName = Loadsize; PriorityName != null; PriorityName = PriorityName.Loadsize)//Store chained blocks
			{
				Terminator.Write(PriorityName.DirtyBaseText, 0, PriorityName.DirtyBaseText.Length);
			}
			return Terminator;
		}
	}
}
