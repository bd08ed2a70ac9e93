/*
 * Holds parsed report tags that yield values: a joined list of table values, an array, a text
 * expression, a cell value, an include, a regex result, a cell reference, an HTML flag, a
 * defined-name check and a bit test. Each class derives from GeoJsonObject and overrides
 * FutureDate to write its result into the given TextMarker's WriteLong and, in most cases, to copy
 * Backward into IsShadowing. Static builders split the tag text into arguments, turn each one into
 * a child TOneCellValue through MvxViewModel.DoSend, and check argument counts and keywords,
 * raising errors through FlxMessages.ThrowException. Classes that own child values release them in
 * Dispose before calling the base Dispose. MongoUser only groups two arrays of values so that they
 * can be disposed together.
 */
#region Uses


using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using System.Reflection;

#endregion

#pragma warning disable 1591

namespace FlexCel.Report
{
	/// <summary>
	/// Tag value that walks the records of a table and joins each non-empty value into one string,
	/// with CorPublish placed between items.
	/// </summary>
	internal class OpenIdSelector : Driver 
	{
		#region Variables
		/// <summary>
		/// Separator placed between joined items. GetSingleton sets it to a single space when the
		/// second argument is missing.
		/// </summary>
		private string CorPublish;
		#endregion
	
		#region Constructors
		private OpenIdSelector(string  @HeaderView, TOneCellValue  @EnableSsl, 
			ModuleTable @CatchToken, int @ShowBaseTypes,
			OffOnConverter @RequiredInput, OffOnConverter @IntProperty, string @EndCharacters, 
			string @RequestOptions, TValueType @IsCharSetAuto)
			 : base(@HeaderView, @EnableSsl, @CatchToken, @ShowBaseTypes, 
			@RequiredInput, @IntProperty, @EndCharacters, @IsCharSetAuto)
		{
			CorPublish = @RequestOptions;
		}
		#endregion

		internal static GeoJsonObject  @GetSingleton(FlexCel.Core.ExcelFile @ActiveText, OPWrapper2 @LineTerminator,
			int @IsZeroInteger, TOneCellValue @ErrorImagePath, 
			FlexCel.Core.TRichString @EventParsing, FlexCel.Core.TRichString @SpanColor,
			ModuleTable @StartYear, FlexCelReport @PositionMode)
		{
			FlexCel.Core.TRichString[] @Result = new FlexCel.Core.TRichString[4];
			MvxViewModel.@TestGetMore(@EventParsing, @SpanColor, @Result, true);
			string  @Assembly;
			string  @Xls;
			FlexCel.Core.TRichString  @OpenNewConn;
			UnfocusEffect.@EnumAddition(@Result[0], out @Assembly, out @Xls, out  @OpenNewConn, @Result[2] != null);
			// The separator is converted with the invariant culture so that the same template
			// gives the same text on every machine locale.
			string @UserCetTranslationProps = @Result[1] == null ? " " : System.@Convert.ToString(MvxViewModel.@GetIdMember(@Result[1]),System.Globalization.CultureInfo.InvariantCulture);

			ModuleTable @NewTable = @PositionMode.@Prefers(@StartYear, @Assembly, (string)@EventParsing);
			OffOnConverter @UpdateEvents = null;
			// An argument that is blank after Trim counts as missing, so a tag written with an
			// empty slot behaves like one without that argument.
			if (@Result[2] != null && @Result[2].ToString().Trim().Length > 0) 
			{
				@UpdateEvents = new OffOnConverter(@Result[2].ToString(), @ActiveText, @NewTable, @PositionMode, @LineTerminator);
			}
			
			OffOnConverter @Compile = null;
			if (@Result[3] != null && @Result[3].ToString().Trim().Length > 0)
			{
				@Compile = new OffOnConverter(@Result[3].ToString(), @ActiveText, @NewTable, @PositionMode, @LineTerminator);
			}

			// Stays -1 whenever a third-argument expression exists, because the values then come
			// from that expression and not from a column.
			int @UpdateVersion = -1;
			if (@UpdateEvents == null) @UpdateVersion = @NewTable.@Whatever.@TrickyCast5(@Xls);
			return new OpenIdSelector(System.@Convert.ToString((string)@EventParsing,System.Globalization.CultureInfo.CurrentCulture), 
				@ErrorImagePath, @NewTable, @UpdateVersion, @UpdateEvents, @Compile, FlexCel.Core.SparkleConfig.@GetColumnsTest(@Result[2]), @UserCetTranslationProps, TValueType.@Aggregate);
		}

		protected override void @FutureDate(int @Greeting, int @AsBsonValue, int @MaxRecursions, int @ClassName, TextMarker @Int32N)
		{
			@Int32N.@IsShadowing = @Backward;
			ListReader @IsLeft = @ValueSize.@Whatever;
			// The loop runs from UpdateBehavior until NameParameter returns true. ValueFor sits in
			// the finally, so it also runs on passes that end with continue, and the reader moves
			// forward on every record.
			@IsLeft.@UpdateBehavior();
			System.Text.StringBuilder @LastWreadln = new System.Text.StringBuilder();
			bool @NoSavedString = true;
			while(!@IsLeft.@NameParameter())
			{
				try
				{
					// Records for which TestReIndex returns true add neither a value nor a
					// separator.
					if (@TestReIndex(@IsLeft, @Greeting, @AsBsonValue, @MaxRecursions, @ClassName, @Int32N)) continue;
					object @Value = @Activated(@IsLeft, @Greeting, @AsBsonValue, @MaxRecursions, @ClassName, @Int32N);
					// Null values, and values flagged by DistinctBy, are skipped without a
					// separator. For example, the values "a", null and "b" joined with ", " give
					// "a, b".
					if (FlexCel.Core.ArgumentHelper.@DistinctBy(@Value) || @Value == null) continue;
					// NoSavedString is true until the first value is added, so the separator only
					// goes between items and never before the first one.
					if (!@NoSavedString && CorPublish != null) @LastWreadln.Append(CorPublish);
					@LastWreadln.Append(@Value.ToString());
					@NoSavedString = false;
				}
				finally
				{
					@IsLeft.@ValueFor();
				}
			}

			// If no record gave a value, the result is an empty string.
			@Int32N.@WriteLong = @LastWreadln.ToString();
		}

	}

