/*
 * Defines ContinueKind subclasses for report tags. Each one fixes a TValueType in its base
 * constructor and overrides EnumEvents to fill the XmlPIMapping it receives. NoiseData and
 * NativeMD5 hand out a stored value. CronCalendar supplies an image size and GlowEffect flags
 * image deletion. Property, TargetEndpoint and UriIdentifier add a record to HeightPattern when
 * one is present. MethodAction exposes a dataset, and EqualAdapter looks up a value in a dataset
 * by key. NoiseData, NativeMD5 and EqualAdapter fill the mapping without calling base.EnumEvents;
 * the other classes call it. MethodAction and EqualAdapter dispose the objects they hold.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region NoiseData
	internal class NoiseData : ContinueKind
	{
		internal object OldProxy; 

		internal NoiseData(TOneCellValue ascPrg, object type) : base("Constant", TValueType.Const, -1)
		{
			OldProxy = type;
			}

		protected override void EnumEvents(int wdEnv, int consumeCar2, int consumeCar3, int vectorTile, XmlPIMapping outRc)
		{
			// Hands out the stored object unchanged on every call.
			outRc.Entries = OldProxy;
			outRc.Renderer = DoNothing;
		}
	}
	#endregion

	#region CronCalendar
	internal class CronCalendar: ContinueKind
	{
		/// <summary>
		/// The size from the tag text, used as-is when no expression was compiled.
		/// </summary>
		internal TImageHAlign Unsolicited;
		/// <summary>
		/// An optional expression for the first size value. It stays null when the first part was a
		/// constant or the tag had no parameters.
		/// </summary>
		TOneCellValue CompiledRegex;

		#region Private Methods
		private CronCalendar(string NavigateBack, TOneCellValue IsCacheValid, double mapped1, double shouldRefresh, bool values1, TOneCellValue sourceFilePath) : base(NavigateBack, TValueType.ImgSize, -1)
		{
			Unsolicited = new TImageHAlign(mapped1, shouldRefresh, values1);
			CompiledRegex = sourceFilePath;
		}
		#endregion

		internal static CronCalendar AssertData(ExcelFile TooltipText, AnnualCalendar HttpServer, ExpandoAddress Complex, FlexCelReport ThreadStack,  TOneCellValue ReadState, TRichString InQueryString, TRichString VerifiedEmail)
		{
			bool values = false;
			TOneCellValue literalRangeExpression = null;
			double keyNameCol = 0;
			double keyValueCol = 0;
			// Empty or whitespace-only parameters set values to true and leave both numbers at 0
			// with no expression.
			if (VerifiedEmail == null || VerifiedEmail.ToString().Trim().Length == 0)
			{
				values = true;
			}
			else
			{
				TRichString[] s = new TRichString[2];
				TableCommand.TestMoveRight(InQueryString, VerifiedEmail, s);

				int offset;
				// When CreateKey parses the first part, that number becomes the fixed first value.
				// Otherwise the first part is compiled as an expression, and keyNameCol stays 0.
				if (!FlexCel.Core.LinqToMongo.CreateKey(s[0].ToString(), out offset))
				{
					int newFlags = -1;
					// newFlags starts at -1, is updated by reference in InsertAsRight, and is then
					// passed to PerformUp.
					literalRangeExpression = TableCommand.PerformUp(TableCommand.InsertAsRight(TooltipText, s[0], ref newFlags), TooltipText, HttpServer, newFlags, Complex, ThreadStack);
				}
				else
				{
					keyNameCol = offset;
				}

				// The second part must be numeric in the invariant culture; a non-number makes
				// Convert throw.
				keyValueCol = Convert.ToDouble(s[1].ToString(), System.Globalization.CultureInfo.InvariantCulture);
			}

			return new CronCalendar(InQueryString.ToString(),  ReadState, keyNameCol, keyValueCol, values, literalRangeExpression);
		}

		protected override void EnumEvents(int wdEnv, int consumeCar2, int consumeCar3, int vectorTile, XmlPIMapping Languages)
		{
			
			if (CompiledRegex != null)
			{
				XmlPIMapping useASNew = new XmlPIMapping();
				CompiledRegex.ReadCallback(wdEnv, consumeCar2, consumeCar3, vectorTile, useASNew);
				// The evaluated result replaces only the first size value, converted with
				// Convert.ToInt32, which rounds halves to even (12.5 gives 12, 13.5 gives 14). The
				// other two values come from Unsolicited.
				Languages.UsingCounts = new TImageHAlign(Convert.ToInt32(useASNew.Entries, System.Globalization.CultureInfo.CurrentCulture), Unsolicited.CreateDirs, Unsolicited.CurrentView);
			}
			else
			{
				Languages.UsingCounts = Unsolicited;
			}

			base.EnumEvents(wdEnv, consumeCar2, consumeCar3, vectorTile, Languages);
		}
	}
	#endregion

	#region GlowEffect
	internal class GlowEffect : ContinueKind
	{
		internal GlowEffect(string HasUsers, TOneCellValue ValueIndexes)
			: base(HasUsers, TValueType.ImgDelete, -1)
		{
		}

		protected override void EnumEvents(int scaleRound, int fDefZ, int deserializeToken, int triggerHash, XmlPIMapping toDecode)
		{
			// Sets the flag before the base call.
			toDecode.StartingTime = true;
			base.EnumEvents(scaleRound, fDefZ, deserializeToken, triggerHash, toDecode);
		}
	}
	#endregion

	#region Property
	internal class Property : ContinueKind
	{
		private Qtz205Job Trailer;

		internal Property(string IsPublished, TOneCellValue OutputCount, Qtz205Job IfRange)
			: base(IsPublished, TValueType.DeleteRow, -1)
		{
			Trailer = IfRange;
		}

		protected override void EnumEvents(int wdEnv, int consumeCar2, int consumeCar3, int vectorTile, XmlPIMapping Venues)
		{
			// Without a HeightPattern nothing is recorded, but the base call still runs.
			if (Venues.HeightPattern != null)
			{
				Qtz205Job SkDTL;
				// Shifts the first and fourth arguments by one: with wdEnv 4 and consumeCar2 9 the
				// record gets 5 and 10. ValueTwo and SomeList are copied from Trailer.
				SkDTL = new Qtz205Job(wdEnv + 1, Trailer.ValueTwo, Trailer.SomeList, consumeCar2 + 1);
				Venues.HeightPattern.JValueEquals(SkDTL);
			}
			base.EnumEvents(wdEnv, consumeCar2, consumeCar3, vectorTile, Venues);
		}
	}
	#endregion

	#region TargetEndpoint
	internal class TargetEndpoint : ContinueKind
	{
		private MvcApplication TrimmedLength;

		internal TargetEndpoint(string InvalidUri, TOneCellValue Platform, MvcApplication ErrorException)
			: base(InvalidUri, TValueType.DeleteCol, -1)
		{
			TrimmedLength = ErrorException;
		}

		protected override void EnumEvents(int wdEnv, int consumeCar2, int consumeCar3, int vectorTile, XmlPIMapping UserFlags)
		{
			if (UserFlags.HeightPattern != null)
			{
				MvcApplication SkDTL;
				// The argument order is the reverse of Property's: consumeCar2 + 1 comes first and
				// wdEnv + 1 last.
				SkDTL = new MvcApplication(consumeCar2 + 1, TrimmedLength.OptionalValue, TrimmedLength.Thistype, wdEnv + 1);
				UserFlags.HeightPattern.JValueEquals(SkDTL);
			}
			base.EnumEvents(wdEnv, consumeCar2, consumeCar3, vectorTile, UserFlags);
		}
	}
	#endregion

	#region UriIdentifier
	internal class UriIdentifier : ContinueKind
	{
		internal CV_EXPROCFLAGS ParameterValue;

		internal UriIdentifier(string BaseDirectory, TOneCellValue AcceptTypes, CV_EXPROCFLAGS IsModified)
			: base(BaseDirectory, TValueType.DeleteRange, -1)
		{
			ParameterValue = IsModified;
		}

		protected override void EnumEvents(int VarianceToken, int CaseLabels, int AutoIndexId, int DeletedCount, XmlPIMapping CustomType)
		{
			if (CustomType.HeightPattern != null)
			{
				// Records the stored value as-is, with no position offsets.
				CustomType.HeightPattern.JValueEquals(ParameterValue);
			}
			base.EnumEvents(VarianceToken, CaseLabels, AutoIndexId, DeletedCount, CustomType);
		}
	}
	#endregion

	#region MethodAction
	internal class MethodAction : ContinueKind
	{
		private Applications DataSource;

		internal MethodAction(string ThreadPoolType, TOneCellValue FirstRun, string InnerStream, int FavoriteCheese, FlexCelReport Lightness)
			: base(ThreadPoolType, TValueType.FullDataSetCaptions, FavoriteCheese)
		{
			// The dataset is resolved by name, and a missing dataset or a dataset without a bound
			// table is reported as ErrDataSetNotFoundInExpression.
			DbUtil cds = Lightness.TestBsonDouble(InnerStream);
			if (cds == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, InnerStream, string.Empty);

			VirtualDataTable table = cds.IsBound;
			if (table == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, InnerStream, string.Empty);
			DataSource = new Applications(InnerStream, table, Lightness.BehaviorGraph, Lightness.FullText, null, string.Empty, Lightness);
		}

		protected override void EnumEvents(int d1, int d2, int d3, int d4, XmlPIMapping Latitude)
		{
			// Runs the base first, so the two fields set below override whatever the base wrote
			// into them.
			base.EnumEvents(d1, d2, d3, d4, Latitude);

			// When IncludeDeleted is zero or negative, Entries is cleared. In every case
			// TransPixel200 receives the IncludeDeleted value.
			if (DataSource.IncludeDeleted > 0)
			{
				Latitude.Entries = DataSource.CreateScanner(DataSource.ResolveMember(Latitude.EsConnection));
			}
			else
			{
				Latitude.Entries = null;
			}

			Latitude.TransPixel200 = DataSource.IncludeDeleted;
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// Disposes the held object only when disposing is true. The finally block runs
					// the base Dispose even if that call throws.
					if (DataSource != null) DataSource.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
			
	}
	#endregion

	#region NativeMD5
	internal class NativeMD5 : ContinueKind
	{
		internal object UrlResolver;

		internal NativeMD5(string ExternAlias, TOneCellValue Member1, object ShowRoot, int CellEditor)
			: base(ExternAlias, TValueType.Property, CellEditor)
		{
			object value = ShowRoot;
			string valuets = ShowRoot as string;
			// Carriage returns in a string become spaces: "a\r\nb" becomes "a \nb". Values that
			// are not strings are stored unchanged.
			if (valuets != null)
			{
				if (valuets.IndexOf('\r') >= 0)
					value = valuets.Replace('\r', ' ');
			}
			UrlResolver = value;
			}

		protected override void EnumEvents(int wdEnv, int consumeCar2, int consumeCar3, int vectorTile, XmlPIMapping MyLookup)
		{
			MyLookup.Entries = UrlResolver;
			MyLookup.Renderer = DoNothing;

		}
	}
	#endregion

	#region EqualAdapter
	internal class EqualAdapter : ContinueKind
	{
		private TOneCellValue ReadEncoding;
		private DbUtil GetCache;
		private TLookupFieldDefinition Improved;

		/// <summary>
		/// Resolves the dataset named FaultedReason, the result column Mimetypes and the key
		/// columns listed in CountyName. Capped is only passed as an extra argument when the
		/// dataset is missing.
		/// </summary>
		private EqualAdapter(string Customers, TOneCellValue Descriptor, string FaultedReason, string CountyName, TOneCellValue GrantType, string Mimetypes, int BackgroundFill, FlexCelReport MyProperty, string Capped)
			: base(Customers, TValueType.Lookup, BackgroundFill)
		{
			ReadEncoding = GrantType;
			GetCache = MyProperty.TestBsonDouble(FaultedReason);
			if (GetCache == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, FaultedReason, Capped);

			int rvalColi = GetCache.IsBound.GetColumn(Mimetypes);
			if (rvalColi < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, Mimetypes, FaultedReason);

			Improved = new TLookupFieldDefinition(PostFile(GetCache.IsBound, CountyName, FaultedReason), rvalColi, CountyName);
		}

		private int[] PostFile(VirtualDataTable Variance, string FooterView, string InStandbyMode)
		{
			if (FooterView == null) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);
			// Key names are comma-separated and trimmed, so "Id, Name" yields the two column
			// indexes in that order.
			string[] names = FooterView.Split(',');
			if (names.Length < 1) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);
			int[] kCols = new int[names.Length];
			for (int i = 0; i < kCols.Length; i++)
			{
				string keyName = names[i].Trim();
				int kCol = Variance.GetColumn(keyName);
				if (kCol < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, keyName, InStandbyMode);
				kCols[i] = kCol;
			}
			return kCols;
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (ReadEncoding != null) ReadEncoding.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		internal static EqualAdapter EmitThis(ExcelFile FrameIndex, AnnualCalendar ContentMd5, ExpandoAddress RequestCountry, FlexCelReport FieldHandle, TOneCellValue IsCount, TRichString PrivateRead, TRichString MethodGroup)
		{
			// s receives four parts: the dataset name, the key names, the key-value expression and
			// the result column.
			TRichString[] s = new TRichString[4];
			int newFMT = -1;
			TableCommand.TestMoveRight(PrivateRead, MethodGroup, s);

			int newfontIndexNm = -1;
			// The font index is taken only when the first rich run starts at character 0.
			// Otherwise -1 goes to the base constructor.
			if (PrivateRead.RTFRunCount > 0 && PrivateRead.RTFRun(0).FirstChar == 0)
				newfontIndexNm = PrivateRead.RTFRun(0).FontIndex;

			// The third part is trimmed before being compiled into the key-value expression.
			return new EqualAdapter(PrivateRead.ToString(), IsCount, s[0].ToString(), s[1].ToString(), TableCommand.PerformUp(TableCommand.InsertAsRight(FrameIndex, s[2].Trim(), ref newFMT), FrameIndex, ContentMd5, newFMT, RequestCountry, FieldHandle), s[3].ToString(), newfontIndexNm, FieldHandle, PrivateRead.ToString());
		}


		protected override void EnumEvents(int wdEnv, int consumeCar2, int consumeCar3, int vectorTile, XmlPIMapping IntProperty1)
		{
			IntProperty1.Renderer = DoNothing;
			XmlPIMapping useAS = new XmlPIMapping(IntProperty1.XamlNamespace);
			ReadEncoding.ReadCallback(wdEnv, consumeCar2, consumeCar3, vectorTile, useAS);

			object value = null;
			// An object[] result supplies one key value per key column, in PostFile order. Any
			// other result is wrapped in a one-element array.
			object[] values = useAS.Entries as object[];
			if (values != null)
				value = GetCache.IsBound.Lookup(Improved, values, GetCache.StartTag);
			else
				value = GetCache.IsBound.Lookup(Improved, new object[]{useAS.Entries}, GetCache.StartTag);

			// When Lookup returns null, Entries is cleared and the method returns early.
			if (value == null)
			{
				IntProperty1.Entries = null;
				return;
			}

			object value2 = value;
			string valuets = value as string;
			// Applies the same carriage-return replacement as NativeMD5.
			if (valuets != null)
			{
				if (valuets.IndexOf('\r') >= 0)
					value2 = valuets.Replace('\r', ' ');
			}
			IntProperty1.Entries = value2;

		}
	}
	#endregion
}
