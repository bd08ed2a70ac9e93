using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Registry of built-in worksheet and macro functions. It is looked up by name through
    /// FunctionsByName and by numeric id through FunctionsById and MacroFunctions. Ids it does not
    /// know get a placeholder from GetUnknown.
    /// </summary>
    internal static class BuiltInFunctionTable
    {
        /// <summary>
        /// Exclusive upper bound for worksheet function ids and the length of FunctionsById. The
        /// highest id registered in CreateFunctionsByName is 643, so every entry fits. An entry
        /// with an id of 768 or more would make CreateFunctionsById throw IndexOutOfRangeException
        /// during static initialization. The error range in GetById repeats this value as 768
        /// - 1, so the two must be changed together.
        /// </summary>
        internal const int IdCount = 768;
        #region Public Members
        /// <summary>
        /// Returns a placeholder for an id that has no registered entry. The placeholder accepts 0
        /// to 255 arguments and returns a value. Placeholders are cached per id, so repeated calls
        /// with the same number return the same instance. Each distinct id adds one entry that
        /// stays in UnknownFunctions for the life of the process.
        /// </summary>
        public static TBuiltInFunctionDef GetUnknown(int fnumber)
        {
            // The dictionary is shared across threads. The lookup and the insert must stay under
            // one lock, or two callers could both miss and both call Add, and the second Add would
            // throw for the duplicate key.
            lock (UnknownFunctionsLock)
            {
                TBuiltInFunctionDef f;
                if (UnknownFunctions.TryGetValue(fnumber, out f)) return f;
                // The name is built from the number, so id 999 gets the name "Unknown999". The
                // name is not localized and is not added to FunctionsByName, so a name lookup
                // never finds a placeholder.
                f = new TBuiltInFunctionDef(fnumber, "Unknown" + fnumber.ToString(), 0, 255, true, TFmReturnType.Value, "V");
                UnknownFunctions.Add(fnumber, f);
                return f;
            }
        }
        
        #endregion
                
        #region Initialize
        /// <summary>
        /// Builds the name-keyed table that every other table depends on. It runs once, from the
        /// FunctionsByName static initializer. The ResourceManager is created here and not kept,
        /// because this method is not called again.
        /// </summary>
        private static GetDelegate CreateFunctionsByName()
        {
            // Display names come from the FunctionNames resources of the library assembly. They
            // are the same in every culture, and the numeric ids stay fixed.
            System.Resources.ResourceManager rm = new FunctionNamesResourceManager();

                        // Entries are not added in id order. For example, 606 and 607 come before
                        // 512, and 255 comes last. Order does not matter, because id lookup goes
                        // through LastTag in CreateFunctionsById and not through insertion order.
                        GetDelegate result = new GetDelegate();
            // Every name in this method comes from rm.GetString with the key shown. If a key were
            // absent from the resources, GetString would return null and the entry would be built
            // with a null name. Keys use underscores, as in SET_NAME and CEILING_PRECISE, while
            // the macro table further down spells its fixed names with dots.
            AddFunction(result, new TBuiltInFunctionDef(0, rm.GetString("COUNT"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            // IF is one of the entries that return TFmReturnType.Ref instead of Value. Others are
            // INDEX, OFFSET, ABSREF, RELREF, ARGUMENT, CHOOSE, INDIRECT, XLOOKUP and SINGLE.
            AddFunction(result, new TBuiltInFunctionDef(1, rm.GetString("IF"), 2, 3, true, TFmReturnType.Ref, "VRR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(2, rm.GetString("ISNA"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(3, rm.GetString("ISERROR"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(4, rm.GetString("SUM"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(5, rm.GetString("AVERAGE"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(6, rm.GetString("MIN"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(7, rm.GetString("MAX"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(8, rm.GetString("ROW"), 0, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(9, rm.GetString("COLUMN"), 0, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            // Most zero-argument entries use "-" as their type string: NA, PI, TRUE, FALSE, RAND,
            // NOW, TODAY and ELSE. STEP, CALLER, ACTIVE_CELL, SELECTION, BREAK, NEXT, END_IF,
            // LAST_ERROR and GROUP use "V" instead. When adding a zero-argument function, copy the
            // string of an entry of the same kind.
            AddFunction(result, new TBuiltInFunctionDef(10, rm.GetString("NA"), 0, 0, true, TFmReturnType.Value, "-"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(11, rm.GetString("NPV"), 2, 255, true, TFmReturnType.Value, "VR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(12, rm.GetString("STDEV"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(13, rm.GetString("DOLLAR"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(14, rm.GetString("FIXED"), 1, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(15, rm.GetString("SIN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(16, rm.GetString("COS"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(17, rm.GetString("TAN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(18, rm.GetString("ATAN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(19, rm.GetString("PI"), 0, 0, true, TFmReturnType.Value, "-"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(20, rm.GetString("SQRT"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(21, rm.GetString("EXP"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(22, rm.GetString("LN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(23, rm.GetString("LOG10"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(24, rm.GetString("ABS"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(25, rm.GetString("INT"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(26, rm.GetString("SIGN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(27, rm.GetString("ROUND"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(28, rm.GetString("LOOKUP"), 2, 3, true, TFmReturnType.Value, "VRR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(29, rm.GetString("INDEX"), 2, 4, true, TFmReturnType.Ref, "RVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(30, rm.GetString("REPT"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(31, rm.GetString("MID"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(32, rm.GetString("LEN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(33, rm.GetString("VALUE"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(34, rm.GetString("TRUE"), 0, 0, true, TFmReturnType.Value, "-"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(35, rm.GetString("FALSE"), 0, 0, true, TFmReturnType.Value, "-"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(36, rm.GetString("AND"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(37, rm.GetString("OR"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(38, rm.GetString("NOT"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(39, rm.GetString("MOD"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(40, rm.GetString("DCOUNT"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(41, rm.GetString("DSUM"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(42, rm.GetString("DAVERAGE"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(43, rm.GetString("DMIN"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(44, rm.GetString("DMAX"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(45, rm.GetString("DSTDEV"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(46, rm.GetString("VAR"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(47, rm.GetString("DVAR"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(48, rm.GetString("TEXT"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(49, rm.GetString("LINEST"), 1, 4, true, TFmReturnType.Array, "RRVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(50, rm.GetString("TREND"), 1, 4, true, TFmReturnType.Array, "RRRV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(51, rm.GetString("LOGEST"), 1, 4, true, TFmReturnType.Array, "RRVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(52, rm.GetString("GROWTH"), 1, 4, true, TFmReturnType.Array, "RRRV"));	//Do not localize
            // GOTO is the first entry that passes HotelType.FlushDelay after the type string. The
            // entries that do so are scattered between ids 53 and 357, plus _LONGTEXT and
            // USER_DEFINED, so check the neighbouring entries of the same kind before leaving it
            // out.
            AddFunction(result, new TBuiltInFunctionDef(53, rm.GetString("GOTO"), 1, 1, true, TFmReturnType.Value, "R", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(54, rm.GetString("HALT"), 0, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(55, rm.GetString("RETURN"), 0, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(56, rm.GetString("PV"), 3, 5, true, TFmReturnType.Value, "VVVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(57, rm.GetString("FV"), 3, 5, true, TFmReturnType.Value, "VVVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(58, rm.GetString("NPER"), 3, 5, true, TFmReturnType.Value, "VVVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(59, rm.GetString("PMT"), 3, 5, true, TFmReturnType.Value, "VVVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(60, rm.GetString("RATE"), 3, 6, true, TFmReturnType.Value, "VVVVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(61, rm.GetString("MIRR"), 3, 3, true, TFmReturnType.Value, "RVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(62, rm.GetString("IRR"), 1, 2, true, TFmReturnType.Value, "RV"));	//Do not localize
            // RAND passes false as the fifth argument. The others that do so are NOW, OFFSET,
            // CELL, INDIRECT, the run 170 to 182, 185 to 188, TODAY, ELSE to FOR_CELL (223 to 226)
            // and RANDARRAY. A new entry that behaves like one of these should copy its value.
            AddFunction(result, new TBuiltInFunctionDef(63, rm.GetString("RAND"), 0, 0, false, TFmReturnType.Value, "-"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(64, rm.GetString("MATCH"), 2, 3, true, TFmReturnType.Value, "VRR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(65, rm.GetString("DATE"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(66, rm.GetString("TIME"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(67, rm.GetString("DAY"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(68, rm.GetString("MONTH"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(69, rm.GetString("YEAR"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(70, rm.GetString("WEEKDAY"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(71, rm.GetString("HOUR"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(72, rm.GetString("MINUTE"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(73, rm.GetString("SECOND"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(74, rm.GetString("NOW"), 0, 0, false, TFmReturnType.Value, "-"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(75, rm.GetString("AREAS"), 1, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(76, rm.GetString("ROWS"), 1, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(77, rm.GetString("COLUMNS"), 1, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(78, rm.GetString("OFFSET"), 3, 5, false, TFmReturnType.Ref, "RVVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(79, rm.GetString("ABSREF"), 2, 2, true, TFmReturnType.Ref, "RVV", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(80, rm.GetString("RELREF"), 2, 2, true, TFmReturnType.Ref, "RVV", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(81, rm.GetString("ARGUMENT"), 1, 3, true, TFmReturnType.Ref, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(82, rm.GetString("SEARCH"), 2, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(83, rm.GetString("TRANSPOSE"), 1, 1, true, TFmReturnType.Array, "A"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(84, rm.GetString("ERROR"), 0, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(85, rm.GetString("STEP"), 0, 0, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            // TYPE is the only entry before IFERROR that passes a lone boolean after the type
            // string with no HotelType. ECHO to RESULT (87 to 96) pass the same true followed by
            // HotelType.FlushDelay.
            AddFunction(result, new TBuiltInFunctionDef(86, rm.GetString("TYPE"), 1, 1, true, TFmReturnType.Value, "V", true));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(87, rm.GetString("ECHO"), 0, 1, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(88, rm.GetString("SET_NAME"), 1, 2, true, TFmReturnType.Value, "VR", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(89, rm.GetString("CALLER"), 0, 0, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(90, rm.GetString("DEREF"), 1, 1, true, TFmReturnType.Value, "R", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(91, rm.GetString("WINDOWS"), 0, 2, true, TFmReturnType.Value, "VV", true, HotelType.FlushDelay));	//Do not localize
            // SERIES accepts 4 or 5 arguments but has a one-letter type string, and COUNT takes up
            // to 255 with just "R". The length of the type string is not tied to the argument
            // count.
            AddFunction(result, new TBuiltInFunctionDef(92, rm.GetString("SERIES"), 4, 5, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(93, rm.GetString("DOCUMENTS"), 0, 2, true, TFmReturnType.Value, "VV", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(94, rm.GetString("ACTIVE_CELL"), 0, 0, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(95, rm.GetString("SELECTION"), 0, 0, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(96, rm.GetString("RESULT"), 0, 1, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(97, rm.GetString("ATAN2"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(98, rm.GetString("ASIN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(99, rm.GetString("ACOS"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(100, rm.GetString("CHOOSE"), 2, 255, true, TFmReturnType.Ref, "VR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(101, rm.GetString("HLOOKUP"), 3, 4, true, TFmReturnType.Value, "VRRV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(102, rm.GetString("VLOOKUP"), 3, 4, true, TFmReturnType.Value, "VRRV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(105, rm.GetString("ISREF"), 1, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(106, rm.GetString("GET_FORMULA"), 1, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(107, rm.GetString("GET_NAME"), 1, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(108, rm.GetString("SET_VALUE"), 2, 2, true, TFmReturnType.Value, "RV", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(109, rm.GetString("LOG"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(111, rm.GetString("CHAR"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(112, rm.GetString("LOWER"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(113, rm.GetString("UPPER"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(114, rm.GetString("PROPER"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(115, rm.GetString("LEFT"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(116, rm.GetString("RIGHT"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(117, rm.GetString("EXACT"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(118, rm.GetString("TRIM"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(119, rm.GetString("REPLACE"), 4, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(120, rm.GetString("SUBSTITUTE"), 3, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(121, rm.GetString("CODE"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            // FIND is 124, so ids 122 and 123 have no entry and TryGetById reports them as not
            // found.
            AddFunction(result, new TBuiltInFunctionDef(124, rm.GetString("FIND"), 2, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(125, rm.GetString("CELL"), 1, 2, false, TFmReturnType.Value, "VR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(126, rm.GetString("ISERR"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(127, rm.GetString("ISTEXT"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(128, rm.GetString("ISNUMBER"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(129, rm.GetString("ISBLANK"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(130, rm.GetString("T"), 1, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(131, rm.GetString("N"), 1, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            // DATEVALUE is 140; ids 132 to 139 are unregistered.
            AddFunction(result, new TBuiltInFunctionDef(140, rm.GetString("DATEVALUE"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(141, rm.GetString("TIMEVALUE"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(142, rm.GetString("SLN"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(143, rm.GetString("SYD"), 4, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(144, rm.GetString("DDB"), 4, 5, true, TFmReturnType.Value, "VVVVV"));	//Do not localize
            // INDIRECT is 148; ids 145 to 147 are unregistered.
            AddFunction(result, new TBuiltInFunctionDef(148, rm.GetString("INDIRECT"), 1, 2, false, TFmReturnType.Ref, "VV"));	//Do not localize
            // REGISTER and CALL are capped at 32 arguments, unlike the 255 used by most open-ended
            // entries.
            AddFunction(result, new TBuiltInFunctionDef(149, rm.GetString("REGISTER"), 1, 32, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(150, rm.GetString("CALL"), 1, 32, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(151, rm.GetString("ADD_BAR"), 0, 1, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(152, rm.GetString("ADD_MENU"), 2, 4, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(153, rm.GetString("ADD_COMMAND"), 3, 5, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(154, rm.GetString("ENABLE_COMMAND"), 4, 5, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(155, rm.GetString("CHECK_COMMAND"), 4, 5, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(156, rm.GetString("RENAME_COMMAND"), 4, 5, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(157, rm.GetString("SHOW_BAR"), 0, 1, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(158, rm.GetString("DELETE_MENU"), 2, 3, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(159, rm.GetString("DELETE_COMMAND"), 3, 4, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(160, rm.GetString("GET_CHART_ITEM"), 1, 3, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(161, rm.GetString("DIALOG_BOX"), 1, 1, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(162, rm.GetString("CLEAN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            // MDETERM takes an "A" argument and returns Value, while MINVERSE and MMULT next to it
            // return Array. The return type is set per entry and does not follow from the argument
            // letters.
            AddFunction(result, new TBuiltInFunctionDef(163, rm.GetString("MDETERM"), 1, 1, true, TFmReturnType.Value, "A"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(164, rm.GetString("MINVERSE"), 1, 1, true, TFmReturnType.Array, "A"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(165, rm.GetString("MMULT"), 2, 2, true, TFmReturnType.Array, "AA"));	//Do not localize
            // IPMT is 167; id 166 is unregistered.
            AddFunction(result, new TBuiltInFunctionDef(167, rm.GetString("IPMT"), 4, 6, true, TFmReturnType.Value, "VVVVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(168, rm.GetString("PPMT"), 4, 6, true, TFmReturnType.Value, "VVVVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(169, rm.GetString("COUNTA"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(170, rm.GetString("CANCEL_KEY"), 1, 2, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(171, rm.GetString("FOR"), 3, 4, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(172, rm.GetString("WHILE"), 1, 1, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(173, rm.GetString("BREAK"), 0, 0, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(174, rm.GetString("NEXT"), 0, 0, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(175, rm.GetString("INITIATE"), 2, 2, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(176, rm.GetString("REQUEST"), 2, 2, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(177, rm.GetString("POKE"), 3, 3, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(178, rm.GetString("EXECUTE"), 2, 2, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(179, rm.GetString("TERMINATE"), 1, 1, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(180, rm.GetString("RESTART"), 0, 1, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(181, rm.GetString("HELP"), 0, 1, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(182, rm.GetString("GET_BAR"), 0, 4, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(183, rm.GetString("PRODUCT"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(184, rm.GetString("FACT"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(185, rm.GetString("GET_CELL"), 1, 2, false, TFmReturnType.Value, "VR", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(186, rm.GetString("GET_WORKSPACE"), 1, 1, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(187, rm.GetString("GET_WINDOW"), 1, 2, false, TFmReturnType.Value, "VV", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(188, rm.GetString("GET_DOCUMENT"), 1, 2, false, TFmReturnType.Value, "VV", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(189, rm.GetString("DPRODUCT"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(190, rm.GetString("ISNONTEXT"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(191, rm.GetString("GET_NOTE"), 0, 3, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(192, rm.GetString("NOTE"), 0, 4, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(193, rm.GetString("STDEVP"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(194, rm.GetString("VARP"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(195, rm.GetString("DSTDEVP"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(196, rm.GetString("DVARP"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(197, rm.GetString("TRUNC"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(198, rm.GetString("ISLOGICAL"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(199, rm.GetString("DCOUNTA"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(200, rm.GetString("DELETE_BAR"), 1, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(201, rm.GetString("UNREGISTER"), 1, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            // USDOLLAR is 204; ids 202 and 203 are unregistered.
            AddFunction(result, new TBuiltInFunctionDef(204, rm.GetString("USDOLLAR"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(205, rm.GetString("FINDB"), 2, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(206, rm.GetString("SEARCHB"), 2, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(207, rm.GetString("REPLACEB"), 4, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(208, rm.GetString("LEFTB"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(209, rm.GetString("RIGHTB"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(210, rm.GetString("MIDB"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(211, rm.GetString("LENB"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(212, rm.GetString("ROUNDUP"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(213, rm.GetString("ROUNDDOWN"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(214, rm.GetString("ASC"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(215, rm.GetString("DBSC"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(216, rm.GetString("RANK"), 2, 3, true, TFmReturnType.Value, "VRV"));	//Do not localize
            // ADDRESS is 219; ids 217 and 218 are unregistered.
            AddFunction(result, new TBuiltInFunctionDef(219, rm.GetString("ADDRESS"), 2, 5, true, TFmReturnType.Value, "VVVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(220, rm.GetString("DAYS360"), 2, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(221, rm.GetString("TODAY"), 0, 0, false, TFmReturnType.Value, "-"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(222, rm.GetString("VDB"), 5, 7, true, TFmReturnType.Value, "VVVVVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(223, rm.GetString("ELSE"), 0, 0, false, TFmReturnType.Value, "-", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(224, rm.GetString("ELSE_IF"), 1, 1, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(225, rm.GetString("END_IF"), 0, 0, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(226, rm.GetString("FOR_CELL"), 1, 3, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(227, rm.GetString("MEDIAN"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(228, rm.GetString("SUMPRODUCT"), 1, 255, true, TFmReturnType.Value, "A"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(229, rm.GetString("SINH"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(230, rm.GetString("COSH"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(231, rm.GetString("TANH"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(232, rm.GetString("ASINH"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(233, rm.GetString("ACOSH"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(234, rm.GetString("ATANH"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(235, rm.GetString("DGET"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(236, rm.GetString("CREATE_OBJECT"), 2, 11, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(237, rm.GetString("VOLATILE"), 0, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(238, rm.GetString("LAST_ERROR"), 0, 0, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(239, rm.GetString("CUSTOM_UNDO"), 0, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(240, rm.GetString("CUSTOM_REPEAT"), 0, 3, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(241, rm.GetString("FORMULA_CONVERT"), 1, 5, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(242, rm.GetString("GET_LINK_INFO"), 2, 4, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(243, rm.GetString("TEXT_BOX"), 1, 4, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(244, rm.GetString("INFO"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(245, rm.GetString("GROUP"), 0, 0, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(246, rm.GetString("GET_OBJECT"), 1, 5, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(247, rm.GetString("DB"), 4, 5, true, TFmReturnType.Value, "VVVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(248, rm.GetString("PAUSE"), 0, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            // RESUME is 251; ids 249 and 250 are unregistered.
            AddFunction(result, new TBuiltInFunctionDef(251, rm.GetString("RESUME"), 0, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(252, rm.GetString("FREQUENCY"), 2, 2, true, TFmReturnType.Array, "RR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(253, rm.GetString("ADD_TOOLBAR"), 1, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(254, rm.GetString("DELETE_TOOLBAR"), 1, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            // RESET_TOOLBAR (256) follows DELETE_TOOLBAR (254) here because 255 is registered at
            // the very end of the method.
            AddFunction(result, new TBuiltInFunctionDef(256, rm.GetString("RESET_TOOLBAR"), 0, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(257, rm.GetString("EVALUATE"), 1, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(258, rm.GetString("GET_TOOLBAR"), 1, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(259, rm.GetString("GET_TOOL"), 3, 3, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(260, rm.GetString("SPELLING_CHECK"), 1, 3, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(261, rm.GetString("ERROR_TYPE"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(262, rm.GetString("APP_TITLE"), 0, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(263, rm.GetString("WINDOW_TITLE"), 0, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(264, rm.GetString("SAVE_TOOLBAR"), 0, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(265, rm.GetString("ENABLE_TOOL"), 2, 3, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(266, rm.GetString("PRESS_TOOL"), 2, 3, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(267, rm.GetString("REGISTER_ID"), 2, 3, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(268, rm.GetString("GET_WORKBOOK"), 1, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(269, rm.GetString("AVEDEV"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(270, rm.GetString("BETADIST"), 3, 5, true, TFmReturnType.Value, "VVVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(271, rm.GetString("GAMMALN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(272, rm.GetString("BETAINV"), 3, 5, true, TFmReturnType.Value, "VVVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(273, rm.GetString("BINOMDIST"), 4, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(274, rm.GetString("CHIDIST"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(275, rm.GetString("CHIINV"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(276, rm.GetString("COMBIN"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(277, rm.GetString("CONFIDENCE"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(278, rm.GetString("CRITBINOM"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(279, rm.GetString("EVEN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(280, rm.GetString("EXPONDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(281, rm.GetString("FDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(282, rm.GetString("FINV"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(283, rm.GetString("FISHER"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(284, rm.GetString("FISHERINV"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(285, rm.GetString("FLOOR"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(286, rm.GetString("GAMMADIST"), 4, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(287, rm.GetString("GAMMAINV"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(288, rm.GetString("CEILING"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(289, rm.GetString("HYPGEOMDIST"), 4, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(290, rm.GetString("LOGNORMDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(291, rm.GetString("LOGINV"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(292, rm.GetString("NEGBINOMDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(293, rm.GetString("NORMDIST"), 4, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(294, rm.GetString("NORMSDIST"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(295, rm.GetString("NORMINV"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(296, rm.GetString("NORMSINV"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(297, rm.GetString("STANDARDIZE"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(298, rm.GetString("ODD"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(299, rm.GetString("PERMUT"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(300, rm.GetString("POISSON"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(301, rm.GetString("TDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(302, rm.GetString("WEIBULL"), 4, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(303, rm.GetString("SUMXMY2"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(304, rm.GetString("SUMX2MY2"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(305, rm.GetString("SUMX2PY2"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(306, rm.GetString("CHITEST"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(307, rm.GetString("CORREL"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(308, rm.GetString("COVAR"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(309, rm.GetString("FORECAST"), 3, 3, true, TFmReturnType.Value, "VAA"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(310, rm.GetString("FTEST"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(311, rm.GetString("INTERCEPT"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(312, rm.GetString("PEARSON"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(313, rm.GetString("RSQ"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(314, rm.GetString("STEYX"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(315, rm.GetString("SLOPE"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(316, rm.GetString("TTEST"), 4, 4, true, TFmReturnType.Value, "AAVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(317, rm.GetString("PROB"), 3, 4, true, TFmReturnType.Value, "AAVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(318, rm.GetString("DEVSQ"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(319, rm.GetString("GEOMEAN"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(320, rm.GetString("HARMEAN"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(321, rm.GetString("SUMSQ"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(322, rm.GetString("KURT"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(323, rm.GetString("SKEW"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(324, rm.GetString("ZTEST"), 2, 3, true, TFmReturnType.Value, "RVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(325, rm.GetString("LARGE"), 2, 2, true, TFmReturnType.Value, "RV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(326, rm.GetString("SMALL"), 2, 2, true, TFmReturnType.Value, "RV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(327, rm.GetString("QUARTILE"), 2, 2, true, TFmReturnType.Value, "RV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(328, rm.GetString("PERCENTILE"), 2, 2, true, TFmReturnType.Value, "RV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(329, rm.GetString("PERCENTRANK"), 2, 3, true, TFmReturnType.Value, "RVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(330, rm.GetString("MODE"), 1, 255, true, TFmReturnType.Value, "A"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(331, rm.GetString("TRIMMEAN"), 2, 2, true, TFmReturnType.Value, "RV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(332, rm.GetString("TINV"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            // CONCATENATE is 336; ids 333 to 335 are unregistered.
            AddFunction(result, new TBuiltInFunctionDef(336, rm.GetString("CONCATENATE"), 1, 255, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(337, rm.GetString("POWER"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(338, rm.GetString("PIVOT_ADD_DATA"), 0, 9, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(339, rm.GetString("GET_PIVOT_TABLE"), 1, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(340, rm.GetString("GET_PIVOT_FIELD"), 0, 3, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(341, rm.GetString("GET_PIVOT_ITEM"), 1, 4, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(342, rm.GetString("RADIANS"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(343, rm.GetString("DEGREES"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(344, rm.GetString("SUBTOTAL"), 2, 255, true, TFmReturnType.Value, "VR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(345, rm.GetString("SUMIF"), 2, 3, true, TFmReturnType.Value, "RVR"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(346, rm.GetString("COUNTIF"), 2, 2, true, TFmReturnType.Value, "RV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(347, rm.GetString("COUNTBLANK"), 1, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(348, rm.GetString("SCENARIO_GET"), 1, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(349, rm.GetString("OPTIONS_LISTS_GET"), 1, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(350, rm.GetString("ISPMT"), 4, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(351, rm.GetString("DATEDIF"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(352, rm.GetString("DATESTRING"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(353, rm.GetString("NUMBERSTRING"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(354, rm.GetString("ROMAN"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(355, rm.GetString("OPEN_DIALOG"), 0, 4, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(356, rm.GetString("SAVE_DIALOG"), 0, 5, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(357, rm.GetString("VIEW_GET"), 1, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(358, rm.GetString("GETPIVOTDATA"), 2, 255, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(359, rm.GetString("HYPERLINK"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(360, rm.GetString("PHONETIC"), 1, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(361, rm.GetString("AVERAGEA"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(362, rm.GetString("MAXA"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(363, rm.GetString("MINA"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(364, rm.GetString("STDEVPA"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(365, rm.GetString("VARPA"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(366, rm.GetString("STDEVA"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(367, rm.GetString("VARA"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            // BAHTTEXT (368) is the last id before IFERROR (480), so the slots 369 to 479 in
            // FunctionsById stay null.
            AddFunction(result, new TBuiltInFunctionDef(368, rm.GetString("BAHTTEXT"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            // From here on the constructor takes extra boolean arguments; their meaning is defined
            // in TBuiltInFunctionDef. Keep the same flag pattern as nearby entries when adding a function of
            // the same kind.
            AddFunction(result, new TBuiltInFunctionDef(480, rm.GetString("IFERROR"), 2, 2, true, TFmReturnType.Value, "VV", true, false)); //Do not localize
            // Parenthesized groups appear only in the type strings of COUNTIFS, SUMIFS,
            // AVERAGEIFS, IFS, MINIFS, MAXIFS and SORTBY.
            AddFunction(result, new TBuiltInFunctionDef(481, rm.GetString("COUNTIFS"), 2, 255, true, TFmReturnType.Value, "(RV)", true, false)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(482, rm.GetString("SUMIFS"), 3, 255, true, TFmReturnType.Value, "RRV(RV)", true, false)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(483, rm.GetString("AVERAGEIF"), 2, 3, true, TFmReturnType.Value, "RVR", true, false)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(484, rm.GetString("AVERAGEIFS"), 3, 255, true, TFmReturnType.Value, "RRV(RV)", true, false)); //Do not localize
            // CUMIPMT and CUMPRINC (606 and 607) sit among the 48x ids and pass true, false, while
            // 604 and 605 further down pass true, true. The flag pair belongs to the entry, not to
            // an id range.
            AddFunction(result, new TBuiltInFunctionDef(606, rm.GetString("CUMIPMT"), 6, 6, true, TFmReturnType.Value, "V", true, false)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(607, rm.GetString("CUMPRINC"), 6, 6, true, TFmReturnType.Value, "V", true, false)); //Do not localize
            // CEILING_PRECISE (512) starts the entries that pass true, true. Ids 485 to 511 are
            // unregistered.
            AddFunction(result, new TBuiltInFunctionDef(512, rm.GetString("CEILING_PRECISE"), 1, 2, true, TFmReturnType.Value, "VV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(513, rm.GetString("FLOOR_PRECISE"), 1, 2, true, TFmReturnType.Value, "VV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(514, rm.GetString("ISO_CEILING"), 1, 2, true, TFmReturnType.Value, "VV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(515, rm.GetString("AGGREGATE"), 3, 255, true, TFmReturnType.Value, "VVR", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(516, rm.GetString("PERCENTILE_EXC"), 2, 2, true, TFmReturnType.Value, "RV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(517, rm.GetString("QUARTILE_EXC"), 2, 2, true, TFmReturnType.Value, "RV", true, true)); //Do not localize
            // RANK_AVG (547) appears before 518 to 546. Its position has no effect, because
            // FunctionsById is filled by LastTag.
            AddFunction(result, new TBuiltInFunctionDef(547, rm.GetString("RANK_AVG"), 2, 3, true, TFmReturnType.Value, "VRV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(518, rm.GetString("BETA_DIST"), 4, 6, true, TFmReturnType.Value, "VVVVVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(519, rm.GetString("BETA_INV"), 3, 5, true, TFmReturnType.Value, "VVVVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(520, rm.GetString("BINOM_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(521, rm.GetString("BINOM_INV"), 3, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(522, rm.GetString("CHISQ_DIST_RT"), 2, 2, true, TFmReturnType.Value, "VV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(523, rm.GetString("CHISQ_INV_RT"), 2, 2, true, TFmReturnType.Value, "VV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(524, rm.GetString("CHISQ_TEST"), 2, 2, true, TFmReturnType.Value, "AA", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(525, rm.GetString("CONFIDENCE_NORM"), 3, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(526, rm.GetString("COVARIANCE_P"), 2, 2, true, TFmReturnType.Value, "AA", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(527, rm.GetString("EXPON_DIST"), 3, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(528, rm.GetString("F_DIST_RT"), 3, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(529, rm.GetString("F_INV_RT"), 3, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(530, rm.GetString("F_TEST"), 2, 2, true, TFmReturnType.Value, "AA", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(531, rm.GetString("GAMMA_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(532, rm.GetString("GAMMA_INV"), 3, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(533, rm.GetString("HYPGEOM_DIST"), 5, 5, true, TFmReturnType.Value, "VVVVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(534, rm.GetString("LOGNORM_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(535, rm.GetString("LOGNORM_INV"), 3, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(536, rm.GetString("MODE_SNGL"), 1, 255, true, TFmReturnType.Value, "A", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(537, rm.GetString("NEGBINOM_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(538, rm.GetString("NORM_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(539, rm.GetString("NORM_INV"), 3, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(540, rm.GetString("NORM_S_DIST"), 2, 2, true, TFmReturnType.Value, "VV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(541, rm.GetString("NORM_S_INV"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(542, rm.GetString("PERCENTILE_INC"), 2, 2, true, TFmReturnType.Value, "RV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(543, rm.GetString("QUARTILE_INC"), 2, 2, true, TFmReturnType.Value, "RV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(544, rm.GetString("PERCENTRANK_INC"), 2, 3, true, TFmReturnType.Value, "RVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(545, rm.GetString("POISSON_DIST"), 3, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(546, rm.GetString("RANK_EQ"), 2, 3, true, TFmReturnType.Value, "VRV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(548, rm.GetString("STDEV_P"), 1, 255, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(549, rm.GetString("STDEV_S"), 1, 255, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(550, rm.GetString("T_DIST_2T"), 2, 2, true, TFmReturnType.Value, "VV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(551, rm.GetString("T_DIST_RT"), 2, 2, true, TFmReturnType.Value, "VV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(552, rm.GetString("T_INV_2T"), 2, 2, true, TFmReturnType.Value, "VV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(553, rm.GetString("T_TEST"), 4, 4, true, TFmReturnType.Value, "AAVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(554, rm.GetString("VAR_P"), 1, 255, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(555, rm.GetString("VAR_S"), 1, 255, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(556, rm.GetString("WEIBULL_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(557, rm.GetString("Z_TEST"), 2, 3, true, TFmReturnType.Value, "RVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(604, rm.GetString("CEILING_MATH"), 1, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(605, rm.GetString("FLOOR_MATH"), 1, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(558, rm.GetString("DAYS"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(559, rm.GetString("ISOWEEKNUM"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(560, rm.GetString("BITAND"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(561, rm.GetString("BITOR"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(562, rm.GetString("BITXOR"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(564, rm.GetString("BITLSHIFT"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            // BITLSHIFT (564) is listed before BITRSHIFT (563). When looking for a free id, search
            // by number, not by position in this list.
            AddFunction(result, new TBuiltInFunctionDef(563, rm.GetString("BITRSHIFT"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(565, rm.GetString("PDURATION"), 3, 3, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(566, rm.GetString("RRI"), 3, 3, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(567, rm.GetString("ISFORMULA"), 1, 1, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(568, rm.GetString("SHEET"), 0, 1, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(569, rm.GetString("SHEETS"), 0, 1, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(570, rm.GetString("IFNA"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(571, rm.GetString("XOR"), 1, 255, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(572, rm.GetString("FORMULATEXT"), 1, 1, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            // The ids from here to PERMUTATIONA are not in order. Ids 577, 584, 587 to 589, 591,
            // 592 and 596 are unregistered.
            AddFunction(result, new TBuiltInFunctionDef(579, rm.GetString("COT"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(573, rm.GetString("ACOT"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(580, rm.GetString("COTH"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(574, rm.GetString("ACOTH"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(581, rm.GetString("CSC"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(582, rm.GetString("CSCH"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(585, rm.GetString("SEC"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(586, rm.GetString("SECH"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(575, rm.GetString("ARABIC"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(576, rm.GetString("BASE"), 2, 3, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(583, rm.GetString("DECIMAL"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(578, rm.GetString("COMBINA"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(590, rm.GetString("PERMUTATIONA"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            // MUNIT returns Array from a single "V" argument.
            AddFunction(result, new TBuiltInFunctionDef(597, rm.GetString("MUNIT"), 1, 1, true, TFmReturnType.Array, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(593, rm.GetString("NUMBERVALUE"), 1, 3, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(594, rm.GetString("UNICHAR"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(595, rm.GetString("UNICODE"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(598, rm.GetString("TEXTJOIN"), 3, 255, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(599, rm.GetString("CONCAT"), 1, 255, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(600, rm.GetString("IFS"), 2, 255, true, TFmReturnType.Value, "VR(VR)", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(601, rm.GetString("SWITCH"), 3, 255, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(602, rm.GetString("MINIFS"), 3, 255, true, TFmReturnType.Value, "RRV(RV)", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(603, rm.GetString("MAXIFS"), 3, 255, true, TFmReturnType.Value, "RRV(RV)", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(608, rm.GetString("XLOOKUP"), 3, 6, true, TFmReturnType.Ref, "VAAVVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(609, rm.GetString("XMATCH"), 2, 4, true, TFmReturnType.Value, "VAVV", true, true)); //Do not localize
            // RANDARRAY is the only entry from IFERROR on that passes false as the fifth argument.
            AddFunction(result, new TBuiltInFunctionDef(610, rm.GetString("RANDARRAY"), 0, 5, false, TFmReturnType.Array, "VVVVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(611, rm.GetString("SEQUENCE"), 1, 4, true, TFmReturnType.Array, "VVVV", true, true)); //Do not localize
            // LAMBDA and LET are capped at 253 arguments, two fewer than the 255 used elsewhere.
            AddFunction(result, new TBuiltInFunctionDef(612, rm.GetString("LAMBDA"), 1, 253, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(613, rm.GetString("LET"), 3, 253, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            // SINGLE returns Ref from an "A" argument.
            AddFunction(result, new TBuiltInFunctionDef(614, rm.GetString("SINGLE"), 1, 1, true, TFmReturnType.Ref, "A", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(615, rm.GetString("VALUETOTEXT"), 1, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(616, rm.GetString("ARRAYTOTEXT"), 1, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(617, rm.GetString("ISOMITTED"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(618, rm.GetString("TEXTBEFORE"), 2, 6, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(619, rm.GetString("TEXTAFTER"), 2, 6, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(620, rm.GetString("TEXTSPLIT"), 2, 6, true, TFmReturnType.Array, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(621, rm.GetString("VSTACK"), 1, 255, true, TFmReturnType.Array, "A", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(622, rm.GetString("HSTACK"), 1, 255, true, TFmReturnType.Array, "A", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(623, rm.GetString("TOROW"), 1, 3, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(624, rm.GetString("TOCOL"), 1, 3, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(625, rm.GetString("WRAPROWS"), 2, 3, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(626, rm.GetString("WRAPCOLS"), 2, 3, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(627, rm.GetString("TAKE"), 2, 3, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(628, rm.GetString("DROP"), 2, 3, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            // CHOOSEROWS and CHOOSECOLS accept up to 255 arguments with the three-letter type
            // string "AVV".
            AddFunction(result, new TBuiltInFunctionDef(629, rm.GetString("CHOOSEROWS"), 2, 255, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(630, rm.GetString("CHOOSECOLS"), 2, 255, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(631, rm.GetString("EXPAND"), 2, 4, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(632, rm.GetString("MAKEARRAY"), 3, 3, true, TFmReturnType.Array, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(633, rm.GetString("BYROW"), 2, 2, true, TFmReturnType.Array, "AV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(634, rm.GetString("BYCOL"), 2, 2, true, TFmReturnType.Array, "AV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(635, rm.GetString("MAP"), 2, 255, true, TFmReturnType.Array, "V", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(636, rm.GetString("REDUCE"), 3, 3, true, TFmReturnType.Value, "VAV", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(637, rm.GetString("SCAN"), 3, 3, true, TFmReturnType.Array, "VAV", true, true)); //Do not localize
            // FILTER and SORT are the only entries that pass a third trailing boolean.
            AddFunction(result, new TBuiltInFunctionDef(638, rm.GetString("FILTER"), 2, 3, true, TFmReturnType.Array, "AVV", true, true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(639, rm.GetString("SORT"), 1, 4, true, TFmReturnType.Array, "AVV", true, true, true)); //Do not localize
            // SORTBY uses the type string "AA(AA)" and, unlike FILTER and SORT just above, passes
            // no third trailing boolean.
            AddFunction(result, new TBuiltInFunctionDef(640, rm.GetString("SORTBY"), 2, 255, true, TFmReturnType.Array, "AA(AA)", true, true)); //Do not localize
            AddFunction(result, new TBuiltInFunctionDef(641, rm.GetString("UNIQUE"), 1, 3, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            // This is the only entry that passes both the trailing boolean flags and a HotelType.
            AddFunction(result, new TBuiltInFunctionDef(642, rm.GetString("_LONGTEXT"), 1, 255, true, TFmReturnType.Value, "V", true, true, false, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new TBuiltInFunctionDef(643, rm.GetString("COPILOT"), 1, 255, true, TFmReturnType.Array, "V", true, true));//Do not localize
            // Id 255 is registered last and accepts 0 to 255 arguments. It fills the gap between
            // 254 and 256 in the id table.
            AddFunction(result, new TBuiltInFunctionDef(255, rm.GetString("USER_DEFINED"), 0, 255, true, TFmReturnType.Value, "R", HotelType.FlushDelay));	//Do not localize

			// Any exception in this method or in AddFunction fails the type initializer. After
			// that, every later use of BuiltInFunctionTable throws TypeInitializationException,
			// not just lookups of the faulty entry.
			return result;
        }
        
        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate key. Two entries that produce the
        /// same RegexType would therefore make the whole type fail to initialize, not just skip one
        /// entry.
        /// </summary>
        private static void AddFunction(GetDelegate functions, TBuiltInFunctionDef Func)
        {
	        functions.Add(Func.RegexType, Func);
        }


        /// <summary>
        /// Name lookup only. It returns null when the name is not registered and never creates a
        /// placeholder. Callers that need a non-null result for unknown functions must go through
        /// the id path and GetUnknown instead.
        /// </summary>
        internal static TBuiltInFunctionDef GetByName(string name)
        {
	        if(FunctionsByName.TryGetValue(name, out TBuiltInFunctionDef Func))
	        {
		        return Func;
	        }

	        return null;
        }


        /// <summary>
        /// This initializer must stay before FunctionsById in textual order. C# runs static field
        /// initializers top to bottom, and CreateFunctionsById reads this field. If the order were
        /// reversed, this field would still be null at that point and the type initializer would
        /// throw.
        /// </summary>
        private static readonly GetDelegate FunctionsByName = CreateFunctionsByName();

        #endregion
                
        #region By Id

        /// <summary>
        /// Spreads the name table into an array indexed directly by id. Ids that are never
        /// registered, such as 103, 104 and 110, stay null, and TryGetById reports them as not
        /// found.
        /// </summary>
        private static TBuiltInFunctionDef[] CreateFunctionsById()
        {
	        TBuiltInFunctionDef[] result = new TBuiltInFunctionDef[IdCount];

	        foreach(TBuiltInFunctionDef Func in FunctionsByName.Values)
	        {
		        // If two entries shared a LastTag, the one seen later would silently replace the
		        // earlier one. Dictionary enumeration order is not defined, so which entry wins
		        // would not be predictable.
		        result[Func.LastTag] = Func;
	        }

	        return result;
        }

        /// <summary>
        /// Resolves a numeric function id. Bit 15 (value 32768) selects the macro table, and the
        /// remaining bits are the index into it. For example, 32790 &amp; ~32768 = 22, which is
        /// MacroFunctions[22], SET.PRINT.AREA. Without the bit, the id must be in 0..767 and must
        /// have a registered entry. Every failure returns null with found set to false and never
        /// throws.
        /// </summary>
        internal static TBuiltInFunctionDef TryGetById(int id, out bool found)
        {
            // A negative id also has bit 15 set, so it takes this branch. Masking leaves it
            // negative, and the range check in GetMacroFunction rejects it.
            if ((id & 32768) != 0) return GetMacroFunction(id & (~32768), out found);
            // Ids from 768 to 32767 have no table. They are rejected here rather than indexing
            // past the end of FunctionsById.
            if (id < 0 || id >= IdCount)
            {
                found = false;
                return null;
            }
            // At this point id is in 0..767, so the index is always inside FunctionsById.
            TBuiltInFunctionDef idn = FunctionsById[id];
            if (idn == null)
            {
                found = false;
                return null;
            }

            found = true;
            return idn;
        }

        /// <summary>
        /// The index is the macro id minus 32768. It must be below MacroFunctions.Length, so the
        /// largest accepted macro id is 32768 + Length - 1. Null slots inside the range come back
        /// as null with found set to false.
        /// </summary>
        private static TBuiltInFunctionDef GetMacroFunction(int index, out bool found)
        {
            if (index < 0 || index >= MacroFunctions.Length)
            {
                found = false;
                return null;
            }

            found = MacroFunctions[index] != null;
            return MacroFunctions[index];
        }

        /// <summary>
        /// Strict form of TryGetById that throws FlxErr.ErrInvalidValue instead of returning
        /// found = false. The range in the message covers only worksheet ids, even though macro ids
        /// with bit 15 set are also accepted.
        /// </summary>
        internal static TBuiltInFunctionDef GetById(int id)
        {
            bool found;
            TBuiltInFunctionDef result = TryGetById(id, out found);
            if (!found) FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "Function id", id, 0, 768 - 1);
            return result;
        }

        /// <summary>
        /// Position in this array is the macro id minus 32768. The null entries hold the positions
        /// of unused ids, so the array stays aligned. Adding or removing one null shifts every
        /// later entry to the wrong id. Each non-null entry's own id must equal 32768 plus its
        /// position. Names here are fixed strings and are not read from resources. These entries
        /// are not in FunctionsByName, so GetByName cannot find them.
        /// </summary>
        private static TBuiltInFunctionDef[] CreateMacroFunctions()
        {
	        // If the alignment rule holds, the last entry, 33576, sits at position 33576 - 32768 =
	        // 808. The array then has 809 slots, and 33576 is the largest macro id TryGetById
	        // accepts. SORT (32807) and FILTER (33215) share names with worksheet entries 639 and
	        // 638. They do not collide, because this array never goes into FunctionsByName.
	        return new TBuiltInFunctionDef[]{
	        new TBuiltInFunctionDef(32768, "BEEP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32769, "OPEN", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32770, "OPEN.LINKS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32771, "CLOSE.ALL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32772, "SAVE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32773, "SAVE.AS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32774, "FILE.DELETE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32775, "PAGE.SETUP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32776, "PRINT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32777, "PRINTER.SETUP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32778, "QUIT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32779, "NEW.WINDOW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32780, "ARRANGE.ALL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32781, "WINDOW.SIZE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32782, "WINDOW.MOVE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32783, "FULL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32784, "CLOSE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32785, "RUN", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        new TBuiltInFunctionDef(32790, "SET.PRINT.AREA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32791, "SET.PRINT.TITLES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32792, "SET.PAGE.BREAK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32793, "REMOVE.PAGE.BREAK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32794, "FONT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32795, "DISPLAY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32796, "PROTECT.DOCUMENT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32797, "PRECISION", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32798, "A1.R1C1", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32799, "CALCULATE.NOW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32800, "CALCULATION", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(32802, "DATA.FIND", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32803, "EXTRACT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32804, "DATA.DELETE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32805, "SET.DATABASE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32806, "SET.CRITERIA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32807, "SORT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32808, "DATA.SERIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32809, "TABLE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32810, "FORMAT.NUMBER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32811, "ALIGNMENT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32812, "STYLE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32813, "BORDER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32814, "CELL.PROTECTION", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32815, "COLUMN.WIDTH", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32816, "UNDO", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32817, "CUT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32818, "COPY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32819, "PASTE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32820, "CLEAR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32821, "PASTE.SPECIAL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32822, "EDIT.DELETE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32823, "INSERT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32824, "FILL.RIGHT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32825, "FILL.DOWN", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        new TBuiltInFunctionDef(32829, "DEFINE.NAME", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32830, "CREATE.NAMES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32831, "FORMULA.GOTO", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32832, "FORMULA.FIND", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32833, "SELECT.LAST.CELL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32834, "SHOW.ACTIVE.CELL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32835, "GALLERY.AREA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32836, "GALLERY.BAR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32837, "GALLERY.COLUMN", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32838, "GALLERY.LINE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32839, "GALLERY.PIE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32840, "GALLERY.SCATTER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32841, "COMBINATION", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32842, "PREFERRED", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32843, "ADD.OVERLAY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32844, "GRIDLINES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32845, "SET.PREFERRED", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32846, "AXES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32847, "LEGEND", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32848, "ATTACH.TEXT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32849, "ADD.ARROW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32850, "SELECT.CHART", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32851, "SELECT.PLOT.AREA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32852, "PATTERNS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32853, "MAIN.CHART", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32854, "OVERLAY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32855, "SCALE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32856, "FORMAT.LEGEND", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32857, "FORMAT.TEXT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32858, "EDIT.REPEAT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32859, "PARSE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32860, "JUSTIFY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32861, "HIDE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32862, "UNHIDE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32863, "WORKSPACE ", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32864, "FORMULA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32865, "FORMULA.FILL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32866, "FORMULA.ARRAY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32867, "DATA.FIND.NEXT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32868, "DATA.FIND.PREV", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32869, "FORMULA.FIND.NEXT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32870, "FORMULA.FIND.PREV", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32871, "ACTIVATE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32872, "ACTIVATE.NEXT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32873, "ACTIVATE.PREV", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32874, "UNLOCKED.NEXT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32875, "UNLOCKED.PREV", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32876, "COPY.PICTURE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32877, "SELECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32878, "DELETE.NAME", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32879, "DELETE.FORMAT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32880, "VLINE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32881, "HLINE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32882, "VPAGE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32883, "HPAGE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32884, "VSCROLL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32885, "HSCROLL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32886, "ALERT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32887, "NEW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32888, "CANCEL.COPY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32889, "SHOW.CLIPBOARD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32890, "MESSAGE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(32892, "PASTE.LINK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32893, "APP.ACTIVATE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32894, "DELETE.ARROW ", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32895, "ROW.HEIGHT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32896, "FORMAT.MOVE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32897, "FORMAT.SIZE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32898, "FORMULA.REPLACE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32899, "SEND.KEYS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32900, "SELECT.SPECIAL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32901, "APPLY.NAMES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32902, "REPLACE.FONT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32903, "FREEZE.PANES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32904, "SHOW.INFO", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32905, "SPLIT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32906, "ON.WINDOW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32907, "ON.DATA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32908, "DISABLE.INPUT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(32910, "OUTLINE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32911, "LIST.NAMES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32912, "FILE.CLOSE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32913, "SAVE.WORKBOOK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32914, "DATA.FORM", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32915, "COPY.CHART", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32916, "ON.TIME", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32917, "WAIT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32918, "FORMAT.FONT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32919, "FILL.UP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32920, "FILL.LEFT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32921, "DELETE.OVERLAY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(32923, "SHORT.MENUS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        new TBuiltInFunctionDef(32927, "SET.UPDATE.STATUS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(32929, "COLOR.PALETTE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32930, "DELETE.STYLE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32931, "WINDOW.RESTORE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32932, "WINDOW.MAXIMIZE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(32934, "CHANGE.LINK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32935, "CALCULATE.DOCUMENT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32936, "ON.KEY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32937, "APP.RESTORE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32938, "APP.MOVE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32939, "APP.SIZE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32940, "APP.MINIMIZE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32941, "APP.MAXIMIZE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32942, "BRING.TO.FRONT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32943, "SEND.TO.BACK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        new TBuiltInFunctionDef(32953, "MAIN.CHART.TYPE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32954, "OVERLAY.CHART.TYPE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32955, "SELECT.END", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32956, "OPEN.MAIL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32957, "SEND.MAIL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32958, "STANDARD.FONT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32959, "CONSOLIDATE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32960, "SORT.SPECIAL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32961, "GALLERY.3D.AREA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32962, "GALLERY.3D.COLUMN", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32963, "GALLERY.3D.LINE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32964, "GALLERY.3D.PIE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32965, "VIEW.3D", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32966, "GOAL.SEEK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32967, "WORKGROUP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32968, "FILL.GROUP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32969, "UPDATE.LINK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32970, "PROMOTE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32971, "DEMOTE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32972, "SHOW.DETAIL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(32974, "UNGROUP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32975, "OBJECT.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32976, "SAVE.NEW.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32977, "SHARE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32978, "SHARE.NAME", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32979, "DUPLICATE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32980, "APPLY.STYLE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32981, "ASSIGN.TO.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32982, "OBJECT.PROTECTION", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32983, "HIDE.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32984, "SET.EXTRACT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32985, "CREATE.PUBLISHER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32986, "SUBSCRIBE.TO", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32987, "ATTRIBUTES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32988, "SHOW.TOOLBAR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(32990, "PRINT.PREVIEW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32991, "EDIT.COLOR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32992, "SHOW.LEVELS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32993, "FORMAT.MAIN", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32994, "FORMAT.OVERLAY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32995, "ON.RECALC", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32996, "EDIT.SERIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(32997, "DEFINE.STYLE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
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
	        new TBuiltInFunctionDef(33008, "LINE.PRINT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new TBuiltInFunctionDef(33011, "ENTER.DATA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        new TBuiltInFunctionDef(33017, "GALLERY.RADAR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33018, "MERGE.STYLES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33019, "EDITION.OPTIONS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33020, "PASTE.PICTURE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33021, "PASTE.PICTURE.LINK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33022, "SPELLING", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(33024, "ZOOM", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new TBuiltInFunctionDef(33027, "INSERT.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33028, "WINDOW.MINIMIZE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        new TBuiltInFunctionDef(33033, "SOUND.NOTE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33034, "SOUND.PLAY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33035, "FORMAT.SHAPE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33036, "EXTEND.POLYGON", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33037, "FORMAT.AUTO", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new TBuiltInFunctionDef(33040, "GALLERY.3D.BAR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33041, "GALLERY.3D.SURFACE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33042, "FILL.AUTO", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(33044, "CUSTOMIZE.TOOLBAR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33045, "ADD.TOOL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33046, "EDIT.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33047, "ON.DOUBLECLICK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33048, "ON.ENTRY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33049, "WORKBOOK.ADD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33050, "WORKBOOK.MOVE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33051, "WORKBOOK.COPY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33052, "WORKBOOK.OPTIONS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33053, "SAVE.WORKSPACE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new TBuiltInFunctionDef(33056, "CHART.WIZARD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33057, "DELETE.TOOL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33058, "MOVE.TOOL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33059, "WORKBOOK.SELECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33060, "WORKBOOK.ACTIVATE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33061, "ASSIGN.TO.TOOL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(33063, "COPY.TOOL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33064, "RESET.TOOL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33065, "CONSTRAIN.NUMERIC", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33066, "PASTE.TOOL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        new TBuiltInFunctionDef(33070, "WORKBOOK.NEW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new TBuiltInFunctionDef(33073, "SCENARIO.CELLS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33074, "SCENARIO.DELETE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33075, "SCENARIO.ADD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33076, "SCENARIO.EDIT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33077, "SCENARIO.SHOW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33078, "SCENARIO.SHOW.NEXT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33079, "SCENARIO.SUMMARY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33080, "PIVOT.TABLE.WIZARD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33081, "PIVOT.FIELD.PROPERTIES ", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33082, "PIVOT.FIELD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33083, "PIVOT.ITEM", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33084, "PIVOT.ADD.FIELDS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(33086, "OPTIONS.CALCULATION", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33087, "OPTIONS.EDIT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33088, "OPTIONS.VIEW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33089, "ADDIN.MANAGER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33090, "MENU.EDITOR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33091, "ATTACH.TOOLBARS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33092, "VBAActivate", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33093, "OPTIONS.CHART", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new TBuiltInFunctionDef(33096, "VBA.INSERT.FILE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(33098, "VBA.PROCEDURE.DEFINITION", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        new TBuiltInFunctionDef(33104, "ROUTING.SLIP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(33106, "ROUTE.DOCUMENT ", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33107, "MAIL.LOGON", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new TBuiltInFunctionDef(33110, "INSERT.PICTURE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33111, "EDIT.TOOL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33112, "GALLERY.DOUGHNUT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        new TBuiltInFunctionDef(33118, "CHART.TREND", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(33120, "PIVOT.ITEM.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(33122, "WORKBOOK.INSERT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33123, "OPTIONS.TRANSITION", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33124, "OPTIONS.GENERAL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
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
	        new TBuiltInFunctionDef(33138, "FILTER.ADVANCED", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new TBuiltInFunctionDef(33141, "MAIL.ADD.MAILER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33142, "MAIL.DELETE.MAILER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33143, "MAIL.REPLY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33144, "MAIL.REPLY.ALL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33145, "MAIL.FORWARD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33146, "MAIL.NEXT.LETTER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33147, "DATA.LABEL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33148, "INSERT.TITLE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33149, "FONT.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33150, "MACRO.OPTIONS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33151, "WORKBOOK.HIDE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33152, "WORKBOOK.UNHIDE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33153, "WORKBOOK.DELETE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33154, "WORKBOOK.NAME", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(33156, "GALLERY.CUSTOM", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(33158, "ADD.CHART.AUTOFORMAT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33159, "DELETE.CHART.AUTOFORMAT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33160, "CHART.ADD.DATA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33161, "AUTO.OUTLINE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33162, "TAB.ORDER ", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33163, "SHOW.DIALOG", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33164, "SELECT.ALL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33165, "UNGROUP.SHEETS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33166, "SUBTOTAL.CREATE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33167, "SUBTOTAL.REMOVE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33168, "RENAME.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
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
	        new TBuiltInFunctionDef(33180, "WORKBOOK.SCROLL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33181, "WORKBOOK.NEXT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33182, "WORKBOOK.PREV", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33183, "WORKBOOK.TAB.SPLIT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33184, "FULL.SCREEN", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33185, "WORKBOOK.PROTECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new TBuiltInFunctionDef(33188, "SCROLLBAR.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33189, "PIVOT.SHOW.PAGES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33190, "TEXT.TO.COLUMNS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33191, "FORMAT.CHARTTYPE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33192, "LINK.FORMAT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33193, "TRACER.DISPLAY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        new TBuiltInFunctionDef(33198, "TRACER.NAVIGATE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33199, "TRACER.CLEAR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33200, "TRACER.ERROR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33201, "PIVOT.FIELD.GROUP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33202, "PIVOT.FIELD.UNGROUP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33203, "CHECKBOX.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33204, "LABEL.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33205, "LISTBOX.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33206, "EDITBOX.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33207, "PIVOT.REFRESH", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33208, "LINK.COMBO", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33209, "OPEN.TEXT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33210, "HIDE.DIALOG", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33211, "SET.DIALOG.FOCUS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33212, "ENABLE.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33213, "PUSHBUTTON.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33214, "SET.DIALOG.DEFAULT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33215, "FILTER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33216, "FILTER.SHOW.ALL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33217, "CLEAR.OUTLINE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33218, "FUNCTION.WIZARD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33219, "ADD.LIST.ITEM", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33220, "SET.LIST.ITEM", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33221, "REMOVE.LIST.ITEM", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33222, "SELECT.LIST.ITEM", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33223, "SET.CONTROL.VALUE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33224, "SAVE.COPY.AS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(33226, "OPTIONS.LISTS.ADD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33227, "OPTIONS.LISTS.DELETE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33228, "SERIES.AXES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33229, "SERIES.X", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33230, "SERIES.Y", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33231, "ERRORBAR.X", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33232, "ERRORBAR.Y", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33233, "FORMAT.CHART", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33234, "SERIES.ORDER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33235, "MAIL.LOGOFF", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33236, "CLEAR.ROUTING.SLIP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33237, "APP.ACTIVATE.MICROSOFT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33238, "MAIL.EDIT.MAILER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33239, "ON.SHEET", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33240, "STANDARD.WIDTH", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33241, "SCENARIO.MERGE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33242, "SUMMARY.INFO", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33243, "FIND.FILE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33244, "ACTIVE.CELL.FONT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33245, "ENABLE.TIPWIZARD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33246, "VBA.MAKE.ADDIN", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(33248, "INSERTDATATABLE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33249, "WORKGROUP.OPTIONS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33250, "MAIL.SEND.MAILER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new TBuiltInFunctionDef(33253, "AUTOCORRECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        new TBuiltInFunctionDef(33257, "POST.DOCUMENT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(33259, "PICKLIST", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(33261, "VIEW.SHOW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33262, "VIEW.DEFINE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33263, "VIEW.DELETE ", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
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
	        new TBuiltInFunctionDef(33277, "SHEET.BACKGROUND", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33278, "INSERT.MAP.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33279, "OPTIONS.MENONO", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        new TBuiltInFunctionDef(33285, "MSOCHECKS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33286, "NORMAL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33287, "LAYOUT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33288, "RM.PRINT.AREA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33289, "CLEAR.PRINT.AREA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33290, "ADD.PRINT.AREA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33291, "MOVE.BRK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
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
	        new TBuiltInFunctionDef(33313, "HIDECURR.NOTE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33314, "HIDEALL.NOTES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33315, "DELETE.NOTE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33316, "TRAVERSE.NOTES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33317, "ACTIVATE.NOTES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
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
	        new TBuiltInFunctionDef(33388, "PROTECT.REVISIONS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new TBuiltInFunctionDef(33389, "UNPROTECT.REVISIONS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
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
	        new TBuiltInFunctionDef(33415, "OPTIONS.ME", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        new TBuiltInFunctionDef(33421, "WEB.PUBLISH", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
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
	        new TBuiltInFunctionDef(33435, "NEWWEBQUERY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        new TBuiltInFunctionDef(33441, "PIVOT.TABLE.CHART", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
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
	        new TBuiltInFunctionDef(33521, "OPTIONS.SAVE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new TBuiltInFunctionDef(33523, "OPTIONS.SPELL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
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
	        new TBuiltInFunctionDef(33576, "HIDEALL.INKANNOTS", 0, 255, true, TFmReturnType.Value, "V")	//Do not localize
	        };



        }
        #endregion
                
    #region Variables
        /// <summary>
        /// Cache of placeholders created by GetUnknown, keyed by the requested id. It is only read
        /// or written under UnknownFunctionsLock.
        /// </summary>
        private static readonly Dictionary<int, TBuiltInFunctionDef> UnknownFunctions = new Dictionary<int, TBuiltInFunctionDef>();
        /// <summary>
        /// Because the field's type is System.Threading.Lock, the lock statement in GetUnknown
        /// enters it through Lock and not through Monitor. Code that locked the same field after a
        /// cast to object would take a different lock and would not exclude GetUnknown.
        /// </summary>
        private static readonly Lock UnknownFunctionsLock = new();
        /// <summary>
        /// Does not depend on any other static field, so its position among the initializers does
        /// not matter.
        /// </summary>
        private static readonly TBuiltInFunctionDef[] MacroFunctions = CreateMacroFunctions();
        /// <summary>
        /// Must stay after FunctionsByName, because CreateFunctionsById enumerates that table while
        /// this initializer runs.
        /// </summary>
        private static readonly TBuiltInFunctionDef[] FunctionsById = CreateFunctionsById();
        #endregion
    }
}
