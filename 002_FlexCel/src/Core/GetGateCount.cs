/*
 * Builds, once per process, the static tables that map spreadsheet function names and numeric
 * function ids to ChildObject descriptors, and answers lookups against them. Field initializers
 * first run CreateFuncNameList, which fills a name-keyed DoubleClass and fetches each display name
 * from a resource manager. CreateFuncIdList then copies the same objects into an array of
 * EndOffset slots indexed by ArrowToken, and CreateCommandFuncs builds a second array for ids that
 * carry the 0x8000 flag. CreateWrapper answers by name, while CombineQueries and ListChangesets
 * answer by id and send flagged ids to the command array; the first reports misses through an out
 * flag and the second passes them to FlxMessages. HasOutput stands apart: it makes and caches one
 * placeholder descriptor per requested number under a lock, and that cache is the only state that
 * changes after initialization.
 */
using System;
using System.Collections.Generic;


namespace FlexCel.Core
{
    /// <summary>
    /// Everything here is static and set up by field initializers, which C# runs in declaration
    /// order the first time the class is used. If any builder throws, such as CreateFuncIdList
    /// meeting an ArrowToken outside its array, the runtime reports a TypeInitializationException
    /// and every later use of the class fails the same way. One bad table entry therefore disables
    /// all of these lookups, not just its own.
    /// </summary>
    internal static class GetGateCount
    {
     #region Consts
     /// <summary>
     /// Size of FuncIdList and the exclusive upper bound that CombineQueries applies to ids without
     /// the 0x8000 flag: ids 0 to 767 are looked up, and 768 and above return not found.
     /// ListChangesets writes 767 into its error text as a literal, so changing this constant
     /// leaves that message stating the old bound. Every ArrowToken in the name list must stay
     /// below it, or CreateFuncIdList fails while the class initializes; the largest number passed
     /// first in CreateFuncNameList is 641.
     /// </summary>
     internal const int EndOffset = 768;
     #endregion

     #region Variables
     /// <summary>
     /// Name-keyed table that owns every descriptor built in CreateFuncNameList; FuncIdList and
     /// CreateWrapper both read the same objects from it. It must be declared above FuncIdList,
     /// because static initializers run in textual order and CreateFuncIdList reads
     /// FuncNameList.Values. Moving this line below would hand that method a null field and fail
     /// type initialization with a NullReferenceException.
     /// </summary>
     private static readonly DoubleClass FuncNameList = CreateFuncNameList();
     /// <summary>
     /// Id-indexed view of the same descriptors, EndOffset slots long, with null in every slot no
     /// entry claims. It lets CombineQueries use a constant-time array read instead of a search
     /// through the name table. The slots hold references, so a descriptor reached by id is the
     /// very object reached by name through CreateWrapper.
     /// </summary>
     private static readonly ChildObject[] FuncIdList = CreateFuncIdList();

     /// <summary>
     /// Cache for HasOutput, keyed by the RuntimeValue it was asked for. Entries are added and
     /// never removed, so it ends up holding one descriptor per distinct value requested for the
     /// life of the process. Dictionary is not safe for concurrent writes, so every access goes
     /// through UnknownFuncsLock.
     /// </summary>
     private static readonly Dictionary<int, ChildObject> UnknownFuncs = new Dictionary<int, ChildObject>();

     /// <summary>
     /// Private object used only as the monitor for UnknownFuncs. Because the lock object is
     /// private and dedicated, no code outside this class can take the same lock and block
     /// HasOutput.
     /// </summary>
     private static readonly object UnknownFuncsLock = new object();


     #endregion

        #region Lookups

        /// <summary>
        /// Gets the function information for an user defined function.
        /// </summary>
        /// <param name="RuntimeValue">Index of the user defined function in an add-in..</param>
        /// <returns>Function information corresponding to an user defined function at the index.</returns>
        public static ChildObject HasOutput(int RuntimeValue)
        {
            // The whole check-then-add runs under one lock. Without it, two threads asking for the
            // same new value could both miss in TryGetValue and both build a descriptor, and the
            // second Add would throw on the duplicate key. With it, both threads receive the same
            // instance.
            lock (UnknownFuncsLock)
            {

                ChildObject Result;
                // Cache hit: a value seen before returns the exact object made the first time, so
                // repeated requests for one number always yield one shared descriptor.
                if (UnknownFuncs.TryGetValue(RuntimeValue, out Result)) return Result;

                // The placeholder is built only from the number. For RuntimeValue 7 the name is
                // "Unknown7", and the remaining arguments are fixed at 0, 255, true,
                // TFmReturnType.Value and "V" for every value. The descriptor is never put into
                // FuncNameList or FuncIdList, so neither CreateWrapper nor CombineQueries ever
                // returns it.
                Result = new ChildObject(RuntimeValue, "Unknown"+RuntimeValue.ToString(), 0, 255, true, TFmReturnType.Value, "V");
                // Stored before returning so that the next request for this value takes the cache
                // path above. Add cannot meet a duplicate here because the lookup and the add
                // share the same lock.
                UnknownFuncs.Add(RuntimeValue, Result);
                return Result;
            }
        }

        #endregion

