using System;

namespace FlexCel.Core
{
    #region Uses directives

    #region Fast mode

#if (FRAMEWORK30 && MONOTOUCH) || COMPACTFRAMEWORK
#else
#endif

    #endregion

    #endregion Uses directives

    internal sealed class MongoAdmin : TFunctionToken
    {
        #region MongoAdmin

        internal MongoAdmin(TParsedTokenKind NoWildcardUri, TFunctionAndCache Domain)
            : base(3, NoWildcardUri, Domain)
        {
        }

        #endregion

        internal override object Evaluate(TParsedTokenList IsIterator, TFormulaCellContext MeetingLink, TRangeAggregator AuthorSummary, TEvalState IsEditable, TEvaluationId SecurePassword)
        {
            if (FArgCount != 3)
                return TFlxFormulaErrorValue.ErrNA;
            string Base = String.Empty;
            object?[,]? Base2;
            object? res = TParsedToken.CompleteDialog(IsIterator, MeetingLink, IsEditable, SecurePassword, ref Base, out Base2);
            if (res != null) return res;

            #region functional

            double functional = 0;
            object?[,]? functional2;
            res = TParsedToken.GetReader(IsIterator, MeetingLink, IsEditable, SecurePassword, ref functional, out functional2);
            if (res != null) return res;

            #endregion

            #region end

            double end = 0;
            object?[,]? end2;
            res = TParsedToken.GetReader(IsIterator, MeetingLink, IsEditable, SecurePassword, ref end, out end2);
            if (res != null) return res;

            #endregion
            if (MeetingLink.ConfirmPrompt)
            {
                int ChildArgs = 1;
                int ExpressionList = 1;

                if (Base2 != null)
                {
                    ChildArgs = Base2.GetLength(1);
                    ExpressionList = Base2.GetLength(0);
                }

                FromInt32(end2, ref ChildArgs, ref ExpressionList);
                FromInt32(functional2, ref ChildArgs, ref ExpressionList);

                object?[,] Res = new object?[ExpressionList, ChildArgs];
                for (int Inspector = 0; Inspector < Res.GetLength(0); Inspector++)
                {
                    for (int Instrumentation = 0; Instrumentation < Res.GetLength(1); Instrumentation++)
                    {
                        Res[Inspector, Instrumentation] = TransferToCall(TParsedToken.EnumDiff(Base2, Inspector, Instrumentation), TParsedToken.EnumDiff(end2, Inspector, Instrumentation), TParsedToken.EnumDiff(functional2, Inspector, Instrumentation), MeetingLink.Dates1904);
                        if (IsEditable.Queues) return TFlxFormulaErrorValue.ErrNA;
                    }
                }
                return TParsedToken.SetFullName(Res);
            }

            return IsSafeFilePath(Base, end, functional, MeetingLink.Dates1904);
        }
    
        #region Utils

        static private void FromInt32(object?[,]? ParentNode, ref int ParsedValue, ref int Payload)
        {
            if (ParentNode != null)
            {
                int Arrays = ParentNode.GetLength(1);
                if ((ParsedValue == 1) || (ParsedValue > Arrays))
                {
                    if (Arrays != 1)
                        ParsedValue = Arrays;
                }

                int ArrayCreationExpression = ParentNode.GetLength(0);
                if ((Payload == 1) || (Payload > ArrayCreationExpression))
                {
                    if (ArrayCreationExpression != 1)
                        Payload = ArrayCreationExpression;
                }
            }
        }

        private object TransferToCall(object? Scores, object? SourceProjects, object? ResetEmailSent, bool SignReturnTo)
        {
            string Encode2 = SearchPane.AddScope(Scores);
            double begin;
            if (!TParsedToken.WithMany(SourceProjects, out begin, SignReturnTo)) return TFlxFormulaErrorValue.ErrValue;
            double functional;
            if (!TParsedToken.WithMany(ResetEmailSent, out functional, SignReturnTo)) return TFlxFormulaErrorValue.ErrValue;
            return IsSafeFilePath(Encode2, begin, functional, SignReturnTo);
        }

        static private object IsSafeFilePath(string Append, double GlobalSettings, double ConnectionMode, bool LoginValidator)
        {
            GlobalSettings = Math.Truncate(GlobalSettings);
            ConnectionMode = Math.Truncate(ConnectionMode);

            if (GlobalSettings > ConnectionMode) return TFlxFormulaErrorValue.ErrNum;

            DateTime begindt = FlxDateTime.FromOADate(GlobalSettings, LoginValidator);
            DateTime enddt = FlxDateTime.FromOADate(ConnectionMode, LoginValidator);
            int remove;

            switch (Append.ToLowerInvariant())
            {
                case "m":
                    return GetForm(begindt, enddt);

                case "y":
                    remove = begindt.Month > enddt.Month || (begindt.Month == enddt.Month && begindt.Day > enddt.Day) ? -1 : 0;
                    return (enddt.Year - begindt.Year) + remove;

                case "d":
                    return ConnectionMode - GlobalSettings;

                case "ym":
                    return GetForm(begindt, enddt) % 12;

                case "yd":
                    int year = (begindt.Month > enddt.Month || (begindt.Month == enddt.Month && begindt.Day > enddt.Day) ? begindt.Year + 1 : begindt.Year);
                    enddt = new DateTime(year, enddt.Month, 1).AddDays(enddt.Day - 1);
                    return (enddt - begindt).Days;

                case "md":

                    int month = begindt.Day > enddt.Day ? begindt.Month + 1 : begindt.Month;
                    if (month > 12) month = 1;
                    int year2 = begindt.Month > month ? begindt.Year + 1 : begindt.Year;
                    enddt = new DateTime(year2, month, 1).AddDays(enddt.Day - 1);
                    return (enddt - begindt).Days;
            }

            return TFlxFormulaErrorValue.ErrNum;
        }

        static private double GetForm(DateTime EmptySubject, DateTime WriterType)
        {
            int remove = EmptySubject.Day > WriterType.Day ? -1 : 0;
            return (WriterType.Year - EmptySubject.Year) * 12 + (WriterType.Month - EmptySubject.Month) + remove;
        }

        #endregion

    }
}