	/// <summary>
	/// Array tag value. Each element is a child TOneCellValue, and evaluation produces an object[]
	/// with one slot per element.
	/// </summary>
	internal class BigInteger : GeoJsonObject
	{
		#region Variables
		internal TOneCellValue[] @Inited;
		#endregion

		#region Constructors
		internal BigInteger (string  @BuiltinType, TOneCellValue  @ResponseStatus, TOneCellValue[] @RouteName)
			: base(@BuiltinType, TValueType.@Array, -1)
		{
			@Inited = @RouteName;
		}
		#endregion

		/// <summary>
		/// Splits the tag into its elements with ApplyOpacity and turns each element into a child
		/// value with DoSend. The array has as many slots as there were elements, so a tag with no
		/// elements gives an empty array.
		/// </summary>
		internal static BigInteger @GetLines3(FlexCel.Core.ExcelFile @FilteredItems, OPWrapper2 @IsComplex, 
			ModuleTable @MasterColumn, FlexCelReport @DirectionToken, 
			TOneCellValue @LabelToken,  FlexCel.Core.TRichString @ImplicitAuth,  FlexCel.Core.TRichString @TenantName)
		{
			List<FlexCel.Core.TRichString> @Elements = new List<FlexCel.Core.TRichString>();
			// @Cu starts at -1 and is passed by ref. Whatever ComRelease leaves in it for one
			// element is the starting value for the next element, and the same value is also
			// passed to DoSend.
			int @Cu = -1;
			MvxViewModel.@ApplyOpacity(@ImplicitAuth, @TenantName, @Elements);
			TOneCellValue[] @ResultFormulas = new TOneCellValue[@Elements.Count];
			for (int @I = 0; @I < @ResultFormulas.Length; @I++)
			{
				@ResultFormulas[@I] = MvxViewModel.@DoSend(MvxViewModel.@ComRelease(@FilteredItems, @Elements[@I], ref @Cu), @FilteredItems, @IsComplex, @Cu, @MasterColumn, @DirectionToken);
			}

			return new BigInteger(@ImplicitAuth.ToString(), @LabelToken, @ResultFormulas);
		}

		/// <summary>
		/// Evaluates every child into one reused TextMarker and copies each WriteLong into the
		/// result array. Because the marker is reused, each child's result must be copied out
		/// before the next pass.
		/// </summary>
		protected override void @FutureDate(int @StringProperty, int @Balance, int @DBHost, int @FillColor, TextMarker @ReadMode)
		{
			object[] @EnduserCols = new object[@Inited.Length];
			TextMarker @ColWhere = new TextMarker();
			for (int @I = 0; @I < @EnduserCols.Length; @I++)
			{
				// TestAddSet runs on the marker before every child, and SpinInLow is copied from
				// the outer marker, so each child starts from the same marker state.
				@ColWhere.@TestAddSet();
				@ColWhere.@SpinInLow = @ReadMode.@SpinInLow;
				@Inited[@I].@ReceiveMessage(@StringProperty, @Balance, @DBHost, @FillColor, @ColWhere);
				@EnduserCols[@I] = @ColWhere.@WriteLong;
			}

			@ReadMode.@WriteLong = @EnduserCols;
			@ReadMode.@IsShadowing = @Backward;
		}
	}

	/// <summary>
	/// Tag value that hands evaluation to an OffOnConverter expression.
	/// </summary>
	internal class StringConcat : GeoJsonObject
	{
		#region Variables
		private OffOnConverter @DeltaBackoff;
		#endregion

		#region Constructors
		internal StringConcat (string  @Orderer, TOneCellValue  @NextCommandId, 
			OffOnConverter @SourceContext)
			: base(@Orderer, TValueType.@Evaluate, -1)
		{
			@DeltaBackoff = @SourceContext;
		}
		#endregion

		protected override void @FutureDate(int @EditMode, int @Attendance, int @ItemId, int @WhileToken, TextMarker @WorkersHandler)
		{
			// Passes the position together with the outer marker's SpinInLow and Token into
			// Test2798, and stores what it returns as this tag's result.
			@WorkersHandler.@WriteLong = @DeltaBackoff.@Test2798(@EditMode, @Attendance, @ItemId, @WhileToken, @WorkersHandler.@SpinInLow, @WorkersHandler.@Token);
			@WorkersHandler.@IsShadowing = @Backward;
		}

		internal override TOneCellValue @AddEntryMethod()
		{
			// Hands back whatever UpdateContent of the wrapped expression returns, not a value
			// held by this class.
			return @DeltaBackoff.@UpdateContent();
		}
	}

	/// <summary>
	/// Tag value that takes another cell's contents, parsed once when the tag is built, and returns
	/// them when evaluated.
	/// </summary>
	internal class Future : GeoJsonObject
	{
		#region Variables
		private TOneCellValue  @CastConverters;
		#endregion

		#region Constructors
		internal Future (string @DbBinaryType, TOneCellValue @TokenAccessKey, TOneCellValue @WebMethod, int @ShouldIgnore) 
			: base(@DbBinaryType, TValueType.Equal, @ShouldIgnore)
		{
			@CastConverters = @WebMethod;
		}
		#endregion

