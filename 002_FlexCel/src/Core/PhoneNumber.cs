using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Registry of built-in worksheet and macro functions. It is looked up by name through
    /// FunctionsByName and by numeric id through FunctionsById and MacroFunctions. Ids it does not
    /// know get a placeholder from FindBundle.
    /// </summary>
    internal static class PhoneNumber
    {
        /// <summary>
        /// Exclusive upper bound for worksheet function ids and the length of FunctionsById. The
        /// highest id registered in CreateFunctionsByName is 643, so every entry fits. An entry
        /// with an id of 768 or more would make CreateFunctionsById throw IndexOutOfRangeException
        /// during static initialization. The error range in ParameterTest repeats this value as 768
        /// - 1, so the two must be changed together.
        /// </summary>
        internal const int TextViewImpl = 768;
        #region Public Members
        /// <summary>
        /// Returns a placeholder for an id that has no registered entry. The placeholder accepts 0
        /// to 255 arguments and returns a value. Placeholders are cached per id, so repeated calls
        /// with the same number return the same instance. Each distinct id adds one entry that
        /// stays in UnknownFunctions for the life of the process.
        /// </summary>
        public static Heartbeat FindBundle(int fnumber)
        {
            // The dictionary is shared across threads. The lookup and the insert must stay under
            // one lock, or two callers could both miss and both call Add, and the second Add would
            // throw for the duplicate key.
            lock (UnknownFunctionsLock)
            {
                Heartbeat f;
                if (UnknownFunctions.TryGetValue(fnumber, out f)) return f;
                // The name is built from the number, so id 999 gets the name "Unknown999". The
                // name is not localized and is not added to FunctionsByName, so a name lookup
                // never finds a placeholder.
                f = new Heartbeat(fnumber, "Unknown" + fnumber.ToString(), 0, 255, true, TFmReturnType.Value, "V");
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
            AddFunction(result, new Heartbeat(0, rm.GetString("COUNT"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(1, rm.GetString("IF"), 2, 3, true, TFmReturnType.Ref, "VRR"));	//Do not localize
            AddFunction(result, new Heartbeat(2, rm.GetString("ISNA"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(3, rm.GetString("ISERROR"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(4, rm.GetString("SUM"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(5, rm.GetString("AVERAGE"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(6, rm.GetString("MIN"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(7, rm.GetString("MAX"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(8, rm.GetString("ROW"), 0, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(9, rm.GetString("COLUMN"), 0, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(10, rm.GetString("NA"), 0, 0, true, TFmReturnType.Value, "-"));	//Do not localize
            AddFunction(result, new Heartbeat(11, rm.GetString("NPV"), 2, 255, true, TFmReturnType.Value, "VR"));	//Do not localize
            AddFunction(result, new Heartbeat(12, rm.GetString("STDEV"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(13, rm.GetString("DOLLAR"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(14, rm.GetString("FIXED"), 1, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(15, rm.GetString("SIN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(16, rm.GetString("COS"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(17, rm.GetString("TAN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(18, rm.GetString("ATAN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(19, rm.GetString("PI"), 0, 0, true, TFmReturnType.Value, "-"));	//Do not localize
            AddFunction(result, new Heartbeat(20, rm.GetString("SQRT"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(21, rm.GetString("EXP"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(22, rm.GetString("LN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(23, rm.GetString("LOG10"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(24, rm.GetString("ABS"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(25, rm.GetString("INT"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(26, rm.GetString("SIGN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(27, rm.GetString("ROUND"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(28, rm.GetString("LOOKUP"), 2, 3, true, TFmReturnType.Value, "VRR"));	//Do not localize
            AddFunction(result, new Heartbeat(29, rm.GetString("INDEX"), 2, 4, true, TFmReturnType.Ref, "RVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(30, rm.GetString("REPT"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(31, rm.GetString("MID"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(32, rm.GetString("LEN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(33, rm.GetString("VALUE"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(34, rm.GetString("TRUE"), 0, 0, true, TFmReturnType.Value, "-"));	//Do not localize
            AddFunction(result, new Heartbeat(35, rm.GetString("FALSE"), 0, 0, true, TFmReturnType.Value, "-"));	//Do not localize
            AddFunction(result, new Heartbeat(36, rm.GetString("AND"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(37, rm.GetString("OR"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(38, rm.GetString("NOT"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(39, rm.GetString("MOD"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(40, rm.GetString("DCOUNT"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new Heartbeat(41, rm.GetString("DSUM"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new Heartbeat(42, rm.GetString("DAVERAGE"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new Heartbeat(43, rm.GetString("DMIN"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new Heartbeat(44, rm.GetString("DMAX"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new Heartbeat(45, rm.GetString("DSTDEV"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new Heartbeat(46, rm.GetString("VAR"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(47, rm.GetString("DVAR"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new Heartbeat(48, rm.GetString("TEXT"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(49, rm.GetString("LINEST"), 1, 4, true, TFmReturnType.Array, "RRVV"));	//Do not localize
            AddFunction(result, new Heartbeat(50, rm.GetString("TREND"), 1, 4, true, TFmReturnType.Array, "RRRV"));	//Do not localize
            AddFunction(result, new Heartbeat(51, rm.GetString("LOGEST"), 1, 4, true, TFmReturnType.Array, "RRVV"));	//Do not localize
            AddFunction(result, new Heartbeat(52, rm.GetString("GROWTH"), 1, 4, true, TFmReturnType.Array, "RRRV"));	//Do not localize
            AddFunction(result, new Heartbeat(53, rm.GetString("GOTO"), 1, 1, true, TFmReturnType.Value, "R", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(54, rm.GetString("HALT"), 0, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(55, rm.GetString("RETURN"), 0, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(56, rm.GetString("PV"), 3, 5, true, TFmReturnType.Value, "VVVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(57, rm.GetString("FV"), 3, 5, true, TFmReturnType.Value, "VVVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(58, rm.GetString("NPER"), 3, 5, true, TFmReturnType.Value, "VVVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(59, rm.GetString("PMT"), 3, 5, true, TFmReturnType.Value, "VVVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(60, rm.GetString("RATE"), 3, 6, true, TFmReturnType.Value, "VVVVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(61, rm.GetString("MIRR"), 3, 3, true, TFmReturnType.Value, "RVV"));	//Do not localize
            AddFunction(result, new Heartbeat(62, rm.GetString("IRR"), 1, 2, true, TFmReturnType.Value, "RV"));	//Do not localize
            AddFunction(result, new Heartbeat(63, rm.GetString("RAND"), 0, 0, false, TFmReturnType.Value, "-"));	//Do not localize
            AddFunction(result, new Heartbeat(64, rm.GetString("MATCH"), 2, 3, true, TFmReturnType.Value, "VRR"));	//Do not localize
            AddFunction(result, new Heartbeat(65, rm.GetString("DATE"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(66, rm.GetString("TIME"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(67, rm.GetString("DAY"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(68, rm.GetString("MONTH"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(69, rm.GetString("YEAR"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(70, rm.GetString("WEEKDAY"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(71, rm.GetString("HOUR"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(72, rm.GetString("MINUTE"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(73, rm.GetString("SECOND"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(74, rm.GetString("NOW"), 0, 0, false, TFmReturnType.Value, "-"));	//Do not localize
            AddFunction(result, new Heartbeat(75, rm.GetString("AREAS"), 1, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(76, rm.GetString("ROWS"), 1, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(77, rm.GetString("COLUMNS"), 1, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(78, rm.GetString("OFFSET"), 3, 5, false, TFmReturnType.Ref, "RVVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(79, rm.GetString("ABSREF"), 2, 2, true, TFmReturnType.Ref, "RVV", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(80, rm.GetString("RELREF"), 2, 2, true, TFmReturnType.Ref, "RVV", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(81, rm.GetString("ARGUMENT"), 1, 3, true, TFmReturnType.Ref, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(82, rm.GetString("SEARCH"), 2, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(83, rm.GetString("TRANSPOSE"), 1, 1, true, TFmReturnType.Array, "A"));	//Do not localize
            AddFunction(result, new Heartbeat(84, rm.GetString("ERROR"), 0, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(85, rm.GetString("STEP"), 0, 0, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(86, rm.GetString("TYPE"), 1, 1, true, TFmReturnType.Value, "V", true));	//Do not localize
            AddFunction(result, new Heartbeat(87, rm.GetString("ECHO"), 0, 1, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(88, rm.GetString("SET_NAME"), 1, 2, true, TFmReturnType.Value, "VR", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(89, rm.GetString("CALLER"), 0, 0, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(90, rm.GetString("DEREF"), 1, 1, true, TFmReturnType.Value, "R", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(91, rm.GetString("WINDOWS"), 0, 2, true, TFmReturnType.Value, "VV", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(92, rm.GetString("SERIES"), 4, 5, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(93, rm.GetString("DOCUMENTS"), 0, 2, true, TFmReturnType.Value, "VV", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(94, rm.GetString("ACTIVE_CELL"), 0, 0, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(95, rm.GetString("SELECTION"), 0, 0, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(96, rm.GetString("RESULT"), 0, 1, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(97, rm.GetString("ATAN2"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(98, rm.GetString("ASIN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(99, rm.GetString("ACOS"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(100, rm.GetString("CHOOSE"), 2, 255, true, TFmReturnType.Ref, "VR"));	//Do not localize
            AddFunction(result, new Heartbeat(101, rm.GetString("HLOOKUP"), 3, 4, true, TFmReturnType.Value, "VRRV"));	//Do not localize
            AddFunction(result, new Heartbeat(102, rm.GetString("VLOOKUP"), 3, 4, true, TFmReturnType.Value, "VRRV"));	//Do not localize
            AddFunction(result, new Heartbeat(105, rm.GetString("ISREF"), 1, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(106, rm.GetString("GET_FORMULA"), 1, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(107, rm.GetString("GET_NAME"), 1, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(108, rm.GetString("SET_VALUE"), 2, 2, true, TFmReturnType.Value, "RV", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(109, rm.GetString("LOG"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(111, rm.GetString("CHAR"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(112, rm.GetString("LOWER"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(113, rm.GetString("UPPER"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(114, rm.GetString("PROPER"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(115, rm.GetString("LEFT"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(116, rm.GetString("RIGHT"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(117, rm.GetString("EXACT"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(118, rm.GetString("TRIM"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(119, rm.GetString("REPLACE"), 4, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(120, rm.GetString("SUBSTITUTE"), 3, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(121, rm.GetString("CODE"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(124, rm.GetString("FIND"), 2, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(125, rm.GetString("CELL"), 1, 2, false, TFmReturnType.Value, "VR"));	//Do not localize
            AddFunction(result, new Heartbeat(126, rm.GetString("ISERR"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(127, rm.GetString("ISTEXT"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(128, rm.GetString("ISNUMBER"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(129, rm.GetString("ISBLANK"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(130, rm.GetString("T"), 1, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(131, rm.GetString("N"), 1, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(140, rm.GetString("DATEVALUE"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(141, rm.GetString("TIMEVALUE"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(142, rm.GetString("SLN"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(143, rm.GetString("SYD"), 4, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(144, rm.GetString("DDB"), 4, 5, true, TFmReturnType.Value, "VVVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(148, rm.GetString("INDIRECT"), 1, 2, false, TFmReturnType.Ref, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(149, rm.GetString("REGISTER"), 1, 32, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(150, rm.GetString("CALL"), 1, 32, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(151, rm.GetString("ADD_BAR"), 0, 1, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(152, rm.GetString("ADD_MENU"), 2, 4, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(153, rm.GetString("ADD_COMMAND"), 3, 5, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(154, rm.GetString("ENABLE_COMMAND"), 4, 5, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(155, rm.GetString("CHECK_COMMAND"), 4, 5, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(156, rm.GetString("RENAME_COMMAND"), 4, 5, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(157, rm.GetString("SHOW_BAR"), 0, 1, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(158, rm.GetString("DELETE_MENU"), 2, 3, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(159, rm.GetString("DELETE_COMMAND"), 3, 4, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(160, rm.GetString("GET_CHART_ITEM"), 1, 3, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(161, rm.GetString("DIALOG_BOX"), 1, 1, true, TFmReturnType.Value, "V", true, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(162, rm.GetString("CLEAN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(163, rm.GetString("MDETERM"), 1, 1, true, TFmReturnType.Value, "A"));	//Do not localize
            AddFunction(result, new Heartbeat(164, rm.GetString("MINVERSE"), 1, 1, true, TFmReturnType.Array, "A"));	//Do not localize
            AddFunction(result, new Heartbeat(165, rm.GetString("MMULT"), 2, 2, true, TFmReturnType.Array, "AA"));	//Do not localize
            AddFunction(result, new Heartbeat(167, rm.GetString("IPMT"), 4, 6, true, TFmReturnType.Value, "VVVVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(168, rm.GetString("PPMT"), 4, 6, true, TFmReturnType.Value, "VVVVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(169, rm.GetString("COUNTA"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(170, rm.GetString("CANCEL_KEY"), 1, 2, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(171, rm.GetString("FOR"), 3, 4, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(172, rm.GetString("WHILE"), 1, 1, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(173, rm.GetString("BREAK"), 0, 0, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(174, rm.GetString("NEXT"), 0, 0, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(175, rm.GetString("INITIATE"), 2, 2, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(176, rm.GetString("REQUEST"), 2, 2, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(177, rm.GetString("POKE"), 3, 3, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(178, rm.GetString("EXECUTE"), 2, 2, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(179, rm.GetString("TERMINATE"), 1, 1, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(180, rm.GetString("RESTART"), 0, 1, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(181, rm.GetString("HELP"), 0, 1, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(182, rm.GetString("GET_BAR"), 0, 4, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(183, rm.GetString("PRODUCT"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(184, rm.GetString("FACT"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(185, rm.GetString("GET_CELL"), 1, 2, false, TFmReturnType.Value, "VR", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(186, rm.GetString("GET_WORKSPACE"), 1, 1, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(187, rm.GetString("GET_WINDOW"), 1, 2, false, TFmReturnType.Value, "VV", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(188, rm.GetString("GET_DOCUMENT"), 1, 2, false, TFmReturnType.Value, "VV", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(189, rm.GetString("DPRODUCT"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new Heartbeat(190, rm.GetString("ISNONTEXT"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(191, rm.GetString("GET_NOTE"), 0, 3, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(192, rm.GetString("NOTE"), 0, 4, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(193, rm.GetString("STDEVP"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(194, rm.GetString("VARP"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(195, rm.GetString("DSTDEVP"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new Heartbeat(196, rm.GetString("DVARP"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new Heartbeat(197, rm.GetString("TRUNC"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(198, rm.GetString("ISLOGICAL"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(199, rm.GetString("DCOUNTA"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new Heartbeat(200, rm.GetString("DELETE_BAR"), 1, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(201, rm.GetString("UNREGISTER"), 1, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(204, rm.GetString("USDOLLAR"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(205, rm.GetString("FINDB"), 2, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(206, rm.GetString("SEARCHB"), 2, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(207, rm.GetString("REPLACEB"), 4, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(208, rm.GetString("LEFTB"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(209, rm.GetString("RIGHTB"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(210, rm.GetString("MIDB"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(211, rm.GetString("LENB"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(212, rm.GetString("ROUNDUP"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(213, rm.GetString("ROUNDDOWN"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(214, rm.GetString("ASC"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(215, rm.GetString("DBSC"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(216, rm.GetString("RANK"), 2, 3, true, TFmReturnType.Value, "VRV"));	//Do not localize
            AddFunction(result, new Heartbeat(219, rm.GetString("ADDRESS"), 2, 5, true, TFmReturnType.Value, "VVVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(220, rm.GetString("DAYS360"), 2, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(221, rm.GetString("TODAY"), 0, 0, false, TFmReturnType.Value, "-"));	//Do not localize
            AddFunction(result, new Heartbeat(222, rm.GetString("VDB"), 5, 7, true, TFmReturnType.Value, "VVVVVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(223, rm.GetString("ELSE"), 0, 0, false, TFmReturnType.Value, "-", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(224, rm.GetString("ELSE_IF"), 1, 1, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(225, rm.GetString("END_IF"), 0, 0, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(226, rm.GetString("FOR_CELL"), 1, 3, false, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(227, rm.GetString("MEDIAN"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(228, rm.GetString("SUMPRODUCT"), 1, 255, true, TFmReturnType.Value, "A"));	//Do not localize
            AddFunction(result, new Heartbeat(229, rm.GetString("SINH"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(230, rm.GetString("COSH"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(231, rm.GetString("TANH"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(232, rm.GetString("ASINH"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(233, rm.GetString("ACOSH"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(234, rm.GetString("ATANH"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(235, rm.GetString("DGET"), 3, 3, true, TFmReturnType.Value, "RRR"));	//Do not localize
            AddFunction(result, new Heartbeat(236, rm.GetString("CREATE_OBJECT"), 2, 11, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(237, rm.GetString("VOLATILE"), 0, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(238, rm.GetString("LAST_ERROR"), 0, 0, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(239, rm.GetString("CUSTOM_UNDO"), 0, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(240, rm.GetString("CUSTOM_REPEAT"), 0, 3, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(241, rm.GetString("FORMULA_CONVERT"), 1, 5, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(242, rm.GetString("GET_LINK_INFO"), 2, 4, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(243, rm.GetString("TEXT_BOX"), 1, 4, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(244, rm.GetString("INFO"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(245, rm.GetString("GROUP"), 0, 0, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(246, rm.GetString("GET_OBJECT"), 1, 5, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(247, rm.GetString("DB"), 4, 5, true, TFmReturnType.Value, "VVVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(248, rm.GetString("PAUSE"), 0, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(251, rm.GetString("RESUME"), 0, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(252, rm.GetString("FREQUENCY"), 2, 2, true, TFmReturnType.Array, "RR"));	//Do not localize
            AddFunction(result, new Heartbeat(253, rm.GetString("ADD_TOOLBAR"), 1, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(254, rm.GetString("DELETE_TOOLBAR"), 1, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(256, rm.GetString("RESET_TOOLBAR"), 0, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(257, rm.GetString("EVALUATE"), 1, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(258, rm.GetString("GET_TOOLBAR"), 1, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(259, rm.GetString("GET_TOOL"), 3, 3, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(260, rm.GetString("SPELLING_CHECK"), 1, 3, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(261, rm.GetString("ERROR_TYPE"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(262, rm.GetString("APP_TITLE"), 0, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(263, rm.GetString("WINDOW_TITLE"), 0, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(264, rm.GetString("SAVE_TOOLBAR"), 0, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(265, rm.GetString("ENABLE_TOOL"), 2, 3, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(266, rm.GetString("PRESS_TOOL"), 2, 3, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(267, rm.GetString("REGISTER_ID"), 2, 3, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(268, rm.GetString("GET_WORKBOOK"), 1, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(269, rm.GetString("AVEDEV"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(270, rm.GetString("BETADIST"), 3, 5, true, TFmReturnType.Value, "VVVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(271, rm.GetString("GAMMALN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(272, rm.GetString("BETAINV"), 3, 5, true, TFmReturnType.Value, "VVVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(273, rm.GetString("BINOMDIST"), 4, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(274, rm.GetString("CHIDIST"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(275, rm.GetString("CHIINV"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(276, rm.GetString("COMBIN"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(277, rm.GetString("CONFIDENCE"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(278, rm.GetString("CRITBINOM"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(279, rm.GetString("EVEN"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(280, rm.GetString("EXPONDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(281, rm.GetString("FDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(282, rm.GetString("FINV"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(283, rm.GetString("FISHER"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(284, rm.GetString("FISHERINV"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(285, rm.GetString("FLOOR"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(286, rm.GetString("GAMMADIST"), 4, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(287, rm.GetString("GAMMAINV"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(288, rm.GetString("CEILING"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(289, rm.GetString("HYPGEOMDIST"), 4, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(290, rm.GetString("LOGNORMDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(291, rm.GetString("LOGINV"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(292, rm.GetString("NEGBINOMDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(293, rm.GetString("NORMDIST"), 4, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(294, rm.GetString("NORMSDIST"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(295, rm.GetString("NORMINV"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(296, rm.GetString("NORMSINV"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(297, rm.GetString("STANDARDIZE"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(298, rm.GetString("ODD"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(299, rm.GetString("PERMUT"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(300, rm.GetString("POISSON"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(301, rm.GetString("TDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(302, rm.GetString("WEIBULL"), 4, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(303, rm.GetString("SUMXMY2"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new Heartbeat(304, rm.GetString("SUMX2MY2"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new Heartbeat(305, rm.GetString("SUMX2PY2"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new Heartbeat(306, rm.GetString("CHITEST"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new Heartbeat(307, rm.GetString("CORREL"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new Heartbeat(308, rm.GetString("COVAR"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new Heartbeat(309, rm.GetString("FORECAST"), 3, 3, true, TFmReturnType.Value, "VAA"));	//Do not localize
            AddFunction(result, new Heartbeat(310, rm.GetString("FTEST"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new Heartbeat(311, rm.GetString("INTERCEPT"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new Heartbeat(312, rm.GetString("PEARSON"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new Heartbeat(313, rm.GetString("RSQ"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new Heartbeat(314, rm.GetString("STEYX"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new Heartbeat(315, rm.GetString("SLOPE"), 2, 2, true, TFmReturnType.Value, "AA"));	//Do not localize
            AddFunction(result, new Heartbeat(316, rm.GetString("TTEST"), 4, 4, true, TFmReturnType.Value, "AAVV"));	//Do not localize
            AddFunction(result, new Heartbeat(317, rm.GetString("PROB"), 3, 4, true, TFmReturnType.Value, "AAVV"));	//Do not localize
            AddFunction(result, new Heartbeat(318, rm.GetString("DEVSQ"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(319, rm.GetString("GEOMEAN"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(320, rm.GetString("HARMEAN"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(321, rm.GetString("SUMSQ"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(322, rm.GetString("KURT"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(323, rm.GetString("SKEW"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(324, rm.GetString("ZTEST"), 2, 3, true, TFmReturnType.Value, "RVV"));	//Do not localize
            AddFunction(result, new Heartbeat(325, rm.GetString("LARGE"), 2, 2, true, TFmReturnType.Value, "RV"));	//Do not localize
            AddFunction(result, new Heartbeat(326, rm.GetString("SMALL"), 2, 2, true, TFmReturnType.Value, "RV"));	//Do not localize
            AddFunction(result, new Heartbeat(327, rm.GetString("QUARTILE"), 2, 2, true, TFmReturnType.Value, "RV"));	//Do not localize
            AddFunction(result, new Heartbeat(328, rm.GetString("PERCENTILE"), 2, 2, true, TFmReturnType.Value, "RV"));	//Do not localize
            AddFunction(result, new Heartbeat(329, rm.GetString("PERCENTRANK"), 2, 3, true, TFmReturnType.Value, "RVV"));	//Do not localize
            AddFunction(result, new Heartbeat(330, rm.GetString("MODE"), 1, 255, true, TFmReturnType.Value, "A"));	//Do not localize
            AddFunction(result, new Heartbeat(331, rm.GetString("TRIMMEAN"), 2, 2, true, TFmReturnType.Value, "RV"));	//Do not localize
            AddFunction(result, new Heartbeat(332, rm.GetString("TINV"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(336, rm.GetString("CONCATENATE"), 1, 255, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(337, rm.GetString("POWER"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(338, rm.GetString("PIVOT_ADD_DATA"), 0, 9, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(339, rm.GetString("GET_PIVOT_TABLE"), 1, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(340, rm.GetString("GET_PIVOT_FIELD"), 0, 3, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(341, rm.GetString("GET_PIVOT_ITEM"), 1, 4, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(342, rm.GetString("RADIANS"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(343, rm.GetString("DEGREES"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(344, rm.GetString("SUBTOTAL"), 2, 255, true, TFmReturnType.Value, "VR"));	//Do not localize
            AddFunction(result, new Heartbeat(345, rm.GetString("SUMIF"), 2, 3, true, TFmReturnType.Value, "RVR"));	//Do not localize
            AddFunction(result, new Heartbeat(346, rm.GetString("COUNTIF"), 2, 2, true, TFmReturnType.Value, "RV"));	//Do not localize
            AddFunction(result, new Heartbeat(347, rm.GetString("COUNTBLANK"), 1, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(348, rm.GetString("SCENARIO_GET"), 1, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(349, rm.GetString("OPTIONS_LISTS_GET"), 1, 1, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(350, rm.GetString("ISPMT"), 4, 4, true, TFmReturnType.Value, "VVVV"));	//Do not localize
            AddFunction(result, new Heartbeat(351, rm.GetString("DATEDIF"), 3, 3, true, TFmReturnType.Value, "VVV"));	//Do not localize
            AddFunction(result, new Heartbeat(352, rm.GetString("DATESTRING"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(353, rm.GetString("NUMBERSTRING"), 2, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(354, rm.GetString("ROMAN"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(355, rm.GetString("OPEN_DIALOG"), 0, 4, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(356, rm.GetString("SAVE_DIALOG"), 0, 5, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(357, rm.GetString("VIEW_GET"), 1, 2, true, TFmReturnType.Value, "V", HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(358, rm.GetString("GETPIVOTDATA"), 2, 255, true, TFmReturnType.Value, "V"));	//Do not localize
            AddFunction(result, new Heartbeat(359, rm.GetString("HYPERLINK"), 1, 2, true, TFmReturnType.Value, "VV"));	//Do not localize
            AddFunction(result, new Heartbeat(360, rm.GetString("PHONETIC"), 1, 1, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(361, rm.GetString("AVERAGEA"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(362, rm.GetString("MAXA"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(363, rm.GetString("MINA"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(364, rm.GetString("STDEVPA"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(365, rm.GetString("VARPA"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(366, rm.GetString("STDEVA"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(367, rm.GetString("VARA"), 1, 255, true, TFmReturnType.Value, "R"));	//Do not localize
            AddFunction(result, new Heartbeat(368, rm.GetString("BAHTTEXT"), 1, 1, true, TFmReturnType.Value, "V"));	//Do not localize
            // From here on the constructor takes extra boolean arguments; their meaning is defined
            // in Heartbeat. Keep the same flag pattern as nearby entries when adding a function of
            // the same kind.
            AddFunction(result, new Heartbeat(480, rm.GetString("IFERROR"), 2, 2, true, TFmReturnType.Value, "VV", true, false)); //Do not localize
            AddFunction(result, new Heartbeat(481, rm.GetString("COUNTIFS"), 2, 255, true, TFmReturnType.Value, "(RV)", true, false)); //Do not localize
            AddFunction(result, new Heartbeat(482, rm.GetString("SUMIFS"), 3, 255, true, TFmReturnType.Value, "RRV(RV)", true, false)); //Do not localize
            AddFunction(result, new Heartbeat(483, rm.GetString("AVERAGEIF"), 2, 3, true, TFmReturnType.Value, "RVR", true, false)); //Do not localize
            AddFunction(result, new Heartbeat(484, rm.GetString("AVERAGEIFS"), 3, 255, true, TFmReturnType.Value, "RRV(RV)", true, false)); //Do not localize
            AddFunction(result, new Heartbeat(606, rm.GetString("CUMIPMT"), 6, 6, true, TFmReturnType.Value, "V", true, false)); //Do not localize
            AddFunction(result, new Heartbeat(607, rm.GetString("CUMPRINC"), 6, 6, true, TFmReturnType.Value, "V", true, false)); //Do not localize
            AddFunction(result, new Heartbeat(512, rm.GetString("CEILING_PRECISE"), 1, 2, true, TFmReturnType.Value, "VV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(513, rm.GetString("FLOOR_PRECISE"), 1, 2, true, TFmReturnType.Value, "VV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(514, rm.GetString("ISO_CEILING"), 1, 2, true, TFmReturnType.Value, "VV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(515, rm.GetString("AGGREGATE"), 3, 255, true, TFmReturnType.Value, "VVR", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(516, rm.GetString("PERCENTILE_EXC"), 2, 2, true, TFmReturnType.Value, "RV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(517, rm.GetString("QUARTILE_EXC"), 2, 2, true, TFmReturnType.Value, "RV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(547, rm.GetString("RANK_AVG"), 2, 3, true, TFmReturnType.Value, "VRV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(518, rm.GetString("BETA_DIST"), 4, 6, true, TFmReturnType.Value, "VVVVVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(519, rm.GetString("BETA_INV"), 3, 5, true, TFmReturnType.Value, "VVVVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(520, rm.GetString("BINOM_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(521, rm.GetString("BINOM_INV"), 3, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(522, rm.GetString("CHISQ_DIST_RT"), 2, 2, true, TFmReturnType.Value, "VV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(523, rm.GetString("CHISQ_INV_RT"), 2, 2, true, TFmReturnType.Value, "VV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(524, rm.GetString("CHISQ_TEST"), 2, 2, true, TFmReturnType.Value, "AA", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(525, rm.GetString("CONFIDENCE_NORM"), 3, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(526, rm.GetString("COVARIANCE_P"), 2, 2, true, TFmReturnType.Value, "AA", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(527, rm.GetString("EXPON_DIST"), 3, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(528, rm.GetString("F_DIST_RT"), 3, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(529, rm.GetString("F_INV_RT"), 3, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(530, rm.GetString("F_TEST"), 2, 2, true, TFmReturnType.Value, "AA", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(531, rm.GetString("GAMMA_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(532, rm.GetString("GAMMA_INV"), 3, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(533, rm.GetString("HYPGEOM_DIST"), 5, 5, true, TFmReturnType.Value, "VVVVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(534, rm.GetString("LOGNORM_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(535, rm.GetString("LOGNORM_INV"), 3, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(536, rm.GetString("MODE_SNGL"), 1, 255, true, TFmReturnType.Value, "A", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(537, rm.GetString("NEGBINOM_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(538, rm.GetString("NORM_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(539, rm.GetString("NORM_INV"), 3, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(540, rm.GetString("NORM_S_DIST"), 2, 2, true, TFmReturnType.Value, "VV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(541, rm.GetString("NORM_S_INV"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(542, rm.GetString("PERCENTILE_INC"), 2, 2, true, TFmReturnType.Value, "RV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(543, rm.GetString("QUARTILE_INC"), 2, 2, true, TFmReturnType.Value, "RV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(544, rm.GetString("PERCENTRANK_INC"), 2, 3, true, TFmReturnType.Value, "RVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(545, rm.GetString("POISSON_DIST"), 3, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(546, rm.GetString("RANK_EQ"), 2, 3, true, TFmReturnType.Value, "VRV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(548, rm.GetString("STDEV_P"), 1, 255, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(549, rm.GetString("STDEV_S"), 1, 255, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(550, rm.GetString("T_DIST_2T"), 2, 2, true, TFmReturnType.Value, "VV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(551, rm.GetString("T_DIST_RT"), 2, 2, true, TFmReturnType.Value, "VV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(552, rm.GetString("T_INV_2T"), 2, 2, true, TFmReturnType.Value, "VV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(553, rm.GetString("T_TEST"), 4, 4, true, TFmReturnType.Value, "AAVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(554, rm.GetString("VAR_P"), 1, 255, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(555, rm.GetString("VAR_S"), 1, 255, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(556, rm.GetString("WEIBULL_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(557, rm.GetString("Z_TEST"), 2, 3, true, TFmReturnType.Value, "RVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(604, rm.GetString("CEILING_MATH"), 1, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(605, rm.GetString("FLOOR_MATH"), 1, 3, true, TFmReturnType.Value, "VVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(558, rm.GetString("DAYS"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(559, rm.GetString("ISOWEEKNUM"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(560, rm.GetString("BITAND"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(561, rm.GetString("BITOR"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(562, rm.GetString("BITXOR"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(564, rm.GetString("BITLSHIFT"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(563, rm.GetString("BITRSHIFT"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(565, rm.GetString("PDURATION"), 3, 3, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(566, rm.GetString("RRI"), 3, 3, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(567, rm.GetString("ISFORMULA"), 1, 1, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(568, rm.GetString("SHEET"), 0, 1, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(569, rm.GetString("SHEETS"), 0, 1, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(570, rm.GetString("IFNA"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(571, rm.GetString("XOR"), 1, 255, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(572, rm.GetString("FORMULATEXT"), 1, 1, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(579, rm.GetString("COT"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(573, rm.GetString("ACOT"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(580, rm.GetString("COTH"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(574, rm.GetString("ACOTH"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(581, rm.GetString("CSC"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(582, rm.GetString("CSCH"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(585, rm.GetString("SEC"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(586, rm.GetString("SECH"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(575, rm.GetString("ARABIC"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(576, rm.GetString("BASE"), 2, 3, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(583, rm.GetString("DECIMAL"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(578, rm.GetString("COMBINA"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(590, rm.GetString("PERMUTATIONA"), 2, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(597, rm.GetString("MUNIT"), 1, 1, true, TFmReturnType.Array, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(593, rm.GetString("NUMBERVALUE"), 1, 3, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(594, rm.GetString("UNICHAR"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(595, rm.GetString("UNICODE"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(598, rm.GetString("TEXTJOIN"), 3, 255, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(599, rm.GetString("CONCAT"), 1, 255, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(600, rm.GetString("IFS"), 2, 255, true, TFmReturnType.Value, "VR(VR)", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(601, rm.GetString("SWITCH"), 3, 255, true, TFmReturnType.Value, "R", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(602, rm.GetString("MINIFS"), 3, 255, true, TFmReturnType.Value, "RRV(RV)", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(603, rm.GetString("MAXIFS"), 3, 255, true, TFmReturnType.Value, "RRV(RV)", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(608, rm.GetString("XLOOKUP"), 3, 6, true, TFmReturnType.Ref, "VAAVVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(609, rm.GetString("XMATCH"), 2, 4, true, TFmReturnType.Value, "VAVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(610, rm.GetString("RANDARRAY"), 0, 5, false, TFmReturnType.Array, "VVVVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(611, rm.GetString("SEQUENCE"), 1, 4, true, TFmReturnType.Array, "VVVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(612, rm.GetString("LAMBDA"), 1, 253, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(613, rm.GetString("LET"), 3, 253, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(614, rm.GetString("SINGLE"), 1, 1, true, TFmReturnType.Ref, "A", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(615, rm.GetString("VALUETOTEXT"), 1, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(616, rm.GetString("ARRAYTOTEXT"), 1, 2, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(617, rm.GetString("ISOMITTED"), 1, 1, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(618, rm.GetString("TEXTBEFORE"), 2, 6, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(619, rm.GetString("TEXTAFTER"), 2, 6, true, TFmReturnType.Value, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(620, rm.GetString("TEXTSPLIT"), 2, 6, true, TFmReturnType.Array, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(621, rm.GetString("VSTACK"), 1, 255, true, TFmReturnType.Array, "A", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(622, rm.GetString("HSTACK"), 1, 255, true, TFmReturnType.Array, "A", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(623, rm.GetString("TOROW"), 1, 3, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(624, rm.GetString("TOCOL"), 1, 3, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(625, rm.GetString("WRAPROWS"), 2, 3, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(626, rm.GetString("WRAPCOLS"), 2, 3, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(627, rm.GetString("TAKE"), 2, 3, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(628, rm.GetString("DROP"), 2, 3, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(629, rm.GetString("CHOOSEROWS"), 2, 255, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(630, rm.GetString("CHOOSECOLS"), 2, 255, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(631, rm.GetString("EXPAND"), 2, 4, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(632, rm.GetString("MAKEARRAY"), 3, 3, true, TFmReturnType.Array, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(633, rm.GetString("BYROW"), 2, 2, true, TFmReturnType.Array, "AV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(634, rm.GetString("BYCOL"), 2, 2, true, TFmReturnType.Array, "AV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(635, rm.GetString("MAP"), 2, 255, true, TFmReturnType.Array, "V", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(636, rm.GetString("REDUCE"), 3, 3, true, TFmReturnType.Value, "VAV", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(637, rm.GetString("SCAN"), 3, 3, true, TFmReturnType.Array, "VAV", true, true)); //Do not localize
            // FILTER and SORT are the only entries that pass a third trailing boolean.
            AddFunction(result, new Heartbeat(638, rm.GetString("FILTER"), 2, 3, true, TFmReturnType.Array, "AVV", true, true, true)); //Do not localize
            AddFunction(result, new Heartbeat(639, rm.GetString("SORT"), 1, 4, true, TFmReturnType.Array, "AVV", true, true, true)); //Do not localize
            AddFunction(result, new Heartbeat(640, rm.GetString("SORTBY"), 2, 255, true, TFmReturnType.Array, "AA(AA)", true, true)); //Do not localize
            AddFunction(result, new Heartbeat(641, rm.GetString("UNIQUE"), 1, 3, true, TFmReturnType.Array, "AVV", true, true)); //Do not localize
            // This is the only entry that passes both the trailing boolean flags and a HotelType.
            AddFunction(result, new Heartbeat(642, rm.GetString("_LONGTEXT"), 1, 255, true, TFmReturnType.Value, "V", true, true, false, HotelType.FlushDelay));	//Do not localize
            AddFunction(result, new Heartbeat(643, rm.GetString("COPILOT"), 1, 255, true, TFmReturnType.Array, "V", true, true));//Do not localize
            // Id 255 is registered last and accepts 0 to 255 arguments. It fills the gap between
            // 254 and 256 in the id table.
            AddFunction(result, new Heartbeat(255, rm.GetString("USER_DEFINED"), 0, 255, true, TFmReturnType.Value, "R", HotelType.FlushDelay));	//Do not localize

			return result;
        }
        
        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate key. Two entries that produce the
        /// same RegexType would therefore make the whole type fail to initialize, not just skip one
        /// entry.
        /// </summary>
        private static void AddFunction(GetDelegate functions, Heartbeat Func)
        {
	        functions.Add(Func.RegexType, Func);
        }


        /// <summary>
        /// Name lookup only. It returns null when the name is not registered and never creates a
        /// placeholder. Callers that need a non-null result for unknown functions must go through
        /// the id path and FindBundle instead.
        /// </summary>
        internal static Heartbeat ReadResources(string name)
        {
	        if(FunctionsByName.TryGetValue(name, out Heartbeat Func))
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
        /// registered, such as 103, 104 and 110, stay null, and AddToBookmarks reports them as not
        /// found.
        /// </summary>
        private static Heartbeat[] CreateFunctionsById()
        {
	        Heartbeat[] result = new Heartbeat[TextViewImpl];

	        foreach(Heartbeat Func in FunctionsByName.Values)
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
        internal static Heartbeat AddToBookmarks(int id, out bool found)
        {
            // A negative id also has bit 15 set, so it takes this branch. Masking leaves it
            // negative, and the range check in GetMacroFunction rejects it.
            if ((id & 32768) != 0) return GetMacroFunction(id & (~32768), out found);
            // Ids from 768 to 32767 have no table. They are rejected here rather than indexing
            // past the end of FunctionsById.
            if (id < 0 || id >= TextViewImpl)
            {
                found = false;
                return null;
            }
            Heartbeat idn = FunctionsById[id];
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
        private static Heartbeat GetMacroFunction(int index, out bool found)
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
        /// Strict form of AddToBookmarks that throws FlxErr.ErrInvalidValue instead of returning
        /// found = false. The range in the message covers only worksheet ids, even though macro ids
        /// with bit 15 set are also accepted.
        /// </summary>
        internal static Heartbeat ParameterTest(int id)
        {
            bool found;
            Heartbeat result = AddToBookmarks(id, out found);
            if (!found) FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "Function id", id, 0, 768 - 1);
            return result;
        }

        /// <summary>
        /// Position in this array is the macro id minus 32768. The null entries hold the positions
        /// of unused ids, so the array stays aligned. Adding or removing one null shifts every
        /// later entry to the wrong id. Each non-null entry's own id must equal 32768 plus its
        /// position. Names here are fixed strings and are not read from resources. These entries
        /// are not in FunctionsByName, so ReadResources cannot find them.
        /// </summary>
        private static Heartbeat[] CreateMacroFunctions()
        {
	        return new Heartbeat[]{
	        new Heartbeat(32768, "BEEP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32769, "OPEN", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32770, "OPEN.LINKS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32771, "CLOSE.ALL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32772, "SAVE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32773, "SAVE.AS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32774, "FILE.DELETE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32775, "PAGE.SETUP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32776, "PRINT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32777, "PRINTER.SETUP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32778, "QUIT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32779, "NEW.WINDOW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32780, "ARRANGE.ALL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32781, "WINDOW.SIZE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32782, "WINDOW.MOVE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32783, "FULL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32784, "CLOSE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32785, "RUN", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(32790, "SET.PRINT.AREA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32791, "SET.PRINT.TITLES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32792, "SET.PAGE.BREAK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32793, "REMOVE.PAGE.BREAK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32794, "FONT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32795, "DISPLAY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32796, "PROTECT.DOCUMENT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32797, "PRECISION", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32798, "A1.R1C1", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32799, "CALCULATE.NOW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32800, "CALCULATION", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(32802, "DATA.FIND", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32803, "EXTRACT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32804, "DATA.DELETE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32805, "SET.DATABASE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32806, "SET.CRITERIA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32807, "SORT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32808, "DATA.SERIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32809, "TABLE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32810, "FORMAT.NUMBER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32811, "ALIGNMENT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32812, "STYLE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32813, "BORDER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32814, "CELL.PROTECTION", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32815, "COLUMN.WIDTH", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32816, "UNDO", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32817, "CUT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32818, "COPY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32819, "PASTE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32820, "CLEAR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32821, "PASTE.SPECIAL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32822, "EDIT.DELETE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32823, "INSERT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32824, "FILL.RIGHT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32825, "FILL.DOWN", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        new Heartbeat(32829, "DEFINE.NAME", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32830, "CREATE.NAMES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32831, "FORMULA.GOTO", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32832, "FORMULA.FIND", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32833, "SELECT.LAST.CELL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32834, "SHOW.ACTIVE.CELL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32835, "GALLERY.AREA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32836, "GALLERY.BAR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32837, "GALLERY.COLUMN", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32838, "GALLERY.LINE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32839, "GALLERY.PIE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32840, "GALLERY.SCATTER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32841, "COMBINATION", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32842, "PREFERRED", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32843, "ADD.OVERLAY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32844, "GRIDLINES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32845, "SET.PREFERRED", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32846, "AXES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32847, "LEGEND", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32848, "ATTACH.TEXT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32849, "ADD.ARROW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32850, "SELECT.CHART", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32851, "SELECT.PLOT.AREA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32852, "PATTERNS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32853, "MAIN.CHART", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32854, "OVERLAY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32855, "SCALE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32856, "FORMAT.LEGEND", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32857, "FORMAT.TEXT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32858, "EDIT.REPEAT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32859, "PARSE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32860, "JUSTIFY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32861, "HIDE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32862, "UNHIDE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32863, "WORKSPACE ", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32864, "FORMULA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32865, "FORMULA.FILL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32866, "FORMULA.ARRAY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32867, "DATA.FIND.NEXT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32868, "DATA.FIND.PREV", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32869, "FORMULA.FIND.NEXT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32870, "FORMULA.FIND.PREV", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32871, "ACTIVATE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32872, "ACTIVATE.NEXT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32873, "ACTIVATE.PREV", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32874, "UNLOCKED.NEXT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32875, "UNLOCKED.PREV", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32876, "COPY.PICTURE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32877, "SELECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32878, "DELETE.NAME", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32879, "DELETE.FORMAT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32880, "VLINE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32881, "HLINE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32882, "VPAGE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32883, "HPAGE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32884, "VSCROLL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32885, "HSCROLL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32886, "ALERT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32887, "NEW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32888, "CANCEL.COPY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32889, "SHOW.CLIPBOARD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32890, "MESSAGE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(32892, "PASTE.LINK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32893, "APP.ACTIVATE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32894, "DELETE.ARROW ", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32895, "ROW.HEIGHT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32896, "FORMAT.MOVE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32897, "FORMAT.SIZE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32898, "FORMULA.REPLACE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32899, "SEND.KEYS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32900, "SELECT.SPECIAL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32901, "APPLY.NAMES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32902, "REPLACE.FONT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32903, "FREEZE.PANES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32904, "SHOW.INFO", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32905, "SPLIT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32906, "ON.WINDOW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32907, "ON.DATA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32908, "DISABLE.INPUT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(32910, "OUTLINE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32911, "LIST.NAMES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32912, "FILE.CLOSE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32913, "SAVE.WORKBOOK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32914, "DATA.FORM", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32915, "COPY.CHART", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32916, "ON.TIME", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32917, "WAIT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32918, "FORMAT.FONT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32919, "FILL.UP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32920, "FILL.LEFT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32921, "DELETE.OVERLAY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(32923, "SHORT.MENUS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        new Heartbeat(32927, "SET.UPDATE.STATUS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(32929, "COLOR.PALETTE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32930, "DELETE.STYLE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32931, "WINDOW.RESTORE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32932, "WINDOW.MAXIMIZE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(32934, "CHANGE.LINK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32935, "CALCULATE.DOCUMENT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32936, "ON.KEY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32937, "APP.RESTORE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32938, "APP.MOVE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32939, "APP.SIZE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32940, "APP.MINIMIZE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32941, "APP.MAXIMIZE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32942, "BRING.TO.FRONT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32943, "SEND.TO.BACK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(32953, "MAIN.CHART.TYPE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32954, "OVERLAY.CHART.TYPE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32955, "SELECT.END", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32956, "OPEN.MAIL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32957, "SEND.MAIL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32958, "STANDARD.FONT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32959, "CONSOLIDATE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32960, "SORT.SPECIAL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32961, "GALLERY.3D.AREA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32962, "GALLERY.3D.COLUMN", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32963, "GALLERY.3D.LINE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32964, "GALLERY.3D.PIE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32965, "VIEW.3D", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32966, "GOAL.SEEK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32967, "WORKGROUP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32968, "FILL.GROUP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32969, "UPDATE.LINK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32970, "PROMOTE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32971, "DEMOTE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32972, "SHOW.DETAIL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(32974, "UNGROUP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32975, "OBJECT.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32976, "SAVE.NEW.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32977, "SHARE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32978, "SHARE.NAME", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32979, "DUPLICATE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32980, "APPLY.STYLE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32981, "ASSIGN.TO.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32982, "OBJECT.PROTECTION", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32983, "HIDE.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32984, "SET.EXTRACT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32985, "CREATE.PUBLISHER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32986, "SUBSCRIBE.TO", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32987, "ATTRIBUTES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32988, "SHOW.TOOLBAR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(32990, "PRINT.PREVIEW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32991, "EDIT.COLOR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32992, "SHOW.LEVELS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32993, "FORMAT.MAIN", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32994, "FORMAT.OVERLAY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32995, "ON.RECALC", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32996, "EDIT.SERIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(32997, "DEFINE.STYLE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(33008, "LINE.PRINT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new Heartbeat(33011, "ENTER.DATA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(33017, "GALLERY.RADAR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33018, "MERGE.STYLES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33019, "EDITION.OPTIONS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33020, "PASTE.PICTURE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33021, "PASTE.PICTURE.LINK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33022, "SPELLING", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(33024, "ZOOM", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new Heartbeat(33027, "INSERT.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33028, "WINDOW.MINIMIZE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(33033, "SOUND.NOTE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33034, "SOUND.PLAY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33035, "FORMAT.SHAPE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33036, "EXTEND.POLYGON", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33037, "FORMAT.AUTO", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new Heartbeat(33040, "GALLERY.3D.BAR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33041, "GALLERY.3D.SURFACE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33042, "FILL.AUTO", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(33044, "CUSTOMIZE.TOOLBAR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33045, "ADD.TOOL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33046, "EDIT.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33047, "ON.DOUBLECLICK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33048, "ON.ENTRY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33049, "WORKBOOK.ADD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33050, "WORKBOOK.MOVE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33051, "WORKBOOK.COPY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33052, "WORKBOOK.OPTIONS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33053, "SAVE.WORKSPACE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new Heartbeat(33056, "CHART.WIZARD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33057, "DELETE.TOOL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33058, "MOVE.TOOL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33059, "WORKBOOK.SELECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33060, "WORKBOOK.ACTIVATE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33061, "ASSIGN.TO.TOOL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(33063, "COPY.TOOL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33064, "RESET.TOOL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33065, "CONSTRAIN.NUMERIC", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33066, "PASTE.TOOL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        new Heartbeat(33070, "WORKBOOK.NEW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new Heartbeat(33073, "SCENARIO.CELLS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33074, "SCENARIO.DELETE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33075, "SCENARIO.ADD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33076, "SCENARIO.EDIT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33077, "SCENARIO.SHOW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33078, "SCENARIO.SHOW.NEXT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33079, "SCENARIO.SUMMARY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33080, "PIVOT.TABLE.WIZARD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33081, "PIVOT.FIELD.PROPERTIES ", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33082, "PIVOT.FIELD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33083, "PIVOT.ITEM", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33084, "PIVOT.ADD.FIELDS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(33086, "OPTIONS.CALCULATION", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33087, "OPTIONS.EDIT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33088, "OPTIONS.VIEW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33089, "ADDIN.MANAGER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33090, "MENU.EDITOR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33091, "ATTACH.TOOLBARS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33092, "VBAActivate", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33093, "OPTIONS.CHART", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new Heartbeat(33096, "VBA.INSERT.FILE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(33098, "VBA.PROCEDURE.DEFINITION", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(33104, "ROUTING.SLIP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(33106, "ROUTE.DOCUMENT ", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33107, "MAIL.LOGON", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new Heartbeat(33110, "INSERT.PICTURE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33111, "EDIT.TOOL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33112, "GALLERY.DOUGHNUT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(33118, "CHART.TREND", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(33120, "PIVOT.ITEM.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(33122, "WORKBOOK.INSERT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33123, "OPTIONS.TRANSITION", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33124, "OPTIONS.GENERAL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(33138, "FILTER.ADVANCED", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new Heartbeat(33141, "MAIL.ADD.MAILER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33142, "MAIL.DELETE.MAILER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33143, "MAIL.REPLY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33144, "MAIL.REPLY.ALL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33145, "MAIL.FORWARD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33146, "MAIL.NEXT.LETTER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33147, "DATA.LABEL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33148, "INSERT.TITLE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33149, "FONT.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33150, "MACRO.OPTIONS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33151, "WORKBOOK.HIDE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33152, "WORKBOOK.UNHIDE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33153, "WORKBOOK.DELETE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33154, "WORKBOOK.NAME", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(33156, "GALLERY.CUSTOM", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(33158, "ADD.CHART.AUTOFORMAT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33159, "DELETE.CHART.AUTOFORMAT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33160, "CHART.ADD.DATA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33161, "AUTO.OUTLINE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33162, "TAB.ORDER ", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33163, "SHOW.DIALOG", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33164, "SELECT.ALL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33165, "UNGROUP.SHEETS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33166, "SUBTOTAL.CREATE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33167, "SUBTOTAL.REMOVE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33168, "RENAME.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(33180, "WORKBOOK.SCROLL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33181, "WORKBOOK.NEXT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33182, "WORKBOOK.PREV", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33183, "WORKBOOK.TAB.SPLIT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33184, "FULL.SCREEN", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33185, "WORKBOOK.PROTECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new Heartbeat(33188, "SCROLLBAR.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33189, "PIVOT.SHOW.PAGES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33190, "TEXT.TO.COLUMNS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33191, "FORMAT.CHARTTYPE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33192, "LINK.FORMAT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33193, "TRACER.DISPLAY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(33198, "TRACER.NAVIGATE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33199, "TRACER.CLEAR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33200, "TRACER.ERROR", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33201, "PIVOT.FIELD.GROUP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33202, "PIVOT.FIELD.UNGROUP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33203, "CHECKBOX.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33204, "LABEL.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33205, "LISTBOX.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33206, "EDITBOX.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33207, "PIVOT.REFRESH", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33208, "LINK.COMBO", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33209, "OPEN.TEXT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33210, "HIDE.DIALOG", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33211, "SET.DIALOG.FOCUS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33212, "ENABLE.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33213, "PUSHBUTTON.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33214, "SET.DIALOG.DEFAULT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33215, "FILTER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33216, "FILTER.SHOW.ALL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33217, "CLEAR.OUTLINE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33218, "FUNCTION.WIZARD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33219, "ADD.LIST.ITEM", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33220, "SET.LIST.ITEM", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33221, "REMOVE.LIST.ITEM", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33222, "SELECT.LIST.ITEM", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33223, "SET.CONTROL.VALUE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33224, "SAVE.COPY.AS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(33226, "OPTIONS.LISTS.ADD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33227, "OPTIONS.LISTS.DELETE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33228, "SERIES.AXES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33229, "SERIES.X", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33230, "SERIES.Y", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33231, "ERRORBAR.X", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33232, "ERRORBAR.Y", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33233, "FORMAT.CHART", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33234, "SERIES.ORDER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33235, "MAIL.LOGOFF", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33236, "CLEAR.ROUTING.SLIP", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33237, "APP.ACTIVATE.MICROSOFT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33238, "MAIL.EDIT.MAILER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33239, "ON.SHEET", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33240, "STANDARD.WIDTH", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33241, "SCENARIO.MERGE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33242, "SUMMARY.INFO", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33243, "FIND.FILE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33244, "ACTIVE.CELL.FONT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33245, "ENABLE.TIPWIZARD", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33246, "VBA.MAKE.ADDIN", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(33248, "INSERTDATATABLE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33249, "WORKGROUP.OPTIONS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33250, "MAIL.SEND.MAILER", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        new Heartbeat(33253, "AUTOCORRECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        new Heartbeat(33257, "POST.DOCUMENT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(33259, "PICKLIST", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(33261, "VIEW.SHOW", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33262, "VIEW.DEFINE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33263, "VIEW.DELETE ", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(33277, "SHEET.BACKGROUND", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33278, "INSERT.MAP.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33279, "OPTIONS.MENONO", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(33285, "MSOCHECKS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33286, "NORMAL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33287, "LAYOUT", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33288, "RM.PRINT.AREA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33289, "CLEAR.PRINT.AREA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33290, "ADD.PRINT.AREA", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33291, "MOVE.BRK", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(33313, "HIDECURR.NOTE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33314, "HIDEALL.NOTES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33315, "DELETE.NOTE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33316, "TRAVERSE.NOTES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33317, "ACTIVATE.NOTES", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(33388, "PROTECT.REVISIONS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        new Heartbeat(33389, "UNPROTECT.REVISIONS", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(33415, "OPTIONS.ME", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(33421, "WEB.PUBLISH", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(33435, "NEWWEBQUERY", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(33441, "PIVOT.TABLE.CHART", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(33521, "OPTIONS.SAVE", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        new Heartbeat(33523, "OPTIONS.SPELL", 0, 255, true, TFmReturnType.Value, "V"),	//Do not localize
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        null,
	        new Heartbeat(33576, "HIDEALL.INKANNOTS", 0, 255, true, TFmReturnType.Value, "V")	//Do not localize
	        };



        }
        #endregion
                
    #region Variables
        /// <summary>
        /// Cache of placeholders created by FindBundle, keyed by the requested id. It is only read
        /// or written under UnknownFunctionsLock.
        /// </summary>
        private static readonly Dictionary<int, Heartbeat> UnknownFunctions = new Dictionary<int, Heartbeat>();
        private static readonly Lock UnknownFunctionsLock = new();
        /// <summary>
        /// Does not depend on any other static field, so its position among the initializers does
        /// not matter.
        /// </summary>
        private static readonly Heartbeat[] MacroFunctions = CreateMacroFunctions();
        /// <summary>
        /// Must stay after FunctionsByName, because CreateFunctionsById enumerates that table while
        /// this initializer runs.
        /// </summary>
        private static readonly Heartbeat[] FunctionsById = CreateFunctionsById();
        #endregion
    }
}
