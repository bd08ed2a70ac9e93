/*
 * Base for sizing nodes whose first argument is show, hide, autofit or a size, with each argument
 * given either as a constant or as an expression evaluated per run. The constructor fills the
 * fixed values. Text that is neither a number nor a keyword is compiled into ModelDto by slot: 0
 * for mode or size, 1 for percentage, 2 for integer, 3 for minimum, 4 for maximum. Subclasses call
 * Recalculate, BindSetIndex, AssertName, ExecuteScalar and StopFetcher with the same four offsets.
 * Each of these evaluates its slot's expression when present and otherwise returns the
 * constructor's value.
 */
using System;
namespace FlexCel.Report
{
	internal abstract class Handlers : FileParameter
	{
		/// <summary>
		/// Fixed size used when the first argument is a plain number.
		/// </summary>
		private readonly double UrlResolver;
		/// <summary>
		/// Percentage from the second argument divided by 100; 0 when that argument is empty or an
		/// expression.
		/// </summary>
		private readonly double VboxOutputSpin;
		private readonly int MethodDecl;

		/// <summary>
		/// Fixed minimum and maximum from the fourth and fifth arguments. The dont-shrink keyword
		/// sets the minimum to -1, and dont-grow sets the maximum to -1.
		/// </summary>
		private readonly double FRAMEDATA;
		private readonly double OverrideOnly;
		private readonly SimpleList RuntimeCtor;

		/// <summary>
		/// One slot per argument position; a slot stays null when its argument was constant or
		/// absent.
		/// </summary>
		TOneCellValue[] ModelDto = new TOneCellValue[5];

		/// <summary>
		/// A subclass fills this on first use and keeps it for later runs.
		/// </summary>
		protected FlexCel.Core.TXlsCellRange CachePath;

		internal Handlers(string Creates, TOneCellValue PaymentId, TValueType AllFoldings, FlexCel.Core.TRichString[] AllValues, FlexCel.Core.ExcelFile FillText, CSharpAssembly MojePrezime, FileActions AllModes, FlexCelReport RoutePrefixUrl): base(Creates, AllFoldings, -1)
		{
			// AllValues[0] decides the mode; text that is not show, hide or autofit is treated as
			// a size.
			string kind = FlexCel.Core.FromDateTime.TestHue(AllValues[0]).Trim();
			this.RuntimeCtor = Handlers.GetNextWidth(kind);

			// Show and hide need no further arguments, so only autofit and size have cases here.
			switch(this.RuntimeCtor)
			{
				case SimpleList.Refanyval:
					string cols = FlexCel.Core.FromDateTime.TestHue(AllValues[1]).Trim();
                    if (cols != null && cols.Length > 0)
					{
                        double val;
                        // A number is a percentage, so "120" stores 1.2. Any other text becomes
                        // the slot 1 expression, and the fixed value stays 0.
                        if (FlexCel.Core.ArglistAccess.InsertCalendar(cols, System.Globalization.CultureInfo.InvariantCulture, out val))
						{
							this.VboxOutputSpin = val / 100;
						}
						else
						{
							this.VboxOutputSpin = 0;
							int firstRow = -1;
                            this.ModelDto[1] = OutputVisitor.SetEndpoint(OutputVisitor.GetChunkName(FillText, cols, ref firstRow), FillText, MojePrezime, firstRow, AllModes, RoutePrefixUrl);
						}

					}
					else this.VboxOutputSpin = 0;

					string rows = FlexCel.Core.FromDateTime.TestHue(AllValues[2]).Trim();
                    if (rows != null && rows.Length > 0)
					{
                        double val;
                        if (FlexCel.Core.ArglistAccess.InsertCalendar(rows, System.Globalization.CultureInfo.InvariantCulture, out val))
						{
							// Convert.ToInt32 rounds ties to even, so "2.5" gives 2.
							this.MethodDecl = Convert.ToInt32(val);
						}
						else
						{
							int secondRow = -1;
							this.MethodDecl = 0;
                            this.ModelDto[2] = OutputVisitor.SetEndpoint(OutputVisitor.GetChunkName(FillText, rows, ref secondRow), FillText, MojePrezime, secondRow, AllModes, RoutePrefixUrl);
						}
					}
					else this.MethodDecl = 0;

					Handlers.ApplyAndSwap(AllValues, out this.FRAMEDATA, out this.OverrideOnly, this.ModelDto, FillText, MojePrezime, AllModes, RoutePrefixUrl);

					break;

				case SimpleList.PagesUsed:
                    double scheduled;
                    // A numeric first argument is a fixed size and ends the constructor without
                    // touching the other slots.
                    if (FlexCel.Core.ArglistAccess.InsertCalendar(kind, System.Globalization.CultureInfo.InvariantCulture, out scheduled))
                    {
                        this.UrlResolver = scheduled;
                        return;
                    }

                    if (AllValues[0] == null)
					{
						FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRowColParameters, "", ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
					}

					// Every non-null argument, including the first, is compiled into its slot, so
					// the size is evaluated at run time through slot 0.
					for (int i = 0; i < this.ModelDto.Length; i++)
					{
						int firstRow = -1;
						if (AllValues[i] != null)
						{
                            this.ModelDto[i] = OutputVisitor.SetEndpoint(OutputVisitor.GetChunkName(FillText, AllValues[i].ToString().Trim(), ref firstRow), FillText, MojePrezime, firstRow, AllModes, RoutePrefixUrl);
						}
					}
					break;
			}
		}

