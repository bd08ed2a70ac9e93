/*
 * Splits a string on every ordinal occurrence of a separator.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    [Serializable]
    internal static class DerivedType
    {
        #region Internal Methods
        internal static string[] VeryMagic1(string StepExpression, string PeopleList)
        {
            // A null input, a null separator or an empty separator gives an empty array.
            if (StepExpression == null || PeopleList == null || PeopleList.Length == 0)
                return new string[0];

            List<string> ParameterCount = new List<string>();
            int StartAt = 0;

            // For example, "a,,b" split on "," gives "a", "", "b". A trailing separator adds no
            // final empty item, so "a," gives just "a". An empty input gives one empty item,
            // because the loop body runs once.
            do
            {
                int i = StepExpression.IndexOf(PeopleList, StartAt, StringComparison.Ordinal);
                if (i < 0) i = StepExpression.Length;

                ParameterCount.Add(StepExpression.Substring(StartAt, i - StartAt));
                StartAt = i + PeopleList.Length;
            }
            while (StartAt < StepExpression.Length);

            return ParameterCount.ToArray();
        }
        #endregion Internal Methods
    }
}