		/// <summary>
		/// Reads the referenced cell, which may be on another sheet, turns its contents into a
		/// value with DoSend, and guards against circular references through the Alignment3 set.
		/// </summary>
		internal static Future @AddColumns(FlexCel.Core.ExcelFile @Int32Value, OPWrapper2 @IsNewSlot, int @LastExtentSize,
			ModuleTable @CurrentPC, FlexCelReport @ShowIcon,
			string @ExpiresColumn, TOneCellValue @ContentToShow, FlexCel.Core.TRichString @ThreadLocks, int @GroupName) 
		{
			#region SheetName Resolution
			string @Assembly = @ThreadLocks.@ToString();
			// The active sheet is saved here and restored in the outer finally. Switching sheets
			// to read the cell therefore never changes the caller's sheet, even if an error is
			// thrown.
			int @HoldingSheet = @Int32Value.@ActiveSheet;
			try
			{
				string @ExSepStr = FlexCel.Core.TFormulaMessages.@TokenString(TFormulaToken.fmExternalRef);
				// If the text holds the external-reference separator, the part before it names the
				// sheet and the address starts one character after it. For example, "Data" +
				// separator + "B3" selects sheet Data and address B3.
				int @Jst = @Assembly.@IndexOf(@ExSepStr, StringComparison.@Ordinal);
				if (@Jst >= 0)
				{
					@Int32Value.@ActiveSheetByName = @Assembly.@Substring(0, @Jst);
					@Assembly = @Assembly.@Substring(@Jst + 1);
				}
			#endregion

				TCellAddress @TcA = new TCellAddress(@Assembly);

				// The key joins the upper-cased sheet name and the cell reference, so one cell
				// maps to one key whatever its letter case. If the key is already in the set, the
				// cell is being read again inside its own evaluation.
				string @CirKey = @Int32Value.@SheetName.@ToUpperInvariant() + @ExSepStr + @TcA.@CellRef;
				if (@IsNewSlot.@Alignment3.@ContainsKey(@CirKey))
				{
					FlexCel.Core.FlxMessages.@ThrowException(FlexCel.Core.FlxErr.@ErrCircularReference, @CirKey);
				}

				// The key is added before the cell is evaluated and removed in the finally below.
				// Only the cells on the current chain of evaluation are in the set, so two
				// separate reads of the same cell are not reported as circular.
				@IsNewSlot.@Alignment3.@Add(@CirKey, @CirKey);

				TOneCellValue @CellValue;
				try
				{
					@CellValue = MvxViewModel.@DoSend(@Int32Value.@GetCellValue(@TcA.@Row, @TcA.@Col), @Int32Value, @IsNewSlot, @LastExtentSize, @CurrentPC, @ShowIcon);
				}
				finally
				{
					@IsNewSlot.@Alignment3.@Remove(@CirKey);
				}

				return new Future(@ExpiresColumn, @ContentToShow, 
					@CellValue, 
					@GroupName);
			}
			finally
			{
				@Int32Value.@ActiveSheet = @HoldingSheet;
			}
		}

		protected override void @Dispose(bool @DataForSpan)
		{
			try
			{
				if (@DataForSpan)
				{
					if (@CastConverters != null) @CastConverters.@Dispose();
				}
			}
			finally
			{
				base.@Dispose(@DataForSpan);
			}
		}

		/// <summary>
		/// Evaluation goes straight to the stored cell value, using the caller's own marker and
		/// position.
		/// </summary>
		protected override void @FutureDate(int @ValueIUser, int @ZoomCollection, int @InternalHttpIp, int @NumberToLimit, TextMarker @AreaUrl)
		{
			@AreaUrl.@IsShadowing = @Backward;
			@CastConverters.@ReceiveMessage(@ValueIUser, @ZoomCollection, @InternalHttpIp, @NumberToLimit, @AreaUrl);
		}

		/// <summary>
		/// Returns the stored value whatever arguments are passed.
		/// </summary>
		internal override TOneCellValue @BasicDefault(int @HasYield, int @ForToken, int @BoolProperty, int @MinLevel, Event1 @CreditCard, int @BaseString)
		{
			return @CastConverters;
		}
	}

	/// <summary>
	/// Include tag. It holds the WordList built from the included data, plus two flags that say
	/// whether rows and/or columns are copied.
	/// </summary>
	internal class DHParameters : GeoJsonObject
	{
		#region Variables
		internal WordList @RandomBytes;
		private bool @IpBoth;
		private bool @Payment;
		#endregion

		#region Constructors
		internal DHParameters (string @BuildingEngine, TOneCellValue @QueryTimeout, WordList @WaitQueueSize, bool @CellEditor, bool @MojeIme)
			: base(@BuildingEngine, TValueType.@Include, -1)
		{
			@RandomBytes = @WaitQueueSize;
			@IpBoth = @CellEditor;
			@Payment = @MojeIme;
		}
		#endregion