		/// <summary>
		/// Handles slots 3 and 4 in turn with index 0 and 1. Text GetCode cannot read becomes an
		/// expression in that slot, while numbers and keywords update the out values, which start
		/// at 0.
		/// </summary>
		private static void ApplyAndSwap(FlexCel.Core.TRichString[] TranslationKey, out double WriteCallCount, out double ContentToShow, TOneCellValue[] SimpleVersion, FlexCel.Core.ExcelFile CommitCalled, CSharpAssembly Heading, FileActions ListDatabases, FlexCelReport ThreadStack)
		{
			WriteCallCount = 0;
			ContentToShow = 0;

			for (int i = 0; i < 2; i++)
			{
				double lineColSize;
				ActionToken rMargin;
				if (!Handlers.GetCode(FlexCel.Core.FromDateTime.TestHue(TranslationKey[3 + i]).Trim(), out lineColSize, out rMargin))
				{
					int realFirstRow = -1;
					SimpleVersion[3 + i] = OutputVisitor.SetEndpoint(OutputVisitor.GetChunkName(CommitCalled, TranslationKey[3 + i], ref realFirstRow), CommitCalled, Heading, realFirstRow, ListDatabases, ThreadStack);
				}
				else
				{
					Handlers.FindUnique(ref WriteCallCount, ref ContentToShow, i, lineColSize, rMargin);
				}
			}
		}

