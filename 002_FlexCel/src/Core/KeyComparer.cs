using System;
using System.Drawing;
using System.Globalization;

#if (MONOTOUCH || __IOS__)
using UIKit;
using CoreGraphics;
using Font = UIKit.UIFont;
using Color = UIKit.UIColor;
using RectangleF = CoreGraphics.CGRect;
#elif MONOMAC
using MonoMac.AppKit;
using MonoMac.CoreGraphics;
using Font = MonoMac.AppKit.NSFont;
using Color = MonoMac.AppKit.NSColor;
#else
using System.Drawing;
#endif


namespace FlexCel.Core
{
	#region Calc
    internal abstract class KeyComparer 
	{
		[ThreadStatic] protected static bool Rotate90CW;
		protected int Destination;
		internal KeyComparer(int PaddingFactor)
		{
			Destination = PaddingFactor;
		}

		internal int HasChanged {get {return Destination;}}

        internal virtual void ChainMatches(TParsedTokenList WriteWindow)
		{
			for (int i = 0; i < Destination; i++)
			{
				WriteWindow.EndAbortCopy();
			}
		}

		internal abstract object Evaluate(TParsedTokenList Collection, TFormulaCellContext HashBitLength, TRangeAggregator NamedProperty, TEvalState SetOnly, TEvaluationId HandlerStart);

		internal virtual object Divide(TParsedTokenList Attendance, TFormulaCellContext DefaultObject, TEvalState CompareTo, TEvaluationId Cancel)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}

		internal abstract TParsedTokenKind Columns {get;}
        
		internal TParsedTokenKind Timezone{get {return SetAutoIncPK(Columns);}}

		internal static TParsedTokenKind SetAutoIncPK(TParsedTokenKind AllTargets)
		{
			if (((byte)AllTargets & 0x40) == 0x40)
			{
				return (TParsedTokenKind)(((byte)AllTargets | 0x20) & 0x3F);
			}
			return (TParsedTokenKind)((byte)AllTargets & 0x3F);
		}

        internal static object ScaleScalar(object ReplaceBanner)
		{
			object[,] arr = ReplaceBanner as object[,];
			if (arr != null && arr.GetLength(0) == 1 && arr.GetLength(1) == 1) return arr[0,0];
			return ReplaceBanner;
		}

        internal static object HandleCreated(object[,] LogWriter)
		{
			if (LogWriter != null && LogWriter.GetLength(0) == 1 && LogWriter.GetLength(1) == 1) return LogWriter[0,0];
			return LogWriter;
		}