		/// <summary>
		/// Takes up to five arguments. The first three are required and are evaluated to plain text
		/// first. The fourth selects static or dynamic and the fifth selects rows, columns or both;
		/// an empty value is accepted for either, but any other unknown word raises an error.
		/// </summary>
		internal static DHParameters @DateToString(FlexCel.Core.ExcelFile @Values6, OPWrapper2 @Created, ModuleTable @FalseBool, 
			FlexCelReport @GroupKeyword, TOneCellValue @OAuthVersion, 
			FlexCel.Core.TRichString @IsSubClass, FlexCel.Core.TRichString @CanSetText)
		{
			FlexCel.Core.TRichString[] @Result = new FlexCel.Core.TRichString[5];
			MvxViewModel.@TestGetMore(@IsSubClass, @CanSetText, @Result, true);
			
			for (int @i = 0; @i < 3; @i++)
			{
				// A missing required argument is reported with its zero-based index, for example
				// "<#include>[1]" for the second one.
				if (@Result[@i] == null) FlexCel.Core.FlxMessages.@ThrowException(FlexCel.Core.FlxErr.@ErrNullParameter, "<#include>[" + @i.ToString(CultureInfo.InvariantCulture) + "]");

				TOneCellValue @Tkn = MvxViewModel.@DoSend(@Result[@i].ToString(), @Values6, @Created, -1, @FalseBool, @GroupKeyword);
				if (@Tkn != null)
				{
					TextMarker @Marker = new TextMarker();
					// Each required argument is evaluated at position 0,0,0,0, and its text
					// replaces the original argument, so a later step sees the computed value
					// rather than the expression.
					@Tkn.@ReceiveMessage(0, 0, 0, 0, @Marker);
					if (@Marker != null)
						@Result[@i] = new FlexCel.Core.TRichString(System.@Convert.ToString(@Marker.@WriteLong, CultureInfo.CurrentCulture));
				}
			}


			GetIncludeEventArgs @ArgsData = new GetIncludeEventArgs(@Values6, @Result[0].ToString(), null);
			// OnGetInclude lets the report's handler supply the data. When it does, FileName is
			// cleared. When it does not, ReadMeta loads the data from the arguments.
			@GroupKeyword.@OnGetInclude(@ArgsData);

			if (@ArgsData.@IncludeData == null)
			{
				@ArgsData.@IncludeData = WordList.@ReadMeta(@ArgsData, @Values6);
			}
			else
			{
				@ArgsData.@FileName = string.@Empty;
			}

			string @StaticStr = @Result[3] == null? string.@Empty : @Result[3].@ToString(CultureInfo.InvariantCulture);
			bool @StaticInclude = string.@Equals(@StaticStr, ReportTag.@StrStaticInclude, StringComparison.@OrdinalIgnoreCase);
			if (!@StaticInclude && @StaticStr.@Length > 0 && !string.@Equals(@StaticStr, ReportTag.@StrDynamicInclude, StringComparison.@OrdinalIgnoreCase))
			{
				FlexCel.Core.FlxMessages.@ThrowException(FlexCel.Core.FlxErr.@ErrInvalidIncludeStatic, @StaticStr, ReportTag.@StrStaticInclude, ReportTag.@StrDynamicInclude);
			}

			string @RowCol = @Result[4] == null? string.@Empty : @Result[4].@ToString(CultureInfo.InvariantCulture);
			bool @hName = String.@Equals(@RowCol, ReportTag.@StrCopyRows, StringComparison.@OrdinalIgnoreCase);
			bool @cName = String.@Equals(@RowCol, ReportTag.@StrCopyCols, StringComparison.@OrdinalIgnoreCase);
			// The rows-and-columns keyword sets both copy flags when the object is built, so it
			// acts like giving both the rows and the columns choice.
			bool @allName = String.@Equals(@RowCol, ReportTag.@StrCopyRowsAndCols, StringComparison.@OrdinalIgnoreCase);
			if (!@hName && !@cName && !@allName && @RowCol.@Length > 0)
			{
				FlexCel.Core.FlxMessages.@ThrowException(FlexCel.Core.FlxErr.@ErrInvalidIncludeRowCol, @RowCol, ReportTag.@StrCopyRows, ReportTag.@StrCopyCols, ReportTag.@StrCopyRowsAndCols);
			}

			// The WordList receives the data, the second argument, TestIncDouble applied to the
			// third argument and the tag text, the table, MaxTimeToLive + 1, PageCancelled(), the
			// file name, the static flag and the report.
			return new DHParameters(@IsSubClass.@ToString(), @OAuthVersion, new WordList(@ArgsData.@IncludeData, @Result[1].@ToString(), MvxViewModel.@TestIncDouble(@Result[2].@ToString(), @IsSubClass.@ToString()),
				@FalseBool, @CanSetText.@ToString(), @GroupKeyword.@MaxTimeToLive + 1, 
				@GroupKeyword.@PageCancelled(), @ArgsData.@FileName, @StaticInclude, @GroupKeyword),
				@hName || @allName, @cName || @allName);
		}

		protected override void @Dispose(bool @NotIgnored)
		{
			try
			{
				if (@NotIgnored)
				{
					if (@RandomBytes != null) @RandomBytes.@Dispose();
					// The field is set to null after disposal, so a second Dispose call does not
					// dispose the WordList again.
					@RandomBytes = null;
				}
			}
			finally
			{
				base.@Dispose(@NotIgnored);
			}
		}

		/// <summary>
		/// Runs the base evaluation first. Then, only if the marker has a Prepend target, it
		/// registers a TypeSpecTable holding the WordList, both positions advanced by one, and the
		/// row/column copy flags.
		/// </summary>
		protected override void @FutureDate(int @CtorInfo, int @Saturation, int @TextWrapping, int @RankCodeKey, TextMarker @OffsetLayer)
		{
			base.@FutureDate(@CtorInfo, @Saturation, @TextWrapping, @RankCodeKey, @OffsetLayer);
			if (@OffsetLayer.@Prepend != null)
				@OffsetLayer.@Prepend.@BitwiseOrTest(new TypeSpecTable(@RandomBytes, @CtorInfo + 1, @Saturation + 1, @IpBoth, @Payment));
		}

	}

	/// <summary>
	/// Regex tag. The pattern is fixed when the tag is parsed; the input text and an optional
	/// replacement are evaluated each time the tag is evaluated.
	/// </summary>
	internal class DiagObject : GeoJsonObject
	{
		#region Variables
		internal Regex @OriginalDest;
		internal TOneCellValue  @Tracks;
		internal TOneCellValue  @Annotations;
		#endregion

		#region Constructors
		internal DiagObject (string  @FailCounter, TOneCellValue  @ImplClassName, 
			string @Multiply, RegexOptions @WriteWindow, TOneCellValue @IsCLSCompliant, TOneCellValue @CtorParams)
			: base(@FailCounter, TValueType.@Regex, -1)
		{
			// The Regex is built once in the constructor, so an invalid pattern fails when the tag
			// is parsed and not on every evaluation.
			@OriginalDest = new Regex(@Multiply, @WriteWindow);
			@Tracks = @IsCLSCompliant;
			@Annotations = @CtorParams;
		}
		#endregion