		/// <summary>
		/// Returns false only for non-empty text that is neither a keyword nor a number. Empty or
		/// null text succeeds with value 0 and Mocks, which later leaves the limit unchanged.
		/// </summary>
		private static bool GetCode(string SampleSize, out double Errors, out ActionToken OwnerName)
		{
			Errors = 0;
			OwnerName = ActionToken.Mocks;
			if(string.Equals(SampleSize, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
			{
				OwnerName = ActionToken.RootNode;
			}
			else if(string.Equals(SampleSize, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
			{
				OwnerName = ActionToken.NestedTypes;
			}
            else if (SampleSize != null && SampleSize.Length > 0)
			{
                double val;
                if (FlexCel.Core.ArglistAccess.InsertCalendar(SampleSize, System.Globalization.CultureInfo.InvariantCulture, out val))
				{
					Errors = val;
				}
				else return false;
			}

			return true;
		}

        /// <summary>
        /// With a slot 0 expression, its evaluated text is mapped again through GetNextWidth. A
        /// result that is not a keyword yields PagesUsed, and the caller then reads the size
        /// through BindSetIndex.
        /// </summary>
        protected SimpleList Recalculate(int IsCount, int NewItems, int IsListening, int ViewName)
        {
            if (this.ModelDto[0] != null)
            {
                PersonTwo writeTo = new PersonTwo();
                this.ModelDto[0].OnRealized(IsCount, NewItems, IsListening, ViewName, writeTo);
                return Handlers.GetNextWidth(FlexCel.Core.FromDateTime.TestHue(writeTo.Parentheses));
            }

            return this.RuntimeCtor;
        }

	    /// <summary>
	    /// Keywords match ignoring case; anything else yields PagesUsed.
	    /// </summary>
	    private static SimpleList GetNextWidth(string MinVersion)
		{
			if(string.Equals(MinVersion, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase))
			{
				return SimpleList.ResourceMan;
			}
			else if(string.Equals(MinVersion, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase))
			{
				return SimpleList.ToolbarTop;
			}
			else if(string.Equals(MinVersion, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase))
			{
				return SimpleList.Refanyval;
			}
			else
			{
				return SimpleList.PagesUsed;
			}
		}

        /// <summary>
        /// Starts from the constructor's limits and overrides them from the slot 3 and 4
        /// expressions. A null result resets that limit to 0; any other text must pass GetCode, or
        /// ErrInvalidRowColParameters4 is reported.
        /// </summary>
        protected void StopFetcher(int Friends, int AllStreams, int AccessorSecond, int Immediate, out double SelectColumns, out double InternalName)
        {
            SelectColumns = this.FRAMEDATA;
            InternalName = this.OverrideOnly;
            for (int i = 0; i < 2; i++)
            {
                if (this.ModelDto[i + 3] != null)
                {
                    PersonTwo writeTo = new PersonTwo();
                    this.ModelDto[i + 3].OnRealized(Friends, AllStreams, AccessorSecond, Immediate, writeTo);
                    if (writeTo.Parentheses == null)
                    {
                        Handlers.AddToUri(0, i, ref SelectColumns, ref InternalName);
                    }
				    else
				    {
                        double val;
                        ActionToken code;
                        if (!Handlers.GetCode(writeTo.Parentheses.ToString().Trim(), out val, out code)) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRowColParameters4, writeTo.Parentheses, ReportTag.StrDontShrink, ReportTag.StrDontGrow);
                        FindUnique(ref SelectColumns, ref InternalName, i, val, code);
                    }
                }
            }
        }

		/// <summary>
		/// Dont-shrink always sets the first value and dont-grow the second, whichever slot they
		/// came from. A plain value is stored at its index only when it is not zero.
		/// </summary>
		private static void FindUnique(ref double SASToken, ref double Quality, int IsSingleLine, double WarningsCount, ActionToken ExtentWidth)
		{
			switch(ExtentWidth)
			{
				case ActionToken.RootNode:
					SASToken = -1;
					break;
				case ActionToken.NestedTypes:
					Quality = -1;
					break;
                default:
                    if (WarningsCount != 0) AddToUri(WarningsCount, IsSingleLine, ref SASToken, ref Quality);
				    break;
			}
		}

		/// <summary>
		/// Index 0 writes the first target and 1 the second; any other index is an internal error.
		/// </summary>
		private static void AddToUri(double Value3, int WhereKeyword, ref double RootVisual, ref double NestedDocument)
		{
			switch(WhereKeyword)
			{
				case 0:
					RootVisual = Value3;
					break;
				case 1:
					NestedDocument = Value3;
					break;

				default:
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
					break;
			}
		}

		/// <summary>
		/// Evaluating slot 0 returns 0 for a null result and otherwise requires a number. Without
		/// that expression, the fixed UrlResolver is returned.
		/// </summary>
		protected double BindSetIndex(int Unacknowledged, int IsFamily, int AsDateTime, int IntProperty1)
		{
			if (this.ModelDto[0] != null)
			{
				PersonTwo writeTo = new PersonTwo();
				this.ModelDto[0].OnRealized(Unacknowledged, IsFamily, AsDateTime, IntProperty1, writeTo);
				if (writeTo.Parentheses == null) return 0;
				double val;
				if (FlexCel.Core.ArglistAccess.InsertCalendar(writeTo.Parentheses.ToString(), System.Globalization.CultureInfo.InvariantCulture, out val)) return val;
				FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRowColParameters, writeTo.Parentheses.ToString(), ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
			}
			return this.UrlResolver;
		}

        /// <summary>
        /// An evaluated percentage is divided by 100 like the constant one, so "80" gives 0.8. Null
        /// or blank results give 0.
        /// </summary>
        protected double AssertName(int Contact, int EndKey, int FriendId, int MaximumValue)
		{
			if (this.ModelDto[1] != null)
			{
                PersonTwo writeTo = new PersonTwo();
                this.ModelDto[1].OnRealized(Contact, EndKey, FriendId, MaximumValue, writeTo);
				if (writeTo.Parentheses == null) return 0;
			    string obj = writeTo.Parentheses.ToString().Trim();

				if (obj != null && obj.Length > 0)
				{
					double val;
					if (FlexCel.Core.ArglistAccess.InsertCalendar(obj, System.Globalization.CultureInfo.InvariantCulture, out val))
					{
						return val / 100;
					}
					else FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRowColParameters2, obj);
				}
				else return 0;
			}
			return this.VboxOutputSpin;
		}

        /// <summary>
        /// Works like AssertName but for slot 2, rounding the number to an int without scaling.
        /// </summary>
        protected int ExecuteScalar(int Values1, int Writer, int SelectedIndex, int CurrentVal)
		{
			if (this.ModelDto[2] != null)
			{
                PersonTwo writeTo = new PersonTwo();
                this.ModelDto[2].OnRealized(Values1, Writer, SelectedIndex, CurrentVal, writeTo);
				if (writeTo.Parentheses == null) return 0;
			    string obj = writeTo.Parentheses.ToString().Trim();

				if (obj != null && obj.Length > 0)
				{
					double val;
					if (FlexCel.Core.ArglistAccess.InsertCalendar(obj, System.Globalization.CultureInfo.InvariantCulture, out val))
					{
						return Convert.ToInt32(val);
					}
					else FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRowColParameters3, obj);
				}
				else return 0;
			}
			return this.MethodDecl;
		}

        protected override void Dispose(bool ArgTypes)
        {
            base.Dispose(ArgTypes);
            // Expressions are released only when ArgTypes is true, after the base Dispose.
            if (ArgTypes)
            {
                foreach (var pattern in this.ModelDto)
                {
                    if (pattern != null) pattern.Dispose();
                }
            }
        }
	}
}
