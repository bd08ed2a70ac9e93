using FlexCel.Core;
#if (WINFORMS)
#endif

#if (WPF)
using System.Windows;
#endif

namespace FlexCel.Core
{
    internal sealed class DataElement : FileActions
    {
                internal DataElement(int ShortName, Sentinel TargetKeyword, MiniObject Layouts):
            base(ShortName, TargetKeyword, Layouts)
        {}

        internal override object PasswordPrompt(Resume IsFailed, PrepareAck IsFire, EventsStream Iteration, HttpSendPart HasCoordinates,
            XshdRegexType Repeatinterval)
        {
            int row = 3;
            if (LargerSize > 2)
            {
                object RowObj = IsFailed.TestIncInt(IsFire, HasCoordinates, Repeatinterval);

                if (RowObj is TFlxFormulaErrorValue) return RowObj;
                TFlxFormulaErrorValue ret;

                if (!UrlStatus.SetFieldValue(RowObj, out row, out ret))
                {
                    return ret;
                }
                if (row < 1)
                {
                    return TFlxFormulaErrorValue.ErrNum;
                }
            }
            object ColObj = IsFailed.TestIncInt(IsFire, HasCoordinates, Repeatinterval);

            double Col;
            if (ColObj is TFlxFormulaErrorValue) return ColObj;
            if (!UrlStatus.WithMany(ColObj, out Col, IsFire.HueDelta))
                return TFlxFormulaErrorValue.ErrValue;

            return HandleWhere(Col, row, IsFailed, IsFire, new Checked(Col), HasCoordinates, Repeatinterval);
        }

        private object HandleWhere(double StartsLine, double NoOptimization, Resume IsDefault, PrepareAck TopBlock, Checked ReadingMode, HttpSendPart IsFromFile, XshdRegexType ResolutionUsec)
        {
            object End = IsDefault.FinalizeType(TopBlock, ReadingMode, IsFromFile, ResolutionUsec);
            object[,] EndArray = End as object[,];

            if (EndArray != null)
            {
                End = ReadingMode.AddIncludeFile(EndArray);
            }
            if (End is TFlxFormulaErrorValue) return End;
            if (End != null)
            {
                BsonBoolean b = End as BsonBoolean;
                if (b == null) return TFlxFormulaErrorValue.ErrNA;

                return b.GenCodeUnboxed(StartsLine, NoOptimization);
            }
            return 0;
        }
        

    }
}