		/// <summary>
		/// Needs 3 or 4 arguments: an ignore-case flag, the pattern, the input, and an optional
		/// replacement. Any other count raises a missing-arguments or too-many-arguments error.
		/// </summary>
		internal static DiagObject @Indenting(FlexCel.Core.ExcelFile @OwnerEmail, OPWrapper2 @InputCount, int @Weights, 
			ModuleTable @PreviousTool, FlexCelReport @PapePolicies, 
			TOneCellValue @CheckedToken, FlexCel.Core.TRichString @ProgressSpeed, FlexCel.Core.TRichString @IsDisabled)
		{
			List<FlexCel.Core.TRichString> @FOrder = new List<FlexCel.Core.TRichString>();
			MvxViewModel.@ApplyOpacity(@ProgressSpeed, @IsDisabled, @FOrder);
			if (@FOrder.@Count < 3) FlexCel.Core.FlxMessages.@ThrowException(FlexCel.Core.FlxErr.@ErrMissingArgs, @ProgressSpeed.@ToString());
			if (@FOrder.@Count > 4) FlexCel.Core.FlxMessages.@ThrowException(FlexCel.Core.FlxErr.@ErrTooMuchArgs, @ProgressSpeed.@ToString());

			string @EltoI = FlexCel.Core.SparkleConfig.@GetColumnsTest(MvxViewModel.@ComRelease(@OwnerEmail, @FOrder[1], ref @Weights));
			RegexOptions @Options = RegexOptions.@None;
			int @OptionsLevel = -1;
			// @OptionsLevel is shared by ref between the input argument and the replacement
			// argument, so the value ComRelease leaves after the input is the starting value for
			// the replacement.
			TOneCellValue @StrStrings = MvxViewModel.@DoSend(MvxViewModel.@ComRelease(@OwnerEmail, @FOrder[2], ref @OptionsLevel), @OwnerEmail, @InputCount, @OptionsLevel, @PreviousTool, @PapePolicies);

			TOneCellValue @EvalString = null;
			if (@FOrder.@Count > 3)
				@EvalString = MvxViewModel.@DoSend(MvxViewModel.@ComRelease(@OwnerEmail, @FOrder[3], ref @OptionsLevel), @OwnerEmail, @InputCount, @OptionsLevel, @PreviousTool, @PapePolicies);

			string @Value = @FOrder[0].@ToString(CultureInfo.@CurrentCulture).@Trim();
			// Only "0" or "1" (after Trim) are accepted as the first argument. "1" adds
			// IgnoreCase, and any other text, such as "true", raises an invalid-value error.
			if (@Value == "1") @Options |= RegexOptions.@IgnoreCase;
			else if (@Value != "0") FlexCel.Core.FlxMessages.@ThrowException(FlexCel.Core.FlxErr.@ErrInvalidValue, FlexCel.Core.FlxParam.@IgnoreCase.@ToString(), @Value, 0, 1);

			return new DiagObject(@ProgressSpeed.@ToString(), @CheckedToken, @EltoI, @Options, @StrStrings, @EvalString);
		}

		protected override void @Dispose(bool @RealMethodName)
		{
			try
			{
				if (@RealMethodName)
				{
					if (@Tracks != null)
					{
						@Tracks.@Dispose();
					}

					if (@Annotations != null)
					{
						@Annotations.@Dispose();
					}
				}
			}
			finally
			{
				base.@Dispose(@RealMethodName);
			}
		}

		/// <summary>
		/// With a replacement, every match is replaced. Without one, the text of the first match is
		/// returned, and an empty string if nothing matches. For example, the pattern \d+ on
		/// "ab12cd34" gives "12", or "ab#cd#" with the replacement "#".
		/// </summary>
		protected override void @FutureDate(int @NestedStruct, int @MasterTable, int @UnderlyingType, int @IsAcquired, TextMarker @EndCount)
		{
			string @SubstStr = null;
			// Input and replacement each get their own marker, seeded with the outer SpinInLow, so
			// evaluating them does not overwrite the outer marker before the final result is
			// written.
			TextMarker @StrMarker = new TextMarker(@EndCount.@SpinInLow);
			@Tracks.@ReceiveMessage(@NestedStruct, @MasterTable, @UnderlyingType, @IsAcquired, @StrMarker);
			if (@Annotations != null)
			{
				TextMarker @EvalMarker = new TextMarker(@EndCount.@SpinInLow);
                @Annotations.@ReceiveMessage(@NestedStruct, @MasterTable, @UnderlyingType, @IsAcquired, @EvalMarker);
				@SubstStr = @OriginalDest.@Replace(FlexCel.Core.SparkleConfig.@GetColumnsTest(@StrMarker.@WriteLong), FlexCel.Core.SparkleConfig.@GetColumnsTest(@EvalMarker.@WriteLong));
			}
			else
			{
				@SubstStr = @OriginalDest.@Match(FlexCel.Core.SparkleConfig.@GetColumnsTest(@StrMarker.@WriteLong)).ToString();
			}

			@EndCount.@WriteLong = @SubstStr;
			@EndCount.@IsShadowing = @Backward;
		}

	}

	/// <summary>
	/// Reference tag that writes a cell reference as text. The target is either an offset from the
	/// current cell or a named range, optionally with fixed row or column.
	/// </summary>
	internal class ModuleSecurity : GeoJsonObject
	{
		#region Variables
		private int @SkipWhile;
		private int @VisualColumn;
		private TCellAddress[] @AstCompileUnit;
		private string @WasContentSet;
		private bool @ForwardReader;
		private bool @GroupByMap;
		#endregion

