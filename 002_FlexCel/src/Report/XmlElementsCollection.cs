/*
 * Case-insensitive name dictionaries for formats, expressions, user functions, data paths and
 * values, plus a struct that resolves a format name against two of them. FindFormat checks the
 * fixed formats first, so a name in both resolves to the fixed one. A user format is evaluated on
 * each lookup against the given range and variables and wrapped in a new TConfigFormat.
 * EvaluateParams turns an array of expressions into their values at one position.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{

	internal sealed class TConfigFormatDictionary : Dictionary<string, TConfigFormat>
	{
      public TConfigFormatDictionary() : base(StringComparer.OrdinalIgnoreCase)
		{
		}

		/// <summary>
		/// Returns the entry or throws ErrInvalidFormat; matching ignores case, so "Header" and
		/// "HEADER" find the same entry.
		/// </summary>
		public TConfigFormat ContainsNo(string name)
		{
			TConfigFormat y;
			if (!this.TryGetValue(name, out y))
			{
                FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, name);
            }
			return y;
		}
	}


	internal sealed class TUserFormatDictionary: Dictionary<string, TFlexCelUserFormat>
	{
      public TUserFormatDictionary() : base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}

	internal struct TFormatDictionaries
	{
        public TConfigFormatDictionary ConfigFormats;
		public TUserFormatDictionary UserFormats;

		public TFormatDictionaries(TConfigFormatDictionary dictTags, TUserFormatDictionary leafDict)
		{
			ConfigFormats = dictTags;
			UserFormats = leafDict;
		}



		/// <summary>
		/// Either dictionary may be null, and a null one counts as holding no keys.
		/// </summary>
		internal bool ContainsFormat(string key)
		{
			if (ConfigFormats != null && ConfigFormats.ContainsKey(key)) return true;
			if (UserFormats != null && UserFormats.ContainsKey(key)) return true;
			return false;
		}

		internal TConfigFormat FindFormat(string key, ExcelFile xls, TXlsCellRange dataRange, object[] variables)
		{
			TConfigFormat nle;

			if (ConfigFormats != null && ConfigFormats.TryGetValue(key, out nle)) return nle;

			TFlexCelUserFormat uf;
			if (UserFormats != null && UserFormats.TryGetValue(key, out uf))
			{
				// A key registered with a null user format is an error, not a miss.
				if (uf == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFormat, key);
				TFlxPartialFormat pf = uf.Evaluate(xls, dataRange, variables);
				return new TConfigFormat(pf.Format, pf.Apply, pf.ExternalBorders, false);
			}

            // An unknown name throws only when ConfigFormats exists; with it null the method
            // returns null, so callers must handle a null result.
            if (ConfigFormats != null) FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, key);
            return null;
		}

        internal static object[] EvaluateParams(ExcelFile ExcelFile, int BaseAddr, int Len, int xref, int yref, TOneCellValue[] ConversionResult)
        {
            // Null input skips evaluation entirely.
            if (ConversionResult == null) return FlexCel.Core.ValidateResult.GetStringIndex<object>();
            object[] result = new object[ConversionResult.Length];

            for (int i = 0; i < ConversionResult.Length; i++)
            {
                // A fresh TReportValue per expression keeps one result from carrying into the
                // next; only Xls is set before evaluating.
                TReportValue iv = new TReportValue();
                iv.Xls = ExcelFile;
                ConversionResult[i].Evaluate(BaseAddr, Len, xref, yref, iv);
                result[i] = iv.Value;
            }
            return result;
        }
    }


    internal sealed class SomeResult : Dictionary<string, object>
    {
        public SomeResult() : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }


    internal sealed class TExpressionDictionary : Dictionary<string, TOneCellValue>
    {
        public TExpressionDictionary() : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    internal sealed class TUserFunctionDictionary : Dictionary<string, TFlexCelUserFunction>
    {
        public TUserFunctionDictionary() : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    internal sealed class TDataPathDictionary : Dictionary<string, TDataPath>
    {
        public TDataPathDictionary() : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
}
