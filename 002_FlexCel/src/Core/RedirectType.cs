#if FRAMEWORK40
using Expression=System.Linq.Expressions.Expression;
#endif

namespace FlexCel.Core
{
	internal abstract class RedirectType: TFunctionToken
	{
		#region Constructors
		internal RedirectType(int argCount, TParsedTokenKind funcType, TFunctionAndCache onFailure):base(argCount, funcType, onFailure)
		{
		}
		#endregion

		#region Arithmetic
		internal static ErrorStatus DateOf(int TopMetadata, TParsedTokenList LogDirectory, TFormulaCellContext LastCommentDate, TRangeAggregator PipeRight, TEvalState LeftOperand, TEvaluationId Available_IsDeletedNotFound, bool RightOperand)
		{
			ErrorStatus Rules = new ErrorStatus(0, 0);
			for (int i = 0; i < TopMetadata; i++)
			{
				object x = LogDirectory.EvaluateNextWith(LastCommentDate, PipeRight, LeftOperand, Available_IsDeletedNotFound);
				if (x is TFlxFormulaErrorValue) {Rules.BaseComparer = true; Rules.DarkGrayBrush = (TFlxFormulaErrorValue)x;return Rules;}

				object[,] a = x as object[,];
				if (a != null)
				{
					x = PipeRight.MakeParameter(a);
				}
				
				ErrorStatus e = x as ErrorStatus;
				if (e != null)
				{
					Rules.EncodingLookup += e.EncodingLookup;
					Rules.Count += e.Count;
				}
				else
				{
					x = TParsedToken.ReadFile(x, LastCommentDate.Dates1904);
					
					if (x is bool)
					{
						if ((bool)x) x = 1d;
						else x = 0.0;
					}
					
					if (x is double) PipeRight.AddBaseType(Rules, (double)x);
					else 
					{
						Rules.BaseComparer = true;Rules.DarkGrayBrush = TFlxFormulaErrorValue.ErrValue;
						return Rules;
					}
				}
			}
			return Rules;
		}
		#endregion

		#region Pearson Correlation
		/// <summary>
		/// Adds the product of the difference of the two variables and its mean.
		/// </summary>
		/// <param name="BufferLength">First array of data</param>
		/// <param name="DisableForInvalidResponse">Second array of data</param>
		/// <param name="FileTimeLowDateTime">Mean of the values in array 1</param>
		/// <param name="NameType">Mean of the values in array 2</param>
		/// <returns>Or the result of the addition, or an error.</returns>
		internal static object SetHtml(object[,] BufferLength, object[,] DisableForInvalidResponse, double FileTimeLowDateTime, double NameType, int ContactForm, int DataMemberAdded, int FileTimeHighDateTime, int LoggingConfigurationGroup)
		{

			if (BufferLength.GetLength(ContactForm) != DisableForInvalidResponse.GetLength(DataMemberAdded) || BufferLength.GetLength(FileTimeHighDateTime) != DisableForInvalidResponse.GetLength(LoggingConfigurationGroup)) return TFlxFormulaErrorValue.ErrNA;//different dimensions

            double FontSlash = 0;
			int numCols = DisableForInvalidResponse.GetLength(1);
			int curCol = numCols - 1;
			int curRow = DisableForInvalidResponse.GetLength(0) - 1;
			for (int i = BufferLength.GetLength(ContactForm) - 1; i >= 0; i--)
			{ 
				for (int j = BufferLength.GetLength(FileTimeHighDateTime) - 1; j >= 0; j--)
				{
					if (BufferLength[i, j]is double && DisableForInvalidResponse[curRow, curCol]is double)
					{
						FontSlash += ((double)BufferLength[i, j] - FileTimeLowDateTime) * ((double)DisableForInvalidResponse[curRow, curCol] - NameType);
					}

					curCol--;
					if (curCol < 0)
					{
						curCol = numCols - 1;
						curRow--;
					}
				}
			}
			return FontSlash;
		}
		#endregion

		#region Means and sums of squares

		/// <summary>
		/// Counts the pairs where both values are numbers and calculates the mean of each array.
		/// </summary>
		/// <param name="FrameElement">First array of data</param>
		/// <param name="RootElement">Second array of data</param>
		/// <param name="MinLevel">Returns the number of pairs used</param>
		/// <param name="MaxData">Returns the mean of the first array</param>
		/// <param name="MaximumValue">Returns the mean of the second array</param>
		/// <returns>null, or an error.</returns>
		internal static object SetUser(object[,] FrameElement, object[,] RootElement, out double MinLevel, out double MaxData, out double MaximumValue, int SourceElement, int DataMemberIndex, int DisplayName, int Eql)
		{
			
			MinLevel = 0; MaxData = 0; MaximumValue = 0;
			if (FrameElement.GetLength(SourceElement) != RootElement.GetLength(DataMemberIndex) || FrameElement.GetLength(DisplayName) != RootElement.GetLength(Eql)) return TFlxFormulaErrorValue.ErrNA;

			int numCols = RootElement.GetLength(1);
			int curCol = numCols - 1;
			int curRow = RootElement.GetLength(0) - 1;
			for (int i = FrameElement.GetLength(SourceElement) - 1; i >= 0; i--)
			{ 
				for (int j = FrameElement.GetLength(DisplayName) - 1; j >= 0; j--)
				{
					if (FrameElement[i, j]is double && RootElement[curRow, curCol]is double)
					{
						MaxData += (double)FrameElement[i, j];
						MaximumValue += (double)RootElement[curRow, curCol];
						MinLevel++;
					}

					curCol--;
					if (curCol < 0)
					{
						curCol = numCols - 1;
						curRow--;
					}
				}
			}

			if (MinLevel <= 0) return TFlxFormulaErrorValue.ErrDiv0;

			//We haven't calculated the mean, we need to finish the averages.
			MaxData /= MinLevel;
			MaximumValue /= MinLevel;
			return null;
		}


		internal static object GetTodoHtml(object[,] HasPendingChanges, object[,] CustomValidationShader, double GridPageSize, double GridPageOffset, out double DialogResult, out double ClusterServers, int PageTopOffset, int ShouldShowRatings, int IgnoreWhileRefreshing, int HoverInterval)
		{
			DialogResult = 0; ClusterServers = 0;
			if (HasPendingChanges.GetLength(PageTopOffset) != CustomValidationShader.GetLength(ShouldShowRatings) || HasPendingChanges.GetLength(IgnoreWhileRefreshing) != CustomValidationShader.GetLength(HoverInterval)) return TFlxFormulaErrorValue.ErrNA;//different dimensions

			int numCols = CustomValidationShader.GetLength(1);
			int curCol = numCols - 1;
			int curRow = CustomValidationShader.GetLength(0) - 1;
			for (int i = HasPendingChanges.GetLength(PageTopOffset) - 1; i >= 0; i--)
			{ 
				for (int j = HasPendingChanges.GetLength(IgnoreWhileRefreshing) - 1; j >= 0; j--)
				{
					if (HasPendingChanges[i, j]is double && CustomValidationShader[curRow, curCol]is double)
					{
						double x = (double)HasPendingChanges[i, j] - GridPageSize;
						DialogResult += x * x;
						double y = (double)CustomValidationShader[curRow, curCol] - GridPageOffset;
						ClusterServers += y * y;
					}

					curCol--;
					if (curCol < 0)
					{
						curCol = numCols - 1;
						curRow--;
					}
				}
			}

			return null;
		}

		#endregion
	}
}