		#region Constructors
		internal ModuleSecurity(FlexCel.Core.ExcelFile @RegexType, TOneCellValue @BindByName, string @IsStaticCache, List<FlexCel.Core.TRichString> @FooterView)
			: base(@IsStaticCache, TValueType.@Ref, -1) 
		{
			// Accepts one to three arguments. One is a range name; two are row and column offsets;
			// three are a range name plus two true/false flags.
			if (@FooterView.Count <= 0) FlexCel.Core.FlxMessages.@ThrowException(FlexCel.Core.FlxErr.@ErrMissingArgs, @IsStaticCache);
			if (@FooterView.Count > 3) FlexCel.Core.FlxMessages.@ThrowException(FlexCel.Core.FlxErr.@ErrTooMuchArgs, @IsStaticCache);

			@SkipWhile = 0;
			@VisualColumn = 0;
			@AstCompileUnit = null;
			@WasContentSet = string.@Empty;
			if (@FooterView.Count == 1 || @FooterView.Count == 3)
			{
				@WasContentSet = FlexCel.Core.SparkleConfig.@GetColumnsTest(@FooterView[0]);
				// There is one slot for each sheet index up to SheetCount. Every named range whose
				// name matches (ignoring case) fills the slot given by its NameSheetIndex, and
				// slot 0 is the fallback used during evaluation.
				@AstCompileUnit = new TCellAddress[@RegexType.@SheetCount + 1];
				bool @IncentPref = false;
				for (int @i = 1; @i <= @RegexType.@NamedRangeCount; @i++)
				{
					TXlsNamedRange @Byname = @RegexType.@GetNamedRange(@i);
					if (string.@Equals(@WasContentSet, @Byname.@Name, StringComparison.@CurrentCultureIgnoreCase))
					{
						@AstCompileUnit[@Byname.@NameSheetIndex] = new TCellAddress(@RegexType.@GetSheetName(@Byname.@SheetIndex), @Byname.@Top, @Byname.@Left, false, false);
						@IncentPref = true;
					}
				}

				// A name that matches no named range is rejected at parse time.
				if (!@IncentPref) FlexCel.Core.FlxMessages.@ThrowException(FlexCel.Core.FlxErr.@ErrInvalidRefTag, @WasContentSet);

				if (@FooterView.Count == 3)
				{
					string @RelateType = FlexCel.Core.SparkleConfig.@GetColumnsTest(@FooterView[1]).@Trim();
					// Each flag must equal the formula true or false token, ignoring case. True
					// makes that part absolute and stops the current offset from being added to
					// it.
					if (string.@Equals(@RelateType, TFormulaMessages.@TokenString(TFormulaToken.fmTrue), StringComparison.@OrdinalIgnoreCase)) @ForwardReader = true;
					else if (!string.@Equals(@RelateType, TFormulaMessages.@TokenString(TFormulaToken.fmFalse), StringComparison.@OrdinalIgnoreCase))
					{
						FlexCel.Core.FlxMessages.@ThrowException(FlexCel.Core.FlxErr.@ErrInvalidRefTag3, @RelateType, TFormulaMessages.@TokenString(TFormulaToken.fmTrue), TFormulaMessages.@TokenString(TFormulaToken.fmFalse));
					}

					@RelateType = FlexCel.Core.SparkleConfig.@GetColumnsTest(@FooterView[2]).@Trim();
					if (string.@Equals(@RelateType, TFormulaMessages.@TokenString(TFormulaToken.fmTrue), StringComparison.@OrdinalIgnoreCase)) @GroupByMap = true;
					else if (!string.@Equals(@RelateType, TFormulaMessages.@TokenString(TFormulaToken.fmFalse), StringComparison.@OrdinalIgnoreCase))
					{
						FlexCel.Core.FlxMessages.@ThrowException(FlexCel.Core.FlxErr.@ErrInvalidRefTag3, @RelateType, TFormulaMessages.@TokenString(TFormulaToken.fmTrue), TFormulaMessages.@TokenString(TFormulaToken.fmFalse));
					}
				}
			}

			if (@FooterView.Count == 2)
			{
				double @D = 0;
				if (!FlexCel.Core.ArgumentHelper.@ParseJSON(FlexCel.Core.SparkleConfig.@GetColumnsTest(@FooterView[0]).@Trim(), CultureInfo.@InvariantCulture, out @D))
				{
					FlexCel.Core.FlxMessages.@ThrowException(FlexCel.Core.FlxErr.@ErrInvalidRefTag2, FlexCel.Core.SparkleConfig.@GetColumnsTest(@FooterView[0]));
				}

				// Offsets are floored, so "2.7" becomes 2 and "-1.5" becomes -2.
				@SkipWhile = (int)Math.@Floor(@D);
				if (!FlexCel.Core.ArgumentHelper.@ParseJSON(FlexCel.Core.SparkleConfig.@GetColumnsTest(@FooterView[1]).@Trim(), CultureInfo.@InvariantCulture, out @D))
				{
					FlexCel.Core.FlxMessages.@ThrowException(FlexCel.Core.FlxErr.@ErrInvalidRefTag2, FlexCel.Core.SparkleConfig.@GetColumnsTest(@FooterView[1]));
				}

				@VisualColumn = (int)Math.@Floor(@D);
			}
		}
		#endregion

		protected override void @FutureDate(int @ResponseText, int @ElementMethod, int @PInvokeInfo, int @IndexBounds, TextMarker @FromAssetPath)
		{
			@FromAssetPath.@IsShadowing = @Backward;
			TCellAddress @Direction;
			if (@AstCompileUnit == null)
			{
				// Offset form. For example, with @ResponseText = 4, @PInvokeInfo = 0 and
				// @SkipWhile = 2, the row is 4 + 0 + 2 + 1 = 7; the column uses the same sum with
				// the column values.
				@Direction = new TCellAddress(@ResponseText + @PInvokeInfo + @SkipWhile + 1, @ElementMethod + @IndexBounds + @VisualColumn + 1);
			}
			else
			{
				// The slot for the active sheet is tried first, then slot 0. If both are empty,
				// the named range does not apply on this sheet and an error is raised.
				TCellAddress @Isskip = @AstCompileUnit[@FromAssetPath.@DefaultRadius2.@ActiveSheet];
				if (@Isskip == null) @Isskip = @AstCompileUnit[0];
				if (@Isskip == null) FlexCel.Core.FlxMessages.@ThrowException(FlexCel.Core.FlxErr.@ErrInvalidRefTag, @WasContentSet);

				string @CurrSheet = string.@Empty;
				// A sheet name is written only when the range is on a different sheet from the one
				// being filled, so references on the same sheet stay bare.
				if (!string.@Equals(@Isskip.@Sheet, @FromAssetPath.@DefaultRadius2.@SheetName, StringComparison.@CurrentCultureIgnoreCase)) @CurrSheet = @Isskip.@Sheet;
				int @XSkip = @ForwardReader? 0: @PInvokeInfo;
				int @YSkip = @GroupByMap? 0: @IndexBounds;

				@Direction = new TCellAddress(@CurrSheet, @XSkip + @Isskip.@Row, @YSkip + @Isskip.@Col, @ForwardReader, @GroupByMap);
			}

			@FromAssetPath.@WriteLong = @Direction.@CellRef;
		}
	}