        #region Functions
        /// <summary>
        /// Builds the name-keyed table in one pass of AddFunc calls; it runs once, from the
        /// FuncNameList initializer. Each ChildObject gets a number first, then a display name
        /// fetched by an underscore-style key such as "CEILING_PRECISE", then two integers, a flag,
        /// a TFmReturnType and a string of letters; some entries add further arguments. Call order
        /// sets nothing about ids: 606 and 607 come before 512, 604 and 605 before 558, and 255
        /// comes last, and CreateFuncIdList places each object by ArrowToken regardless.
        /// </summary>
        private static DoubleClass CreateFuncNameList()
        {
            // One ResourceManager serves every name lookup below.
            System.Resources.ResourceManager RM = new FunctionNamesResourceManager();
            // A fresh DoubleClass is made per call. Since this private method runs only from the
            // static initializer, one instance exists for the process.
            DoubleClass Result = new DoubleClass();

            // Number 0 opens the list. Its integers 1 and 255 recur in SUM, AVERAGE, MIN, MAX and
            // the other open-ended entries, and its letter string is a single R. The length of
            // that string therefore does not follow the second integer: one letter stands where
            // the second integer is 255.
            AddFunc(Result, new ChildObject(0,RM.GetString("COUNT"), 1, 255, true, TFmReturnType.Value, "R")); 
            // IF passes TFmReturnType.Ref, as do INDEX, OFFSET, INDIRECT, ABSREF, RELREF,
            // ARGUMENT, CHOOSE, XLOOKUP and SINGLE further down; the rest of the list passes Value
            // or Array. Its integers 2 and 3 come with the three letters VRR, one letter per
            // position up to the second integer.
            AddFunc(Result, new ChildObject(1,RM.GetString("IF"), 2, 3, true, TFmReturnType.Ref, "VRR")); 
            AddFunc(Result, new ChildObject(2,RM.GetString("ISNA"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(3,RM.GetString("ISERROR"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(4,RM.GetString("SUM"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(5,RM.GetString("AVERAGE"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(6,RM.GetString("MIN"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(7,RM.GetString("MAX"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(8,RM.GetString("ROW"), 0, 1, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(9,RM.GetString("COLUMN"), 0, 1, true, TFmReturnType.Value, "R")); 
            // NA is the first entry with the string "-". Every entry that uses "-", namely NA, PI,
            // TRUE, FALSE, RAND, NOW, TODAY and ELSE, passes 0 for both integers. Other 0, 0
            // entries such as STEP, CALLER, ACTIVE_CELL, BREAK and END_IF use "V" instead, so "-"
            // is not simply what a 0, 0 pair produces.
            AddFunc(Result, new ChildObject(10,RM.GetString("NA"), 0, 0, true, TFmReturnType.Value, "-"));
            // NPV combines an open second integer, 255, with the two-letter string VR, whose
            // letters differ. CHOOSE and SUBTOTAL below use the same VR shape with 2 and 255.
            AddFunc(Result, new ChildObject(11,RM.GetString("NPV"), 2, 255, true, TFmReturnType.Value, "VR"));
            AddFunc(Result, new ChildObject(12,RM.GetString("STDEV"), 1, 255, true, TFmReturnType.Value, "R")); 
            // DOLLAR and FIXED show the usual shape for small fixed ranges: the letter string has
            // as many letters as the second integer, VV for 1 and 2 and VVV for 1 and 3.
            AddFunc(Result, new ChildObject(13,RM.GetString("DOLLAR"), 1, 2, true, TFmReturnType.Value, "VV"));
            AddFunc(Result, new ChildObject(14,RM.GetString("FIXED"), 1, 3, true, TFmReturnType.Value, "VVV"));
            AddFunc(Result, new ChildObject(15,RM.GetString("SIN"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(16,RM.GetString("COS"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(17,RM.GetString("TAN"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(18,RM.GetString("ATAN"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(19,RM.GetString("PI"), 0, 0, true, TFmReturnType.Value, "-"));
            AddFunc(Result, new ChildObject(20,RM.GetString("SQRT"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(21,RM.GetString("EXP"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(22,RM.GetString("LN"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(23,RM.GetString("LOG10"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(24,RM.GetString("ABS"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(25,RM.GetString("INT"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(26,RM.GetString("SIGN"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(27,RM.GetString("ROUND"), 2, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(28,RM.GetString("LOOKUP"), 2, 3, true, TFmReturnType.Value, "VRR")); 
            // INDEX is a Ref entry whose string RVVV starts with R and then repeats V up to four
            // letters, for integers 2 and 4. LOOKUP just above is a Value entry and uses VRR for 2
            // and 3. The R and V positions vary entry by entry and cannot be derived from the
            // integers.
            AddFunc(Result, new ChildObject(29,RM.GetString("INDEX"), 2, 4, true, TFmReturnType.Ref, "RVVV")); 
            AddFunc(Result, new ChildObject(30,RM.GetString("REPT"), 2, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(31,RM.GetString("MID"), 3, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(32,RM.GetString("LEN"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(33,RM.GetString("VALUE"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(34,RM.GetString("TRUE"), 0, 0, true, TFmReturnType.Value, "-"));
            AddFunc(Result, new ChildObject(35,RM.GetString("FALSE"), 0, 0, true, TFmReturnType.Value, "-"));
            AddFunc(Result, new ChildObject(36,RM.GetString("AND"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(37,RM.GetString("OR"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(38,RM.GetString("NOT"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(39,RM.GetString("MOD"), 2, 2, true, TFmReturnType.Value, "VV")); 
            // DCOUNT through DSTDEV here, and DVAR, DPRODUCT, DSTDEVP, DVARP, DCOUNTA and DGET
            // further down, all pass 3 and 3 with the string RRR and a Value return. A new entry
            // of this family that copied a different shape would stand out from the rest.
            AddFunc(Result, new ChildObject(40,RM.GetString("DCOUNT"), 3, 3, true, TFmReturnType.Value, "RRR"));
            AddFunc(Result, new ChildObject(41,RM.GetString("DSUM"), 3, 3, true, TFmReturnType.Value, "RRR")); 
            AddFunc(Result, new ChildObject(42,RM.GetString("DAVERAGE"), 3, 3, true, TFmReturnType.Value, "RRR")); 
            AddFunc(Result, new ChildObject(43,RM.GetString("DMIN"), 3, 3, true, TFmReturnType.Value, "RRR")); 
            AddFunc(Result, new ChildObject(44,RM.GetString("DMAX"), 3, 3, true, TFmReturnType.Value, "RRR")); 
            AddFunc(Result, new ChildObject(45,RM.GetString("DSTDEV"), 3, 3, true, TFmReturnType.Value, "RRR")); 
            AddFunc(Result, new ChildObject(46,RM.GetString("VAR"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(47,RM.GetString("DVAR"), 3, 3, true, TFmReturnType.Value, "RRR")); 
            AddFunc(Result, new ChildObject(48,RM.GetString("TEXT"), 2, 2, true, TFmReturnType.Value, "VV")); 
            // LINEST through GROWTH, numbers 49 to 52, are the first entries to pass
            // TFmReturnType.Array. Later Array entries include TRANSPOSE, MINVERSE, MMULT,
            // FREQUENCY, SEQUENCE and most numbers from 620 up; SCAN returns Array there and
            // REDUCE returns Value.
            AddFunc(Result, new ChildObject(49,RM.GetString("LINEST"), 1, 4, true, TFmReturnType.Array, "RRVV")); 
            AddFunc(Result, new ChildObject(50,RM.GetString("TREND"), 1, 4, true, TFmReturnType.Array, "RRRV")); 
            AddFunc(Result, new ChildObject(51,RM.GetString("LOGEST"), 1, 4, true, TFmReturnType.Array, "RRVV")); 
            AddFunc(Result, new ChildObject(52,RM.GetString("GROWTH"), 1, 4, true, TFmReturnType.Array, "RRRV")); 
            // Entries that pass ConversionAux.GetterRole are the macro-sheet functions in this
            // list, such as GOTO, HALT and RETURN.
            AddFunc(Result, new ChildObject(53,RM.GetString("GOTO"), 1, 1, true, TFmReturnType.Value, "R", ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(54,RM.GetString("HALT"), 0, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(55,RM.GetString("RETURN"), 0, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole)); 
            // PV, FV, NPER and PMT share the pair 3 and 5 with the five-letter string VVVVV, so
            // the string length equals the second integer. RATE just below stretches this to six
            // letters for 3 and 6.
            AddFunc(Result, new ChildObject(56,RM.GetString("PV"), 3, 5, true, TFmReturnType.Value, "VVVVV")); 
            AddFunc(Result, new ChildObject(57,RM.GetString("FV"), 3, 5, true, TFmReturnType.Value, "VVVVV")); 
            AddFunc(Result, new ChildObject(58,RM.GetString("NPER"), 3, 5, true, TFmReturnType.Value, "VVVVV")); 
            AddFunc(Result, new ChildObject(59,RM.GetString("PMT"), 3, 5, true, TFmReturnType.Value, "VVVVV")); 
            AddFunc(Result, new ChildObject(60,RM.GetString("RATE"), 3, 6, true, TFmReturnType.Value, "VVVVVV")); 
            AddFunc(Result, new ChildObject(61,RM.GetString("MIRR"), 3, 3, true, TFmReturnType.Value, "RVV")); 
            AddFunc(Result, new ChildObject(62,RM.GetString("IRR"), 1, 2, true, TFmReturnType.Value, "RV")); 
            // RAND is the first entry to pass false in the flag after the integers. The other
            // entries that pass false are NOW, OFFSET, CELL, INDIRECT, TODAY and RANDARRAY, plus
            // the macro entries from CANCEL_KEY to GET_BAR, from GET_CELL to GET_DOCUMENT and from
            // ELSE to FOR_CELL; the rest pass true.
            AddFunc(Result, new ChildObject(63,RM.GetString("RAND"), 0, 0, false, TFmReturnType.Value, "-"));
            AddFunc(Result, new ChildObject(64,RM.GetString("MATCH"), 2, 3, true, TFmReturnType.Value, "VRR")); 
            AddFunc(Result, new ChildObject(65,RM.GetString("DATE"), 3, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(66,RM.GetString("TIME"), 3, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(67,RM.GetString("DAY"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(68,RM.GetString("MONTH"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(69,RM.GetString("YEAR"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(70,RM.GetString("WEEKDAY"), 1, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(71,RM.GetString("HOUR"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(72,RM.GetString("MINUTE"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(73,RM.GetString("SECOND"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(74,RM.GetString("NOW"), 0, 0, false, TFmReturnType.Value, "-"));
            AddFunc(Result, new ChildObject(75,RM.GetString("AREAS"), 1, 1, true, TFmReturnType.Value, "R"));
            AddFunc(Result, new ChildObject(76,RM.GetString("ROWS"), 1, 1, true, TFmReturnType.Value, "R"));
            AddFunc(Result, new ChildObject(77,RM.GetString("COLUMNS"), 1, 1, true, TFmReturnType.Value, "R"));
            // OFFSET and INDIRECT are the only entries that pair false in the flag position with
            // TFmReturnType.Ref. OFFSET's five letters RVVVV match its second integer 5, and
            // INDIRECT's VV match its 2.
            AddFunc(Result, new ChildObject(78,RM.GetString("OFFSET"), 3, 5, false, TFmReturnType.Ref, "RVVVV"));
            // ABSREF, RELREF and ARGUMENT pair TFmReturnType.Ref with ConversionAux.GetterRole.
            // ARGUMENT shows that these entries need not follow the one-letter-per-position shape:
            // its integers are 1 and 3, but its string is only V.
            AddFunc(Result, new ChildObject(79,RM.GetString("ABSREF"), 2, 2, true, TFmReturnType.Ref, "RVV", ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(80,RM.GetString("RELREF"), 2, 2, true, TFmReturnType.Ref, "RVV", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(81,RM.GetString("ARGUMENT"), 1, 3, true, TFmReturnType.Ref, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(82,RM.GetString("SEARCH"), 2, 3, true, TFmReturnType.Value, "VVV")); 
            // TRANSPOSE is the first entry to use the letter A, here alone for integers 1 and 1
            // with an Array return. MDETERM further down uses the same A but returns Value, so the
            // letters and the return type are set independently.
            AddFunc(Result, new ChildObject(83,RM.GetString("TRANSPOSE"), 1, 1, true, TFmReturnType.Array, "A")); 
            AddFunc(Result, new ChildObject(84,RM.GetString("ERROR"), 0, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(85,RM.GetString("STEP"), 0, 0, true, TFmReturnType.Value, "V", ConversionAux.GetterRole)); 
            // TYPE is the only entry that adds a lone true after the letter string with no
            // ConversionAux.GetterRole. The entries from ECHO on combine that true with
            // GetterRole, which is a different argument shape from GOTO's.
            AddFunc(Result, new ChildObject(86,RM.GetString("TYPE"), 1, 1, true, TFmReturnType.Value, "V", true)); 
            AddFunc(Result, new ChildObject(87,RM.GetString("ECHO"), 0, 1, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(88,RM.GetString("SET_NAME"), 1, 2, true, TFmReturnType.Value, "VR", true, ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(89,RM.GetString("CALLER"), 0, 0, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(90,RM.GetString("DEREF"), 1, 1, true, TFmReturnType.Value, "R", true, ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(91,RM.GetString("WINDOWS"), 0, 2, true, TFmReturnType.Value, "VV", true, ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(92,RM.GetString("SERIES"), 4, 5, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(93,RM.GetString("DOCUMENTS"), 0, 2, true, TFmReturnType.Value, "VV", true, ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(94,RM.GetString("ACTIVE_CELL"), 0, 0, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(95,RM.GetString("SELECTION"), 0, 0, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(96,RM.GetString("RESULT"), 0, 1, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(97,RM.GetString("ATAN2"), 2, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(98,RM.GetString("ASIN"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(99,RM.GetString("ACOS"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(100,RM.GetString("CHOOSE"), 2, 255, true, TFmReturnType.Ref, "VR"));
            AddFunc(Result, new ChildObject(101,RM.GetString("HLOOKUP"), 3, 4, true, TFmReturnType.Value, "VRRV")); 
            AddFunc(Result, new ChildObject(102,RM.GetString("VLOOKUP"), 3, 4, true, TFmReturnType.Value, "VRRV")); 
            // Numbering jumps from 102 to 105 here, and later skips 110, 122 and 123, and 132 to
            // 139, among others. CreateFuncIdList fills only slots that some descriptor's
            // ArrowToken names, and CombineQueries reports every untouched slot between 0 and 767
            // as not found rather than failing.
            AddFunc(Result, new ChildObject(105,RM.GetString("ISREF"), 1, 1, true, TFmReturnType.Value, "R"));
            AddFunc(Result, new ChildObject(106,RM.GetString("GET_FORMULA"), 1, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(107,RM.GetString("GET_NAME"), 1, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(108,RM.GetString("SET_VALUE"), 2, 2, true, TFmReturnType.Value, "RV", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(109,RM.GetString("LOG"), 1, 2, true, TFmReturnType.Value, "VV"));
            AddFunc(Result, new ChildObject(111,RM.GetString("CHAR"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(112,RM.GetString("LOWER"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(113,RM.GetString("UPPER"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(114,RM.GetString("PROPER"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(115,RM.GetString("LEFT"), 1, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(116,RM.GetString("RIGHT"), 1, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(117,RM.GetString("EXACT"), 2, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(118,RM.GetString("TRIM"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(119,RM.GetString("REPLACE"), 4, 4, true, TFmReturnType.Value, "VVVV")); 
            AddFunc(Result, new ChildObject(120,RM.GetString("SUBSTITUTE"), 3, 4, true, TFmReturnType.Value, "VVVV")); 
            AddFunc(Result, new ChildObject(121,RM.GetString("CODE"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(124,RM.GetString("FIND"), 2, 3, true, TFmReturnType.Value, "VVV"));
            AddFunc(Result, new ChildObject(125,RM.GetString("CELL"), 1, 2, false, TFmReturnType.Value, "VR"));
            AddFunc(Result, new ChildObject(126,RM.GetString("ISERR"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(127,RM.GetString("ISTEXT"), 1, 1, true, TFmReturnType.Value, "V"));
            AddFunc(Result, new ChildObject(128,RM.GetString("ISNUMBER"), 1, 1, true, TFmReturnType.Value, "V"));
            AddFunc(Result, new ChildObject(129,RM.GetString("ISBLANK"), 1, 1, true, TFmReturnType.Value, "V"));
            // T and N have one-letter names, fetched like the rest through the resource manager by
            // the keys "T" and "N". Both take R, unlike ISTEXT and ISNUMBER just above, which take
            // V.
            AddFunc(Result, new ChildObject(130,RM.GetString("T"), 1, 1, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(131,RM.GetString("N"), 1, 1, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(140,RM.GetString("DATEVALUE"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(141,RM.GetString("TIMEVALUE"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(142,RM.GetString("SLN"), 3, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(143,RM.GetString("SYD"), 4, 4, true, TFmReturnType.Value, "VVVV")); 
            AddFunc(Result, new ChildObject(144,RM.GetString("DDB"), 4, 5, true, TFmReturnType.Value, "VVVVV")); 
            AddFunc(Result, new ChildObject(148,RM.GetString("INDIRECT"), 1, 2, false, TFmReturnType.Ref, "VV"));
            // REGISTER and CALL are the only entries with 32 as second integer, and both pair it
            // with a single V, true and ConversionAux.GetterRole.
            AddFunc(Result, new ChildObject(149,RM.GetString("REGISTER"), 1, 32, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(150,RM.GetString("CALL"), 1, 32, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(151,RM.GetString("ADD_BAR"), 0, 1, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(152,RM.GetString("ADD_MENU"), 2, 4, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(153,RM.GetString("ADD_COMMAND"), 3, 5, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(154,RM.GetString("ENABLE_COMMAND"), 4, 5, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(155,RM.GetString("CHECK_COMMAND"), 4, 5, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(156,RM.GetString("RENAME_COMMAND"), 4, 5, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(157,RM.GetString("SHOW_BAR"), 0, 1, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(158,RM.GetString("DELETE_MENU"), 2, 3, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(159,RM.GetString("DELETE_COMMAND"), 3, 4, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(160,RM.GetString("GET_CHART_ITEM"), 1, 3, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(161,RM.GetString("DIALOG_BOX"), 1, 1, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(162,RM.GetString("CLEAN"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(163,RM.GetString("MDETERM"), 1, 1, true, TFmReturnType.Value, "A")); 
            AddFunc(Result, new ChildObject(164,RM.GetString("MINVERSE"), 1, 1, true, TFmReturnType.Array, "A")); 
            AddFunc(Result, new ChildObject(165,RM.GetString("MMULT"), 2, 2, true, TFmReturnType.Array, "AA")); 
            AddFunc(Result, new ChildObject(167,RM.GetString("IPMT"), 4, 6, true, TFmReturnType.Value, "VVVVVV")); 
            AddFunc(Result, new ChildObject(168,RM.GetString("PPMT"), 4, 6, true, TFmReturnType.Value, "VVVVVV")); 
            AddFunc(Result, new ChildObject(169,RM.GetString("COUNTA"), 1, 255, true, TFmReturnType.Value, "R")); 
            // Every entry from CANCEL_KEY to GET_BAR combines false in the flag position with
            // ConversionAux.GetterRole and a lone V, whatever its integers; FOR, WHILE, BREAK and
            // NEXT are among them. GET_CELL to GET_DOCUMENT keep false and GetterRole but use VR,
            // V and VV.
            AddFunc(Result, new ChildObject(170,RM.GetString("CANCEL_KEY"), 1, 2, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(171,RM.GetString("FOR"), 3, 4, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(172,RM.GetString("WHILE"), 1, 1, false, TFmReturnType.Value, "V", ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(173,RM.GetString("BREAK"), 0, 0, false, TFmReturnType.Value, "V", ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(174,RM.GetString("NEXT"), 0, 0, false, TFmReturnType.Value, "V", ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(175,RM.GetString("INITIATE"), 2, 2, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(176,RM.GetString("REQUEST"), 2, 2, false, TFmReturnType.Value, "V", ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(177,RM.GetString("POKE"), 3, 3, false, TFmReturnType.Value, "V", ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(178,RM.GetString("EXECUTE"), 2, 2, false, TFmReturnType.Value, "V", ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(179,RM.GetString("TERMINATE"), 1, 1, false, TFmReturnType.Value, "V", ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(180,RM.GetString("RESTART"), 0, 1, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(181,RM.GetString("HELP"), 0, 1, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(182,RM.GetString("GET_BAR"), 0, 4, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            // PRODUCT returns to true in the flag position and to the open-ended shape of 1, 255
            // and R, right after the run of false macro entries.
            AddFunc(Result, new ChildObject(183,RM.GetString("PRODUCT"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(184,RM.GetString("FACT"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(185,RM.GetString("GET_CELL"), 1, 2, false, TFmReturnType.Value, "VR", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(186,RM.GetString("GET_WORKSPACE"), 1, 1, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(187,RM.GetString("GET_WINDOW"), 1, 2, false, TFmReturnType.Value, "VV", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(188,RM.GetString("GET_DOCUMENT"), 1, 2, false, TFmReturnType.Value, "VV", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(189,RM.GetString("DPRODUCT"), 3, 3, true, TFmReturnType.Value, "RRR")); 
            AddFunc(Result, new ChildObject(190,RM.GetString("ISNONTEXT"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(191,RM.GetString("GET_NOTE"), 0, 3, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(192,RM.GetString("NOTE"), 0, 4, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(193,RM.GetString("STDEVP"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(194,RM.GetString("VARP"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(195,RM.GetString("DSTDEVP"), 3, 3, true, TFmReturnType.Value, "RRR")); 
            AddFunc(Result, new ChildObject(196,RM.GetString("DVARP"), 3, 3, true, TFmReturnType.Value, "RRR")); 
            AddFunc(Result, new ChildObject(197,RM.GetString("TRUNC"), 1, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(198,RM.GetString("ISLOGICAL"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(199,RM.GetString("DCOUNTA"), 3, 3, true, TFmReturnType.Value, "RRR"));
            AddFunc(Result, new ChildObject(200,RM.GetString("DELETE_BAR"), 1, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(201,RM.GetString("UNREGISTER"), 1, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole)); 
            // USDOLLAR repeats DOLLAR's integers 1 and 2 and its VV string under number 204.
            // Numbers 202 and 203 have no entry.
            AddFunc(Result, new ChildObject(204,RM.GetString("USDOLLAR"), 1, 2, true, TFmReturnType.Value, "VV")); 
            // FINDB through LENB repeat the integers, flag, return type and letter strings of
            // FIND, SEARCH, REPLACE, LEFT, RIGHT, MID and LEN exactly, and differ only in number
            // and name. For example, FIND and FINDB both pass 2, 3 and VVV, and REPLACE and
            // REPLACEB both pass 4, 4 and VVVV.
            AddFunc(Result, new ChildObject(205,RM.GetString("FINDB"), 2, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(206,RM.GetString("SEARCHB"), 2, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(207,RM.GetString("REPLACEB"), 4, 4, true, TFmReturnType.Value, "VVVV")); 
            AddFunc(Result, new ChildObject(208,RM.GetString("LEFTB"), 1, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(209,RM.GetString("RIGHTB"), 1, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(210,RM.GetString("MIDB"), 3, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(211,RM.GetString("LENB"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(212,RM.GetString("ROUNDUP"), 2, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(213,RM.GetString("ROUNDDOWN"), 2, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(214,RM.GetString("ASC"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(215,RM.GetString("DBSC"), 1, 1, true, TFmReturnType.Value, "V")); 
            // RANK's VRV puts R in the middle position. RANK_EQ and RANK_AVG further down copy the
            // same 2, 3 and VRV under their own numbers.
            AddFunc(Result, new ChildObject(216,RM.GetString("RANK"), 2, 3, true, TFmReturnType.Value, "VRV")); 
            AddFunc(Result, new ChildObject(219,RM.GetString("ADDRESS"), 2, 5, true, TFmReturnType.Value, "VVVVV")); 
            AddFunc(Result, new ChildObject(220,RM.GetString("DAYS360"), 2, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(221,RM.GetString("TODAY"), 0, 0, false, TFmReturnType.Value, "-"));
            // VDB carries the longest letter string in the list, seven letters for integers 5 and
            // 7.
            AddFunc(Result, new ChildObject(222,RM.GetString("VDB"), 5, 7, true, TFmReturnType.Value, "VVVVVVV")); 
            // ELSE is the only entry that combines the "-" string with ConversionAux.GetterRole,
            // and it also passes false in the flag position. Its neighbours ELSE_IF, END_IF and
            // FOR_CELL keep false and GetterRole but use V.
            AddFunc(Result, new ChildObject(223,RM.GetString("ELSE"), 0, 0, false, TFmReturnType.Value, "-", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(224,RM.GetString("ELSE_IF"), 1, 1, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(225,RM.GetString("END_IF"), 0, 0, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(226,RM.GetString("FOR_CELL"), 1, 3, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(227,RM.GetString("MEDIAN"), 1, 255, true, TFmReturnType.Value, "R")); 
            // SUMPRODUCT uses the open-ended 1 and 255 with a single A instead of R, and MODE and
            // MODE_SNGL below do the same. All three still return Value.
            AddFunc(Result, new ChildObject(228,RM.GetString("SUMPRODUCT"), 1, 255, true, TFmReturnType.Value, "A"));
            AddFunc(Result, new ChildObject(229,RM.GetString("SINH"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(230,RM.GetString("COSH"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(231,RM.GetString("TANH"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(232,RM.GetString("ASINH"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(233,RM.GetString("ACOSH"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(234,RM.GetString("ATANH"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(235,RM.GetString("DGET"), 3, 3, true, TFmReturnType.Value, "RRR")); 
            // CREATE_OBJECT pairs integers 2 and 11 with a single V. PIVOT_ADD_DATA with 0 and 9
            // and REGISTER with 1 and 32 do the same, so for these entries the letter count does
            // not track the integers.
            AddFunc(Result, new ChildObject(236,RM.GetString("CREATE_OBJECT"), 2, 11, true, TFmReturnType.Value, "V", ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(237,RM.GetString("VOLATILE"), 0, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(238,RM.GetString("LAST_ERROR"), 0, 0, true, TFmReturnType.Value, "V", ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(239,RM.GetString("CUSTOM_UNDO"), 0, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(240,RM.GetString("CUSTOM_REPEAT"), 0, 3, true, TFmReturnType.Value, "V", ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(241,RM.GetString("FORMULA_CONVERT"), 1, 5, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(242,RM.GetString("GET_LINK_INFO"), 2, 4, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(243,RM.GetString("TEXT_BOX"), 1, 4, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(244,RM.GetString("INFO"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(245,RM.GetString("GROUP"), 0, 0, true, TFmReturnType.Value, "V", ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(246,RM.GetString("GET_OBJECT"), 1, 5, true, TFmReturnType.Value, "V", ConversionAux.GetterRole)); 
            AddFunc(Result, new ChildObject(247,RM.GetString("DB"), 4, 5, true, TFmReturnType.Value, "VVVVV")); 
            AddFunc(Result, new ChildObject(248,RM.GetString("PAUSE"), 0, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(251,RM.GetString("RESUME"), 0, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            // FREQUENCY returns Array from two R letters with 2 and 2. An Array return does not
            // require A in the letter string, and LINEST to GROWTH likewise use only R and V.
            AddFunc(Result, new ChildObject(252,RM.GetString("FREQUENCY"), 2, 2, true, TFmReturnType.Array, "RR")); 
            AddFunc(Result, new ChildObject(253,RM.GetString("ADD_TOOLBAR"), 1, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(254,RM.GetString("DELETE_TOOLBAR"), 1, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            // Numbering skips 255 here and continues at 256. Number 255 is added at the very end
            // of this method as USER_DEFINED.
            AddFunc(Result, new ChildObject(256,RM.GetString("RESET_TOOLBAR"), 0, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(257,RM.GetString("EVALUATE"), 1, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(258,RM.GetString("GET_TOOLBAR"), 1, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(259,RM.GetString("GET_TOOL"), 3, 3, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(260,RM.GetString("SPELLING_CHECK"), 1, 3, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(261,RM.GetString("ERROR_TYPE"), 1, 1, true, TFmReturnType.Value, "V"));
            AddFunc(Result, new ChildObject(262,RM.GetString("APP_TITLE"), 0, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(263,RM.GetString("WINDOW_TITLE"), 0, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(264,RM.GetString("SAVE_TOOLBAR"), 0, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(265,RM.GetString("ENABLE_TOOL"), 2, 3, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(266,RM.GetString("PRESS_TOOL"), 2, 3, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(267,RM.GetString("REGISTER_ID"), 2, 3, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(268,RM.GetString("GET_WORKBOOK"), 1, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(269,RM.GetString("AVEDEV"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(270,RM.GetString("BETADIST"), 3, 5, true, TFmReturnType.Value, "VVVVV")); 
            AddFunc(Result, new ChildObject(271,RM.GetString("GAMMALN"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(272,RM.GetString("BETAINV"), 3, 5, true, TFmReturnType.Value, "VVVVV")); 
            AddFunc(Result, new ChildObject(273,RM.GetString("BINOMDIST"), 4, 4, true, TFmReturnType.Value, "VVVV")); 
            AddFunc(Result, new ChildObject(274,RM.GetString("CHIDIST"), 2, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(275,RM.GetString("CHIINV"), 2, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(276,RM.GetString("COMBIN"), 2, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(277,RM.GetString("CONFIDENCE"), 3, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(278,RM.GetString("CRITBINOM"), 3, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(279,RM.GetString("EVEN"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(280,RM.GetString("EXPONDIST"), 3, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(281,RM.GetString("FDIST"), 3, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(282,RM.GetString("FINV"), 3, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(283,RM.GetString("FISHER"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(284,RM.GetString("FISHERINV"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(285,RM.GetString("FLOOR"), 2, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(286,RM.GetString("GAMMADIST"), 4, 4, true, TFmReturnType.Value, "VVVV")); 
            AddFunc(Result, new ChildObject(287,RM.GetString("GAMMAINV"), 3, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(288,RM.GetString("CEILING"), 2, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(289,RM.GetString("HYPGEOMDIST"), 4, 4, true, TFmReturnType.Value, "VVVV")); 
            AddFunc(Result, new ChildObject(290,RM.GetString("LOGNORMDIST"), 3, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(291,RM.GetString("LOGINV"), 3, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(292,RM.GetString("NEGBINOMDIST"), 3, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(293,RM.GetString("NORMDIST"), 4, 4, true, TFmReturnType.Value, "VVVV")); 
            AddFunc(Result, new ChildObject(294,RM.GetString("NORMSDIST"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(295,RM.GetString("NORMINV"), 3, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(296,RM.GetString("NORMSINV"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(297,RM.GetString("STANDARDIZE"), 3, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(298,RM.GetString("ODD"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(299,RM.GetString("PERMUT"), 2, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(300,RM.GetString("POISSON"), 3, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(301,RM.GetString("TDIST"), 3, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(302,RM.GetString("WEIBULL"), 4, 4, true, TFmReturnType.Value, "VVVV")); 
            // SUMXMY2, SUMX2MY2, SUMX2PY2, CHITEST, CORREL, COVAR, FTEST, INTERCEPT, PEARSON, RSQ,
            // STEYX and SLOPE all pass 2 and 2 with the string AA and a Value return.
            AddFunc(Result, new ChildObject(303,RM.GetString("SUMXMY2"), 2, 2, true, TFmReturnType.Value, "AA")); 
            AddFunc(Result, new ChildObject(304,RM.GetString("SUMX2MY2"), 2, 2, true, TFmReturnType.Value, "AA")); 
            AddFunc(Result, new ChildObject(305,RM.GetString("SUMX2PY2"), 2, 2, true, TFmReturnType.Value, "AA")); 
            AddFunc(Result, new ChildObject(306,RM.GetString("CHITEST"), 2, 2, true, TFmReturnType.Value, "AA")); 
            AddFunc(Result, new ChildObject(307,RM.GetString("CORREL"), 2, 2, true, TFmReturnType.Value, "AA")); 
            AddFunc(Result, new ChildObject(308,RM.GetString("COVAR"), 2, 2, true, TFmReturnType.Value, "AA")); 
            // FORECAST places V before two A letters, while TTEST puts two A letters before two V
            // letters. Within the A-based statistics entries the letter positions still vary, so
            // each string has to be copied from its own entry rather than from a neighbour.
            AddFunc(Result, new ChildObject(309,RM.GetString("FORECAST"), 3, 3, true, TFmReturnType.Value, "VAA")); 
            AddFunc(Result, new ChildObject(310,RM.GetString("FTEST"), 2, 2, true, TFmReturnType.Value, "AA")); 
            AddFunc(Result, new ChildObject(311,RM.GetString("INTERCEPT"), 2, 2, true, TFmReturnType.Value, "AA")); 
            AddFunc(Result, new ChildObject(312,RM.GetString("PEARSON"), 2, 2, true, TFmReturnType.Value, "AA")); 
            AddFunc(Result, new ChildObject(313,RM.GetString("RSQ"), 2, 2, true, TFmReturnType.Value, "AA")); 
            AddFunc(Result, new ChildObject(314,RM.GetString("STEYX"), 2, 2, true, TFmReturnType.Value, "AA")); 
            AddFunc(Result, new ChildObject(315,RM.GetString("SLOPE"), 2, 2, true, TFmReturnType.Value, "AA")); 
            AddFunc(Result, new ChildObject(316,RM.GetString("TTEST"), 4, 4, true, TFmReturnType.Value, "AAVV")); 
            AddFunc(Result, new ChildObject(317,RM.GetString("PROB"), 3, 4, true, TFmReturnType.Value, "AAVV")); 
            AddFunc(Result, new ChildObject(318,RM.GetString("DEVSQ"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(319,RM.GetString("GEOMEAN"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(320,RM.GetString("HARMEAN"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(321,RM.GetString("SUMSQ"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(322,RM.GetString("KURT"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(323,RM.GetString("SKEW"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(324,RM.GetString("ZTEST"), 2, 3, true, TFmReturnType.Value, "RVV")); 
            AddFunc(Result, new ChildObject(325,RM.GetString("LARGE"), 2, 2, true, TFmReturnType.Value, "RV")); 
            AddFunc(Result, new ChildObject(326,RM.GetString("SMALL"), 2, 2, true, TFmReturnType.Value, "RV")); 
            AddFunc(Result, new ChildObject(327,RM.GetString("QUARTILE"), 2, 2, true, TFmReturnType.Value, "RV")); 
            AddFunc(Result, new ChildObject(328,RM.GetString("PERCENTILE"), 2, 2, true, TFmReturnType.Value, "RV")); 
            AddFunc(Result, new ChildObject(329,RM.GetString("PERCENTRANK"), 2, 3, true, TFmReturnType.Value, "RVV")); 
            AddFunc(Result, new ChildObject(330,RM.GetString("MODE"), 1, 255, true, TFmReturnType.Value, "A")); 
            AddFunc(Result, new ChildObject(331,RM.GetString("TRIMMEAN"), 2, 2, true, TFmReturnType.Value, "RV")); 
            AddFunc(Result, new ChildObject(332,RM.GetString("TINV"), 2, 2, true, TFmReturnType.Value, "VV")); 
            // CONCATENATE sits at 336, after a jump from 332. It has the open-ended 1 and 255
            // shape but with V rather than R, unlike CONCAT at 599, which uses R.
            AddFunc(Result, new ChildObject(336,RM.GetString("CONCATENATE"), 1, 255, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(337,RM.GetString("POWER"), 2, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(338,RM.GetString("PIVOT_ADD_DATA"), 0, 9, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(339,RM.GetString("GET_PIVOT_TABLE"), 1, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(340, RM.GetString("GET_PIVOT_FIELD"), 0, 3, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(341, RM.GetString("GET_PIVOT_ITEM"), 1, 4, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(342,RM.GetString("RADIANS"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(343,RM.GetString("DEGREES"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(344,RM.GetString("SUBTOTAL"), 2, 255, true, TFmReturnType.Value, "VR")); 
            AddFunc(Result, new ChildObject(345,RM.GetString("SUMIF"), 2, 3, true, TFmReturnType.Value, "RVR")); 
            AddFunc(Result, new ChildObject(346,RM.GetString("COUNTIF"), 2, 2, true, TFmReturnType.Value, "RV")); 
            AddFunc(Result, new ChildObject(347,RM.GetString("COUNTBLANK"), 1, 1, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(348,RM.GetString("SCENARIO_GET"), 1, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(349, RM.GetString("OPTIONS_LISTS_GET"), 1, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(350,RM.GetString("ISPMT"), 4, 4, true, TFmReturnType.Value, "VVVV")); 
            AddFunc(Result, new ChildObject(351,RM.GetString("DATEDIF"), 3, 3, true, TFmReturnType.Value, "VVV")); 
            AddFunc(Result, new ChildObject(352,RM.GetString("DATESTRING"), 1, 1, true, TFmReturnType.Value, "V")); 
            AddFunc(Result, new ChildObject(353,RM.GetString("NUMBERSTRING"), 2, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(354,RM.GetString("ROMAN"), 1, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(355,RM.GetString("OPEN_DIALOG"), 0, 4, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(356,RM.GetString("SAVE_DIALOG"), 0, 5, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            AddFunc(Result, new ChildObject(357,RM.GetString("VIEW_GET"), 1, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
            // GETPIVOTDATA takes 2 and 255 with a lone V. Unlike VIEW_GET and the GET_PIVOT
            // entries around it, it passes no ConversionAux.GetterRole.
            AddFunc(Result, new ChildObject(358,RM.GetString("GETPIVOTDATA"), 2, 255, true, TFmReturnType.Value, "V"));
            AddFunc(Result, new ChildObject(359,RM.GetString("HYPERLINK"), 1, 2, true, TFmReturnType.Value, "VV")); 
            AddFunc(Result, new ChildObject(360,RM.GetString("PHONETIC"), 1, 1, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(361,RM.GetString("AVERAGEA"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(362,RM.GetString("MAXA"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(363,RM.GetString("MINA"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(364,RM.GetString("STDEVPA"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(365,RM.GetString("VARPA"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(366,RM.GetString("STDEVA"), 1, 255, true, TFmReturnType.Value, "R")); 
            AddFunc(Result, new ChildObject(367,RM.GetString("VARA"), 1, 255, true, TFmReturnType.Value, "R")); 
            // BAHTTEXT at 368 is the last number in the ascending run. The next entry jumps to
            // 480, so 369 to 479 have no descriptor in this list.
            AddFunc(Result, new ChildObject(368,RM.GetString("BAHTTEXT"), 1, 1, true, TFmReturnType.Value, "V")); 

            // From IFERROR on, entries pass two more booleans after the letter string. IFERROR
            // through AVERAGEIFS, plus CUMIPMT and CUMPRINC, use true, false, while the block from
            // CEILING_PRECISE on uses true, true.
            AddFunc(Result, new ChildObject(480,RM.GetString("IFERROR"), 2, 2, true, TFmReturnType.Value, "VV", true, false));
            // COUNTIFS is the first entry whose letter string holds parentheses, (RV), with 2 and
            // 255. SUMIFS, AVERAGEIFS, MINIFS and MAXIFS use RRV(RV) with 3 and 255, and IFS and
            // SORTBY use VR(VR) and AA(AA) with 2 and 255. A parenthesised group appears only
            // where the second integer is 255.
            AddFunc(Result, new ChildObject(481,RM.GetString("COUNTIFS"), 2, 255, true, TFmReturnType.Value, "(RV)", true, false));
            AddFunc(Result, new ChildObject(482,RM.GetString("SUMIFS"), 3, 255, true, TFmReturnType.Value, "RRV(RV)", true, false));
            AddFunc(Result, new ChildObject(483,RM.GetString("AVERAGEIF"), 2, 3, true, TFmReturnType.Value, "RVR", true, false));
            AddFunc(Result, new ChildObject(484,RM.GetString("AVERAGEIFS"), 3, 255, true, TFmReturnType.Value, "RRV(RV)", true, false));
            // CUMIPMT and CUMPRINC are numbered 606 and 607 yet are added before 512. Both give a
            // single V for integers 6 and 6, unlike IPMT and PPMT, which spell out VVVVVV.
            AddFunc(Result, new ChildObject(606,RM.GetString("CUMIPMT"), 6, 6, true, TFmReturnType.Value, "V", true, false));
            AddFunc(Result, new ChildObject(607,RM.GetString("CUMPRINC"), 6, 6, true, TFmReturnType.Value, "V", true, false));

            // From here up to UNIQUE every entry passes true, true after the letter string, except
            // FILTER and SORT, which add a third true.
            AddFunc(Result, new ChildObject(512,RM.GetString("CEILING_PRECISE"), 1, 2, true, TFmReturnType.Value, "VV", true, true));
            AddFunc(Result, new ChildObject(513,RM.GetString("FLOOR_PRECISE"), 1, 2, true, TFmReturnType.Value, "VV", true, true));
            AddFunc(Result, new ChildObject(514,RM.GetString("ISO_CEILING"), 1, 2, true, TFmReturnType.Value, "VV", true, true));
            AddFunc(Result, new ChildObject(515,RM.GetString("AGGREGATE"), 3, 255, true, TFmReturnType.Value, "VVR", true, true));
            AddFunc(Result, new ChildObject(516,RM.GetString("PERCENTILE_EXC"), 2, 2, true, TFmReturnType.Value, "RV", true, true));
            AddFunc(Result, new ChildObject(517,RM.GetString("QUARTILE_EXC"), 2, 2, true, TFmReturnType.Value, "RV", true, true));
            // RANK_AVG is numbered 547 but is added before the block that starts at 518, while
            // RANK_EQ at 546 sits inside that block. CreateFuncIdList does not depend on this
            // order.
            AddFunc(Result, new ChildObject(547,RM.GetString("RANK_AVG"), 2, 3, true, TFmReturnType.Value, "VRV", true, true));

            //2010
            AddFunc(Result, new ChildObject(518,RM.GetString("BETA_DIST"), 4, 6, true, TFmReturnType.Value, "VVVVVV", true, true));
            AddFunc(Result, new ChildObject(519,RM.GetString("BETA_INV"), 3, 5, true, TFmReturnType.Value, "VVVVV", true, true));
            AddFunc(Result, new ChildObject(520,RM.GetString("BINOM_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true));
            AddFunc(Result, new ChildObject(521,RM.GetString("BINOM_INV"), 3, 3, true, TFmReturnType.Value, "VVV", true, true));
            AddFunc(Result, new ChildObject(522,RM.GetString("CHISQ_DIST_RT"), 2, 2, true, TFmReturnType.Value, "VV", true, true));
            AddFunc(Result, new ChildObject(523,RM.GetString("CHISQ_INV_RT"), 2, 2, true, TFmReturnType.Value, "VV", true, true));
            AddFunc(Result, new ChildObject(524,RM.GetString("CHISQ_TEST"), 2, 2, true, TFmReturnType.Value, "AA", true, true));
            AddFunc(Result, new ChildObject(525,RM.GetString("CONFIDENCE_NORM"), 3, 3, true, TFmReturnType.Value, "VVV", true, true));
            AddFunc(Result, new ChildObject(526,RM.GetString("COVARIANCE_P"), 2, 2, true, TFmReturnType.Value, "AA", true, true));
            AddFunc(Result, new ChildObject(527,RM.GetString("EXPON_DIST"), 3, 3, true, TFmReturnType.Value, "VVV", true, true));
            AddFunc(Result, new ChildObject(528,RM.GetString("F_DIST_RT"), 3, 3, true, TFmReturnType.Value, "VVV", true, true));
            AddFunc(Result, new ChildObject(529,RM.GetString("F_INV_RT"), 3, 3, true, TFmReturnType.Value, "VVV", true, true));
            AddFunc(Result, new ChildObject(530,RM.GetString("F_TEST"), 2, 2, true, TFmReturnType.Value, "AA", true, true));
            AddFunc(Result, new ChildObject(531,RM.GetString("GAMMA_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true));
            AddFunc(Result, new ChildObject(532,RM.GetString("GAMMA_INV"), 3, 3, true, TFmReturnType.Value, "VVV", true, true));
            AddFunc(Result, new ChildObject(533,RM.GetString("HYPGEOM_DIST"), 5, 5, true, TFmReturnType.Value, "VVVVV", true, true));
            AddFunc(Result, new ChildObject(534,RM.GetString("LOGNORM_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true));
            AddFunc(Result, new ChildObject(535,RM.GetString("LOGNORM_INV"), 3, 3, true, TFmReturnType.Value, "VVV", true, true));
            AddFunc(Result, new ChildObject(536,RM.GetString("MODE_SNGL"), 1, 255, true, TFmReturnType.Value, "A", true, true));
            AddFunc(Result, new ChildObject(537,RM.GetString("NEGBINOM_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true));
            AddFunc(Result, new ChildObject(538,RM.GetString("NORM_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true));
            AddFunc(Result, new ChildObject(539,RM.GetString("NORM_INV"), 3, 3, true, TFmReturnType.Value, "VVV", true, true));
            AddFunc(Result, new ChildObject(540,RM.GetString("NORM_S_DIST"), 2, 2, true, TFmReturnType.Value, "VV", true, true));
            AddFunc(Result, new ChildObject(541,RM.GetString("NORM_S_INV"), 1, 1, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(542,RM.GetString("PERCENTILE_INC"), 2, 2, true, TFmReturnType.Value, "RV", true, true));
            AddFunc(Result, new ChildObject(543,RM.GetString("QUARTILE_INC"), 2, 2, true, TFmReturnType.Value, "RV", true, true));
            AddFunc(Result, new ChildObject(544,RM.GetString("PERCENTRANK_INC"), 2, 3, true, TFmReturnType.Value, "RVV", true, true));
            AddFunc(Result, new ChildObject(545,RM.GetString("POISSON_DIST"), 3, 3, true, TFmReturnType.Value, "VVV", true, true));
            AddFunc(Result, new ChildObject(546,RM.GetString("RANK_EQ"), 2, 3, true, TFmReturnType.Value, "VRV", true, true));
            // STDEV_P, STDEV_S, VAR_P and VAR_S copy the 1, 255 and R shape of STDEVP, STDEV, VARP
            // and VAR. They differ only in number, name and the trailing true, true.
            AddFunc(Result, new ChildObject(548,RM.GetString("STDEV_P"), 1, 255, true, TFmReturnType.Value, "R", true, true));
            AddFunc(Result, new ChildObject(549,RM.GetString("STDEV_S"), 1, 255, true, TFmReturnType.Value, "R", true, true));
            AddFunc(Result, new ChildObject(550,RM.GetString("T_DIST_2T"), 2, 2, true, TFmReturnType.Value, "VV", true, true));
            AddFunc(Result, new ChildObject(551,RM.GetString("T_DIST_RT"), 2, 2, true, TFmReturnType.Value, "VV", true, true));
            AddFunc(Result, new ChildObject(552,RM.GetString("T_INV_2T"), 2, 2, true, TFmReturnType.Value, "VV", true, true));
            AddFunc(Result, new ChildObject(553,RM.GetString("T_TEST"), 4, 4, true, TFmReturnType.Value, "AAVV", true, true));
            AddFunc(Result, new ChildObject(554,RM.GetString("VAR_P"), 1, 255, true, TFmReturnType.Value, "R", true, true));
            AddFunc(Result, new ChildObject(555,RM.GetString("VAR_S"), 1, 255, true, TFmReturnType.Value, "R", true, true));
            AddFunc(Result, new ChildObject(556,RM.GetString("WEIBULL_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true));
            AddFunc(Result, new ChildObject(557,RM.GetString("Z_TEST"), 2, 3, true, TFmReturnType.Value, "RVV", true, true));

            // CEILING_MATH and FLOOR_MATH, numbered 604 and 605, are added before DAYS at 558.
            // This is another place where the call order does not follow the numbers.
            AddFunc(Result, new ChildObject(604,RM.GetString("CEILING_MATH"), 1, 3, true, TFmReturnType.Value, "VVV", true, true));
            AddFunc(Result, new ChildObject(605,RM.GetString("FLOOR_MATH"), 1, 3, true, TFmReturnType.Value, "VVV", true, true));
            // From DAYS on, many entries give a single V whatever their integers: DAYS and the BIT
            // entries with 2 and 2, or PDURATION and RRI with 3 and 3. Older entries such as ROUND
            // give one letter per position, VV for 2 and 2.
            AddFunc(Result, new ChildObject(558,RM.GetString("DAYS"), 2, 2, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(559,RM.GetString("ISOWEEKNUM"), 1, 1, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(560,RM.GetString("BITAND"), 2, 2, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(561,RM.GetString("BITOR"), 2, 2, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(562,RM.GetString("BITXOR"), 2, 2, true, TFmReturnType.Value, "V", true, true));
            // BITLSHIFT at 564 is added before BITRSHIFT at 563. The swap changes nothing in
            // FuncIdList, which is filled by ArrowToken.
            AddFunc(Result, new ChildObject(564,RM.GetString("BITLSHIFT"), 2, 2, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(563,RM.GetString("BITRSHIFT"), 2, 2, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(565,RM.GetString("PDURATION"), 3, 3, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(566,RM.GetString("RRI"), 3, 3, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(567,RM.GetString("ISFORMULA"), 1, 1, true, TFmReturnType.Value, "R", true, true));
            AddFunc(Result, new ChildObject(568,RM.GetString("SHEET"), 0, 1, true, TFmReturnType.Value, "R", true, true));
            AddFunc(Result, new ChildObject(569,RM.GetString("SHEETS"), 0, 1, true, TFmReturnType.Value, "R", true, true));
            AddFunc(Result, new ChildObject(570,RM.GetString("IFNA"), 2, 2, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(571,RM.GetString("XOR"), 1, 255, true, TFmReturnType.Value, "R", true, true));
            AddFunc(Result, new ChildObject(572,RM.GetString("FORMULATEXT"), 1, 1, true, TFmReturnType.Value, "R", true, true));
            // COT at 579 comes before ACOT at 573, COTH at 580 before ACOTH at 574, and ARABIC at
            // 575 only after SECH at 586. The numbers in this stretch are interleaved, not
            // ascending.
            AddFunc(Result, new ChildObject(579,RM.GetString("COT"), 1, 1, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(573,RM.GetString("ACOT"), 1, 1, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(580,RM.GetString("COTH"), 1, 1, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(574,RM.GetString("ACOTH"), 1, 1, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(581,RM.GetString("CSC"), 1, 1, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(582,RM.GetString("CSCH"), 1, 1, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(585,RM.GetString("SEC"), 1, 1, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(586,RM.GetString("SECH"), 1, 1, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(575,RM.GetString("ARABIC"), 1, 1, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(576,RM.GetString("BASE"), 2, 3, true, TFmReturnType.Value, "V", true, true));
            // DECIMAL at 583 sits between BASE at 576 and COMBINA at 578. Number 577 has no entry.
            AddFunc(Result, new ChildObject(583,RM.GetString("DECIMAL"), 2, 2, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(578,RM.GetString("COMBINA"), 2, 2, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(590,RM.GetString("PERMUTATIONA"), 2, 2, true, TFmReturnType.Value, "V", true, true));
            // MUNIT, like TEXTSPLIT, MAKEARRAY and MAP below, returns Array with only the letter
            // V.
            AddFunc(Result, new ChildObject(597,RM.GetString("MUNIT"), 1, 1, true, TFmReturnType.Array, "V", true, true));
            AddFunc(Result, new ChildObject(593,RM.GetString("NUMBERVALUE"), 1, 3, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(594,RM.GetString("UNICHAR"), 1, 1, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(595,RM.GetString("UNICODE"), 1, 1, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(598,RM.GetString("TEXTJOIN"), 3, 255, true, TFmReturnType.Value, "R", true, true));
            AddFunc(Result, new ChildObject(599,RM.GetString("CONCAT"), 1, 255, true, TFmReturnType.Value, "R", true, true));
            AddFunc(Result, new ChildObject(600,RM.GetString("IFS"), 2, 255, true, TFmReturnType.Value, "VR(VR)", true, true));
            AddFunc(Result, new ChildObject(601,RM.GetString("SWITCH"), 3, 255, true, TFmReturnType.Value, "R", true, true));
            AddFunc(Result, new ChildObject(602,RM.GetString("MINIFS"), 3, 255, true, TFmReturnType.Value, "RRV(RV)", true, true));
            AddFunc(Result, new ChildObject(603,RM.GetString("MAXIFS"), 3, 255, true, TFmReturnType.Value, "RRV(RV)", true, true));
            // XLOOKUP is one of two Ref entries in this late block, the other being SINGLE. It
            // pairs integers 3 and 6 with six letters, VAAVVV, while XMATCH next to it returns
            // Value from VAVV.
            AddFunc(Result, new ChildObject(608,RM.GetString("XLOOKUP"), 3, 6, true, TFmReturnType.Ref, "VAAVVV", true, true));
            AddFunc(Result, new ChildObject(609,RM.GetString("XMATCH"), 2, 4, true, TFmReturnType.Value, "VAVV", true, true));
            // RANDARRAY is the only entry that passes false in the flag position and also passes
            // the trailing true, true. Its first integer, 0, comes with five letters.
            AddFunc(Result, new ChildObject(610,RM.GetString("RANDARRAY"), 0, 5, false, TFmReturnType.Array, "VVVVV", true, true));
            AddFunc(Result, new ChildObject(611,RM.GetString("SEQUENCE"), 1, 4, true, TFmReturnType.Array, "VVVV", true, true));
            // LAMBDA and LET are the only entries with 253 as second integer instead of 255; LET's
            // first integer is 3.
            AddFunc(Result, new ChildObject(612,RM.GetString("LAMBDA"), 1, 253, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(613,RM.GetString("LET"), 3, 253, true, TFmReturnType.Value, "V", true, true));
            // SINGLE is the only entry that returns Ref from a letter string that is just A, with
            // integers 1 and 1.
            AddFunc(Result, new ChildObject(614,RM.GetString("SINGLE"), 1, 1, true, TFmReturnType.Ref, "A", true, true));
            AddFunc(Result, new ChildObject(615,RM.GetString("VALUETOTEXT"), 1, 2, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(616,RM.GetString("ARRAYTOTEXT"), 1, 2, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(617,RM.GetString("ISOMITTED"), 1, 1, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(618,RM.GetString("TEXTBEFORE"), 2, 6, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(619,RM.GetString("TEXTAFTER"), 2, 6, true, TFmReturnType.Value, "V", true, true));
            AddFunc(Result, new ChildObject(620,RM.GetString("TEXTSPLIT"), 2, 6, true, TFmReturnType.Array, "V", true, true));
            AddFunc(Result, new ChildObject(621,RM.GetString("VSTACK"), 1, 255, true, TFmReturnType.Array, "A", true, true));
            AddFunc(Result, new ChildObject(622,RM.GetString("HSTACK"), 1, 255, true, TFmReturnType.Array, "A", true, true));
            AddFunc(Result, new ChildObject(623,RM.GetString("TOROW"), 1, 3, true, TFmReturnType.Array, "AVV", true, true));
            AddFunc(Result, new ChildObject(624,RM.GetString("TOCOL"), 1, 3, true, TFmReturnType.Array, "AVV", true, true));
            AddFunc(Result, new ChildObject(625,RM.GetString("WRAPROWS"), 2, 3, true, TFmReturnType.Array, "AVV", true, true));
            AddFunc(Result, new ChildObject(626,RM.GetString("WRAPCOLS"), 2, 3, true, TFmReturnType.Array, "AVV", true, true));
            AddFunc(Result, new ChildObject(627,RM.GetString("TAKE"), 2, 3, true, TFmReturnType.Array, "AVV", true, true));
            AddFunc(Result, new ChildObject(628,RM.GetString("DROP"), 2, 3, true, TFmReturnType.Array, "AVV", true, true));
            // CHOOSEROWS and CHOOSECOLS reuse the three-letter AVV of TOROW through DROP with a
            // second integer of 255. Here a short string stands for a long range without any
            // parenthesised group.
            AddFunc(Result, new ChildObject(629,RM.GetString("CHOOSEROWS"), 2, 255, true, TFmReturnType.Array, "AVV", true, true));
            AddFunc(Result, new ChildObject(630,RM.GetString("CHOOSECOLS"), 2, 255, true, TFmReturnType.Array, "AVV", true, true));
            AddFunc(Result, new ChildObject(631,RM.GetString("EXPAND"), 2, 4, true, TFmReturnType.Array, "AVV", true, true));
            AddFunc(Result, new ChildObject(632,RM.GetString("MAKEARRAY"), 3, 3, true, TFmReturnType.Array, "V", true, true));
            AddFunc(Result, new ChildObject(633,RM.GetString("BYROW"), 2, 2, true, TFmReturnType.Array, "AV", true, true));
            AddFunc(Result, new ChildObject(634,RM.GetString("BYCOL"), 2, 2, true, TFmReturnType.Array, "AV", true, true));
            AddFunc(Result, new ChildObject(635,RM.GetString("MAP"), 2, 255, true, TFmReturnType.Array, "V", true, true));
            // REDUCE and SCAN share integers 3 and 3 and the string VAV. Only the return type
            // differs: Value for REDUCE and Array for SCAN.
            AddFunc(Result, new ChildObject(636,RM.GetString("REDUCE"), 3, 3, true, TFmReturnType.Value, "VAV", true, true));
            AddFunc(Result, new ChildObject(637,RM.GetString("SCAN"), 3, 3, true, TFmReturnType.Array, "VAV", true, true));
            // FILTER and SORT are the only entries that pass three booleans after the letter
            // string. Both keep AVV, with integers 2 and 3 for FILTER and 1 and 4 for SORT.
            AddFunc(Result, new ChildObject(638,RM.GetString("FILTER"), 2, 3, true, TFmReturnType.Array, "AVV", true, true, true));
            AddFunc(Result, new ChildObject(639,RM.GetString("SORT"), 1, 4, true, TFmReturnType.Array, "AVV", true, true, true));
            AddFunc(Result, new ChildObject(640,RM.GetString("SORTBY"), 2, 255, true, TFmReturnType.Array, "AA(AA)", true, true));
            AddFunc(Result, new ChildObject(641,RM.GetString("UNIQUE"), 1, 3, true, TFmReturnType.Array, "AVV", true, true));


            // Number 255 is added last, out of sequence, with 0 and 255 and
            // ConversionAux.GetterRole; its position here does not affect its FuncIdList slot. It
            // differs from the placeholders HasOutput builds only in the letter R and the extra
            // GetterRole argument.
            AddFunc(Result, new ChildObject(255,RM.GetString("USER_DEFINED"), 0, 255, true, TFmReturnType.Value, "R", ConversionAux.GetterRole)); 
            // The finished table goes straight into the FuncNameList field, and nothing in this
            // class adds to it later. That is why CreateWrapper and CreateFuncIdList read it
            // without a lock.
            return Result;
        }

        /// <summary>
        /// Every entry reaches the table through this helper, keyed by Func.MyAmbrosia, which is
        /// the key CreateWrapper later matches against a function name string. Changing the key
        /// here changes it for the whole list at once.
        /// </summary>
        private static void AddFunc(DoubleClass List, ChildObject Func)
        {
            List.Add(Func.MyAmbrosia, Func);
        }
        
       

        
        #endregion

        #region Others
        /// <summary>
        /// Name lookup: returns the shared descriptor whose key matches FuncName, using
        /// DoubleClass's key comparison, or null when none does. Only entries built in
        /// CreateFuncNameList can be found here. Command descriptors and HasOutput placeholders are
        /// never added to this table.
        /// </summary>
        internal static ChildObject CreateWrapper(string FuncName)
        {
            ChildObject Result;
            if (FuncNameList.TryGetValue(FuncName, out Result)) return Result;
            // A miss gives null rather than an exception, so callers must test the result before
            // use.
            return null;
        }
        #endregion



        #region Function Info
        /// <summary>
        /// Runs once, from the FuncIdList initializer, after FuncNameList is ready. It gives each
        /// descriptor in the name table a slot chosen by its ArrowToken, so the array and the table
        /// share objects, and the call order in CreateFuncNameList plays no part.
        /// </summary>
        private static ChildObject[] CreateFuncIdList()
        {
            // A new array starts with every slot null, which is the not-found marker that
            // CombineQueries tests for, so only slots claimed below hold descriptors.
            ChildObject[] Result = new ChildObject[EndOffset];
            // Values yields every descriptor AddFunc stored, so the array covers the whole name
            // table. Enumeration order matters only if two descriptors share an ArrowToken, in
            // which case the one seen later overwrites the earlier one.
            foreach (ChildObject f in FuncNameList.Values)
            {
                // The array store itself enforces the range. An ArrowToken below 0, or at
                // EndOffset or above, throws IndexOutOfRangeException, which surfaces as a
                // TypeInitializationException for the class.
                Result[f.ArrowToken] = f;
            }
            return Result;
        }


        /// <summary>
        /// Id lookup that reports misses through Found instead of throwing. Found is true exactly
        /// when a non-null descriptor comes back, so a caller may test either one. FuncId 4 reads
        /// FuncIdList[4]. FuncId 32773 (0x8005) has the flag, is stripped to 5 and reads
        /// CommandFuncs[5], the SAVE.AS entry. FuncId 1000 has no flag and fails the range test.
        /// </summary>
        internal static ChildObject CombineQueries(int FuncId, out bool Found)
        {
            // The flag test comes before the range test because every flagged id is at least 32768
            // and would otherwise fail the EndOffset bound. ~0x8000 clears only that bit, so
            // higher bits survive: 0x18000 becomes 0x10000 (65536), which GetCommandFunc rejects.
            // A negative id such as -1 has bit 15 set, is routed here too and becomes -32769,
            // which is also rejected.
            if ((FuncId & 0x8000) != 0) return GetCommandFunc(FuncId & (~0x8000), out Found);
            // Plain ids must be from 0 to EndOffset - 1, that is 767. Negative ids with bit 15
            // clear, such as -32769, land here and fail the lower bound.
            if (FuncId < 0 || FuncId >= EndOffset) { Found = false; return null; }
            ChildObject Result = FuncIdList[FuncId];
            // An in-range slot can still be empty, because CreateFuncIdList fills only slots that
            // some descriptor's ArrowToken names. Those slots also report not found.
            if (Result == null) { Found = false; return null; }
            Found = true;
            return Result;
        }

        /// <summary>
        /// Reads the command array by the id with its 0x8000 flag already removed. The null entries
        /// in that array are placeholders, so an index inside the bounds can still give Found
        /// false.
        /// </summary>
        private static ChildObject GetCommandFunc(int Index, out bool Found)
        {
            // The bounds come from the array's length, so adding entries in CreateCommandFuncs
            // extends the accepted range with no other change.
            if (Index < 0 || Index >= CommandFuncs.Length) { Found = false; return null; }
            // Found mirrors whether the slot is null, and the slot is returned either way, so a
            // miss gives null together with Found false.
            Found = CommandFuncs[Index] != null;
            return CommandFuncs[Index];
        }


        /// <summary>
        /// Gets function information from a function id. 
        /// </summary>
        /// <param name="FuncId">Function Id.</param>
        /// <returns>Function information.</returns>
        internal static ChildObject ListChangesets(int FuncId)
        {
            bool Temp;
            // Delegates to CombineQueries, so flagged command ids are accepted here as well as
            // plain ids.
            ChildObject Result = CombineQueries(FuncId, out Temp);
            // Any miss, whether an out-of-range id, an empty slot or a null command slot, is
            // handed to FlxMessages.ThrowException with ErrInvalidValue, the id and the bounds 0
            // and 767. The 767 is a literal equal to EndOffset - 1 and does not follow that
            // constant if it changes.
            if (!Temp)
                FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "Function id", FuncId, 0, 767);
            // Whenever Found was true, the value returned here is a non-null descriptor from one
            // of the two arrays.
            return Result;            
        }

        /// <summary>
        /// Command functions, indexed by their id without the 0x8000 flag. 
        /// </summary>
        private static readonly ChildObject[] CommandFuncs = CreateCommandFuncs();

        /// <summary>
        /// Builds the array for ids that carry the 0x8000 flag, positioned so that each index
        /// equals the number passed first minus 32768. The null literals hold the places of numbers
        /// with no entry: RUN is built with 32785 at index 17, four nulls follow, and
        /// SET.PRINT.AREA, built with 32790, sits at index 22. Adding or removing a null shifts
        /// every later entry and breaks that match. Unlike the name list, these names are dotted
        /// string literals, not fetched from the resource manager.
        /// </summary>
        private static ChildObject[] CreateCommandFuncs()
        {
        // Every descriptor here passes the same trailing arguments, 0, 255, true,
        // TFmReturnType.Value and "V", so the entries differ only by number and name. The array is
        // built once, from the CommandFuncs initializer, and its last element, HIDEALL.INKANNOTS,
        // is constructed with 33576.
        return new ChildObject[]{
    new ChildObject(32768, "BEEP", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32769, "OPEN", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32770, "OPEN.LINKS", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32771, "CLOSE.ALL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32772, "SAVE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32773, "SAVE.AS", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32774, "FILE.DELETE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32775, "PAGE.SETUP", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32776, "PRINT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32777, "PRINTER.SETUP", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32778, "QUIT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32779, "NEW.WINDOW", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32780, "ARRANGE.ALL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32781, "WINDOW.SIZE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32782, "WINDOW.MOVE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32783, "FULL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32784, "CLOSE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32785, "RUN", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    new ChildObject(32790, "SET.PRINT.AREA", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32791, "SET.PRINT.TITLES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32792, "SET.PAGE.BREAK", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32793, "REMOVE.PAGE.BREAK", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32794, "FONT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32795, "DISPLAY", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32796, "PROTECT.DOCUMENT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32797, "PRECISION", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32798, "A1.R1C1", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32799, "CALCULATE.NOW", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32800, "CALCULATION", 0, 255, true, TFmReturnType.Value, "V"), 
    null, 
    new ChildObject(32802, "DATA.FIND", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32803, "EXTRACT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32804, "DATA.DELETE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32805, "SET.DATABASE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32806, "SET.CRITERIA", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32807, "SORT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32808, "DATA.SERIES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32809, "TABLE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32810, "FORMAT.NUMBER", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32811, "ALIGNMENT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32812, "STYLE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32813, "BORDER", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32814, "CELL.PROTECTION", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32815, "COLUMN.WIDTH", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32816, "UNDO", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32817, "CUT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32818, "COPY", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32819, "PASTE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32820, "CLEAR", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32821, "PASTE.SPECIAL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32822, "EDIT.DELETE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32823, "INSERT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32824, "FILL.RIGHT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32825, "FILL.DOWN", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    new ChildObject(32829, "DEFINE.NAME", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32830, "CREATE.NAMES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32831, "FORMULA.GOTO", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32832, "FORMULA.FIND", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32833, "SELECT.LAST.CELL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32834, "SHOW.ACTIVE.CELL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32835, "GALLERY.AREA", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32836, "GALLERY.BAR", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32837, "GALLERY.COLUMN", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32838, "GALLERY.LINE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32839, "GALLERY.PIE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32840, "GALLERY.SCATTER", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32841, "COMBINATION", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32842, "PREFERRED", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32843, "ADD.OVERLAY", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32844, "GRIDLINES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32845, "SET.PREFERRED", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32846, "AXES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32847, "LEGEND", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32848, "ATTACH.TEXT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32849, "ADD.ARROW", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32850, "SELECT.CHART", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32851, "SELECT.PLOT.AREA", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32852, "PATTERNS", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32853, "MAIN.CHART", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32854, "OVERLAY", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32855, "SCALE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32856, "FORMAT.LEGEND", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32857, "FORMAT.TEXT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32858, "EDIT.REPEAT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32859, "PARSE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32860, "JUSTIFY", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32861, "HIDE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32862, "UNHIDE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32863, "WORKSPACE ", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32864, "FORMULA", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32865, "FORMULA.FILL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32866, "FORMULA.ARRAY", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32867, "DATA.FIND.NEXT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32868, "DATA.FIND.PREV", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32869, "FORMULA.FIND.NEXT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32870, "FORMULA.FIND.PREV", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32871, "ACTIVATE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32872, "ACTIVATE.NEXT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32873, "ACTIVATE.PREV", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32874, "UNLOCKED.NEXT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32875, "UNLOCKED.PREV", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32876, "COPY.PICTURE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32877, "SELECT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32878, "DELETE.NAME", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32879, "DELETE.FORMAT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32880, "VLINE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32881, "HLINE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32882, "VPAGE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32883, "HPAGE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32884, "VSCROLL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32885, "HSCROLL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32886, "ALERT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32887, "NEW", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32888, "CANCEL.COPY", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32889, "SHOW.CLIPBOARD", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32890, "MESSAGE", 0, 255, true, TFmReturnType.Value, "V"), 
    null, 
    new ChildObject(32892, "PASTE.LINK", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32893, "APP.ACTIVATE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32894, "DELETE.ARROW ", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32895, "ROW.HEIGHT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32896, "FORMAT.MOVE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32897, "FORMAT.SIZE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32898, "FORMULA.REPLACE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32899, "SEND.KEYS", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32900, "SELECT.SPECIAL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32901, "APPLY.NAMES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32902, "REPLACE.FONT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32903, "FREEZE.PANES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32904, "SHOW.INFO", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32905, "SPLIT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32906, "ON.WINDOW", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32907, "ON.DATA", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32908, "DISABLE.INPUT", 0, 255, true, TFmReturnType.Value, "V"), 
    null, 
    new ChildObject(32910, "OUTLINE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32911, "LIST.NAMES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32912, "FILE.CLOSE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32913, "SAVE.WORKBOOK", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32914, "DATA.FORM", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32915, "COPY.CHART", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32916, "ON.TIME", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32917, "WAIT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32918, "FORMAT.FONT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32919, "FILL.UP", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32920, "FILL.LEFT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32921, "DELETE.OVERLAY", 0, 255, true, TFmReturnType.Value, "V"), 
    null, 
    new ChildObject(32923, "SHORT.MENUS", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    new ChildObject(32927, "SET.UPDATE.STATUS", 0, 255, true, TFmReturnType.Value, "V"), 
    null, 
    new ChildObject(32929, "COLOR.PALETTE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32930, "DELETE.STYLE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32931, "WINDOW.RESTORE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32932, "WINDOW.MAXIMIZE", 0, 255, true, TFmReturnType.Value, "V"), 
    null, 
    new ChildObject(32934, "CHANGE.LINK", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32935, "CALCULATE.DOCUMENT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32936, "ON.KEY", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32937, "APP.RESTORE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32938, "APP.MOVE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32939, "APP.SIZE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32940, "APP.MINIMIZE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32941, "APP.MAXIMIZE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32942, "BRING.TO.FRONT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32943, "SEND.TO.BACK", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    new ChildObject(32953, "MAIN.CHART.TYPE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32954, "OVERLAY.CHART.TYPE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32955, "SELECT.END", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32956, "OPEN.MAIL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32957, "SEND.MAIL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32958, "STANDARD.FONT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32959, "CONSOLIDATE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32960, "SORT.SPECIAL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32961, "GALLERY.3D.AREA", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32962, "GALLERY.3D.COLUMN", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32963, "GALLERY.3D.LINE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32964, "GALLERY.3D.PIE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32965, "VIEW.3D", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32966, "GOAL.SEEK", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32967, "WORKGROUP", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32968, "FILL.GROUP", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32969, "UPDATE.LINK", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32970, "PROMOTE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32971, "DEMOTE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32972, "SHOW.DETAIL", 0, 255, true, TFmReturnType.Value, "V"), 
    null, 
    new ChildObject(32974, "UNGROUP", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32975, "OBJECT.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32976, "SAVE.NEW.OBJECT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32977, "SHARE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32978, "SHARE.NAME", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32979, "DUPLICATE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32980, "APPLY.STYLE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32981, "ASSIGN.TO.OBJECT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32982, "OBJECT.PROTECTION", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32983, "HIDE.OBJECT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32984, "SET.EXTRACT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32985, "CREATE.PUBLISHER", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32986, "SUBSCRIBE.TO", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32987, "ATTRIBUTES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32988, "SHOW.TOOLBAR", 0, 255, true, TFmReturnType.Value, "V"), 
    null, 
    new ChildObject(32990, "PRINT.PREVIEW", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32991, "EDIT.COLOR", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32992, "SHOW.LEVELS", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32993, "FORMAT.MAIN", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32994, "FORMAT.OVERLAY", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32995, "ON.RECALC", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32996, "EDIT.SERIES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(32997, "DEFINE.STYLE", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    new ChildObject(33008, "LINE.PRINT", 0, 255, true, TFmReturnType.Value, "V"), 
    null, 
    null, 
    new ChildObject(33011, "ENTER.DATA", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    null,
    new ChildObject(33017, "GALLERY.RADAR", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33018, "MERGE.STYLES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33019, "EDITION.OPTIONS", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33020, "PASTE.PICTURE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33021, "PASTE.PICTURE.LINK", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33022, "SPELLING", 0, 255, true, TFmReturnType.Value, "V"), 
    null, 
    new ChildObject(33024, "ZOOM", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    new ChildObject(33027, "INSERT.OBJECT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33028, "WINDOW.MINIMIZE", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    new ChildObject(33033, "SOUND.NOTE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33034, "SOUND.PLAY", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33035, "FORMAT.SHAPE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33036, "EXTEND.POLYGON", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33037, "FORMAT.AUTO", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    new ChildObject(33040, "GALLERY.3D.BAR", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33041, "GALLERY.3D.SURFACE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33042, "FILL.AUTO", 0, 255, true, TFmReturnType.Value, "V"), 
    null, 
    new ChildObject(33044, "CUSTOMIZE.TOOLBAR", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33045, "ADD.TOOL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33046, "EDIT.OBJECT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33047, "ON.DOUBLECLICK", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33048, "ON.ENTRY", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33049, "WORKBOOK.ADD", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33050, "WORKBOOK.MOVE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33051, "WORKBOOK.COPY", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33052, "WORKBOOK.OPTIONS", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33053, "SAVE.WORKSPACE", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    new ChildObject(33056, "CHART.WIZARD", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33057, "DELETE.TOOL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33058, "MOVE.TOOL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33059, "WORKBOOK.SELECT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33060, "WORKBOOK.ACTIVATE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33061, "ASSIGN.TO.TOOL", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    new ChildObject(33063, "COPY.TOOL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33064, "RESET.TOOL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33065, "CONSTRAIN.NUMERIC", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33066, "PASTE.TOOL", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    new ChildObject(33070, "WORKBOOK.NEW", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    new ChildObject(33073, "SCENARIO.CELLS", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33074, "SCENARIO.DELETE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33075, "SCENARIO.ADD", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33076, "SCENARIO.EDIT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33077, "SCENARIO.SHOW", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33078, "SCENARIO.SHOW.NEXT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33079, "SCENARIO.SUMMARY", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33080, "PIVOT.TABLE.WIZARD", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33081, "PIVOT.FIELD.PROPERTIES ", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33082, "PIVOT.FIELD", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33083, "PIVOT.ITEM", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33084, "PIVOT.ADD.FIELDS", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    new ChildObject(33086, "OPTIONS.CALCULATION", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33087, "OPTIONS.EDIT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33088, "OPTIONS.VIEW", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33089, "ADDIN.MANAGER", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33090, "MENU.EDITOR", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33091, "ATTACH.TOOLBARS", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33092, "VBAActivate", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33093, "OPTIONS.CHART", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    new ChildObject(33096, "VBA.INSERT.FILE", 0, 255, true, TFmReturnType.Value, "V"), 
    null, 
    new ChildObject(33098, "VBA.PROCEDURE.DEFINITION", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    null,
    new ChildObject(33104, "ROUTING.SLIP", 0, 255, true, TFmReturnType.Value, "V"), 
    null, 
    new ChildObject(33106, "ROUTE.DOCUMENT ", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33107, "MAIL.LOGON", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    new ChildObject(33110, "INSERT.PICTURE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33111, "EDIT.TOOL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33112, "GALLERY.DOUGHNUT", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    null,
    new ChildObject(33118, "CHART.TREND", 0, 255, true, TFmReturnType.Value, "V"), 
    null, 
    new ChildObject(33120, "PIVOT.ITEM.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"), 
    null, 
    new ChildObject(33122, "WORKBOOK.INSERT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33123, "OPTIONS.TRANSITION", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33124, "OPTIONS.GENERAL", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    new ChildObject(33138, "FILTER.ADVANCED", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    new ChildObject(33141, "MAIL.ADD.MAILER", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33142, "MAIL.DELETE.MAILER", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33143, "MAIL.REPLY", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33144, "MAIL.REPLY.ALL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33145, "MAIL.FORWARD", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33146, "MAIL.NEXT.LETTER", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33147, "DATA.LABEL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33148, "INSERT.TITLE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33149, "FONT.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33150, "MACRO.OPTIONS", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33151, "WORKBOOK.HIDE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33152, "WORKBOOK.UNHIDE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33153, "WORKBOOK.DELETE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33154, "WORKBOOK.NAME", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    new ChildObject(33156, "GALLERY.CUSTOM", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    new ChildObject(33158, "ADD.CHART.AUTOFORMAT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33159, "DELETE.CHART.AUTOFORMAT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33160, "CHART.ADD.DATA", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33161, "AUTO.OUTLINE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33162, "TAB.ORDER ", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33163, "SHOW.DIALOG", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33164, "SELECT.ALL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33165, "UNGROUP.SHEETS", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33166, "SUBTOTAL.CREATE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33167, "SUBTOTAL.REMOVE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33168, "RENAME.OBJECT", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    new ChildObject(33180, "WORKBOOK.SCROLL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33181, "WORKBOOK.NEXT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33182, "WORKBOOK.PREV", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33183, "WORKBOOK.TAB.SPLIT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33184, "FULL.SCREEN", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33185, "WORKBOOK.PROTECT", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    new ChildObject(33188, "SCROLLBAR.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33189, "PIVOT.SHOW.PAGES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33190, "TEXT.TO.COLUMNS", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33191, "FORMAT.CHARTTYPE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33192, "LINK.FORMAT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33193, "TRACER.DISPLAY", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    new ChildObject(33198, "TRACER.NAVIGATE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33199, "TRACER.CLEAR", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33200, "TRACER.ERROR", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33201, "PIVOT.FIELD.GROUP", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33202, "PIVOT.FIELD.UNGROUP", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33203, "CHECKBOX.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33204, "LABEL.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33205, "LISTBOX.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33206, "EDITBOX.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33207, "PIVOT.REFRESH", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33208, "LINK.COMBO", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33209, "OPEN.TEXT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33210, "HIDE.DIALOG", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33211, "SET.DIALOG.FOCUS", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33212, "ENABLE.OBJECT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33213, "PUSHBUTTON.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33214, "SET.DIALOG.DEFAULT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33215, "FILTER", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33216, "FILTER.SHOW.ALL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33217, "CLEAR.OUTLINE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33218, "FUNCTION.WIZARD", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33219, "ADD.LIST.ITEM", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33220, "SET.LIST.ITEM", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33221, "REMOVE.LIST.ITEM", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33222, "SELECT.LIST.ITEM", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33223, "SET.CONTROL.VALUE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33224, "SAVE.COPY.AS", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    new ChildObject(33226, "OPTIONS.LISTS.ADD", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33227, "OPTIONS.LISTS.DELETE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33228, "SERIES.AXES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33229, "SERIES.X", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33230, "SERIES.Y", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33231, "ERRORBAR.X", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33232, "ERRORBAR.Y", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33233, "FORMAT.CHART", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33234, "SERIES.ORDER", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33235, "MAIL.LOGOFF", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33236, "CLEAR.ROUTING.SLIP", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33237, "APP.ACTIVATE.MICROSOFT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33238, "MAIL.EDIT.MAILER", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33239, "ON.SHEET", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33240, "STANDARD.WIDTH", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33241, "SCENARIO.MERGE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33242, "SUMMARY.INFO", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33243, "FIND.FILE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33244, "ACTIVE.CELL.FONT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33245, "ENABLE.TIPWIZARD", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33246, "VBA.MAKE.ADDIN", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    new ChildObject(33248, "INSERTDATATABLE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33249, "WORKGROUP.OPTIONS", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33250, "MAIL.SEND.MAILER", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    new ChildObject(33253, "AUTOCORRECT", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    new ChildObject(33257, "POST.DOCUMENT", 0, 255, true, TFmReturnType.Value, "V"), 
    null, 
    new ChildObject(33259, "PICKLIST", 0, 255, true, TFmReturnType.Value, "V"), 
    null, 
    new ChildObject(33261, "VIEW.SHOW", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33262, "VIEW.DEFINE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33263, "VIEW.DELETE ", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    new ChildObject(33277, "SHEET.BACKGROUND", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33278, "INSERT.MAP.OBJECT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33279, "OPTIONS.MENONO", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    null,
    new ChildObject(33285, "MSOCHECKS", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33286, "NORMAL", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33287, "LAYOUT", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33288, "RM.PRINT.AREA", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33289, "CLEAR.PRINT.AREA", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33290, "ADD.PRINT.AREA", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33291, "MOVE.BRK", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    new ChildObject(33313, "HIDECURR.NOTE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33314, "HIDEALL.NOTES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33315, "DELETE.NOTE", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33316, "TRAVERSE.NOTES", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33317, "ACTIVATE.NOTES", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    new ChildObject(33388, "PROTECT.REVISIONS", 0, 255, true, TFmReturnType.Value, "V"), 
    new ChildObject(33389, "UNPROTECT.REVISIONS", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    new ChildObject(33415, "OPTIONS.ME", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    null,
    new ChildObject(33421, "WEB.PUBLISH", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    new ChildObject(33435, "NEWWEBQUERY", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    null,
    new ChildObject(33441, "PIVOT.TABLE.CHART", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    new ChildObject(33521, "OPTIONS.SAVE", 0, 255, true, TFmReturnType.Value, "V"), 
    null, 
    new ChildObject(33523, "OPTIONS.SPELL", 0, 255, true, TFmReturnType.Value, "V"), 
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    null,
    new ChildObject(33576, "HIDEALL.INKANNOTS", 0, 255, true, TFmReturnType.Value, "V")
};
        }

        #endregion

    }
}