        internal static bool Transform(object MaxLevel, out bool FileBasename)
		{
			MaxLevel = ScaleScalar(MaxLevel);

			if (MaxLevel is double) MaxLevel = ((double)MaxLevel != 0);
			string s = MaxLevel as string;
			if (s != null)
			{
                if (string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.CurrentCultureIgnoreCase)) MaxLevel = true;
                else if (string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.CurrentCultureIgnoreCase)) MaxLevel = false;
			}
            if (MaxLevel is PortFinder) MaxLevel = false;
            if (!(MaxLevel is bool))
            {
                FileBasename = false;
                return false;
            }
			FileBasename = (bool)MaxLevel;
			return true;

		}
        internal static bool WriteBoolean(object Backend, out double PropertyA)
		{
			Backend = ScaleScalar(Backend);
			PropertyA = 0;
			if (Backend is bool)
			{
				if ((bool)Backend)
				{
					PropertyA = 1;
					return true;
				}
				PropertyA= 0;
				return true;
			}
			if (Backend is DateTime)
			{
				PropertyA= FlxDateTime.ToOADate((DateTime)Backend, Rotate90CW);
				return true;
			}
			return CopyDatabase(Backend,out PropertyA);
		}

        internal static bool AddValue(object WrappedTarget, out int ShowHelp, out TFlxFormulaErrorValue Protection)
		{
			WrappedTarget = ScaleScalar(WrappedTarget);
			ShowHelp = 0;
			Protection = TFlxFormulaErrorValue.ErrValue;
			try
			{
				string cstr = WrappedTarget as string;
				if (cstr != null && cstr.Length == 0) return false;
				double num;
                if (!ScriptingBaseClass.FindName(WrappedTarget, out num))
                {
                    return false;
                }

				if (num > int.MaxValue)
				{
					Protection = TFlxFormulaErrorValue.ErrNum;
					return false;
				}
				if (num < 0)
				{
					Protection = TFlxFormulaErrorValue.ErrValue;
					return false;
				}
				ShowHelp = (int)num;
			}
			catch (InvalidCastException)
			{
				return false;
			}
            if (ShowHelp < 0)
            {
                return false;
            }
			return true;
		}

        internal static bool CopyDatabase(object CurrentVal, out double CanRead)
		{
			CurrentVal = ScaleScalar(CurrentVal);
			CanRead = 0;
			if (CurrentVal is TFlxFormulaErrorValue) return false;

			try
			{
				string cstr = CurrentVal as string;
				if (cstr != null)
				{
					if (cstr.Length == 0) return false;
					if (XmlSerializer.EndOpenWrite(cstr, CultureInfo.CurrentCulture, out CanRead)) return true;
					DateTime dt;
					if (XmlSerializer.ReadEventsTill(cstr, out dt))
					{
						return FlxDateTime.TryToOADate(dt,Rotate90CW, out CanRead);
					}
					return false;
				}
                return ScriptingBaseClass.FindName(CurrentVal, out CanRead);
			}
			catch (InvalidCastException)
			{
				CanRead = 0;
				return false;
			}
			catch(FormatException)
			{
				CanRead = 0;
				return false;
			}

		}

        internal static bool GetFieldValue(object DoNewLine, out int SeatInfoId, out TFlxFormulaErrorValue ParentElement)
		{
			DoNewLine = ScaleScalar(DoNewLine);
			SeatInfoId = 0;
			ParentElement = TFlxFormulaErrorValue.ErrValue;
			try
			{
				string cstr = DoNewLine as string;
				if (cstr != null && cstr.Length == 0) return false;
				double num;
                if (!ScriptingBaseClass.FindName(DoNewLine, out num))
                {
                    return false;
                }

				if (num > int.MaxValue || num < int.MinValue)
				{
					ParentElement = TFlxFormulaErrorValue.ErrNum;
					return false;
				}
				SeatInfoId = (int)num;
			}
			catch (InvalidCastException)
			{
				return false;
			}		

			return true;
		}

        internal static TFlxFormulaErrorValue WriteAclRoles(TParsedTokenList NextActionTime, TFormulaCellContext Subdomain, TEvalState IsByReference, TEvaluationId MainMenu, out DateTimeUtils TextResource, out DateTimeUtils ContentType, 
            out object[,] DocumentLine, TFlxFormulaErrorValue IsBsonMinKey, bool ServerHi)
		{
			EqualityUtil Mag = null;
			TextResource = null;
			ContentType = null;

			TFlxFormulaErrorValue err = GetPoints1(NextActionTime, Subdomain, IsByReference, MainMenu, out Mag,  out DocumentLine, IsBsonMinKey, ServerHi);
			if (err != (TFlxFormulaErrorValue)255) return err;

			if (DocumentLine != null) return (TFlxFormulaErrorValue)255;
			if (Mag.OnError != 1) return IsBsonMinKey;
			TextResource  = Mag[0][0];
			ContentType = Mag[0][1];

			return (TFlxFormulaErrorValue)255;
		}

        internal static TFlxFormulaErrorValue ToHttpUrl(TParsedTokenList XriResolver, TFormulaCellContext TokenEndpoint, TEvalState ForToken, 
            TEvaluationId NumPages, out DateTimeUtils PrefSize, out DateTimeUtils Brightness, out object[,] FormName, bool States)
		{
			return WriteAclRoles(XriResolver, TokenEndpoint, ForToken, NumPages, out PrefSize, out Brightness, out FormName, TFlxFormulaErrorValue.ErrRef, States);
		}		

        internal static TFlxFormulaErrorValue CheckTargets(object MasterStatus, out DateTimeUtils ExternalUrl, out DateTimeUtils DoubleN, TFlxFormulaErrorValue Dbtype)
		{
			EqualityUtil Mag = null;
			ExternalUrl = null;
			DoubleN = null;

			TFlxFormulaErrorValue err = EmitLeave(MasterStatus, out Mag, Dbtype);
			if (err != (TFlxFormulaErrorValue)255) return err;
			if (Mag.OnError != 1) return Dbtype;
			ExternalUrl = Mag[0][0];
			DoubleN = Mag[0][1];
			return (TFlxFormulaErrorValue)255;
		}

        internal static TFlxFormulaErrorValue ToScalarArray(TParsedTokenList AccessorAdd, TFormulaCellContext MethodFlags, TEvalState TcpEndPoint, 
			TEvaluationId HasError, out EqualityUtil FaultedReason, out object[,] MinVersion, bool IsWindows)
		{
			return GetPoints1(AccessorAdd, MethodFlags, TcpEndPoint, HasError, out FaultedReason, out  MinVersion, TFlxFormulaErrorValue.ErrRef, IsWindows);
		}

        internal static TFlxFormulaErrorValue GetPoints1(TParsedTokenList DateFormat, TFormulaCellContext FixedInstances, TEvalState Hidden, TEvaluationId VisualLineMode, out EqualityUtil IsAutoLayout, out object[,] SpecialsBag, TFlxFormulaErrorValue IsInDesignTool, bool InputBindings)
		{
			IsAutoLayout = null;
			SpecialsBag = null;

			int OldPosition = DateFormat.ErrorsEnvelope();

			object o1 = DateFormat.DeleteAllAsync(FixedInstances, Hidden, VisualLineMode);
			if (o1 is TFlxFormulaErrorValue && InputBindings)
			{
                DateFormat.GetAllModules(OldPosition);

				o1 = DateFormat.ExtractDate(FixedInstances, EnumContainer.ZeroEvent, Hidden, VisualLineMode);
				if (o1 is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)o1;
				SpecialsBag = o1 as object[,];
				double ot; 
				if (SpecialsBag == null && WriteBoolean(o1, out ot))
				{
					SpecialsBag = new object[1,1];
					SpecialsBag[0,0] = ot;
				}

				if (SpecialsBag != null) return (TFlxFormulaErrorValue)255;
			}
			if (o1 is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)o1;

			return EmitLeave(o1, out IsAutoLayout, IsInDesignTool);
		}

        internal static TFlxFormulaErrorValue EmitLeave(object Pooled, out EqualityUtil StartYear, TFlxFormulaErrorValue TheInt1)
		{
			StartYear = null;

			EqualityUtil rng = Pooled as EqualityUtil;
			if (rng != null)
			{
				StartYear = rng;
				return (TFlxFormulaErrorValue)255;
			}

			object a = Pooled;
			object b = Pooled;
			DateTimeUtils[] areaArray = Pooled as DateTimeUtils[];
			if (areaArray != null)
			{
				a = areaArray[0];
				b = areaArray[1];
			}

			if (a is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)a;
			if (b is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)b;

			DateTimeUtils[] areas = new DateTimeUtils[2]{a as DateTimeUtils, b as DateTimeUtils};
			if (areas[0] == null) return TheInt1;
			if (areas[1] == null) return TheInt1;

			StartYear = new EqualityUtil(areas);

			return (TFlxFormulaErrorValue)255;
        }


		#region Src Calculations
		#region gen_src
		protected static object EmptyToNull(TParsedTokenList SubscriptionId, TFormulaCellContext IsVirtualCall, TEvalState IsPublished, TEvaluationId Reputation, ref int IsEmptyChanged,
		  out object[,] Method)
		{
			Method = null;
			object a = SubscriptionId.EvaluateNext(IsVirtualCall,IsPublished,Reputation);
			if (a is TFlxFormulaErrorValue) return a;
			
			TFlxFormulaErrorValue err;
			if (!AcceptSession(a, out Method) && !(a is PortFinder) && !AddValue(a, out IsEmptyChanged, out err)) return err;
			
			return null;
		}
		protected static object TestClear(TParsedTokenList NumberReturned, TFormulaCellContext SkipFrames, TEvalState Factories, TEvaluationId RunProjections, ref int Dependency,
		  out object[,] ShowMinButton)
		{
			ShowMinButton = null;
			object a = NumberReturned.EvaluateNext(SkipFrames,Factories,RunProjections);
			if (a is TFlxFormulaErrorValue) return a;
			
			TFlxFormulaErrorValue err;
			if (!AcceptSession(a, out ShowMinButton) && !(a is PortFinder) && !GetFieldValue(a, out Dependency, out err)) return err;
			
			return null;
		}
		protected static object AddLink(TParsedTokenList SignReturnTo, TFormulaCellContext OAuthVersion, TEvalState Basename, TEvaluationId MessageVersion, ref bool Reason,
		  out object[,] OptAttributes)
		{
			OptAttributes = null;
			object a = SignReturnTo.EvaluateNext(OAuthVersion,Basename,MessageVersion);
			if (a is TFlxFormulaErrorValue) return a;
			
			if (!AcceptSession(a, out OptAttributes) && !(a is PortFinder) && !Transform(a, out Reason)) return TFlxFormulaErrorValue.ErrValue;
			
			return null;
		}
		protected static object ItemStar3(TParsedTokenList Variance, TFormulaCellContext LocalInfo, TEvalState ViewModelPath, TEvaluationId UserState, ref double OffsetWidth,
		  out object[,] SmallInteger)
		{
			SmallInteger = null;
			object a = Variance.EvaluateNext(LocalInfo,ViewModelPath,UserState);
			if (a is TFlxFormulaErrorValue) return a;
			
			if (!AcceptSession(a, out SmallInteger) && !(a is PortFinder) && !CopyDatabase(a, out OffsetWidth)) return TFlxFormulaErrorValue.ErrValue;
			
			return null;
		}
		protected static object WriteMeta(TParsedTokenList ProvenancePath, TFormulaCellContext ConnectTimeout, TEvalState OutputMode, TEvaluationId IsStarted, ref string PropertyFunc,
		  out object[,] StatusCode)
		{
			StatusCode = null;
			object a = ProvenancePath.EvaluateNext(ConnectTimeout,OutputMode,IsStarted);
			if (a is TFlxFormulaErrorValue) return a;
			
			if (!AcceptSession(a, out StatusCode) && !(a is PortFinder)) PropertyFunc = ScriptingBaseClass.NewString(a); 
			
			return null;
		}
		protected static object AddToNamespace(TParsedTokenList CreditCard, TFormulaCellContext SearchTerm, TEvalState Protocol, TEvaluationId IsSuccess, ref object CurrentName,
		  out object[,] PropertyNotSet)
		{
			PropertyNotSet = null;
			object a = CreditCard.EvaluateNext(SearchTerm,Protocol,IsSuccess);
			if (a is TFlxFormulaErrorValue) return a;
			
			if (!AcceptSession(a, out PropertyNotSet) && !(a is PortFinder)) CurrentName = a; 
			
			return null;
		}

		protected static object Primitives1(TParsedTokenList Attempts, TFormulaCellContext CurrentPage, TEvalState SourceProjects, TEvaluationId Images, int OverloadedData,
		  ref object[] ClassName, ref object[][,] LevelOrdinal, AuthIdentity[] ReportedError, bool AutoPostBack)
		{
			for (int j = OverloadedData - 1; j >= 0; j--) 
			{
				switch (ReportedError[j])
				{
					case AuthIdentity.GuidNull:
						int _tInt = (int)ClassName[j];
						object x1 = EmptyToNull(Attempts, CurrentPage,SourceProjects,Images, ref _tInt, out LevelOrdinal[j]);
                        ClassName[j] = _tInt;
						if (x1 != null)
						{
							if (AutoPostBack) ClassName[j] = x1;
							else return x1;
						}
						break;
					case AuthIdentity.StreamDelete:
						int _tInt1 = (int)ClassName[j];
						object x2 = TestClear(Attempts, CurrentPage,SourceProjects,Images, ref _tInt1, out LevelOrdinal[j]);
						ClassName[j] = _tInt1;
						if (x2 != null)
						{
							if (AutoPostBack) ClassName[j] = x2;
							else return x2;
						}
						break;
					case AuthIdentity.Operands:
						double _tDouble2 = (double)ClassName[j];
						object x3 = ItemStar3(Attempts, CurrentPage,SourceProjects,Images, ref _tDouble2, out LevelOrdinal[j]);
						ClassName[j] = _tDouble2;
						if (x3 != null)
						{
							if (AutoPostBack) ClassName[j] = x3;
							else return x3;
						}
						break;
					case AuthIdentity.EndOfFile:
						string s3 = (string)ClassName[j];
						object x4 = WriteMeta(Attempts, CurrentPage,SourceProjects,Images, ref s3, out LevelOrdinal[j]);
						ClassName[j] = s3;
						if (x4 != null)
						{
							if (AutoPostBack) ClassName[j] = x4;
							else return x4;
						}
						break;
					case AuthIdentity.BadRequest:
						bool _tBool0 = (bool)ClassName[j];
						object x5 = AddLink(Attempts, CurrentPage,SourceProjects,Images, ref _tBool0, out LevelOrdinal[j]);
						ClassName[j] = _tBool0;
						if (x5 != null)
						{
							if (AutoPostBack) ClassName[j] = x5;
							else return x5;
						}
						break;
					case AuthIdentity.Defaults:
						object o2 = ClassName[j];
						object x6 = AddToNamespace(Attempts, CurrentPage,SourceProjects,Images, ref o2, out LevelOrdinal[j]);
						ClassName[j] = o2;
						if (x6 != null)
						{
							if (AutoPostBack) ClassName[j] = x6;
							else return x6;
						}
						break;
				}
			}
			return null;
		}
        #endregion
        #endregion

        #region Iterate Results

        protected static bool EndChangeLease(ref object[,] Collections, ref object[,] IsLeaf, int OtherMethods,
            int IsJson, object SpecificName, out object IsRuntime, AuthIdentity AreChanged)
        {

            IsRuntime = TFlxFormulaErrorValue.ErrNA;
            object a = ShowInTopPane(IsLeaf, OtherMethods, IsJson);
            if (a is TFlxFormulaErrorValue)
            {
                Collections[OtherMethods, IsJson] = a;
                return false;
            }

            if (a is PortFinder)
            {
                IsRuntime = SpecificName;
                return true;
            }

            int _tInt0, _tInt1;
            double _tDouble1;
            bool _tBool1;
            TFlxFormulaErrorValue err;
            switch (AreChanged)
            {
                case AuthIdentity.GuidNull:
                    if (!AddValue(a, out _tInt0, out err))
                    {
                        Collections[OtherMethods, IsJson] = err;
                        return false;
                    }
                    IsRuntime = _tInt0;
                    return true;
                case AuthIdentity.StreamDelete:
                    if (!GetFieldValue(a, out _tInt1, out err))
                    {
                        Collections[OtherMethods, IsJson] = err;
                        return false;
                    }
                    IsRuntime = _tInt1;
                    return true;
                case AuthIdentity.Operands:
                    if (!WriteBoolean(a, out _tDouble1))
                    {
                        Collections[OtherMethods, IsJson] = TFlxFormulaErrorValue.ErrValue;
                        return false;
                    }
                    IsRuntime = _tDouble1;
                    return true;
                case AuthIdentity.EndOfFile:
                    IsRuntime = ScriptingBaseClass.NewString(a);
                    return true;
                case AuthIdentity.BadRequest:
                    if (!Transform(a, out _tBool1))
                    {
                        Collections[OtherMethods, IsJson] = TFlxFormulaErrorValue.ErrValue;
                        return false;
                    }
                    IsRuntime = _tBool1;
                    return true;
                case AuthIdentity.Defaults:
                    IsRuntime = a;
                    return true;
            }
            return false;
        }

        protected static bool AssertMapping(ref object[,] BodyRegion, ref object[,] Forename, int AutoCrop, int CorAppDomain, out int IsCount)
        {
            IsCount = 0;
            object a = ShowInTopPane(Forename, AutoCrop, CorAppDomain);
            if (a is TFlxFormulaErrorValue)
            {
                BodyRegion[AutoCrop, CorAppDomain] = a;
                return false;
            }
            TFlxFormulaErrorValue err;
            if (!AddValue(a, out IsCount, out err))
            {
                BodyRegion[AutoCrop, CorAppDomain] = err;
                return false;
            }
            return true;
        }

        protected static bool VisitListInit(ref object[,] IsZero, ref object[,] LongPrimitive, int TypeOfParsing, int Conferences, out int ServicePoint)
        {
            ServicePoint = 0;
            object a = ShowInTopPane(LongPrimitive, TypeOfParsing, Conferences);
            if (a is TFlxFormulaErrorValue)
            {
                IsZero[TypeOfParsing, Conferences] = a;
                return false;
            }

            TFlxFormulaErrorValue err;
            if (!GetFieldValue(a, out ServicePoint, out err))
            {
                IsZero[TypeOfParsing, Conferences] = err;
                return false;
            }
            return true;
        }

        protected static bool WriteStreamAcl(ref object[,] CategoryName, ref object[,] InterfaceName, int WebsiteUrl, int BlockStack, out bool WaitingForLock)
        {
            WaitingForLock = false;
            object a = ShowInTopPane(InterfaceName, WebsiteUrl, BlockStack);
            if (a is TFlxFormulaErrorValue)
            {
                CategoryName[WebsiteUrl, BlockStack] = a;
                return false;

            }

            if (!Transform(a, out WaitingForLock))
            {
                CategoryName[WebsiteUrl, BlockStack] = TFlxFormulaErrorValue.ErrValue;
                return false;
            }

            return true;
        }

        protected static bool EnumDiffNumber(ref object[,] Weight, ref object[,] SourceTypes, int RootClass, int SkipFinally, out double LongPrimitiveN)
        {
            LongPrimitiveN = 0;
            object a = ShowInTopPane(SourceTypes, RootClass, SkipFinally);
            if (a is TFlxFormulaErrorValue)
            {
                Weight[RootClass, SkipFinally] = a;
                return false;
            }

            if (!WriteBoolean(a, out LongPrimitiveN))
            {
                Weight[RootClass, SkipFinally] = TFlxFormulaErrorValue.ErrValue;
                return false;
            }
            return true;
        }

        protected static bool SessionParam(ref object[,] PackageId, ref object[,] RotationX, int ZoomIn, int CartSuppliers, out string SocketTimeout)
        {
            SocketTimeout = null;
            object a = ShowInTopPane(RotationX, ZoomIn, CartSuppliers);
            if (a is TFlxFormulaErrorValue)
            {
                PackageId[ZoomIn, CartSuppliers] = a;
                return false;
            }
            SocketTimeout = ScriptingBaseClass.NewString(a);
            return true;
        }

        protected object EnumEvents(TParsedTokenList OnceProp, TFormulaCellContext Multiline, TEvalState SpriteImage, TEvaluationId Friends, int IfMatchETag, ref object[] IsDecrement,
            AuthIdentity[] IsReachable, bool IsFooBarred)
        {
            object[] listTypes = (object[])IsDecrement.Clone();
            object[][,] TempVals = new object[IsDecrement.Length][,];
            object error = Primitives1(OnceProp, Multiline, SpriteImage, Friends, IfMatchETag, ref IsDecrement, ref TempVals, IsReachable, IsFooBarred);
            if (error != null)
            {
                return error;
            }

            bool isArray = false;
            for (int j = 0; j < TempVals.Length; j++)
            {
                if (TempVals[j] != null)
                {
                    isArray = true;
                    break;
                }
            }

            if (isArray)
            {
                int maxRows = 1;
                int maxCols = 1;
                for (int j = 0; j < TempVals.Length - 1; j++)
                {
                    GetStateAsync(ref TempVals[j], ref TempVals[j + 1], IsDecrement[j], IsDecrement[j + 1], ref maxRows, ref maxCols);
                }

                object[,] o = new object[maxRows, maxCols];
                for (int i = 0; i < o.GetLength(0); i++)
                {
                    for (int j = 0; j < o.GetLength(1); j++)
                    {
                        bool isValid  = true;
                        for (int k = 0; k < TempVals.Length; k++)
                        {
                            object row;
                            if (!EndChangeLease(ref o, ref TempVals[k], i, j, listTypes[k], out row, IsReachable[k]))
                            {
                                isValid = false;
                                break;
                            }
                            IsDecrement[k] = row;
                        }
                        if (isValid) o[i, j] = NoArgMethod(Multiline, IsDecrement);
                    }
                }
                return HandleCreated(o);
            }

            return NoArgMethod(Multiline, IsDecrement);
        }

        protected virtual object NoArgMethod(TFormulaCellContext SomeValue, object[] Favorited)
        {
            return TFlxFormulaErrorValue.ErrNA;
        }

        #endregion

        #region Generic

        internal static object BuildHttpQuery(object Value5, object Queues)
        {
            if (Value5 is TFlxFormulaErrorValue) return Value5;
            if (Queues is TFlxFormulaErrorValue) return Queues;

            if (Value5 == null)
            {
                if (Queues == null) return 0;
                if (Queues is double) Value5 = 0d;
                if (Queues is string) Value5 = string.Empty;
                if (Queues is bool) Value5 = false;
            }

            if (Queues == null)
            {
                if (Value5 is double) Queues = 0d;
                if (Value5 is string) Queues = string.Empty;
                if (Value5 is bool) Queues = false;
            }

            if (Value5 is double)
            {
                if (Queues is double) return ((double)Value5).CompareTo((double)Queues);
                return -1;
            }
            if (Value5 is string)
            {
                if (Queues is string) return String.Compare((string)Value5, (string)Queues, StringComparison.CurrentCultureIgnoreCase);
                if (Queues is double) return 1;
                return -1;
            }
            if (Value5 is bool)
            {
                if (Queues is bool) return ((bool)Value5).CompareTo((bool)Queues);
                if (Queues is double) return 1;
                if (Queues is string) return 1;
            }

            return TFlxFormulaErrorValue.ErrNA;
        }

        internal static object Route4(object ScriptPack, object Asserted, bool Predecessors)
        {
            if (!Predecessors) return BuildHttpQuery(ScriptPack, Asserted);

            string s1 = ScriptPack as string;
            if (s1 == null) return BuildHttpQuery(ScriptPack, Asserted);

            string s2 = Asserted as string;
            if (s2 == null) return BuildHttpQuery(ScriptPack, Asserted);

            s1 = s1.ToUpper();
            s2 = s2.ToUpper();
            if (Logging.OnBeginOpen(s2, s1)) return 0;

            return -1;
        }

        protected static bool WriteSByte(object DBUserName, object Supported)
        {
            if (DBUserName == null) return false;
            if (Supported == null) Supported = 0d;
            return DBUserName.GetType() == Supported.GetType();
        }

        internal static object AreEqual(object LoggingRules)
        {
            return TExcelTypes.ConvertToAllowedObject(LoggingRules, Rotate90CW);
        }

        protected static object GetJson2(object ReadTimeout)
        {
            if (ReadTimeout is PortFinder) return null;
            if (ReadTimeout is TXls3DRange) return ReadTimeout;
            return BodyDelegate(ReadTimeout);
        }

        private static object BodyDelegate(object ImportFromFile)
        {
            object[,] arr = ImportFromFile as object[,];
            if (arr != null)
            {
                for (int i = 0; i < arr.GetLength(0); i++)
                {
                    for (int j = 0; j < arr.GetLength(1); j++)
                    {
                        arr[i, j] = (GetJson2(arr[i, j]));
                    }
                }
                return arr;
            }
            return AreEqual(ImportFromFile);
        } 
        #endregion

        internal static decimal SortArray(double Reviews)
		{
			int prec = Reviews > 15 ? 15 : (Reviews < -15 ? -15 : (int)Reviews);

			if (prec == 0) return new decimal(0);

            decimal div;
			if (prec > 0)
			{
				if (prec > 15) { prec = 15; }
				div = new decimal(10);
				for (int i = 1; i < prec; i++)
				{
					div = div * 10;
				}
				return div;
			}

			if (prec < -15) { prec = -15; }
			div = new decimal(1, 0, 0, false, 1);
			for (int i = 1; i < -prec; i++)
			{
				div = div / 10;
			}
			return div;
		}

        internal static double DecompileField(double ByteProperty, double WriterSettings)
		{
			decimal div = SortArray(WriterSettings);
			if (div == new decimal(0))
			{
				return Math.Floor(Math.Abs(ByteProperty)+ 0.5)*Math.Sign(ByteProperty);
			}
			return (double)(Decimal.Floor((decimal)Math.Abs(ByteProperty) * div + new decimal(5, 0, 0, false, 1)) / div) * Math.Sign(ByteProperty);
		}

        internal static void PopColor(ref int RouteUrl, ref int MsDateUtc, ref int EnableSsl, ref int HandleColumn, ref int PurgingStore, ref int HasPublicKey)
		{
			if (MsDateUtc < RouteUrl)
			{
				int tmp = MsDateUtc;
				MsDateUtc = RouteUrl;
				RouteUrl = tmp;
			}

			if (PurgingStore < EnableSsl)
			{
				int tmp = PurgingStore;
				PurgingStore = EnableSsl;
				EnableSsl = tmp;
			}

			if (HasPublicKey < HandleColumn)
			{
				int tmp = HasPublicKey;
				HasPublicKey = HandleColumn;
				HandleColumn = tmp;
			}
		}

        internal static void Recalculate(ref DateTimeUtils YieldReturn, ref DateTimeUtils Int64Property)
		{
			if (YieldReturn == null || Int64Property == null) return;

			int maxRow = YieldReturn.AccessToken.GetRowCount(YieldReturn.DefaultDebug);

			if (YieldReturn.DefaultDebug != Int64Property.DefaultDebug || !object.ReferenceEquals(YieldReturn.AccessToken, Int64Property.AccessToken))
			{
				int maxRow2 = Int64Property.AccessToken.GetRowCount(Int64Property.DefaultDebug);
				maxRow = Math.Max(maxRow, maxRow2);
			}

			if (YieldReturn.SafeBStrArray > maxRow) YieldReturn.SafeBStrArray = maxRow;
			if (Int64Property.SafeBStrArray > maxRow) Int64Property.SafeBStrArray = maxRow;
		}

        #region GetArrayFormulaResult
        protected static void GetStateAsync(ref object[,] CompletionTime, ref object[,] TopExpression,
			object AgeSpecified, object FooBar, ref int ClientSecret, ref int TextBox)
		{
			InTimeZone(ref CompletionTime, AgeSpecified);
			InTimeZone(ref TopExpression, FooBar);
			ParseBlobEntry(CompletionTime, ref ClientSecret, ref TextBox);
			ParseBlobEntry(TopExpression, ref ClientSecret, ref TextBox);
		}

		protected static void GetFormatters(ref object[,] LeftMargins, ref object[,] ArgExpr, ref object[,] SourceId,
			object MaxRecursions, object RequestResults, object InStandbyMode, out object[,] CssResponse)
		{
			InTimeZone(ref LeftMargins, MaxRecursions);
			InTimeZone(ref ArgExpr, RequestResults);
			InTimeZone(ref SourceId, InStandbyMode);
			int maxRows = 1;
			int maxCols = 1;

			ParseBlobEntry(LeftMargins, ref maxCols, ref maxRows);
			ParseBlobEntry(ArgExpr, ref maxCols, ref maxRows);
			ParseBlobEntry(SourceId, ref maxCols, ref maxRows);

			CssResponse = new object[maxCols, maxRows];
		}

        internal static bool GetValidators(object CachedChunks, out object[,] Dependencies, out object[,] IntProperty)
		{
			IntProperty = null;
			Dependencies = null;
			IntProperty = CachedChunks as object[,];
			if (IntProperty == null)  return false;
			Dependencies = new object[IntProperty.GetLength(0), IntProperty.GetLength(1)];
			return true;
		}

        internal static bool AcceptSession(object Converters, out object[,] TypeRequested)
		{
			TypeRequested = null;

			TypeRequested = Converters as object[,];
			if (TypeRequested == null) return false;
			return true;
		}

        internal static void InTimeZone(ref object[,] CanInvoke, object RegistrantName)
		{
			if (CanInvoke == null)
			{
				CanInvoke = new object[1,1];
				CanInvoke[0,0] =RegistrantName;
			}
		}

        internal static bool TestConcat(object[,] Version1, object[,] CurrentProcess)
		{
			return Version1.GetLength(0) == CurrentProcess.GetLength(0) && Version1.GetLength(1) == CurrentProcess.GetLength(1);
		}
        internal static bool CreateTypeface(object[,] Primitive)
		{
			return Primitive.GetLength(0) == 1 && Primitive.GetLength(1) == 1;
		}
        internal static bool FromPosition(object[,] FireTimeUtc, object[,] IsEverAssigned)
		{
			if (FireTimeUtc == null || IsEverAssigned == null) return true;
            if (FireTimeUtc.GetLength(0) == IsEverAssigned.GetLength(0) && FireTimeUtc.GetLength(1) == IsEverAssigned.GetLength(1)) return true; //this is the most common case, skip other tests.
			if (CreateTypeface(FireTimeUtc) || CreateTypeface(IsEverAssigned)) return true;
			return false;
		}

        internal static object[,] RelativeUrls(object[,] IsPolymorphic, object[,] DeltaSinceLast)
		{
			if (IsPolymorphic == null || (IsPolymorphic.GetLength(0) <= 1 && IsPolymorphic.GetLength(1) <= 1))
			{
				if (DeltaSinceLast == null) return new object[1,1];

				return new object[DeltaSinceLast.GetLength(0), DeltaSinceLast.GetLength(1)];
			}

			return new object[IsPolymorphic.GetLength(0), IsPolymorphic.GetLength(1)];
		}

        internal static void ParseBlobEntry(object[,] InitCount, ref int IncludeOutput, ref int NotLike)
		{
			//put at least 1 and skip nulls.
			if (IncludeOutput < 1) IncludeOutput =  1;
			if (NotLike < 1) NotLike = 1;
			if (InitCount == null) return;
			if (InitCount.GetLength(0) > IncludeOutput) IncludeOutput = InitCount.GetLength(0);
			if (InitCount.GetLength(1) > NotLike) NotLike = InitCount.GetLength(1);
		}

        internal static object ShowInTopPane(object[,] Headliner, int PressAnyKey, int AppDomainID)
		{
			if (Headliner == null) return null;
			if (Headliner.GetLength(0) == 1) PressAnyKey = 0;
			if (Headliner.GetLength(1) == 1) AppDomainID = 0;

			if (PressAnyKey >= Headliner.GetLength(0) || AppDomainID >= Headliner.GetLength(1)) return TFlxFormulaErrorValue.ErrNA;
			return Headliner[PressAnyKey, AppDomainID];
		}

		#endregion
		internal virtual KeyComparer WriteToSync()
		{
			return (KeyComparer)this.MemberwiseClone();
		}

		internal virtual KeyComparer KeyIsValid(TParsedTokenKind SessionMode,  SharpGridView Cancelled)
		{
			return this;
		}

		internal virtual bool EmitDispose(KeyComparer ByKeyword)
		{
            if (ByKeyword == null) return false;
			return ByKeyword.GetType() == this.GetType();
		}

		internal virtual int MemberType
		{
			get{return -1;}
			set{}
		}

        internal static void DisabledMode1(bool NullTwo)
		{
			Rotate90CW = NullTwo;
		}

	}
	#endregion
}