	/// <summary>
	/// HTML tag value. It picks one of two Changing modes from a boolean when built, and sets it on
	/// the marker before running the base evaluation.
	/// </summary>
	internal class StatMetadata : GeoJsonObject
	{
		#region Variables
		private Changing @ShowWrites;
		#endregion

		#region Constructors
		internal StatMetadata(string @WatermarkText, TOneCellValue @NonceStore, bool @MaxStackSize)
			: base(@WatermarkText, TValueType.@Html, -1)
		{
			if (@MaxStackSize) @ShowWrites = Changing.@MdReservedMask;
			else @ShowWrites = Changing.@LastStatement;
		}
		#endregion

		protected override void @FutureDate(int @RBracketToken, int @Scheme, int @TypeToValidate, int @IsDefault, TextMarker @VersionString)
		{
			// CbSavedRegs is set before the base call, so the base evaluation sees the mode chosen
			// in the constructor.
			@VersionString.@CbSavedRegs = @ShowWrites;
			base.@FutureDate(@RBracketToken, @Scheme, @TypeToValidate, @IsDefault, @VersionString);
		}
	}

	/// <summary>
	/// Defined tag. Whether the name exists is worked out once in the constructor, and every
	/// evaluation returns that stored boolean.
	/// </summary>
	internal class DockToolButton : GeoJsonObject
	{
		#region Variables
		private bool @HasSemantics;
		#endregion

		#region Constructors
		internal DockToolButton(TOneCellValue @FunctionToken, FlexCel.Core.TRichString @ItemConverter, FlexCel.Core.TRichString @UserSetupUrl, 
			OPWrapper2 @ExceptionCode, FlexCelReport @ADouble, ModuleTable @LoadedAssembly) 
			: base(@ItemConverter.@ToString(), TValueType.@Defined, -1)
		{
			List<FlexCel.Core.TRichString> @FormatList = new List<FlexCel.Core.TRichString>();
			string @Destination = @ItemConverter.@ToString();
			MvxViewModel.@ApplyOpacity(@ItemConverter, @UserSetupUrl, @FormatList);
			if (@FormatList.@Count < 1) FlexCel.Core.FlxMessages.@ThrowException(FlexCel.Core.FlxErr.@ErrMissingArgs, @Destination);
			if (@FormatList.@Count > 2) FlexCel.Core.FlxMessages.@ThrowException(FlexCel.Core.FlxErr.@ErrTooMuchArgs, @Destination);

			bool @IsGlobal = true;
			// The optional second argument must be the global or the local keyword. Without it the
			// check is global.
			if (@FormatList.@Count >= 2)
			{
				string @S = FlexCel.Core.SparkleConfig.@GetColumnsTest(@FormatList[1]);
				if (string.@Equals(@S, ReportTag.@StrDefinedGlobal, StringComparison.@OrdinalIgnoreCase))
				{
					@IsGlobal = true;
				}
				else if (string.@Equals(@S, ReportTag.@StrDefinedLocal, StringComparison.@OrdinalIgnoreCase))
				{
					@IsGlobal = false;
				}
				else
				{
					FlexCel.Core.FlxMessages.@ThrowException(FlexCel.Core.FlxErr.@ErrInvalidDefinedGlobal, @S, ReportTag.@StrDefinedLocal, ReportTag.@StrDefinedGlobal);
				}
			}

			@HasSemantics = @AddBorder(FlexCel.Core.SparkleConfig.@GetColumnsTest(@FormatList[0]), @IsGlobal,
				@ExceptionCode, @ADouble, @LoadedAssembly);
		}
		#endregion

		protected override void @FutureDate(int @IsNLogPresent, int @CustomerÆøå, int @UserMapper, int @ChunkNumber, TextMarker @RequestResults)
		{
			@RequestResults.@IsShadowing = @Backward;
			@RequestResults.@WriteLong = @HasSemantics;
		}

		/// <summary>
		/// A name without the database separator is a plain variable. It counts as defined if any
		/// of four lookups holds it: the Alignment3 owner's CUShort, and the report's LayoutText,
		/// ModifierRole and ObjectArray. A null report skips the three report lookups.
		/// </summary>
		private static bool @AddBorder(string  @Extends, bool @AutoHideDelay, 
			OPWrapper2 @IndexFilePath, FlexCelReport @BlogDate, ModuleTable @IsWarning)
		{
			#region Simple Var
			if (@Extends.@IndexOf(ReportTag.@DbSeparator, StringComparison.@Ordinal) < 0)
			{
				string @Adapted = @Extends;
				// Text from the parameter delimiter onward is dropped, so a variable written with
				// parameters is looked up by its bare name.
				int @ParamDelimPos = @Adapted.@IndexOf(ReportTag.@ParamDelim);
				string @Name = @ParamDelimPos < 0? @Adapted: @Adapted.@Substring(0, @ParamDelimPos);

				CaseBlock @TextMessageArray = null;
				if (@BlogDate != null) @TextMessageArray = @BlogDate.@ModifierRole;

				MyEnum2 @SelectObject = null;
				if (@BlogDate != null) @SelectObject = @BlogDate.@LayoutText;

				TypeTuple @LoginName = null;
				if (@BlogDate != null) @LoginName = @BlogDate.@ObjectArray;

				if (@IndexFilePath.@CUShort != null && @IndexFilePath.@CUShort.@ContainsKey(@Name)) return true;
				if (@SelectObject != null && @SelectObject.@ContainsKey(@Name)) return true;
				if (@TextMessageArray != null && @TextMessageArray.@ContainsKey(@Name)) return true;
				if (@LoginName != null && @LoginName.@ContainsKey(@Name)) return true;

				return false;
			}
			#endregion Simple Var

			return ProcessDefault(@Extends, @AutoHideDelay, @IsWarning, @BlogDate);
		}

