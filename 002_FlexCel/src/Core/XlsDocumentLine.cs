/*
 * Supports formula evaluation with small value types, holders for evaluation settings, and several
 * caches. CachedRequest keeps, for each AlignSym key, an exact value-to-index dictionary and, when
 * built as predictable, ordered lists of numbers and strings plus the first indexes of FALSE and
 * TRUE for nearest-match searches. OneEndpoint holds one CachedRequest per key: CreateSalt fills
 * them, and GetHotkey, TestFindType and CloseFigure read them back. IsAjaxRequest memoises
 * aggregate results per function kind, at most 2000 per kind, once IsValid has allocated its
 * tables. FindAllByTask scans a range to sum and count cells and stores the result in that memo,
 * while TextboxHelper reduces a range to one cell.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using FlexCel.Report;

namespace FlexCel.Core
{
   /// <summary>
   /// Holds a list of TCellRef arrays. It is built from one array or from a list, and it can grow
   /// by appending another instance's arrays.
   /// </summary>
   internal class DocumentLine
   {
       /// <summary>
       /// Each entry is one TCellRef array. TArrayArgKind reads positions 0 and 1 of every entry,
       /// so every entry it checks needs at least two elements.
       /// </summary>
       private TCellRef[][] fResolveResult;

       internal DocumentLine(TCellRef[] rawDocument)
       {
          // Wraps the single array as the only entry, so AssetFilenames is 1. The array reference
          // itself is stored, so later changes to that array show through the indexer.
          fResolveResult = new TCellRef[][] {rawDocument};
       }

       internal DocumentLine(List<TCellRef[]> loadedSchemas)
       {
          // ToArray copies the list, so later changes to the list do not reach this instance. The
          // inner arrays are still shared.
          fResolveResult = loadedSchemas.ToArray();
       }

       /// <summary>
       /// Appends isFromFile's entries after this instance's own by building a new outer array. For
       /// example, 2 entries plus 3 gives 5, with the other's entries at indexes 2 to 4. The inner
       /// arrays are shared, not copied, and isFromFile is left unchanged.
       /// </summary>
       internal void TryReadNext(DocumentLine isFromFile)
       {
          TCellRef[][] ret = new TCellRef[fResolveResult.Length + isFromFile.fResolveResult.Length][];
          Array.Copy(fResolveResult, 0, ret, 0, fResolveResult.Length);
          Array.Copy(isFromFile.fResolveResult, 0, ret, fResolveResult.Length, isFromFile.fResolveResult.Length);
          fResolveResult = ret;
       }

       /// <summary>
       /// The number of entries. Valid indexes for the indexer run from 0 to this value minus 1.
       /// </summary>
       internal int AssetFilenames { get { return fResolveResult.Length; } }

       internal TCellRef[] this[int index] { get { return fResolveResult[index]; } }

       /// <summary>
       /// Returns true as soon as any entry has elements 0 and 1 with a different Defaulto or a
       /// different FireMethod, and returns false when there are no entries. The casts to object
       /// make the Defaulto test a reference comparison, so equal but distinct objects count as
       /// different.
       /// </summary>
       internal bool TArrayArgKind()
       {
          for (int i = 0; i < fResolveResult.Length; i++)
          {
             if ((object)fResolveResult[i][0].Defaulto != (object)fResolveResult[i][1].Defaulto || fResolveResult[i][0].FireMethod != fResolveResult[i][1].FireMethod)
             {
                return true;
             }
          }
          return false;
       }
   }

   /// <summary>
   /// A pair of ints with field-wise equality. A zero or negative field makes EndAddMessage report
   /// the pair as unset.
   /// </summary>
   internal struct VBTokenNode
   {
       internal int Username;
       internal int TestRecipient;

       internal VBTokenNode(int username, int testRecipient)
       {
          this.Username = username;
          this.TestRecipient = testRecipient;
       }

       /// <summary>
       /// True when both fields match the given pair. This is the same test as == without building
       /// a second instance.
       /// </summary>
       internal bool CtorNullMember(int hierarchical, int databaseSchema)
       {
          return Username == hierarchical && TestRecipient == databaseSchema;
       }

       /// <summary>
       /// True when either field is zero or negative. For example, (3, 0) and (-1, 5) both give
       /// true, while (3, 5) gives false.
       /// </summary>
       internal bool EndAddMessage()
       {
             return !(Username > 0 && TestRecipient > 0);
       }

       /// <summary>
       /// A boxed value that is not a VBTokenNode, including null, compares unequal. Otherwise the
       /// == operator below decides.
       /// </summary>
       public override bool Equals(object obj)
       {
          if (!(obj is VBTokenNode))
             return false;
          return (VBTokenNode)obj == this;
       }

       public static bool operator ==(VBTokenNode a, VBTokenNode b)
       {
          return a.Username == b.Username && a.TestRecipient == b.TestRecipient;
       }

       public static bool operator !=(VBTokenNode a, VBTokenNode b)
       {
          return a.Username != b.Username || a.TestRecipient != b.TestRecipient;
       }

       /// <summary>
       /// The hash depends only on the two fields that == compares, so equal instances hash alike,
       /// as Dictionary and HashSet keys require.
       /// </summary>
       public override int GetHashCode()
       {
          return QSimCNOT.BitwiseOr(Username, TestRecipient);
       }
   }

   /// <summary>
   /// Three ints with field-wise equality, in the same pattern as VBTokenNode. AndTest resets all
   /// three in place.
   /// </summary>
   internal struct ShimExpression
   {
       internal int ClrEvent;
       internal int WrapperLogger;
       internal int StreamSettings;

       internal ShimExpression(int documentId, int sheetIndex, int rowIndex)
       {
          this.ClrEvent = documentId;
          this.WrapperLogger = sheetIndex;
          this.StreamSettings = rowIndex;
       }

       /// <summary>
       /// True only when all three fields match the arguments.
       /// </summary>
       internal bool IsCapped(int documentId, int sheetIndex, int rowIndex)
       {
          return ClrEvent == documentId && WrapperLogger == sheetIndex && StreamSettings == rowIndex;
       }

       /// <summary>
       /// True when any field is zero or negative. The zeroed state left by AndTest or by default
       /// construction therefore counts as unset.
       /// </summary>
       internal bool TryGetByFirst()
       {
             return !(ClrEvent > 0 && WrapperLogger > 0 && StreamSettings > 0);
       }

       public override bool Equals(object obj)
       {
          if (!(obj is ShimExpression))
             return false;
          return (ShimExpression)obj == this;
       }

       public static bool operator ==(ShimExpression a, ShimExpression b)
       {
          return a.ClrEvent == b.ClrEvent && a.WrapperLogger == b.WrapperLogger && a.StreamSettings == b.StreamSettings;
       }

       public static bool operator !=(ShimExpression a, ShimExpression b)
       {
          return a.ClrEvent != b.ClrEvent || a.WrapperLogger != b.WrapperLogger || a.StreamSettings != b.StreamSettings;
       }

       public override int GetHashCode()
       {
          return QSimCNOT.BitwiseOr(ClrEvent, WrapperLogger, StreamSettings);
       }
       /// <summary>
       /// Zeroes all three fields. Because this is a struct, the call only affects the variable it
       /// is made on; WorkbookExcerpt calls it directly on its own fields, so those are reset in
       /// place.
       /// </summary>
       public void AndTest()
       {
          ClrEvent = 0;
          WrapperLogger = 0;
          StreamSettings = 0;
       }
   }

   /// <summary>
   /// Pairs an evaluation state with an evaluation id so both can travel as one value.
   /// </summary>
   internal struct SQLiteDelegate
   {
       public TEvalState InIterator;
       public TEvaluationId ObjectDef;

       public SQLiteDelegate(TEvalState tokenStoreData, TEvaluationId textViewState)
       {
          InIterator = tokenStoreData;
          this.ObjectDef = textViewState;
       }
   }

   /// <summary>
   /// Mutable evaluation settings. Redraw snapshots them into a TEvalState and InitRequest returns
   /// them to defaults, so one instance can be reused.
   /// </summary>
   internal class WorkbookExcerpt
   {
       internal bool UseProxy;
       internal bool TextViewImpl;
       internal bool NormalCaret;
       internal bool Ellipsis;

       internal int StateDisabled;
       internal int BaseUrl;
       internal int Polygons;
       internal ShimExpression UsedVariables;
       internal ShimExpression ParentBlock;

       [Alias("TCellValue")]
       internal object FlushDelay;

       [Alias("TCellValue")]
       internal object RuleSet;
       /// <summary>
       /// MovedToPath, OutStr, EmptyArray and ReferencedType are reset by InitRequest but are not
       /// copied by Redraw.
       /// </summary>
       internal bool MovedToPath;

       public bool OutStr;
       public bool EmptyArray;
       public PropertyRule ReferencedType = new PropertyRule();

       /// <summary>
       /// Copies the eleven settings fields into a new TEvalState. The two ShimExpression values
       /// are structs and are copied on assignment, so later changes here do not reach the
       /// snapshot. FlushDelay and RuleSet are object references and stay shared.
       /// </summary>
       internal TEvalState Redraw()
       {
          return new TEvalState
          {
             UseProxy = UseProxy,
             TextViewImpl = TextViewImpl,
             NormalCaret = NormalCaret,
             Ellipsis = Ellipsis,

             StateDisabled = StateDisabled,
             BaseUrl = BaseUrl,
             Polygons = Polygons,
             UsedVariables = UsedVariables,
             ParentBlock = ParentBlock,
             FlushDelay = FlushDelay,
             RuleSet = RuleSet
          };
       }
       /// <summary>
       /// Returns every field to its default, including the fields Redraw leaves out.
       /// ReferencedType keeps the same object and is reset through Substitute5 instead of being
       /// replaced.
       /// </summary>
       public void InitRequest()
       {
          UseProxy = false;
          TextViewImpl = false;
          NormalCaret = false;
          Ellipsis = false;


          StateDisabled = 0;
          BaseUrl = 0;
          Polygons = 0;

          // Resets the two struct fields in place through AndTest, which leaves all three of their
          // ints at zero.
          UsedVariables.AndTest();
          ParentBlock.AndTest();

          FlushDelay = null;
          RuleSet = null;

          MovedToPath = false;
          OutStr = false;
          EmptyArray = false;
          ReferencedType.Substitute5();
       }

   }

   /// <summary>
   /// Equality comparer that matches strings case-insensitively with ordinal rules and uses
   /// object.Equals for every other value. For example, "Abc" equals "aBC", but "1" and the number
   /// 1.0 do not match.
   /// </summary>
   [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
   [Alias("Object", "TFormulaValue")]
   [SuppressMessage("Microsoft.Performance", "CA1813:AvoidUnsealedAttributes")]
   internal class OptionSet : IEqualityComparer<object>
   {
       /// <summary>
       /// A string only ever matches another string. When a is not a string, object.Equals decides,
       /// and that also gives false for a number against a string.
       /// </summary>
       public bool Equals(object a, object b)
       {
          string sa = a as string;
          if (sa != null)
          {
             string sb = b as string;
             if (sb == null) return false;
             return string.Equals(sa, sb, StringComparison.OrdinalIgnoreCase);
          }
          return object.Equals(a, b);
       }

       /// <summary>
       /// String hashes must ignore case to agree with Equals, so they go through the same ordinal
       /// ignore-case comparer. Other values use their own hash.
       /// </summary>
       public int GetHashCode(object obj)
       {
          string s = obj as string;
          if (s != null)
             return StringComparer.OrdinalIgnoreCase.GetHashCode(s);
          return obj.GetHashCode();
       }
   }
   /// <summary>
   /// Cache of lookup values for one key. It holds an exact value-to-index dictionary and, when
   /// filled through TryGetFilePath, ordered lists of numbers and strings plus the first FALSE and
   /// TRUE indexes, which are used for nearest-match searches.
   /// </summary>
   [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
   [Alias("Object", "TFormulaValue")]
   [SuppressMessage("Microsoft.Performance", "CA1813:AvoidUnsealedAttributes")]
   internal class CachedRequest
   {
       /// <summary>
       /// The constructor sets this to tempDirectory minus 1. OneEndpoint.CreateSalt overwrites it
       /// on every add, and CloseFigure reads it back.
       /// </summary>
       public int TempDirectory;
       /// <summary>
       /// Maps each value to the first index it was added with. String keys are case-insensitive
       /// through OptionSet.
       /// </summary>
       public Dictionary<object, int> DotNet35List;

       /// <summary>
       /// The first index given a FALSE value, or -1 while none has been added.
       /// </summary>
       private int IpAddresses = -1;
       /// <summary>
       /// The first index given a TRUE value, or -1 while none has been added.
       /// </summary>
       private int _httpClientShim = -1;

       /// <summary>
       /// Numbers with their indexes, created on the first numeric add. The flag below it is
       /// cleared by every add and set once KeyboardMap.OrDefault has run on the list, which
       /// WriteBody does before each search.
       /// </summary>
       private List<XriIdentifier> _gossipTimeout;
       private bool _innerBehavior;

       /// <summary>
       /// Strings with their indexes, handled the same way, with _barWaiter as the flag.
       /// </summary>
       private List<DateFormat> _cachePosition;
       private bool _barWaiter;

       /// <summary>
       /// Fixed at construction. It decides whether OneEndpoint.HasCondition keeps this cache.
       /// </summary>
       private readonly bool _chunkFooter;

       public CachedRequest(int tempDirectory, bool isPredictable)
       {
          TempDirectory = tempDirectory - 1;
          DotNet35List = new Dictionary<object, int>(new OptionSet());
          _chunkFooter = isPredictable;
       }

       /// <summary>
       /// Finds the entry closest to loadCapture and returns its value, with its index in row; when
       /// there is none, it returns null with row -1. With leaseActivated false it finds the
       /// largest entry not above the value, and with true the smallest entry not below it. Across
       /// types, the code ranks numbers before strings, strings before FALSE, and FALSE before
       /// TRUE.
       /// </summary>
       internal object ImportInto(object loadCapture, bool leaseActivated, out int row)
       {
          if (loadCapture == null)
          {
             row = -1;
             return null;
          }

          double? d = loadCapture as double?;
          if (d != null)
          {
             if (_gossipTimeout != null)
             {
                // A negative index means nothing lies at or below the number, which can happen
                // only in a downward search. An index equal to Count means every number is
                // smaller, so an upward search moves on to the smallest string and then the
                // booleans through DoCommit.
                int i = ResolveAsType(new XriIdentifier(d.Value, -1), leaseActivated);
                if (i < 0)
                {
                   row = -1;
                   return null;
                }
                else if (i < _gossipTimeout.Count)
                {
                   row = _gossipTimeout[i].Factories;
                   return _gossipTimeout[i].Anonymous;
                }
             }
             else if (!leaseActivated)
             {
                // No numbers are stored, so a downward search has nothing at or below a number. An
                // upward search continues with the strings through DoCommit.
                row = -1;
                return null;
             }
             return DoCommit(out row);
          }

          string s = loadCapture as string;
          if (s != null)
          {
             if (_cachePosition != null)
             {
                // When no string lies at or below s in a downward search, the answer falls back to
                // the largest number, which the type order places just below every string.
                int i = ShowInternal(new DateFormat(s, -1), leaseActivated);
                if (i < 0)
                {
                   return TestFlow(out row);
                }
                else if (i < _cachePosition.Count)
                {
                   row = _cachePosition[i].OriginalSize;
                   return _cachePosition[i].AliasFormat;
                }
             }
             else if (!leaseActivated)
             {
                // No strings are stored, so a downward search falls back to the largest number.
                return TestFlow(out row);
             }
             // Reached by an upward search that passes the last string or finds no strings. The
             // next candidates are FALSE and then TRUE.
             return GenShiftMask(out row);
          }

          bool? b = loadCapture as bool?;
          if (b != null)
          {
             // For TRUE, a stored TRUE is an exact match. Otherwise an upward search finds
             // nothing, because TRUE is last in the order, and a downward search tries FALSE and
             // then falls through to the largest string or number.
             if (b.Value)
             {
                if (_httpClientShim >= 0)
                {
                   row = _httpClientShim;
                   return true;
                }
                else if (leaseActivated)
                {
                   return ExceptionTest2(out row);
                }
                else if (IpAddresses >= 0)
                {
                   row = IpAddresses;
                   return false;
                }
             }
             else
             {
                // For FALSE, a stored FALSE is an exact match. Otherwise an upward search can only
                // find TRUE, and a downward search falls through to the largest string or number.
                if (IpAddresses >= 0)
                {
                   row = IpAddresses;
                   return false;
                }
                else if (leaseActivated)
                {
                   if (_httpClientShim >= 0)
                   {
                      row = _httpClientShim;
                      return true;
                   }
                   return ExceptionTest2(out row);
                }
             }
             // Reached by a downward boolean search that finds no boolean at or below the value.
             return CreateMe(out row);
          }
          // Values of any other type are never matched.
          row = -1;
          return null;
       }

       /// <summary>
       /// The upward step out of the numbers. It returns the first entry of the string list once
       /// DeleteLayout has prepared it, or else the first boolean found by GenShiftMask.
       /// </summary>
       private object DoCommit(out int disabledBy)
       {
          if (_cachePosition != null && _cachePosition.Count > 0)
          {
             DeleteLayout();
             disabledBy = _cachePosition[0].OriginalSize;
             return _cachePosition[0].AliasFormat;
          }
          return GenShiftMask(out disabledBy);
       }

       /// <summary>
       /// Returns FALSE if one was stored, else TRUE, else nothing. FALSE is tried first because
       /// the code ranks it below TRUE.
       /// </summary>
       private object GenShiftMask(out int hitsValidator)
       {
          if (IpAddresses >= 0)
          {
             hitsValidator = IpAddresses;
             return false;
          }
          else if (_httpClientShim >= 0)
          {
             hitsValidator = _httpClientShim;
             return true;
          }
          return ExceptionTest2(out hitsValidator);
       }

       /// <summary>
       /// The shared not-found result: null with index -1.
       /// </summary>
       private static object ExceptionTest2(out int timeout)
       {
          timeout = -1;
          return null;
       }

       /// <summary>
       /// The same not-found result as ExceptionTest2, used on the downward path.
       /// </summary>
       private static object SetToken(out int nextDelay)
       {
          nextDelay = -1;
          return null;
       }


       /// <summary>
       /// The downward step out of the strings. It returns the last entry of the number list, or
       /// not found when no numbers are stored.
       /// </summary>
       private object TestFlow(out int column)
       {
          if (_gossipTimeout != null && _gossipTimeout.Count > 0)
          {
             WriteBody();
             column = _gossipTimeout[_gossipTimeout.Count - 1].Factories;
             return _gossipTimeout[_gossipTimeout.Count - 1].Anonymous;
          }
          return SetToken(out column);
       }

       /// <summary>
       /// The downward step out of the booleans. It returns the last string, or else the last
       /// number through TestFlow.
       /// </summary>
       private object CreateMe(out int i)
       {
          if (_cachePosition != null && _cachePosition.Count > 0)
          {
             DeleteLayout();
             i = _cachePosition[_cachePosition.Count - 1].OriginalSize;
             return _cachePosition[_cachePosition.Count - 1].AliasFormat;
          }
          return TestFlow(out i);
       }

       /// <summary>
       /// Binary search over the numbers. An exact hit, or with candidate false the nearest lower
       /// entry, is moved back to the leftmost equal number. With candidate true, ~i is the
       /// insertion point, meaning the first larger entry, and it equals Count when every entry is
       /// smaller. For example, with 1, 3, 3, 7, searching 5 gives 1 downward and 3 upward, and
       /// searching 0 downward gives -1.
       /// </summary>
       internal int ResolveAsType(XriIdentifier element, bool candidate)
       {
          WriteBody();

          int i = _gossipTimeout.BinarySearch(element);
          if (i >= 0) return SelectItem(element.Anonymous, i);
          if (candidate) return ~i;
          int j = (~i) - 1;
          return j < 0 ? j : SelectItem(_gossipTimeout[j].Anonymous, j);
       }

       /// <summary>
       /// Walks left while the previous entry holds the same number, so a run of duplicates
       /// resolves to its leftmost position.
       /// </summary>
       private int SelectItem(double previous, int selectedItem)
       {
          while (selectedItem - 1 >= 0 && _gossipTimeout[selectedItem - 1].Anonymous == previous)
          {
             selectedItem = selectedItem - 1;
          }
          return selectedItem;
       }

       /// <summary>
       /// The same search over the strings, using DeleteLayout and WriteSchema. Runs of duplicates
       /// are found with string ==, an ordinal case-sensitive comparison.
       /// </summary>
       internal int ShowInternal(DateFormat element, bool searchFirst)
       {
          DeleteLayout();

          int i = _cachePosition.BinarySearch(element);
          if (i >= 0) return WriteSchema(element.AliasFormat, i);
          if (searchFirst) return ~i;
          int j = (~i) - 1;
          return j < 0 ? j : WriteSchema(_cachePosition[j].AliasFormat, j);
       }

       private int WriteSchema(string text, int last)
       {
          while (last - 1 >= 0 && _cachePosition[last - 1].AliasFormat == text)
          {
             last = last - 1;
          }
          return last;
       }

       /// <summary>
       /// Runs KeyboardMap.OrDefault on the number list once after any additions. FromRgba clears
       /// the flag so the next search repeats it.
       /// </summary>
       private void WriteBody()
       {
          if (!_innerBehavior)
          {
             KeyboardMap.OrDefault(_gossipTimeout);
             _innerBehavior = true;
          }
       }


       /// <summary>
       /// Runs KeyboardMap.OrDefault on the string list once after any additions. MergeColor clears
       /// the flag.
       /// </summary>
       private void DeleteLayout()
       {
          if (!_barWaiter)
          {
             KeyboardMap.OrDefault(_cachePosition);
             _barWaiter = true;
          }
       }

       /// <summary>
       /// Appends a number with its index and marks the list as needing preparation before the next
       /// search.
       /// </summary>
       private void FromRgba(double number, int index)
       {
          if (_gossipTimeout == null) _gossipTimeout = new List<XriIdentifier>();
          _gossipTimeout.Add(new XriIdentifier(number, index));
          _innerBehavior = false;
       }

       private void MergeColor(string text, int index)
       {
          if (_cachePosition == null) _cachePosition = new List<DateFormat>();
          _cachePosition.Add(new DateFormat(text, index));
          _barWaiter = false;
       }

       /// <summary>
       /// Keeps only the first index seen for each boolean. For example, TRUE at 4 and then TRUE at
       /// 9 leaves 4.
       /// </summary>
       private void Array2(bool falseMeansFalse, int rowMeansRow)
       {
          if (falseMeansFalse && _httpClientShim < 0) _httpClientShim = rowMeansRow;
          if (!falseMeansFalse && IpAddresses < 0) IpAddresses = rowMeansRow;
       }

       /// <summary>
       /// Files the value by its type. Values that are not a double, string or bool are left out of
       /// the ordered data.
       /// </summary>
       internal void TryGetFilePath(object value, int index)
       {
          double? d = value as double?;
          if (d != null) FromRgba(d.Value, index);
          if (value is string) MergeColor((string)value, index);
          bool? b = value as bool?;
          if (b != null) Array2(b.Value, index);
       }

       /// <summary>
       /// Returns the isPredictable flag passed to the constructor.
       /// </summary>
       internal bool GetFromTo()
       {
          return _chunkFooter;
       }
   }

   /// <summary>
   /// Maps AlignSym keys to CachedRequest instances. Every method builds the key from the same six
   /// arguments, so callers must pass them identically to reach the same cache.
   /// </summary>
   [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
   [Alias("Object", "TFormulaValue")]
   [SuppressMessage("Microsoft.Performance", "CA1813:AvoidUnsealedAttributes")]
   internal class OneEndpoint
   {
       private readonly Dictionary<AlignSym, CachedRequest> Pdbver = new Dictionary<AlignSym, CachedRequest>();

       /// <summary>
       /// Exact lookup, with strings matched regardless of case. It gives row -1 when the value is
       /// null or no cache exists. For a value that was never added, row is 0, because
       /// Dictionary.TryGetValue writes the default.
       /// </summary>
       internal bool GetHotkey(int docVer, int isLiteral, int documentId, int sheetIndex, int rowIndex, object loadCapture, bool leaseActivated, out int row)
       {
          row = -1;
          if (loadCapture == null) return false;
          CachedRequest cache;
          if (!Pdbver.TryGetValue(new AlignSym(docVer, isLiteral, documentId, sheetIndex, rowIndex, leaseActivated), out cache)) return false;
          return cache.DotNet35List.TryGetValue(loadCapture, out row);
       }

       /// <summary>
       /// Returns the TempDirectory last stored for the key, or currentDefault when no cache
       /// exists.
       /// </summary>
       internal int CloseFigure(int docVer, int isLiteral, int documentId, int sheetIndex, int rowIndex, bool leaseActivated, int currentDefault)
       {
          CachedRequest cache;
          if (!Pdbver.TryGetValue(new AlignSym(docVer, isLiteral, documentId, sheetIndex, rowIndex, leaseActivated), out cache)) return currentDefault;
          return cache.TempDirectory;
       }

       /// <summary>
       /// Nearest-match lookup delegated to CachedRequest.ImportInto, with kGuid as the search
       /// direction. Without a cache the result is null with row -1. A cache filled without
       /// isPredictable has no ordered data, so it never finds a match.
       /// </summary>
       internal object TestFindType(int docVer, int isLiteral, int documentId, int sheetIndex, int rowIndex, bool leaseActivated, object loadCapture, bool kGuid, out int row)
       {
          CachedRequest cache;
          AlignSym key = new AlignSym(docVer, isLiteral, documentId, sheetIndex, rowIndex, leaseActivated);
          if (Pdbver.TryGetValue(key, out cache))
          {
             return cache.ImportInto(loadCapture, kGuid, out row);
          }
          row = -1;
          return null;
       }

       /// <summary>
       /// Adds one value at index col to the key's cache, creating the cache on first use. Null
       /// values are skipped, and so are calls where sheetIndex minus isLiteral is under 5; for
       /// example, 12 and 9 give 3, so nothing is cached. A value keeps the first col it was added
       /// with, while TempDirectory takes the latest tempDirectory.
       /// </summary>
       internal void CreateSalt(int docVer, int isLiteral, int documentId, int sheetIndex, int rowIndex, bool leaseActivated, int col, object loadCapture, int tempDirectory, bool isPredictable)
       {
          if (loadCapture == null) return;
          if (sheetIndex - isLiteral < 5) return;

          CachedRequest cache;
          AlignSym key = new AlignSym(docVer, isLiteral, documentId, sheetIndex, rowIndex, leaseActivated);
          if (!Pdbver.TryGetValue(key, out cache))
          {
             // The constructor sets TempDirectory to isLiteral minus 1, but the assignment below
             // replaces it during this same call.
             cache = new CachedRequest(isLiteral, isPredictable);
             Pdbver[key] = cache;
          }

          if (!cache.DotNet35List.ContainsKey(loadCapture))
          {
             cache.DotNet35List[loadCapture] = col;
          }
          cache.TempDirectory = tempDirectory;

          if (isPredictable) cache.TryGetFilePath(loadCapture, col);
       }

       /// <summary>
       /// Drops the key's cache unless the cache was created with isPredictable true. Predictable
       /// caches are kept for later calls.
       /// </summary>
       internal void HasCondition(int docVer, int isLiteral, int documentId, int sheetIndex, int rowIndex, bool leaseActivated)
       {
          CachedRequest cache;
          AlignSym key = new AlignSym(docVer, isLiteral, documentId, sheetIndex, rowIndex, leaseActivated);
          if (Pdbver.TryGetValue(key, out cache) && !cache.GetFromTo())
          {
             Pdbver.Remove(key);
          }
       }
   }

   /// <summary>
   /// Memo of aggregate results keyed by EMoveMethod, with one dictionary per function kind. It
   /// stays inactive until IsValid allocates the tables and becomes inactive again after
   /// StatusMessage5.
   /// </summary>
   internal class IsAjaxRequest
   {
       /// <summary>
       /// The per-kind entry limit. Once a dictionary holds 2000 entries, later stores are dropped,
       /// including updates to keys that are already present.
       /// </summary>
       private const int Events = 2000;

       private Dictionary<EMoveMethod, double>[] Bottle;

       private Dictionary<EMoveMethod, UnaryMutator>[] ProcessedOuput;

       internal void IsValid()
       {
          // The slot counts limit which enum values can be used as indexes: LoggingRule 0 to 5 and
          // UrlEndpoints 0 to 6. Calling IsValid again discards all cached results.
          Bottle = new Dictionary<EMoveMethod, double>[6];
          ProcessedOuput = new Dictionary<EMoveMethod, UnaryMutator>[7];
       }

       /// <summary>
       /// Nulling both tables disables every read and write, because each method checks for null
       /// first.
       /// </summary>
       internal void StatusMessage5()
       {
          Bottle = null;
          ProcessedOuput = null;

       }

       /// <summary>
       /// Keys whose CompareWith is true are never looked up or stored. A miss returns false with
       /// result 0.
       /// </summary>
       internal bool ToggleOption(LoggingRule funcType, EMoveMethod sortBy, out double result)
       {
          if (!sortBy.CompareWith && Bottle != null && Bottle[(int) funcType] != null)
             return Bottle[(int) funcType].TryGetValue(sortBy, out result);

          result = 0;
          return false;
       }

       /// <summary>
       /// Works like ToggleOption for calculation data, giving null on a miss.
       /// </summary>
       internal bool IsHexDigit(UrlEndpoints funcType, EMoveMethod activateTicks, out UnaryMutator calcData)
       {
          if (!activateTicks.CompareWith && ProcessedOuput != null && ProcessedOuput[(int)funcType] != null)
             return ProcessedOuput[(int)funcType].TryGetValue(activateTicks, out calcData);

          calcData = null;
          return false;
       }


       /// <summary>
       /// Creates the kind's dictionary on the first store. While under the limit, a store to an
       /// existing key overwrites it.
       /// </summary>
       internal void PreviousErrors(LoggingRule funcType, EMoveMethod removeAccessor, double assets)
       {
          if (!removeAccessor.CompareWith && Bottle != null)
          {
             if (Bottle[(int)funcType] == null)
                Bottle[(int)funcType] = new Dictionary<EMoveMethod, double>();
             if (Bottle[(int)funcType].Count < Events)
             {
                Bottle[(int)funcType][removeAccessor] = assets;
             }
          }
       }

       /// <summary>
       /// Stores calculation data under the same rules as PreviousErrors.
       /// </summary>
       internal void GetRunAs(UrlEndpoints funcType, EMoveMethod onlyFor, UnaryMutator scheduledItems)
       {
          if (!onlyFor.CompareWith && ProcessedOuput != null)
          {
             if (ProcessedOuput[(int)funcType] == null)
                ProcessedOuput[(int)funcType] = new Dictionary<EMoveMethod, UnaryMutator>();
             if (ProcessedOuput[(int)funcType].Count < Events)
             {
                ProcessedOuput[(int)funcType][onlyFor] = scheduledItems;
             }
          }
       }
   }

   /// <summary>
   /// Base for range functions. OnFailed evaluates a range given by six ints, ButtonClick merges
   /// two partial results, Test1747Case2 evaluates a two-dimensional array, and TestSaturation adds
   /// one value to a result, doing nothing by default.
   /// </summary>
   [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
   [Alias("Object", "TFormulaValue")]
   [SuppressMessage("Microsoft.Performance", "CA1813:AvoidUnsealedAttributes")]
   internal abstract class DataReportBase
   {
       internal abstract object OnFailed(TFormulaCellContext routedArgs, string arg2, int p2, int p3, int p4, int p5, int p6, int p7, TEvalState workbookExcerpt, TEvaluationId manifest);

       internal abstract object ButtonClick(object browserScripts, object currentBrowser, bool nothingDoing);

       internal abstract object Test1747Case2(object[,] testSchemaPath);

       internal virtual void TestSaturation(UnaryMutator unaryMutator, double result)
       {
       }

       /// <summary>
       /// Passes the six bounds by reference to TParsedToken.SendRunnerPage, so any change it makes
       /// reaches the caller's variables.
       /// </summary>
       protected static void SendRunnerPage(ref int p2, ref int p3, ref int p4, ref int p5, ref int p6, ref int p7)
       {
          TParsedToken.SendRunnerPage(ref p2, ref p3, ref p4, ref p5, ref p6, ref p7);
       }

       /// <summary>
       /// Forwards to TExcelTypes.ConvertToAllowedObject.
       /// </summary>
       protected static object VisitChoice(object entityObject, bool needsParenthesis)
       {
          return TExcelTypes.ConvertToAllowedObject(entityObject, needsParenthesis);
       }

       /// <summary>
       /// Defaults to false. Derived classes can override it.
       /// </summary>
       internal virtual bool SubJoinQuery { get { return false; } }
   }
   /// <summary>
   /// Range function that reduces a range to a single cell. As in FindAllByTask, arg3 to arg4 are
   /// sheets, arg5 to arg7 are rows, and arg6 to arg8 are columns.
   /// </summary>
   internal abstract class TextboxHelper : TRangeAggregator
   {
       /// <summary>
       /// Both corners must pass TParsedToken.CreateExpando. On a single sheet, a single cell is
       /// read directly. A single row takes its column from TestRead plus 1 plus PendingSend, and a
       /// single column takes its row from Emails plus 1 plus MissingType, if that position lies
       /// inside the range. For example, row 5 with columns 2 to 10, TestRead 3 and PendingSend 0
       /// reads row 5, column 4. Any other case gives ErrValue.
       /// </summary>
       internal override object OnFailed(TFormulaCellContext arg1, string arg2, int arg3, int arg4, int arg5, int arg6, int arg7, int arg8, TEvalState workbookExcerpt, TEvaluationId manifest)
       {
          if (!TParsedToken.CreateExpando(arg3, arg5, arg6)) return TFlxFormulaErrorValue.ErrValue;
          if (!TParsedToken.CreateExpando(arg4, arg7, arg8)) return TFlxFormulaErrorValue.ErrValue;

          if (arg3 == arg4)
          {
             if (arg5 == arg7)
             {
                if (arg6 == arg8)
                {
                   return arg1.Workbook.Adjust(arg3, arg5, arg6, -1, workbookExcerpt, manifest);
                }
                int color = arg1.TestRead + 1 + arg1.PendingSend;
                if (color >= arg6 && color <= arg8)
                {
                   return arg1.Workbook.Adjust(arg3, arg5, color, -1, workbookExcerpt, manifest);
                }
             }
             if (arg6 == arg8)
             {
                int color = arg1.Emails + 1 + arg1.MissingType;
                if (color >= arg5 && color <= arg7)
                {
                   return arg1.Workbook.Adjust(arg3, color, arg6, -1, workbookExcerpt, manifest);
                }
             }
          }
          return TFlxFormulaErrorValue.ErrValue;
       }

       /// <summary>
       /// Merging partial results is not supported here, so it always gives ErrValue.
       /// </summary>
       internal override object ButtonClick(object arg1, object arg2, bool arg3)
       {
          return TFlxFormulaErrorValue.ErrValue;
       }
   }
   /// <summary>
   /// A TextboxHelper variant whose array evaluation returns the array unchanged.
   /// </summary>
   internal class FieldsBuilder : TextboxHelper
   {
       internal override object Test1747Case2(object[,] values)
       {
          return values;
       }

       internal static readonly ContinueType InitOnly = new ContinueType();
   }

   /// <summary>
   /// Range aggregator that sums the numeric cells and counts cells. LuisToDo also counts non-empty
   /// non-numeric cells, while XmlCData counts only numbers. Results are memoised through
   /// Workbook.Initialized's IsHexDigit and GetRunAs.
   /// </summary>
   internal class FindAllByTask : TRangeAggregator
   {
       internal static readonly FindAllByTask XmlCData = new FindAllByTask(false);

       internal static readonly FindAllByTask LuisToDo = new FindAllByTask(true);

       /// <summary>
       /// Selects both the counting rule and the memo kind: true uses LuisNoProvenance, false uses
       /// XmlNoProvenance.
       /// </summary>
       private readonly bool FlagStatic;
       private FindAllByTask(bool isProvenance)
       {
          FlagStatic = isProvenance;
       }

       internal override object OnFailed(TFormulaCellContext methodData, string arg2, int arg3, int arg4, int arg5, int arg6, int arg7, int arg8, TEvalState workbookExcerpt, TEvaluationId manifest)
       {
          // The bounds pass through SendRunnerPage before the memo key is built, so the key and
          // the scan use the same values.
          TRangeAggregator.SendRunnerPage(ref arg3, ref arg4, ref arg5, ref arg6, ref arg7, ref arg8);

          UnaryMutator calcData = null;
          // The memo key is built from the six bounds together with the evaluation state.
          EMoveMethod testData = new EMoveMethod(arg3, arg4, arg5, arg6, arg7, arg8, workbookExcerpt);
          UrlEndpoints funcType = FlagStatic ? UrlEndpoints.LuisNoProvenance : UrlEndpoints.XmlNoProvenance;
          if (methodData.Workbook.Initialized.IsHexDigit(funcType, testData, out calcData)) return calcData;
          double result = 0;
          long stars = 0;
          for (int sheet = arg3; sheet <= arg4; sheet++)
          {
             int rowNo = methodData.Workbook.GetRowCount(sheet);
             for (int row = arg5; row <= arg7; row++)
             {
                // Rows past the sheet's row count hold nothing, so the row loop stops there.
                if (row > rowNo)
                   break;
                // When Markers is set, hidden rows are left out.
                if (workbookExcerpt.Markers && methodData.Workbook.GetRowHidden(sheet, row))
                   continue;
                // Walks the row's stored cells from the index for the right edge arg8 down toward
                // index 1. It skips columns to the right of arg8 and column 0, and it stops at the
                // first column left of arg6.
                for (int i = methodData.Workbook.ColToIndex(sheet, row, arg8); i > 0; i--)
                {
                   int col = methodData.Workbook.ColFromIndex(sheet, row, i);
                   if (col > arg8 || col == 0) continue;
                   if (col < arg6)
                      break;

                   TCellType cellType;
                   TFlxFormulaErrorValue err;
                   double val = methodData.Workbook.UpdateQuery(sheet, row, col, i, workbookExcerpt, manifest, out cellType, out err);
                   // An error cell is skipped when CurrentMembers is set. Otherwise it ends the
                   // scan and is returned, with nothing stored in the memo.
                   if (err != TFlxFormulaErrorValue.Unknown)
                   {
                      if (workbookExcerpt.CurrentMembers) continue;
                      return err;
                   }
                   // For example, cells 2, "x", 3 and an empty cell give a sum of 5, with count 2
                   // for XmlCData and count 3 for LuisToDo.
                   if (cellType == TCellType.Number)
                   {
                      result += val;
                      stars++;
                   }
                   else if (FlagStatic && cellType != TCellType.Empty)
                      stars++;
                }
             }
          }
          // Stores the result, subject to the memo's limits, before returning it.
          UnaryMutator ret = new UnaryMutator(result, stars);
          methodData.Workbook.Initialized.GetRunAs(funcType, testData, ret);
          return ret;

       }
       /// <summary>
       /// Merges two partial results. An error in arg1, and then one in arg2, is returned first. A
       /// null side yields the other side unchanged, so two nulls give null. Any other value that
       /// is not a UnaryMutator gives ErrValue, and two results are joined through FakeMyMessages.
       /// </summary>
       internal override object ButtonClick(object arg1, object arg2, bool arg3)
       {
          if (arg1 is TFlxFormulaErrorValue) return arg1;
          if (arg2 is TFlxFormulaErrorValue) return arg2;

          UnaryMutator calcData1 = arg1 as UnaryMutator;
          UnaryMutator calcData2 = arg2 as UnaryMutator;

          if (calcData1 == null)
          {
             if (arg1 == null)
                return calcData2;
             return TFlxFormulaErrorValue.ErrValue;
          }

          if (calcData2 == null)
          {
             if (arg2 == null)
                return calcData1;
             return TFlxFormulaErrorValue.ErrValue;
          }

          return calcData1.FakeMyMessages(calcData2);
       }

       /// <summary>
       /// Sums and counts every double in the array. Other values, strings included, are neither
       /// added nor counted for either instance, and the first error found is returned at once.
       /// </summary>
       internal override object Test1747Case2(object[,] testSchemaPath)
       {
          UnaryMutator ret = new UnaryMutator(0, 0);
          for (int i = 0; i < testSchemaPath.GetLength(0); i++)
          {
             for (int j = 0; j < testSchemaPath.GetLength(1); j++)
             {
                object temp = testSchemaPath[i, j];
                if (temp is TFlxFormulaErrorValue) return temp;
                if (temp is double)
                {
                   ret.Value += (double)temp;
                   ret.Count++;
                }
             }
          }
          return ret;
       }
       /// <summary>
       /// Adds one value and counts it, for both instances.
       /// </summary>
       internal override void TestSaturation(UnaryMutator unaryMutator, double result)
       {
          unaryMutator.Value += result;
          unaryMutator.Count++;
       }
   }
}
