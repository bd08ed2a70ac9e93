/*
 * Supplies the lookup tables and the per-cell state a report uses while evaluating values.
 * Subscriptions holds either a workbook format index or a TFlxFormat and fills in the missing one
 * from a workbook on demand. The dictionary subclasses key by name without regard to case, and two
 * of them report a missing name as an error. AssemblyEx is the mutable record that evaluation
 * nodes read and write. AsStream clears its result fields but leaves its target objects in place,
 * so one instance can be reused across evaluations.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.Data;

namespace FlexCel.Report
{
    /// <summary>
    /// Format entry known either by its index in a workbook or by its TFlxFormat. The first
    /// constructor leaves the format null; the second sets the index to -1.
    /// </summary>
    internal class Subscriptions
    {
        internal int PrevInSEL;
        internal TFlxFormat ParameterName;
        internal TFlxApplyFormat LayoutEnglish;
        internal bool Summary;


        internal Subscriptions(int EllipseOffset, TFlxApplyFormat LanguageParser, bool SpriteList)
        {
            PrevInSEL = EllipseOffset;
            ParameterName = null;
            LayoutEnglish = LanguageParser;
            Summary = SpriteList;
        }

        internal Subscriptions(TFlxFormat ServerTimeout, TFlxApplyFormat MapBsonArrayTo, bool CurrentResults)
        {
            PrevInSEL = -1;
            ParameterName = ServerTimeout;
            LayoutEnglish = MapBsonArrayTo;
            Summary = CurrentResults;
        }

        /// <summary>
        /// Adds the format to the workbook the first time it is asked for and caches the index.
        /// Later calls return that index even when given a different workbook.
        /// </summary>
        internal int InitEntities(ExcelFile AsNullableGuid)
        {
            if (PrevInSEL < 0)
            {
                PrevInSEL = AsNullableGuid.AddFormat(ParameterName);
            }
            return PrevInSEL;
        }

        /// <summary>
        /// Fetches the format from the workbook by index on first use and then caches it.
        /// </summary>
        internal TFlxFormat PointToPalette(ExcelFile PrecedingQuery)
        {
            if (ParameterName == null)
            {
                ParameterName = PrecedingQuery.GetFormat(PrevInSEL);
            }
            return ParameterName;
        }

    }

    /// <summary>
    /// Named formats, keyed case-insensitively.
    /// </summary>
    internal sealed class ETaggedRequest : Dictionary<string, Subscriptions>
    {
        public ETaggedRequest()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Raises ErrInvalidFormat for an unknown name instead of returning null.
        /// </summary>
        public Subscriptions TestEnumFlags(string LiteralValue)
        {
            Subscriptions Result;
            if (!this.TryGetValue(LiteralValue, out Result))
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, LiteralValue);
            }
            return Result;
        }
    }

    /// <summary>
    /// Case-insensitive dictionaries of tag values, user functions and strings.
    /// </summary>
    internal sealed class TagReader : Dictionary<string, TOneCellValue>
    {
        public TagReader()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    internal sealed class ObjectPool : Dictionary<string, TFlexCelUserFunction>
    {
        public ObjectPool()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }


    internal sealed class SharpTreeView : Dictionary<string, string>
    {
        public SharpTreeView()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }


    /// <summary>
    /// Named SQL parameters, keyed case-insensitively; enumerating it yields the parameter names.
    /// </summary>
    internal  class EvalState : IEnumerable<string>
    {
        private Dictionary<string, IDbDataParameter> ParentFactory;
        internal EvalState()
        {
            ParentFactory = new Dictionary<string, IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
        }

        internal void TestIncInt()
        {
            ParentFactory.Clear();
        }

        /// <summary>
        /// Adds the parameter, or replaces the one with the same name.
        /// </summary>
        internal void  GetOrSet(string ExpectedUser, IDbDataParameter CurrentPolicy)
        {
            ParentFactory[ExpectedUser] = CurrentPolicy;
        }

        /// <summary>
        /// Reading an unknown name raises ErrSqlParameterNotFound.
        /// </summary>
        internal IDbDataParameter this[string CurrentResult]
        {
            get
            {
                IDbDataParameter Result = null;

                if (!ParentFactory.TryGetValue(CurrentResult, out Result)) FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, CurrentResult);
                return Result;           
            }
        }
        internal int ContentVisible
        {
            get { return ParentFactory.Count; }
        }

        #region IEnumerable<string> Members

        public IEnumerator<string> GetEnumerator()
        {
            return ParentFactory.Keys.GetEnumerator();
        }
        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ParentFactory.Keys.GetEnumerator();
        }

        #endregion
    }

    /// <summary>
    /// Mutable state passed through evaluation: the computed value in BorderFrame, its type in
    /// PossibleTypes, offsets and flags, and the objects nodes act on, such as the workbook in
    /// AwaitCapable.
    /// </summary>
    internal class AssemblyEx
    {
        internal int SpinOutLow;
        internal Subscriptions BitwiseOr;
        internal Subscriptions ColumnsDefault;
        internal object BorderFrame;
        internal TValueType PossibleTypes;
        internal int UriTemplate;
        internal int Interface;
        internal LinearClamped ButtonOk;
        internal KVPair Filter1;
        internal NoneClass Unauthorized;
        internal bool TokenSecret;
        internal bool RootPath;
        internal OptionValue MemberContext;
        internal StackSlot RBrace;
        internal ContinueType Alterations;
        internal int PrivacyLink;
        internal int ReadDeferred;
        internal ExcelFile AwaitCapable;
        internal InputTypeModel SourcePathVar;
        internal OpenListDialog MyOpenId;
        internal OpenListDialog MaxResults;

        internal AssemblyEx()
        {
            AsStream();
            SourcePathVar = null;
            MyOpenId = null;
            MaxResults = null;
            AwaitCapable = null;
        }

        /// <summary>
        /// Copies Alterations so nested evaluations run in the same context as their caller.
        /// </summary>
        internal AssemblyEx(ContinueType NSDiag)
            : this()
        {
            Alterations = NSDiag;
        }

        /// <summary>
        /// Resets the index fields to -1, the value to null and the type to Comment. Alterations,
        /// TokenSecret, RBrace and the target objects are left unchanged.
        /// </summary>
        internal void AsStream()
        {
            PrivacyLink = -1;
            ReadDeferred = -1;
            SpinOutLow = -1;
            BitwiseOr = null;
            ColumnsDefault = null;
            BorderFrame = null;
            PossibleTypes = TValueType.Comment;
            UriTemplate = 0;
            Interface = 0;
            ButtonOk = null;
            RootPath = false;
            MemberContext = OptionValue.CaretDisplay;
        }
    }
}