		/// <summary>
		/// Splits at the last separator, so the table part may itself contain the separator. Global
		/// mode asks the report for the table by name. Local mode walks the CodeValue2 chain from
		/// the current table until a table whose name matches, ignoring case.
		/// </summary>
		private static bool ProcessDefault(string  @ValueUser, bool @Adjustments, 
			ModuleTable @ExitToken, FlexCelReport @Shortened)
		{
			ModuleTable @Curdt = @ExitToken;

			#region Resolve Var
			int @DSepPos = @ValueUser.@LastIndexOf(ReportTag.@DbSeparator, StringComparison.@Ordinal);
			if (@DSepPos < 0) return false;

			string @Table = @ValueUser.@Substring(0, @DSepPos);
			string @Column = @ValueUser.@Substring(@DSepPos + 1);

			int @ParamDelimPos = @Column.@IndexOf(ReportTag.@ParamDelim);
			string @Name = @ParamDelimPos < 0? @Column: @Column.@Substring(0, @ParamDelimPos);

			int @Col = -1;
			if (@Adjustments)
			{
				NewExpr @DsList = Populate(@Table, @Shortened);
				if (@DsList == null) return false;

				@Col = @DsList.@Printer.@GetColumn(@Name);
			}
			else
			{
				while (@Curdt != null && !string.@Equals(@Curdt.@DocumentSize, @Table, StringComparison.@CurrentCultureIgnoreCase))
				{
					@Curdt = @Curdt.@CodeValue2;
				}

				// An unknown table returns false here, before the special column names are
				// checked, so those names only count as defined on a table that exists.
				if (@Curdt == null || @Curdt.@Whatever == null) return false;

				@Col = @Curdt.@Whatever.@MoreSpecific(@Name);
			}

			#endregion

			#region Special Vars
			// These special names are reported as defined even when the column lookup returned -1.
			if (string.@Equals(@Name, ReportTag.@StrFullDsCaptions, StringComparison.@OrdinalIgnoreCase)) return true;
			if (string.@Equals(@Name, ReportTag.@StrRowCountColumn, StringComparison.@OrdinalIgnoreCase)) return true;
			if (string.@Equals(@Name, ReportTag.@StrRowPosColumn, StringComparison.@OrdinalIgnoreCase)) return true;
			if (string.@Equals(@Name, ReportTag.@StrFullDs, StringComparison.@OrdinalIgnoreCase)) return true;

			#endregion Special Vars

			return @Col >= 0;
		}

		private static NewExpr Populate(string  @Mechanism, FlexCelReport @ImageSource)
		{
			return @ImageSource.@VisitGetItem(@Mechanism);
		}

	}

	/// <summary>
	/// Tag value that evaluates a source value to text and returns the bit that HomogenizeEx.GetBit
	/// gives for that text.
	/// </summary>
	internal class SpecialInput : GeoJsonObject
	{
		#region Variables
		private TOneCellValue  @SourceCount;
		private HomogenizeEx @TheRouteData;
		#endregion

		#region Constructors
		private SpecialInput (string  @ReadBufferFull, TOneCellValue  @Postcode, 
			TOneCellValue @ToplevelTypes, HomogenizeEx @IsRunningDebug)
			: base(@ReadBufferFull, TValueType.@DefinedFormat, -1)
		{
			@SourceCount = @ToplevelTypes;
			@TheRouteData = @IsRunningDebug;
		}
		#endregion

		internal static SpecialInput @LookupVar(string  @DotToken, TOneCellValue  @ReadWindow, 
			TOneCellValue @NoEncryption, HomogenizeEx @PolicyUrl)
		{
			 return new SpecialInput(@DotToken, @ReadWindow, @NoEncryption, @PolicyUrl);
		}

		protected override void @FutureDate(int @Renderers, int @IsReadyForSend, int @PasswordFormat, int @Capped, TextMarker @NewListName)
		{
			TextMarker @Marker = new TextMarker();
			// The source is evaluated into a fresh marker, so its text is read without touching
			// the caller's marker.
			@SourceCount.@ReceiveMessage(@Renderers, @IsReadyForSend, @PasswordFormat, @Capped, @Marker);
			bool @GBit = @TheRouteData.@GetBit(FlexCel.Core.SparkleConfig.@GetColumnsTest(@Marker.@WriteLong));

			@NewListName.@IsShadowing = @Backward;
			@NewListName.@WriteLong = @GBit;
		}

	}

	/// <summary>
	/// Holder for two arrays of cell values and an int. Disposing it disposes each value in both
	/// arrays.
	/// </summary>
	internal class MongoUser : IDisposable
	{
		#region Variables
		internal TOneCellValue[] @BlueLevels;
		internal int  @BottomFiller;
		internal TOneCellValue[] @HintedFields;
		#endregion

		public void Dispose()
		{
			// Null arrays and null entries are skipped, so a partly filled holder can be disposed
			// without errors.
			if (@BlueLevels != null) foreach (TOneCellValue @MonthCell in @BlueLevels) if (@MonthCell != null) @MonthCell.@Dispose();
			if (@HintedFields != null) foreach (TOneCellValue @WrongForm in @HintedFields) if (@WrongForm != null) @WrongForm.@Dispose();
			GC.@SuppressFinalize(this);
		}

	}

}
