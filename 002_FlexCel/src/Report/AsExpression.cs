/*
 * Holds the lookup tables that turn a format name into a cell format while a report is written.
 * EnumeratorSeq holds a format either as an index in the workbook or as a format object, and fills
 * in the other form on demand. AsExpression joins a table of ready formats with a table of user
 * formats. GetXML checks the ready table first. If the name is not there, it evaluates the
 * matching user format for a given range and parameter values. EventsEmitted evaluates those
 * parameter expressions. The other classes are case-insensitive dictionaries keyed by name.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// A format known either by its workbook index (LogStream &gt;= 0) or by a TFlxFormat object.
    /// AddMember and IsStreamEnd each fill the missing form once and cache it, so later calls don't
    /// touch the workbook again.
    /// </summary>
    internal class EnumeratorSeq
    {
        /// <summary>
        /// -1 means no index has been assigned yet. AddMember then adds StartValue to the workbook
        /// and keeps the index it gets back.
        /// </summary>
        internal int LogStream;
        internal TFlxFormat StartValue;
        /// <summary>
        /// When null, callers apply the whole format by index. When set, they apply only the parts
        /// it selects.
        /// </summary>
        internal TFlxApplyFormat Attempt;
        internal bool Improvements;
        internal bool PQTermType;

        internal EnumeratorSeq(int formatIndex, TFlxApplyFormat apply, bool externalBorders)
        {
            this.LogStream = formatIndex;
            this.StartValue = null;
            this.Attempt = apply;
            this.Improvements = externalBorders;
            this.PQTermType = false;
        }

        /// <summary>
        /// LogStream starts at -1, so the first AddMember call registers this format in the
        /// workbook.
        /// </summary>
        internal EnumeratorSeq(TFlxFormat format, TFlxApplyFormat apply, bool externalBorders, bool flag)
        {
            this.LogStream = -1;
            this.StartValue = format;
            this.Attempt = apply;
            this.Improvements = externalBorders;
            this.PQTermType = flag;
        }

        internal int AddMember(ExcelFile xls)
        {
            // The workbook is only added to while no index is cached, so calling this again
            // returns the same index without adding a duplicate format.
            if (LogStream < 0) LogStream = xls.AddFormat(StartValue);
            return LogStream;
        }

        internal TFlxFormat IsStreamEnd(ExcelFile xls)
        {
            if (StartValue == null) StartValue = xls.GetFormat(LogStream);
            return StartValue;
        }

        /// <summary>
        /// True when at least one form is present. Callers check this before calling AddMember or
        /// IsStreamEnd.
        /// </summary>
        internal bool LengthShouldBe()
        {
            return StartValue != null || LogStream >= 0;
        }
    }

    internal sealed class HttpCookie : Dictionary<string, EnumeratorSeq>
	{
        public HttpCookie()
            : base(StringComparer.OrdinalIgnoreCase)
		{
		}

        /// <summary>
        /// Strict lookup: a name missing from the table is reported with ErrInvalidFormat through
        /// FlxMessages.ThrowException. Case differences are ignored by the comparer.
        /// </summary>
        public EnumeratorSeq NonJson(string name)
		{
            EnumeratorSeq safe;
            if (!this.TryGetValue(name, out safe))
			{
                FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, name);
			}

            return safe;
		}
	}

	internal sealed class CommentsSample : Dictionary<string, TFlexCelUserFormat>
	{
        public CommentsSample()
            : base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}

    internal struct AsExpression
    {
        public HttpCookie VerMajor;
        public CommentsSample MinPageSize;

        public AsExpression(HttpCookie formats, CommentsSample userFormats)
        {
            this.VerMajor = formats;
            this.MinPageSize = userFormats;
        }

        /// <summary>
        /// Returns true if the name is in either table. A table that is null is skipped.
        /// </summary>
        internal bool IntOptional(string name)
        {
            if (VerMajor != null && VerMajor.ContainsKey(name)) return true;
            if (MinPageSize != null && MinPageSize.ContainsKey(name)) return true;
            return false;
        }

        /// <summary>
        /// The ready table wins when a name is in both tables. A user format is evaluated again on
        /// every call against the given range and parameters, and the result is wrapped in a new
        /// EnumeratorSeq with no index yet. If the name is in neither table, ErrInvalidFormat is
        /// raised only when the ready table exists; otherwise the method returns null.
        /// </summary>
        internal EnumeratorSeq GetXML(string name, ExcelFile xls, TXlsCellRange range, object[] parameters)
        {
            EnumeratorSeq safe;
            if (VerMajor != null)
            {
                if (VerMajor.TryGetValue(name, out safe)) return safe;
            }

            TFlexCelUserFormat uufs;
            if (MinPageSize != null)
            {
                if (MinPageSize.TryGetValue(name, out uufs))
                {
                    // A key that is present but maps to null counts as a declared but undefined
                    // user format. It gets its own error, not ErrInvalidFormat.
                    if (uufs == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFormat, name);
                    TFlxPartialFormat f = uufs.Evaluate(xls, range, parameters);
                    return new EnumeratorSeq(f.Format, f.Apply, f.ExternalBorders, false);
                }
            }

            if (VerMajor != null)
                FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, name);

            return null;
        }

        /// <summary>
        /// Evaluates each expression at the same row, column and offsets, each with a fresh
        /// TimerMessage bound to xls. Result i goes to slot i, so the output array is the same
        /// length as the input and in the same order.
        /// </summary>
        internal static object[] EventsEmitted(ExcelFile xls, int row, int col, int rowOffset, int colOffset, TOneCellValue[] values)
        {
            if (values == null) return PersonalInfo.ToHttpCall<object>();
            object[] paramValues = new object[values.Length];

            for (int i = 0; i < values.Length; i = checked(i + 1))
            {
                TimerMessage c = new TimerMessage();
                c.WcfAccessToken = xls;
                values[i].OpenSCManager(row, col, rowOffset, colOffset, c);
                paramValues[i] = c.Committed2;
            }
            return paramValues;
        }
    }

    internal sealed class AssetReference : Dictionary<string, object>
    {
        public AssetReference()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    internal sealed class Asserts : Dictionary<string, TOneCellValue>
    {
        public Asserts()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    internal sealed class NullPointer : Dictionary<string, TFlexCelUserFunction>
    {
        public NullPointer()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    internal sealed class Assert : Dictionary<string, GenericItem>
    {
        public Assert()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    /// <summary>
    /// Pairs an integer id with a case-insensitive table of named cell expressions.
    /// </summary>
    internal class FuncUtil
    {
        internal int SessionId;
        internal Asserts EndOfArray;

        internal FuncUtil(int id, Asserts values)
        {
            this.SessionId = id;
            this.EndOfArray = values;
        }
    }
}
