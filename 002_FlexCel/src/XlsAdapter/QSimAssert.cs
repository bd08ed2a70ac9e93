/*
 * Abstract base that holds references shared with its subclasses, passed once to the constructor
 * and read-only afterwards. The exceptions are RoutedEvent and LiveQueue, which can be changed and
 * start at zero. UNSAFE is the only member created here, and each instance gets its own. The
 * virtual methods are empty hooks, except Route7, which returns true, and CreateBlobs, which
 * throws an internal error unless a subclass overrides it.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class QSimAssert
	{
		#region Variables
		[Borrower]
		internal readonly GeoJson UNSAFE;
		#endregion

		#region Properties
		[Borrower]
		internal readonly SeatsReserved SystemAssembly;
		[Borrower]
		internal readonly IFlexCelFontList Temporary;
		internal readonly MyThing CheckpointByte;
		internal uint RoutedEvent;
		internal int LiveQueue;
		internal readonly TXlsBiffVersion Awaiters;
		[Borrower]
		protected readonly XmlMockAdapter Destructor;
		[Borrower]
		internal readonly AnnotationList CursorZoomOut;
		[Borrower]
		internal readonly RegRel32 OpenId20;
		[Borrower]
		internal readonly OperationType NElectrons;
		[Borrower]
		internal readonly MvxViewModel Postfix;

		#endregion

		#region Methods
		/// <summary>
		/// This is the same as LoadGuidStream with no JSONHelper. Subclasses that implement it must
		/// accept a null first argument.
		/// </summary>
		internal void InitProducers(bool DigitsValue)
		{
			LoadGuidStream(null, DigitsValue);
		}

		
		internal abstract void LoadGuidStream(JSONHelper DummyParameter, bool HourlyWage);
		internal abstract void PointToPalette(OrderStatus MenuIcon, ref int ItemChanging);
		internal abstract void TestLightness();
		internal abstract void RunElevated();
		
        public abstract ListLayoutAuto IndexSizes { get; }
        internal abstract LogOnModel TestOneSecond(JSONHelper CustomProperty);
		internal abstract WebApiConfig EmitAttribute();
		
		internal abstract LogOnModel AddSource();
		internal abstract TShapeContainer TestAsGuid();

		#endregion

		#region Constructors

		/// <summary>
		/// The constructor only stores what it is given and does not check for null. The order of
		/// its parameters does not match the order of the fields, so callers must follow the
		/// parameter list.
		/// </summary>
		protected QSimAssert(SeatsReserved SelectAny, IFlexCelFontList BaseCodec, MyThing PrivateBinPath, TXlsBiffVersion PrimitiveValue, XmlMockAdapter PreviousPath, AnnotationList LoginRequired, MvxViewModel AvatarUrl, RegRel32 IsSilhouette, OperationType AtTime)
		{
			UNSAFE = new GeoJson();
			SystemAssembly = SelectAny;
			Temporary = BaseCodec;
			CheckpointByte = PrivateBinPath;
			Awaiters = PrimitiveValue;
			Destructor = PreviousPath;
			CursorZoomOut = LoginRequired;
			OpenId20 = IsSilhouette;
			NElectrons = AtTime;
			Postfix = AvatarUrl;
		}

		
		internal virtual bool Route7()
		{
			return true;
		}


		#endregion

		
		internal virtual void VarArgs(CommonStrings RecentData)
		{

		}

		internal virtual void DllMethod(MainResponses ReaderStrategy)
		{
        }

		internal virtual void LineLeft()
		{
		}

		/// <summary>
		/// Subclasses that create records must override this. The default throws, and the return
		/// statement is never reached.
		/// </summary>
		internal virtual LocalSym CreateBlobs(JSONHelper IsEndElement)
		{
			XlsMessages.ThrowException(XlsErr.ErrInternal);
			return null;
		}


		internal virtual void NDCTest1()
		{
		}
	}

}
