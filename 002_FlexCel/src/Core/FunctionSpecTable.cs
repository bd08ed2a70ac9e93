/*
 * Builds the tables that map Excel function names and numeric ids to TFunctionSpec records, once
 * per process during type initialization, and answers lookups against them. ThreadCulture
 * registers each built-in function under the name that FunctionNamesResourceManager returns for
 * its key. TestSelect then copies those same objects into a 768-slot array indexed by id.
 * BeginPutBlock fills a separate array for macro commands, whose ids have bit 0x8000 set.
 * GetByName searches only the name-keyed collection, TryGetById picks one array or the other by
 * that bit, and GetById turns a miss into an ErrInvalidValue exception through FlxMessages. After
 * initialization the shown code only reads the three static tables; the one table that grows is
 * the placeholder cache that GetUnknown fills under its lock.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;

namespace FlexCel.Core
{
	/// <summary>
	/// Returns information about a built-in excel function.
	/// </summary>
	internal static class FunctionSpecTable
	{
		/// <summary>
		/// This dictionary contains all built in Excel functions.
		/// </summary>
		private static readonly ImplicitCast FunctionSpecs = ThreadCulture();

		/// <summary>
		/// Holds placeholder entries made by GetUnknown, keyed by the requested id. Entries are
		/// only added and never removed, so each id maps to one instance for the life of the
		/// process.
		/// </summary>
		private static readonly Dictionary<int, TFunctionSpec> UnknownFunctions = new Dictionary<int, TFunctionSpec>();

		/// <summary>
		/// The monitor for every read and write of UnknownFunctions. Dictionary is not safe for
		/// concurrent writers, so any new access to that dictionary must also take this lock.
		/// </summary>
		private static readonly Lock UnknownFunctionsLock = new Lock();

		/// <summary>
		/// Indexed by macro id minus 0x8000, with null slots for ids that have no command.
		/// TryGetById sends ids with bit 0x8000 set here instead of to FunctionsById.
		/// </summary>
		private static readonly TFunctionSpec[] MacroFunctions = BeginPutBlock();

		/// <summary>
		/// Built from FunctionSpecs, so this field must stay declared after FunctionSpecs. Static
		/// initializers run in text order, and moving this line above FunctionSpecs would make
		/// TestSelect enumerate a null collection while the type is being initialized.
		/// </summary>
		private static readonly TFunctionSpec[] FunctionsById = TestSelect();

		/// <summary>
		/// Number of slots for built-in function ids.
		/// </summary>
		internal const int IdCount = 768;

		/// <summary>
		/// Returns the information for a function id that is not known, creating it the first time it is requested.
		/// </summary>
		public static TFunctionSpec GetUnknown(int id)
		{
			// The lookup and the insert run under one lock. Two threads asking for the same
			// unknown id therefore get the same object, and neither thread's Add can fail on a
			// duplicate key.
			lock (UnknownFunctionsLock)
			{
				// On a hit, fi receives the cached placeholder. On a miss it is overwritten by the
				// new spec below, so the default value left by the failed lookup is never
				// returned.
				TFunctionSpec fi;
				// A repeat request returns the cached instance, so callers can compare
				// placeholders by reference.
				if (UnknownFunctions.TryGetValue(id, out fi)) return fi;
				// The placeholder accepts 0 to 255 arguments of class "V" and returns a value. For
				// example, id 300 gets the name "Unknown300". It is not added to FunctionSpecs or
				// FunctionsById, so it is never found by name or through TryGetById.
				fi = new TFunctionSpec(id, "Unknown" + id.ToString(), 0, 255, true, TFmReturnType.Value, "V");
				// Add is reached only after TryGetValue missed for this id, and both steps hold
				// UnknownFunctionsLock. No other thread can insert the same key in between, so the
				// key is always new here.
				UnknownFunctions.Add(id, fi);
				// The stored object is also the one returned, so a later GetUnknown(1000) from any
				// thread gets this same "Unknown1000" instance. GetUnknown does not consult
				// FunctionsById. GetUnknown(4) still builds a separate "Unknown4" instead of
				// returning SUM.
				return fi;
			}
		}

		/// <summary>
		/// Loads all built in functions to dictionaries with their names in the different locales.
		/// </summary>
		private static ImplicitCast ThreadCulture()
		{
			// Function names come from the FunctionNames resources. The resource key, such as
			// "SUM", is fixed, and the returned name is what GetByName later matches against.
			ResourceManager rm = new FunctionNamesResourceManager();
			// Each entry below passes, in order: id, name, minimum and maximum argument count, a
			// flag, the return kind, and the argument class string. Entries from GOTO on may pass
			// extra trailing arguments.
			ImplicitCast ret = new ImplicitCast();

			// Argument class strings can be shorter than the maximum argument count. COUNT, for
			// example, lists one class "R" but accepts up to 255 arguments.
			EmitSetResult(ret, new TFunctionSpec(0, rm.GetString("COUNT"), 1, 255, true, TFmReturnType.Value, "R"));
			// IF returns Ref rather than Value. INDEX, OFFSET, ABSREF, RELREF, ARGUMENT, CHOOSE,
			// INDIRECT, XLOOKUP and SINGLE are the other Ref entries. Its class string "VRR" has
			// one letter per possible argument: the first argument is V and the second and third
			// are R. With a minimum of 2, the third class applies only when a third argument is
			// present.
			EmitSetResult(ret, new TFunctionSpec(1, rm.GetString("IF"), 2, 3, true, TFmReturnType.Ref, "VRR"));
			// ISNA takes exactly one argument, so its minimum and maximum are both 1 and its class
			// string is a single "V". Most one-argument entries below repeat this 1, 1, "V"
			// pattern.
			EmitSetResult(ret, new TFunctionSpec(2, rm.GetString("ISNA"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(3, rm.GetString("ISERROR"), 1, 1, true, TFmReturnType.Value, "V"));
			// SUM shares COUNT's layout of at least 1 and at most 255 arguments with the
			// one-letter class string "R". A call with 300 arguments is above the declared
			// maximum, and a call with none is below the minimum.
			EmitSetResult(ret, new TFunctionSpec(4, rm.GetString("SUM"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(5, rm.GetString("AVERAGE"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(6, rm.GetString("MIN"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(7, rm.GetString("MAX"), 1, 255, true, TFmReturnType.Value, "R"));
			// ROW and COLUMN have a minimum of 0, so they may be called with no argument. Their
			// single class "R" covers the optional one.
			EmitSetResult(ret, new TFunctionSpec(8, rm.GetString("ROW"), 0, 1, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(9, rm.GetString("COLUMN"), 0, 1, true, TFmReturnType.Value, "R"));
			// NA takes no arguments and uses "-" as its class string instead of a letter. PI,
			// TRUE, FALSE, RAND, NOW, TODAY and ELSE do the same. STEP, CALLER, ACTIVE_CELL, BREAK
			// and END_IF also take no arguments but use "V", so "-" does not mark every
			// zero-argument entry.
			EmitSetResult(ret, new TFunctionSpec(10, rm.GetString("NA"), 0, 0, true, TFmReturnType.Value, "-"));
			// NPV requires 2 arguments and lists classes "VR": the first argument is V and the
			// second R. Arguments three through 255 lie beyond the end of the string.
			EmitSetResult(ret, new TFunctionSpec(11, rm.GetString("NPV"), 2, 255, true, TFmReturnType.Value, "VR"));
			EmitSetResult(ret, new TFunctionSpec(12, rm.GetString("STDEV"), 1, 255, true, TFmReturnType.Value, "R"));
			// DOLLAR gives one class per possible argument, "VV" for a maximum of 2, even though
			// only the first is required. FIXED does the same with "VVV" for its maximum of 3.
			EmitSetResult(ret, new TFunctionSpec(13, rm.GetString("DOLLAR"), 1, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(14, rm.GetString("FIXED"), 1, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(15, rm.GetString("SIN"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(16, rm.GetString("COS"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(17, rm.GetString("TAN"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(18, rm.GetString("ATAN"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(19, rm.GetString("PI"), 0, 0, true, TFmReturnType.Value, "-"));
			EmitSetResult(ret, new TFunctionSpec(20, rm.GetString("SQRT"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(21, rm.GetString("EXP"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(22, rm.GetString("LN"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(23, rm.GetString("LOG10"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(24, rm.GetString("ABS"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(25, rm.GetString("INT"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(26, rm.GetString("SIGN"), 1, 1, true, TFmReturnType.Value, "V"));
			// ROUND has a fixed arity: minimum and maximum are both 2, so calls with one argument
			// or with three are outside the declared range.
			EmitSetResult(ret, new TFunctionSpec(27, rm.GetString("ROUND"), 2, 2, true, TFmReturnType.Value, "VV"));
			// LOOKUP uses the same 2 to 3 "VRR" layout as IF but returns Value. The return kind is
			// set per entry and does not follow from the classes.
			EmitSetResult(ret, new TFunctionSpec(28, rm.GetString("LOOKUP"), 2, 3, true, TFmReturnType.Value, "VRR"));
			// INDEX returns Ref and takes 2 to 4 arguments classed "RVVV". The first argument is R
			// and every later one is V.
			EmitSetResult(ret, new TFunctionSpec(29, rm.GetString("INDEX"), 2, 4, true, TFmReturnType.Ref, "RVVV"));
			EmitSetResult(ret, new TFunctionSpec(30, rm.GetString("REPT"), 2, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(31, rm.GetString("MID"), 3, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(32, rm.GetString("LEN"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(33, rm.GetString("VALUE"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(34, rm.GetString("TRUE"), 0, 0, true, TFmReturnType.Value, "-"));
			EmitSetResult(ret, new TFunctionSpec(35, rm.GetString("FALSE"), 0, 0, true, TFmReturnType.Value, "-"));
			// AND and OR accept 1 to 255 arguments classed "R", the same layout as SUM. NOT, two
			// entries later, takes exactly one "V".
			EmitSetResult(ret, new TFunctionSpec(36, rm.GetString("AND"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(37, rm.GetString("OR"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(38, rm.GetString("NOT"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(39, rm.GetString("MOD"), 2, 2, true, TFmReturnType.Value, "VV"));
			// DCOUNT takes exactly three arguments, all of class R. DSUM through DSTDEV, DVAR,
			// DPRODUCT, DSTDEVP, DVARP, DCOUNTA and DGET share this 3, 3, "RRR" layout.
			EmitSetResult(ret, new TFunctionSpec(40, rm.GetString("DCOUNT"), 3, 3, true, TFmReturnType.Value, "RRR"));
			EmitSetResult(ret, new TFunctionSpec(41, rm.GetString("DSUM"), 3, 3, true, TFmReturnType.Value, "RRR"));
			EmitSetResult(ret, new TFunctionSpec(42, rm.GetString("DAVERAGE"), 3, 3, true, TFmReturnType.Value, "RRR"));
			EmitSetResult(ret, new TFunctionSpec(43, rm.GetString("DMIN"), 3, 3, true, TFmReturnType.Value, "RRR"));
			EmitSetResult(ret, new TFunctionSpec(44, rm.GetString("DMAX"), 3, 3, true, TFmReturnType.Value, "RRR"));
			EmitSetResult(ret, new TFunctionSpec(45, rm.GetString("DSTDEV"), 3, 3, true, TFmReturnType.Value, "RRR"));
			// VAR, with the 1 to 255 "R" layout, sits among the three-R database entries.
			// Registration order does not group entries by kind, and nothing depends on that
			// order, because entries are keyed by name and placed in FunctionsById by id.
			EmitSetResult(ret, new TFunctionSpec(46, rm.GetString("VAR"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(47, rm.GetString("DVAR"), 3, 3, true, TFmReturnType.Value, "RRR"));
			EmitSetResult(ret, new TFunctionSpec(48, rm.GetString("TEXT"), 2, 2, true, TFmReturnType.Value, "VV"));
			// LINEST, TREND, LOGEST and GROWTH return Array and take 1 to 4 arguments. LINEST and
			// LOGEST end in "VV", while TREND and GROWTH end in "RV", so the third argument is R
			// only for the latter pair.
			EmitSetResult(ret, new TFunctionSpec(49, rm.GetString("LINEST"), 1, 4, true, TFmReturnType.Array, "RRVV"));
			EmitSetResult(ret, new TFunctionSpec(50, rm.GetString("TREND"), 1, 4, true, TFmReturnType.Array, "RRRV"));
			EmitSetResult(ret, new TFunctionSpec(51, rm.GetString("LOGEST"), 1, 4, true, TFmReturnType.Array, "RRVV"));
			EmitSetResult(ret, new TFunctionSpec(52, rm.GetString("GROWTH"), 1, 4, true, TFmReturnType.Array, "RRRV"));
			// GOTO, HALT and RETURN pass ConversionAux.GetterRole right after the class string,
			// with no boolean before it. Later groups place a true, or a true and false, in that
			// position, so the shape of the trailing arguments changes from group to group.
			EmitSetResult(ret, new TFunctionSpec(53, rm.GetString("GOTO"), 1, 1, true, TFmReturnType.Value, "R", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(54, rm.GetString("HALT"), 0, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(55, rm.GetString("RETURN"), 0, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			// PV, FV, NPER and PMT need at least 3 of their 5 arguments and list five V classes.
			// RATE extends this to 6 arguments with six V classes.
			EmitSetResult(ret, new TFunctionSpec(56, rm.GetString("PV"), 3, 5, true, TFmReturnType.Value, "VVVVV"));
			EmitSetResult(ret, new TFunctionSpec(57, rm.GetString("FV"), 3, 5, true, TFmReturnType.Value, "VVVVV"));
			EmitSetResult(ret, new TFunctionSpec(58, rm.GetString("NPER"), 3, 5, true, TFmReturnType.Value, "VVVVV"));
			EmitSetResult(ret, new TFunctionSpec(59, rm.GetString("PMT"), 3, 5, true, TFmReturnType.Value, "VVVVV"));
			EmitSetResult(ret, new TFunctionSpec(60, rm.GetString("RATE"), 3, 6, true, TFmReturnType.Value, "VVVVVV"));
			// MIRR and IRR give their first argument class R and the rest class V.
			EmitSetResult(ret, new TFunctionSpec(61, rm.GetString("MIRR"), 3, 3, true, TFmReturnType.Value, "RVV"));
			EmitSetResult(ret, new TFunctionSpec(62, rm.GetString("IRR"), 1, 2, true, TFmReturnType.Value, "RV"));
			// RAND passes false for the fifth argument. NOW, OFFSET, CELL, INDIRECT, TODAY and
			// RANDARRAY below do the same, and every other registered function passes true.
			EmitSetResult(ret, new TFunctionSpec(63, rm.GetString("RAND"), 0, 0, false, TFmReturnType.Value, "-"));
			// MATCH takes 2 or 3 arguments classed "VRR". The first argument is V and the
			// following ones are R.
			EmitSetResult(ret, new TFunctionSpec(64, rm.GetString("MATCH"), 2, 3, true, TFmReturnType.Value, "VRR"));
			// DATE and TIME take exactly three V arguments. DAY, MONTH, YEAR, HOUR, MINUTE and
			// SECOND after them take exactly one.
			EmitSetResult(ret, new TFunctionSpec(65, rm.GetString("DATE"), 3, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(66, rm.GetString("TIME"), 3, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(67, rm.GetString("DAY"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(68, rm.GetString("MONTH"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(69, rm.GetString("YEAR"), 1, 1, true, TFmReturnType.Value, "V"));
			// WEEKDAY allows an optional second argument, giving a range of 1 to 2 and the class
			// string "VV".
			EmitSetResult(ret, new TFunctionSpec(70, rm.GetString("WEEKDAY"), 1, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(71, rm.GetString("HOUR"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(72, rm.GetString("MINUTE"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(73, rm.GetString("SECOND"), 1, 1, true, TFmReturnType.Value, "V"));
			// NOW passes false for the fifth constructor argument, like RAND, and takes no
			// arguments with class "-".
			EmitSetResult(ret, new TFunctionSpec(74, rm.GetString("NOW"), 0, 0, false, TFmReturnType.Value, "-"));
			// AREAS, ROWS and COLUMNS each take exactly one argument of class R.
			EmitSetResult(ret, new TFunctionSpec(75, rm.GetString("AREAS"), 1, 1, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(76, rm.GetString("ROWS"), 1, 1, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(77, rm.GetString("COLUMNS"), 1, 1, true, TFmReturnType.Value, "R"));
			// OFFSET combines false for the fifth argument with a Ref return kind. It takes 3 to 5
			// arguments classed "RVVVV".
			EmitSetResult(ret, new TFunctionSpec(78, rm.GetString("OFFSET"), 3, 5, false, TFmReturnType.Ref, "RVVVV"));
			// ABSREF and RELREF return Ref and pass ConversionAux.GetterRole. Both take exactly
			// two arguments, yet list "RVV", a class string one letter longer than the maximum.
			EmitSetResult(ret, new TFunctionSpec(79, rm.GetString("ABSREF"), 2, 2, true, TFmReturnType.Ref, "RVV", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(80, rm.GetString("RELREF"), 2, 2, true, TFmReturnType.Ref, "RVV", ConversionAux.GetterRole));
			// ARGUMENT takes 1 to 3 arguments, but its class string has only "V", so its second
			// and third arguments lie beyond the string.
			EmitSetResult(ret, new TFunctionSpec(81, rm.GetString("ARGUMENT"), 1, 3, true, TFmReturnType.Ref, "V", ConversionAux.GetterRole));
			// SEARCH takes 2 or 3 V arguments. FIND, FINDB and SEARCHB use the same 2, 3, "VVV"
			// shape.
			EmitSetResult(ret, new TFunctionSpec(82, rm.GetString("SEARCH"), 2, 3, true, TFmReturnType.Value, "VVV"));
			// TRANSPOSE and the other array-returning entries use TFmReturnType.Array, so callers
			// can tell them apart from plain Value results.
			EmitSetResult(ret, new TFunctionSpec(83, rm.GetString("TRANSPOSE"), 1, 1, true, TFmReturnType.Array, "A"));
			// ERROR accepts zero arguments even though its class string lists one class.
			EmitSetResult(ret, new TFunctionSpec(84, rm.GetString("ERROR"), 0, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(85, rm.GetString("STEP"), 0, 0, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			// TYPE passes a single extra true after the class string and no GetterRole. No other
			// entry in this list has that shape.
			EmitSetResult(ret, new TFunctionSpec(86, rm.GetString("TYPE"), 1, 1, true, TFmReturnType.Value, "V", true));
			// ECHO through RESULT (87 to 96) pass true followed by ConversionAux.GetterRole.
			// REGISTER, CALL and the entries 151 to 161 use the same pair.
			EmitSetResult(ret, new TFunctionSpec(87, rm.GetString("ECHO"), 0, 1, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(88, rm.GetString("SET_NAME"), 1, 2, true, TFmReturnType.Value, "VR", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(89, rm.GetString("CALLER"), 0, 0, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(90, rm.GetString("DEREF"), 1, 1, true, TFmReturnType.Value, "R", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(91, rm.GetString("WINDOWS"), 0, 2, true, TFmReturnType.Value, "VV", true, ConversionAux.GetterRole));
			// SERIES needs at least 4 and at most 5 arguments, but lists only the single class
			// "V".
			EmitSetResult(ret, new TFunctionSpec(92, rm.GetString("SERIES"), 4, 5, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(93, rm.GetString("DOCUMENTS"), 0, 2, true, TFmReturnType.Value, "VV", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(94, rm.GetString("ACTIVE_CELL"), 0, 0, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(95, rm.GetString("SELECTION"), 0, 0, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(96, rm.GetString("RESULT"), 0, 1, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(97, rm.GetString("ATAN2"), 2, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(98, rm.GetString("ASIN"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(99, rm.GetString("ACOS"), 1, 1, true, TFmReturnType.Value, "V"));
			// CHOOSE returns Ref and takes 2 to 255 arguments listed as "VR". The first argument
			// is V and the second R.
			EmitSetResult(ret, new TFunctionSpec(100, rm.GetString("CHOOSE"), 2, 255, true, TFmReturnType.Ref, "VR"));
			// HLOOKUP and VLOOKUP take 3 or 4 arguments classed "VRRV", so the optional fourth is
			// V.
			EmitSetResult(ret, new TFunctionSpec(101, rm.GetString("HLOOKUP"), 3, 4, true, TFmReturnType.Value, "VRRV"));
			EmitSetResult(ret, new TFunctionSpec(102, rm.GetString("VLOOKUP"), 3, 4, true, TFmReturnType.Value, "VRRV"));
			// Ids 103, 104 and 110 are not registered, so their FunctionsById slots stay null and
			// TryGetById reports them as not found. The same holds for every other gap in this
			// list.
			EmitSetResult(ret, new TFunctionSpec(105, rm.GetString("ISREF"), 1, 1, true, TFmReturnType.Value, "R"));
			// GET_FORMULA, GET_NAME and SET_VALUE fill ids 106 to 108 and pass GetterRole without
			// a boolean. SET_VALUE's "RV" makes its first argument class R.
			EmitSetResult(ret, new TFunctionSpec(106, rm.GetString("GET_FORMULA"), 1, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(107, rm.GetString("GET_NAME"), 1, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(108, rm.GetString("SET_VALUE"), 2, 2, true, TFmReturnType.Value, "RV", ConversionAux.GetterRole));
			// LOG takes 1 or 2 arguments with "VV". Id 110, right after it, has no entry.
			EmitSetResult(ret, new TFunctionSpec(109, rm.GetString("LOG"), 1, 2, true, TFmReturnType.Value, "VV"));
			// CHAR resumes at 111, so a lookup of 110 finds a null slot.
			EmitSetResult(ret, new TFunctionSpec(111, rm.GetString("CHAR"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(112, rm.GetString("LOWER"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(113, rm.GetString("UPPER"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(114, rm.GetString("PROPER"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(115, rm.GetString("LEFT"), 1, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(116, rm.GetString("RIGHT"), 1, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(117, rm.GetString("EXACT"), 2, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(118, rm.GetString("TRIM"), 1, 1, true, TFmReturnType.Value, "V"));
			// REPLACE is fixed at 4 arguments. SUBSTITUTE, next, lists the same four V classes but
			// requires only 3.
			EmitSetResult(ret, new TFunctionSpec(119, rm.GetString("REPLACE"), 4, 4, true, TFmReturnType.Value, "VVVV"));
			EmitSetResult(ret, new TFunctionSpec(120, rm.GetString("SUBSTITUTE"), 3, 4, true, TFmReturnType.Value, "VVVV"));
			// CODE is 121. The next registered id is FIND at 124, so TryGetById(122) and
			// TryGetById(123) land on null slots and report not found.
			EmitSetResult(ret, new TFunctionSpec(121, rm.GetString("CODE"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(124, rm.GetString("FIND"), 2, 3, true, TFmReturnType.Value, "VVV"));
			// CELL passes false for the fifth argument and takes 1 or 2 arguments. "VR" makes its
			// second argument class R.
			EmitSetResult(ret, new TFunctionSpec(125, rm.GetString("CELL"), 1, 2, false, TFmReturnType.Value, "VR"));
			// ISERR, ISTEXT, ISNUMBER and ISBLANK (126 to 129) take exactly one V argument. ISREF
			// at 105 takes R instead.
			EmitSetResult(ret, new TFunctionSpec(126, rm.GetString("ISERR"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(127, rm.GetString("ISTEXT"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(128, rm.GetString("ISNUMBER"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(129, rm.GetString("ISBLANK"), 1, 1, true, TFmReturnType.Value, "V"));
			// T and N take one argument of class R, unlike the V used by most one-argument
			// entries.
			EmitSetResult(ret, new TFunctionSpec(130, rm.GetString("T"), 1, 1, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(131, rm.GetString("N"), 1, 1, true, TFmReturnType.Value, "R"));
			// DATEVALUE is 140. Ids 132 to 139 have no entry and stay null in FunctionsById.
			EmitSetResult(ret, new TFunctionSpec(140, rm.GetString("DATEVALUE"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(141, rm.GetString("TIMEVALUE"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(142, rm.GetString("SLN"), 3, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(143, rm.GetString("SYD"), 4, 4, true, TFmReturnType.Value, "VVVV"));
			// DDB takes 4 or 5 arguments, while SLN and SYD before it are fixed at 3 and 4.
			EmitSetResult(ret, new TFunctionSpec(144, rm.GetString("DDB"), 4, 5, true, TFmReturnType.Value, "VVVVV"));
			// INDIRECT, like OFFSET, combines false with a Ref return, and takes 1 or 2 V
			// arguments. Ids 145 to 147 before it are unregistered.
			EmitSetResult(ret, new TFunctionSpec(148, rm.GetString("INDIRECT"), 1, 2, false, TFmReturnType.Ref, "VV"));
			// REGISTER and CALL cap their arguments at 32 instead of 255 and list only "V".
			EmitSetResult(ret, new TFunctionSpec(149, rm.GetString("REGISTER"), 1, 32, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(150, rm.GetString("CALL"), 1, 32, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(151, rm.GetString("ADD_BAR"), 0, 1, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(152, rm.GetString("ADD_MENU"), 2, 4, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(153, rm.GetString("ADD_COMMAND"), 3, 5, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(154, rm.GetString("ENABLE_COMMAND"), 4, 5, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(155, rm.GetString("CHECK_COMMAND"), 4, 5, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(156, rm.GetString("RENAME_COMMAND"), 4, 5, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(157, rm.GetString("SHOW_BAR"), 0, 1, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(158, rm.GetString("DELETE_MENU"), 2, 3, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(159, rm.GetString("DELETE_COMMAND"), 3, 4, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(160, rm.GetString("GET_CHART_ITEM"), 1, 3, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(161, rm.GetString("DIALOG_BOX"), 1, 1, true, TFmReturnType.Value, "V", true, ConversionAux.GetterRole));
			// CLEAN at 162 goes back to a plain one-argument entry after the run of GetterRole
			// entries.
			EmitSetResult(ret, new TFunctionSpec(162, rm.GetString("CLEAN"), 1, 1, true, TFmReturnType.Value, "V"));
			// MDETERM takes an "A" argument yet returns Value, while MINVERSE and MMULT, with the
			// same class, return Array. The return kind, not the class, is what marks an array
			// result.
			EmitSetResult(ret, new TFunctionSpec(163, rm.GetString("MDETERM"), 1, 1, true, TFmReturnType.Value, "A"));
			EmitSetResult(ret, new TFunctionSpec(164, rm.GetString("MINVERSE"), 1, 1, true, TFmReturnType.Array, "A"));
			EmitSetResult(ret, new TFunctionSpec(165, rm.GetString("MMULT"), 2, 2, true, TFmReturnType.Array, "AA"));
			// IPMT and PPMT take 4 to 6 V arguments. Id 166, between MMULT and IPMT, is
			// unregistered.
			EmitSetResult(ret, new TFunctionSpec(167, rm.GetString("IPMT"), 4, 6, true, TFmReturnType.Value, "VVVVVV"));
			EmitSetResult(ret, new TFunctionSpec(168, rm.GetString("PPMT"), 4, 6, true, TFmReturnType.Value, "VVVVVV"));
			EmitSetResult(ret, new TFunctionSpec(169, rm.GetString("COUNTA"), 1, 255, true, TFmReturnType.Value, "R"));
			// CANCEL_KEY passes false for the fifth argument together with GetterRole. So do 171
			// to 182, GET_CELL through GET_DOCUMENT (185 to 188), and ELSE through FOR_CELL (223
			// to 226).
			EmitSetResult(ret, new TFunctionSpec(170, rm.GetString("CANCEL_KEY"), 1, 2, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			// FOR accepts 3 or 4 arguments with one class "V"; WHILE takes exactly one.
			EmitSetResult(ret, new TFunctionSpec(171, rm.GetString("FOR"), 3, 4, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(172, rm.GetString("WHILE"), 1, 1, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			// BREAK and NEXT take no arguments but use "V" rather than "-".
			EmitSetResult(ret, new TFunctionSpec(173, rm.GetString("BREAK"), 0, 0, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(174, rm.GetString("NEXT"), 0, 0, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(175, rm.GetString("INITIATE"), 2, 2, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(176, rm.GetString("REQUEST"), 2, 2, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(177, rm.GetString("POKE"), 3, 3, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(178, rm.GetString("EXECUTE"), 2, 2, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(179, rm.GetString("TERMINATE"), 1, 1, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(180, rm.GetString("RESTART"), 0, 1, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(181, rm.GetString("HELP"), 0, 1, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(182, rm.GetString("GET_BAR"), 0, 4, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			// PRODUCT at 183 breaks the run of false entries with true and the 1 to 255 "R"
			// layout. FACT, next, takes a single V.
			EmitSetResult(ret, new TFunctionSpec(183, rm.GetString("PRODUCT"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(184, rm.GetString("FACT"), 1, 1, true, TFmReturnType.Value, "V"));
			// GET_CELL at 185 has the class string "VR", so its optional second argument is R.
			EmitSetResult(ret, new TFunctionSpec(185, rm.GetString("GET_CELL"), 1, 2, false, TFmReturnType.Value, "VR", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(186, rm.GetString("GET_WORKSPACE"), 1, 1, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(187, rm.GetString("GET_WINDOW"), 1, 2, false, TFmReturnType.Value, "VV", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(188, rm.GetString("GET_DOCUMENT"), 1, 2, false, TFmReturnType.Value, "VV", ConversionAux.GetterRole));
			// DPRODUCT reuses the three-R layout of the database entries at id 189.
			EmitSetResult(ret, new TFunctionSpec(189, rm.GetString("DPRODUCT"), 3, 3, true, TFmReturnType.Value, "RRR"));
			EmitSetResult(ret, new TFunctionSpec(190, rm.GetString("ISNONTEXT"), 1, 1, true, TFmReturnType.Value, "V"));
			// GET_NOTE and NOTE allow zero arguments even though their class string lists one
			// class.
			EmitSetResult(ret, new TFunctionSpec(191, rm.GetString("GET_NOTE"), 0, 3, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(192, rm.GetString("NOTE"), 0, 4, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			// STDEVP and VARP use the same 1 to 255 "R" layout as STDEV and VAR.
			EmitSetResult(ret, new TFunctionSpec(193, rm.GetString("STDEVP"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(194, rm.GetString("VARP"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(195, rm.GetString("DSTDEVP"), 3, 3, true, TFmReturnType.Value, "RRR"));
			EmitSetResult(ret, new TFunctionSpec(196, rm.GetString("DVARP"), 3, 3, true, TFmReturnType.Value, "RRR"));
			// TRUNC takes an optional second argument, so its range is 1 to 2.
			EmitSetResult(ret, new TFunctionSpec(197, rm.GetString("TRUNC"), 1, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(198, rm.GetString("ISLOGICAL"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(199, rm.GetString("DCOUNTA"), 3, 3, true, TFmReturnType.Value, "RRR"));
			// DELETE_BAR and UNREGISTER end this block at 201. Ids 202 and 203 are unregistered,
			// and USDOLLAR resumes at 204.
			EmitSetResult(ret, new TFunctionSpec(200, rm.GetString("DELETE_BAR"), 1, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(201, rm.GetString("UNREGISTER"), 1, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(204, rm.GetString("USDOLLAR"), 1, 2, true, TFmReturnType.Value, "VV"));
			// FINDB through LENB (205 to 211) repeat the ranges and class strings of FIND, SEARCH,
			// REPLACE, LEFT, RIGHT, MID and LEN one for one.
			EmitSetResult(ret, new TFunctionSpec(205, rm.GetString("FINDB"), 2, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(206, rm.GetString("SEARCHB"), 2, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(207, rm.GetString("REPLACEB"), 4, 4, true, TFmReturnType.Value, "VVVV"));
			EmitSetResult(ret, new TFunctionSpec(208, rm.GetString("LEFTB"), 1, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(209, rm.GetString("RIGHTB"), 1, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(210, rm.GetString("MIDB"), 3, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(211, rm.GetString("LENB"), 1, 1, true, TFmReturnType.Value, "V"));
			// ROUNDUP and ROUNDDOWN share ROUND's fixed count of 2.
			EmitSetResult(ret, new TFunctionSpec(212, rm.GetString("ROUNDUP"), 2, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(213, rm.GetString("ROUNDDOWN"), 2, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(214, rm.GetString("ASC"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(215, rm.GetString("DBSC"), 1, 1, true, TFmReturnType.Value, "V"));
			// RANK lists "VRV": the first argument V, the second R and the optional third V.
			// RANK_EQ and RANK_AVG later use the same 2, 3, "VRV".
			EmitSetResult(ret, new TFunctionSpec(216, rm.GetString("RANK"), 2, 3, true, TFmReturnType.Value, "VRV"));
			// ADDRESS resumes at 219 after the unregistered 217 and 218, and takes 2 to 5 V
			// arguments.
			EmitSetResult(ret, new TFunctionSpec(219, rm.GetString("ADDRESS"), 2, 5, true, TFmReturnType.Value, "VVVVV"));
			EmitSetResult(ret, new TFunctionSpec(220, rm.GetString("DAYS360"), 2, 3, true, TFmReturnType.Value, "VVV"));
			// TODAY at 221 is the last entry in the list that takes no arguments and passes false
			// with "-".
			EmitSetResult(ret, new TFunctionSpec(221, rm.GetString("TODAY"), 0, 0, false, TFmReturnType.Value, "-"));
			// VDB requires 5 arguments and allows 7, and its class string has seven V letters, one
			// for each possible argument.
			EmitSetResult(ret, new TFunctionSpec(222, rm.GetString("VDB"), 5, 7, true, TFmReturnType.Value, "VVVVVVV"));
			// ELSE combines "-" with false and GetterRole. ELSE_IF, END_IF and FOR_CELL after it
			// use "V".
			EmitSetResult(ret, new TFunctionSpec(223, rm.GetString("ELSE"), 0, 0, false, TFmReturnType.Value, "-", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(224, rm.GetString("ELSE_IF"), 1, 1, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(225, rm.GetString("END_IF"), 0, 0, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(226, rm.GetString("FOR_CELL"), 1, 3, false, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			// MEDIAN uses the 1 to 255 "R" layout.
			EmitSetResult(ret, new TFunctionSpec(227, rm.GetString("MEDIAN"), 1, 255, true, TFmReturnType.Value, "R"));
			// SUMPRODUCT accepts 1 to 255 arguments classed "A" and, like MDETERM, returns Value.
			EmitSetResult(ret, new TFunctionSpec(228, rm.GetString("SUMPRODUCT"), 1, 255, true, TFmReturnType.Value, "A"));
			EmitSetResult(ret, new TFunctionSpec(229, rm.GetString("SINH"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(230, rm.GetString("COSH"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(231, rm.GetString("TANH"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(232, rm.GetString("ASINH"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(233, rm.GetString("ACOSH"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(234, rm.GetString("ATANH"), 1, 1, true, TFmReturnType.Value, "V"));
			// DGET takes three R arguments, the last of the database entries.
			EmitSetResult(ret, new TFunctionSpec(235, rm.GetString("DGET"), 3, 3, true, TFmReturnType.Value, "RRR"));
			// CREATE_OBJECT accepts 2 to 11 arguments with a single "V" class.
			EmitSetResult(ret, new TFunctionSpec(236, rm.GetString("CREATE_OBJECT"), 2, 11, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(237, rm.GetString("VOLATILE"), 0, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(238, rm.GetString("LAST_ERROR"), 0, 0, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(239, rm.GetString("CUSTOM_UNDO"), 0, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(240, rm.GetString("CUSTOM_REPEAT"), 0, 3, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(241, rm.GetString("FORMULA_CONVERT"), 1, 5, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(242, rm.GetString("GET_LINK_INFO"), 2, 4, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(243, rm.GetString("TEXT_BOX"), 1, 4, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			// INFO at 244 is a plain one-V entry without GetterRole, set among GetterRole entries.
			EmitSetResult(ret, new TFunctionSpec(244, rm.GetString("INFO"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(245, rm.GetString("GROUP"), 0, 0, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(246, rm.GetString("GET_OBJECT"), 1, 5, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			// DB at 247 takes 4 or 5 V arguments.
			EmitSetResult(ret, new TFunctionSpec(247, rm.GetString("DB"), 4, 5, true, TFmReturnType.Value, "VVVVV"));
			EmitSetResult(ret, new TFunctionSpec(248, rm.GetString("PAUSE"), 0, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			// RESUME is 251. Ids 249 and 250 are unregistered.
			EmitSetResult(ret, new TFunctionSpec(251, rm.GetString("RESUME"), 0, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			// FREQUENCY returns Array from exactly two R arguments.
			EmitSetResult(ret, new TFunctionSpec(252, rm.GetString("FREQUENCY"), 2, 2, true, TFmReturnType.Array, "RR"));
			EmitSetResult(ret, new TFunctionSpec(253, rm.GetString("ADD_TOOLBAR"), 1, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			// DELETE_TOOLBAR is 254. Id 255 is registered at the end of the method as
			// USER_DEFINED, so RESET_TOOLBAR at 256 follows without a null slot between them.
			EmitSetResult(ret, new TFunctionSpec(254, rm.GetString("DELETE_TOOLBAR"), 1, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(256, rm.GetString("RESET_TOOLBAR"), 0, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(257, rm.GetString("EVALUATE"), 1, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(258, rm.GetString("GET_TOOLBAR"), 1, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(259, rm.GetString("GET_TOOL"), 3, 3, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(260, rm.GetString("SPELLING_CHECK"), 1, 3, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			// ERROR_TYPE at 261 is a plain single-V entry between GetterRole entries.
			EmitSetResult(ret, new TFunctionSpec(261, rm.GetString("ERROR_TYPE"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(262, rm.GetString("APP_TITLE"), 0, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(263, rm.GetString("WINDOW_TITLE"), 0, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(264, rm.GetString("SAVE_TOOLBAR"), 0, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(265, rm.GetString("ENABLE_TOOL"), 2, 3, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(266, rm.GetString("PRESS_TOOL"), 2, 3, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(267, rm.GetString("REGISTER_ID"), 2, 3, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(268, rm.GetString("GET_WORKBOOK"), 1, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			// AVEDEV starts a run of entries in which every id from 269 through 332 is registered,
			// so that stretch of FunctionsById has no null slots.
			EmitSetResult(ret, new TFunctionSpec(269, rm.GetString("AVEDEV"), 1, 255, true, TFmReturnType.Value, "R"));
			// BETADIST and BETAINV require 3 and allow 5 V arguments.
			EmitSetResult(ret, new TFunctionSpec(270, rm.GetString("BETADIST"), 3, 5, true, TFmReturnType.Value, "VVVVV"));
			EmitSetResult(ret, new TFunctionSpec(271, rm.GetString("GAMMALN"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(272, rm.GetString("BETAINV"), 3, 5, true, TFmReturnType.Value, "VVVVV"));
			// BINOMDIST is fixed at 4 V arguments.
			EmitSetResult(ret, new TFunctionSpec(273, rm.GetString("BINOMDIST"), 4, 4, true, TFmReturnType.Value, "VVVV"));
			EmitSetResult(ret, new TFunctionSpec(274, rm.GetString("CHIDIST"), 2, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(275, rm.GetString("CHIINV"), 2, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(276, rm.GetString("COMBIN"), 2, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(277, rm.GetString("CONFIDENCE"), 3, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(278, rm.GetString("CRITBINOM"), 3, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(279, rm.GetString("EVEN"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(280, rm.GetString("EXPONDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(281, rm.GetString("FDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(282, rm.GetString("FINV"), 3, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(283, rm.GetString("FISHER"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(284, rm.GetString("FISHERINV"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(285, rm.GetString("FLOOR"), 2, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(286, rm.GetString("GAMMADIST"), 4, 4, true, TFmReturnType.Value, "VVVV"));
			EmitSetResult(ret, new TFunctionSpec(287, rm.GetString("GAMMAINV"), 3, 3, true, TFmReturnType.Value, "VVV"));
			// CEILING, like FLOOR at 285, takes exactly two V arguments. CEILING_PRECISE,
			// FLOOR_PRECISE, CEILING_MATH and FLOOR_MATH later accept a single argument.
			EmitSetResult(ret, new TFunctionSpec(288, rm.GetString("CEILING"), 2, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(289, rm.GetString("HYPGEOMDIST"), 4, 4, true, TFmReturnType.Value, "VVVV"));
			EmitSetResult(ret, new TFunctionSpec(290, rm.GetString("LOGNORMDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(291, rm.GetString("LOGINV"), 3, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(292, rm.GetString("NEGBINOMDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(293, rm.GetString("NORMDIST"), 4, 4, true, TFmReturnType.Value, "VVVV"));
			EmitSetResult(ret, new TFunctionSpec(294, rm.GetString("NORMSDIST"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(295, rm.GetString("NORMINV"), 3, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(296, rm.GetString("NORMSINV"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(297, rm.GetString("STANDARDIZE"), 3, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(298, rm.GetString("ODD"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(299, rm.GetString("PERMUT"), 2, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(300, rm.GetString("POISSON"), 3, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(301, rm.GetString("TDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(302, rm.GetString("WEIBULL"), 4, 4, true, TFmReturnType.Value, "VVVV"));
			// SUMXMY2, SUMX2MY2, SUMX2PY2 and the entries through SLOPE, apart from FORECAST, take
			// exactly two arguments classed "AA".
			EmitSetResult(ret, new TFunctionSpec(303, rm.GetString("SUMXMY2"), 2, 2, true, TFmReturnType.Value, "AA"));
			EmitSetResult(ret, new TFunctionSpec(304, rm.GetString("SUMX2MY2"), 2, 2, true, TFmReturnType.Value, "AA"));
			EmitSetResult(ret, new TFunctionSpec(305, rm.GetString("SUMX2PY2"), 2, 2, true, TFmReturnType.Value, "AA"));
			EmitSetResult(ret, new TFunctionSpec(306, rm.GetString("CHITEST"), 2, 2, true, TFmReturnType.Value, "AA"));
			EmitSetResult(ret, new TFunctionSpec(307, rm.GetString("CORREL"), 2, 2, true, TFmReturnType.Value, "AA"));
			EmitSetResult(ret, new TFunctionSpec(308, rm.GetString("COVAR"), 2, 2, true, TFmReturnType.Value, "AA"));
			// FORECAST takes exactly three arguments: the first V, then two A.
			EmitSetResult(ret, new TFunctionSpec(309, rm.GetString("FORECAST"), 3, 3, true, TFmReturnType.Value, "VAA"));
			EmitSetResult(ret, new TFunctionSpec(310, rm.GetString("FTEST"), 2, 2, true, TFmReturnType.Value, "AA"));
			EmitSetResult(ret, new TFunctionSpec(311, rm.GetString("INTERCEPT"), 2, 2, true, TFmReturnType.Value, "AA"));
			EmitSetResult(ret, new TFunctionSpec(312, rm.GetString("PEARSON"), 2, 2, true, TFmReturnType.Value, "AA"));
			EmitSetResult(ret, new TFunctionSpec(313, rm.GetString("RSQ"), 2, 2, true, TFmReturnType.Value, "AA"));
			EmitSetResult(ret, new TFunctionSpec(314, rm.GetString("STEYX"), 2, 2, true, TFmReturnType.Value, "AA"));
			EmitSetResult(ret, new TFunctionSpec(315, rm.GetString("SLOPE"), 2, 2, true, TFmReturnType.Value, "AA"));
			// TTEST is fixed at 4 arguments, "AAVV". PROB uses the same string but requires only
			// 3.
			EmitSetResult(ret, new TFunctionSpec(316, rm.GetString("TTEST"), 4, 4, true, TFmReturnType.Value, "AAVV"));
			EmitSetResult(ret, new TFunctionSpec(317, rm.GetString("PROB"), 3, 4, true, TFmReturnType.Value, "AAVV"));
			// DEVSQ through SKEW use the 1 to 255 "R" layout.
			EmitSetResult(ret, new TFunctionSpec(318, rm.GetString("DEVSQ"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(319, rm.GetString("GEOMEAN"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(320, rm.GetString("HARMEAN"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(321, rm.GetString("SUMSQ"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(322, rm.GetString("KURT"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(323, rm.GetString("SKEW"), 1, 255, true, TFmReturnType.Value, "R"));
			// ZTEST takes 2 or 3 arguments classed "RVV". Z_TEST at 557 repeats this.
			EmitSetResult(ret, new TFunctionSpec(324, rm.GetString("ZTEST"), 2, 3, true, TFmReturnType.Value, "RVV"));
			EmitSetResult(ret, new TFunctionSpec(325, rm.GetString("LARGE"), 2, 2, true, TFmReturnType.Value, "RV"));
			EmitSetResult(ret, new TFunctionSpec(326, rm.GetString("SMALL"), 2, 2, true, TFmReturnType.Value, "RV"));
			EmitSetResult(ret, new TFunctionSpec(327, rm.GetString("QUARTILE"), 2, 2, true, TFmReturnType.Value, "RV"));
			EmitSetResult(ret, new TFunctionSpec(328, rm.GetString("PERCENTILE"), 2, 2, true, TFmReturnType.Value, "RV"));
			EmitSetResult(ret, new TFunctionSpec(329, rm.GetString("PERCENTRANK"), 2, 3, true, TFmReturnType.Value, "RVV"));
			// MODE takes 1 to 255 arguments classed "A" and returns Value. MODE_SNGL at 536 copies
			// this.
			EmitSetResult(ret, new TFunctionSpec(330, rm.GetString("MODE"), 1, 255, true, TFmReturnType.Value, "A"));
			EmitSetResult(ret, new TFunctionSpec(331, rm.GetString("TRIMMEAN"), 2, 2, true, TFmReturnType.Value, "RV"));
			// TINV at 332 closes the gap-free run. Ids 333 to 335 are unregistered.
			EmitSetResult(ret, new TFunctionSpec(332, rm.GetString("TINV"), 2, 2, true, TFmReturnType.Value, "VV"));
			// CONCATENATE accepts 1 to 255 arguments classed "V", unlike the "R" of most other
			// entries with a maximum of 255. CONCAT and TEXTJOIN later use "R".
			EmitSetResult(ret, new TFunctionSpec(336, rm.GetString("CONCATENATE"), 1, 255, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(337, rm.GetString("POWER"), 2, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(338, rm.GetString("PIVOT_ADD_DATA"), 0, 9, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(339, rm.GetString("GET_PIVOT_TABLE"), 1, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(340, rm.GetString("GET_PIVOT_FIELD"), 0, 3, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(341, rm.GetString("GET_PIVOT_ITEM"), 1, 4, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(342, rm.GetString("RADIANS"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(343, rm.GetString("DEGREES"), 1, 1, true, TFmReturnType.Value, "V"));
			// SUBTOTAL needs at least 2 arguments classed "VR". Its first argument is V, the
			// second R, and any further ones lie beyond the string.
			EmitSetResult(ret, new TFunctionSpec(344, rm.GetString("SUBTOTAL"), 2, 255, true, TFmReturnType.Value, "VR"));
			// SUMIF takes 2 or 3 arguments classed "RVR". AVERAGEIF at 483 repeats this.
			EmitSetResult(ret, new TFunctionSpec(345, rm.GetString("SUMIF"), 2, 3, true, TFmReturnType.Value, "RVR"));
			// COUNTIF is fixed at 2 arguments with "RV".
			EmitSetResult(ret, new TFunctionSpec(346, rm.GetString("COUNTIF"), 2, 2, true, TFmReturnType.Value, "RV"));
			EmitSetResult(ret, new TFunctionSpec(347, rm.GetString("COUNTBLANK"), 1, 1, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(348, rm.GetString("SCENARIO_GET"), 1, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(349, rm.GetString("OPTIONS_LISTS_GET"), 1, 1, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			// ISPMT, DATEDIF, DATESTRING, NUMBERSTRING and ROMAN (350 to 354) are entries with
			// true, a Value return and V classes only.
			EmitSetResult(ret, new TFunctionSpec(350, rm.GetString("ISPMT"), 4, 4, true, TFmReturnType.Value, "VVVV"));
			EmitSetResult(ret, new TFunctionSpec(351, rm.GetString("DATEDIF"), 3, 3, true, TFmReturnType.Value, "VVV"));
			EmitSetResult(ret, new TFunctionSpec(352, rm.GetString("DATESTRING"), 1, 1, true, TFmReturnType.Value, "V"));
			EmitSetResult(ret, new TFunctionSpec(353, rm.GetString("NUMBERSTRING"), 2, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(354, rm.GetString("ROMAN"), 1, 2, true, TFmReturnType.Value, "VV"));
			EmitSetResult(ret, new TFunctionSpec(355, rm.GetString("OPEN_DIALOG"), 0, 4, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(356, rm.GetString("SAVE_DIALOG"), 0, 5, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			EmitSetResult(ret, new TFunctionSpec(357, rm.GetString("VIEW_GET"), 1, 2, true, TFmReturnType.Value, "V", ConversionAux.GetterRole));
			// GETPIVOTDATA accepts 2 to 255 arguments with the single class "V".
			EmitSetResult(ret, new TFunctionSpec(358, rm.GetString("GETPIVOTDATA"), 2, 255, true, TFmReturnType.Value, "V"));
			// HYPERLINK takes 1 or 2 V arguments.
			EmitSetResult(ret, new TFunctionSpec(359, rm.GetString("HYPERLINK"), 1, 2, true, TFmReturnType.Value, "VV"));
			// PHONETIC takes one argument of class R.
			EmitSetResult(ret, new TFunctionSpec(360, rm.GetString("PHONETIC"), 1, 1, true, TFmReturnType.Value, "R"));
			// AVERAGEA through VARA (361 to 367) keep the 1 to 255 "R" layout.
			EmitSetResult(ret, new TFunctionSpec(361, rm.GetString("AVERAGEA"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(362, rm.GetString("MAXA"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(363, rm.GetString("MINA"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(364, rm.GetString("STDEVPA"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(365, rm.GetString("VARPA"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(366, rm.GetString("STDEVA"), 1, 255, true, TFmReturnType.Value, "R"));
			EmitSetResult(ret, new TFunctionSpec(367, rm.GetString("VARA"), 1, 255, true, TFmReturnType.Value, "R"));
			// BAHTTEXT at 368 is the highest id of this part. Ids 369 to 479 have no entry, so
			// FunctionsById keeps them null and TryGetById(400) reports not found.
			EmitSetResult(ret, new TFunctionSpec(368, rm.GetString("BAHTTEXT"), 1, 1, true, TFmReturnType.Value, "V"));

			// Ids from 480 up pass two extra flags after the class string. These first entries
			// pass true, false. The later entries from 512 on pass true, true.
			EmitSetResult(ret, new TFunctionSpec(480, rm.GetString("IFERROR"), 2, 2, true, TFmReturnType.Value, "VV", true, false));
			// Parenthesized groups mark argument classes that repeat as a set. COUNTIFS is (RV)
			// pairs, and SUMIFS is R then (RV) pairs after its first three classes.
			EmitSetResult(ret, new TFunctionSpec(481, rm.GetString("COUNTIFS"), 2, 255, true, TFmReturnType.Value, "(RV)", true, false));
			// SUMIFS needs at least 3 arguments, the length of its leading "RRV" before the
			// repeated group.
			EmitSetResult(ret, new TFunctionSpec(482, rm.GetString("SUMIFS"), 3, 255, true, TFmReturnType.Value, "RRV(RV)", true, false));
			// AVERAGEIF copies SUMIF's 2, 3, "RVR".
			EmitSetResult(ret, new TFunctionSpec(483, rm.GetString("AVERAGEIF"), 2, 3, true, TFmReturnType.Value, "RVR", true, false));
			// AVERAGEIFS copies SUMIFS's 3, 255, "RRV(RV)".
			EmitSetResult(ret, new TFunctionSpec(484, rm.GetString("AVERAGEIFS"), 3, 255, true, TFmReturnType.Value, "RRV(RV)", true, false));
			// CUMIPMT and CUMPRINC pass true, false even though their ids, 606 and 607, lie above
			// 512. Each call's own arguments set the flags; the id does not. Both are fixed at 6
			// arguments and list a single "V".
			EmitSetResult(ret, new TFunctionSpec(606, rm.GetString("CUMIPMT"), 6, 6, true, TFmReturnType.Value, "V", true, false));
			EmitSetResult(ret, new TFunctionSpec(607, rm.GetString("CUMPRINC"), 6, 6, true, TFmReturnType.Value, "V", true, false));

			// From here on, registration order does not follow id order; for example, 547 comes
			// before 518 and 604 before 558. Order does not matter because TestSelect places each
			// entry by its TokenStoreData value, not by its position.
			EmitSetResult(ret, new TFunctionSpec(512, rm.GetString("CEILING_PRECISE"), 1, 2, true, TFmReturnType.Value, "VV", true, true));
			// CEILING_PRECISE is stored under whatever name FunctionNamesResourceManager returns.
			// For a key its table lacks, underscores become dots, so the stored name would be
			// CEILING.PRECISE, and GetByName must be given that form.
			EmitSetResult(ret, new TFunctionSpec(513, rm.GetString("FLOOR_PRECISE"), 1, 2, true, TFmReturnType.Value, "VV", true, true));
			EmitSetResult(ret, new TFunctionSpec(514, rm.GetString("ISO_CEILING"), 1, 2, true, TFmReturnType.Value, "VV", true, true));
			// AGGREGATE takes 3 to 255 arguments classed "VVR".
			EmitSetResult(ret, new TFunctionSpec(515, rm.GetString("AGGREGATE"), 3, 255, true, TFmReturnType.Value, "VVR", true, true));
			// PERCENTILE_EXC and QUARTILE_EXC use "RV", like PERCENTILE and QUARTILE.
			EmitSetResult(ret, new TFunctionSpec(516, rm.GetString("PERCENTILE_EXC"), 2, 2, true, TFmReturnType.Value, "RV", true, true));
			EmitSetResult(ret, new TFunctionSpec(517, rm.GetString("QUARTILE_EXC"), 2, 2, true, TFmReturnType.Value, "RV", true, true));
			EmitSetResult(ret, new TFunctionSpec(547, rm.GetString("RANK_AVG"), 2, 3, true, TFmReturnType.Value, "VRV", true, true));
			// BETA_DIST requires 4 and allows 6 V arguments, one more of each than BETADIST.
			EmitSetResult(ret, new TFunctionSpec(518, rm.GetString("BETA_DIST"), 4, 6, true, TFmReturnType.Value, "VVVVVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(519, rm.GetString("BETA_INV"), 3, 5, true, TFmReturnType.Value, "VVVVV", true, true));
			// BINOM_DIST keeps BINOMDIST's fixed count of 4.
			EmitSetResult(ret, new TFunctionSpec(520, rm.GetString("BINOM_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(521, rm.GetString("BINOM_INV"), 3, 3, true, TFmReturnType.Value, "VVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(522, rm.GetString("CHISQ_DIST_RT"), 2, 2, true, TFmReturnType.Value, "VV", true, true));
			EmitSetResult(ret, new TFunctionSpec(523, rm.GetString("CHISQ_INV_RT"), 2, 2, true, TFmReturnType.Value, "VV", true, true));
			// CHISQ_TEST copies CHITEST's fixed "AA" pair.
			EmitSetResult(ret, new TFunctionSpec(524, rm.GetString("CHISQ_TEST"), 2, 2, true, TFmReturnType.Value, "AA", true, true));
			EmitSetResult(ret, new TFunctionSpec(525, rm.GetString("CONFIDENCE_NORM"), 3, 3, true, TFmReturnType.Value, "VVV", true, true));
			// COVARIANCE_P, like COVAR, takes exactly two "AA" arguments.
			EmitSetResult(ret, new TFunctionSpec(526, rm.GetString("COVARIANCE_P"), 2, 2, true, TFmReturnType.Value, "AA", true, true));
			EmitSetResult(ret, new TFunctionSpec(527, rm.GetString("EXPON_DIST"), 3, 3, true, TFmReturnType.Value, "VVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(528, rm.GetString("F_DIST_RT"), 3, 3, true, TFmReturnType.Value, "VVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(529, rm.GetString("F_INV_RT"), 3, 3, true, TFmReturnType.Value, "VVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(530, rm.GetString("F_TEST"), 2, 2, true, TFmReturnType.Value, "AA", true, true));
			EmitSetResult(ret, new TFunctionSpec(531, rm.GetString("GAMMA_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(532, rm.GetString("GAMMA_INV"), 3, 3, true, TFmReturnType.Value, "VVV", true, true));
			// HYPGEOM_DIST is fixed at 5 arguments, one more than HYPGEOMDIST at 289.
			EmitSetResult(ret, new TFunctionSpec(533, rm.GetString("HYPGEOM_DIST"), 5, 5, true, TFmReturnType.Value, "VVVVV", true, true));
			// LOGNORM_DIST is fixed at 4 arguments, one more than LOGNORMDIST.
			EmitSetResult(ret, new TFunctionSpec(534, rm.GetString("LOGNORM_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(535, rm.GetString("LOGNORM_INV"), 3, 3, true, TFmReturnType.Value, "VVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(536, rm.GetString("MODE_SNGL"), 1, 255, true, TFmReturnType.Value, "A", true, true));
			// NEGBINOM_DIST is fixed at 4 arguments, one more than NEGBINOMDIST.
			EmitSetResult(ret, new TFunctionSpec(537, rm.GetString("NEGBINOM_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(538, rm.GetString("NORM_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(539, rm.GetString("NORM_INV"), 3, 3, true, TFmReturnType.Value, "VVV", true, true));
			// NORM_S_DIST is fixed at 2 arguments, while NORMSDIST takes 1.
			EmitSetResult(ret, new TFunctionSpec(540, rm.GetString("NORM_S_DIST"), 2, 2, true, TFmReturnType.Value, "VV", true, true));
			EmitSetResult(ret, new TFunctionSpec(541, rm.GetString("NORM_S_INV"), 1, 1, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(542, rm.GetString("PERCENTILE_INC"), 2, 2, true, TFmReturnType.Value, "RV", true, true));
			EmitSetResult(ret, new TFunctionSpec(543, rm.GetString("QUARTILE_INC"), 2, 2, true, TFmReturnType.Value, "RV", true, true));
			EmitSetResult(ret, new TFunctionSpec(544, rm.GetString("PERCENTRANK_INC"), 2, 3, true, TFmReturnType.Value, "RVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(545, rm.GetString("POISSON_DIST"), 3, 3, true, TFmReturnType.Value, "VVV", true, true));
			// RANK_EQ at 546 is registered after 545, while RANK_AVG at 547 was registered
			// earlier. TestSelect places both by id, so this order has no effect.
			EmitSetResult(ret, new TFunctionSpec(546, rm.GetString("RANK_EQ"), 2, 3, true, TFmReturnType.Value, "VRV", true, true));
			// STDEV_P, STDEV_S, VAR_P and VAR_S use the 1 to 255 "R" layout.
			EmitSetResult(ret, new TFunctionSpec(548, rm.GetString("STDEV_P"), 1, 255, true, TFmReturnType.Value, "R", true, true));
			EmitSetResult(ret, new TFunctionSpec(549, rm.GetString("STDEV_S"), 1, 255, true, TFmReturnType.Value, "R", true, true));
			EmitSetResult(ret, new TFunctionSpec(550, rm.GetString("T_DIST_2T"), 2, 2, true, TFmReturnType.Value, "VV", true, true));
			EmitSetResult(ret, new TFunctionSpec(551, rm.GetString("T_DIST_RT"), 2, 2, true, TFmReturnType.Value, "VV", true, true));
			EmitSetResult(ret, new TFunctionSpec(552, rm.GetString("T_INV_2T"), 2, 2, true, TFmReturnType.Value, "VV", true, true));
			// T_TEST copies TTEST's "AAVV".
			EmitSetResult(ret, new TFunctionSpec(553, rm.GetString("T_TEST"), 4, 4, true, TFmReturnType.Value, "AAVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(554, rm.GetString("VAR_P"), 1, 255, true, TFmReturnType.Value, "R", true, true));
			EmitSetResult(ret, new TFunctionSpec(555, rm.GetString("VAR_S"), 1, 255, true, TFmReturnType.Value, "R", true, true));
			EmitSetResult(ret, new TFunctionSpec(556, rm.GetString("WEIBULL_DIST"), 4, 4, true, TFmReturnType.Value, "VVVV", true, true));
			// Z_TEST at 557 closes a run in which every id from 512 through 557 is registered. Ids
			// 558 onward are registered below.
			EmitSetResult(ret, new TFunctionSpec(557, rm.GetString("Z_TEST"), 2, 3, true, TFmReturnType.Value, "RVV", true, true));

			// CEILING_MATH and FLOOR_MATH take 1 to 3 V arguments.
			EmitSetResult(ret, new TFunctionSpec(604, rm.GetString("CEILING_MATH"), 1, 3, true, TFmReturnType.Value, "VVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(605, rm.GetString("FLOOR_MATH"), 1, 3, true, TFmReturnType.Value, "VVV", true, true));
			// DAYS requires exactly 2 arguments but lists one "V". From here, most entries give a
			// single "V" whatever their count.
			EmitSetResult(ret, new TFunctionSpec(558, rm.GetString("DAYS"), 2, 2, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(559, rm.GetString("ISOWEEKNUM"), 1, 1, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(560, rm.GetString("BITAND"), 2, 2, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(561, rm.GetString("BITOR"), 2, 2, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(562, rm.GetString("BITXOR"), 2, 2, true, TFmReturnType.Value, "V", true, true));
			// BITLSHIFT at 564 is registered before BITRSHIFT at 563.
			EmitSetResult(ret, new TFunctionSpec(564, rm.GetString("BITLSHIFT"), 2, 2, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(563, rm.GetString("BITRSHIFT"), 2, 2, true, TFmReturnType.Value, "V", true, true));
			// PDURATION and RRI are fixed at 3 arguments with a single "V".
			EmitSetResult(ret, new TFunctionSpec(565, rm.GetString("PDURATION"), 3, 3, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(566, rm.GetString("RRI"), 3, 3, true, TFmReturnType.Value, "V", true, true));
			// ISFORMULA and FORMULATEXT take one R argument.
			EmitSetResult(ret, new TFunctionSpec(567, rm.GetString("ISFORMULA"), 1, 1, true, TFmReturnType.Value, "R", true, true));
			// SHEET and SHEETS have a minimum of 0 and a maximum of 1, with class "R".
			EmitSetResult(ret, new TFunctionSpec(568, rm.GetString("SHEET"), 0, 1, true, TFmReturnType.Value, "R", true, true));
			EmitSetResult(ret, new TFunctionSpec(569, rm.GetString("SHEETS"), 0, 1, true, TFmReturnType.Value, "R", true, true));
			// IFNA is fixed at 2 arguments with a single "V".
			EmitSetResult(ret, new TFunctionSpec(570, rm.GetString("IFNA"), 2, 2, true, TFmReturnType.Value, "V", true, true));
			// XOR accepts 1 to 255 arguments classed "R", like AND and OR.
			EmitSetResult(ret, new TFunctionSpec(571, rm.GetString("XOR"), 1, 255, true, TFmReturnType.Value, "R", true, true));
			EmitSetResult(ret, new TFunctionSpec(572, rm.GetString("FORMULATEXT"), 1, 1, true, TFmReturnType.Value, "R", true, true));
			// COT at 579 is registered before ACOT at 573, and COTH before ACOTH. Placement is by
			// id.
			EmitSetResult(ret, new TFunctionSpec(579, rm.GetString("COT"), 1, 1, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(573, rm.GetString("ACOT"), 1, 1, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(580, rm.GetString("COTH"), 1, 1, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(574, rm.GetString("ACOTH"), 1, 1, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(581, rm.GetString("CSC"), 1, 1, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(582, rm.GetString("CSCH"), 1, 1, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(585, rm.GetString("SEC"), 1, 1, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(586, rm.GetString("SECH"), 1, 1, true, TFmReturnType.Value, "V", true, true));
			// ARABIC is 575 and BASE 576. Id 577 is unregistered.
			EmitSetResult(ret, new TFunctionSpec(575, rm.GetString("ARABIC"), 1, 1, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(576, rm.GetString("BASE"), 2, 3, true, TFmReturnType.Value, "V", true, true));
			// DECIMAL is 583. Id 584 is unregistered.
			EmitSetResult(ret, new TFunctionSpec(583, rm.GetString("DECIMAL"), 2, 2, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(578, rm.GetString("COMBINA"), 2, 2, true, TFmReturnType.Value, "V", true, true));
			// PERMUTATIONA is 590. Ids 587 to 589 are unregistered.
			EmitSetResult(ret, new TFunctionSpec(590, rm.GetString("PERMUTATIONA"), 2, 2, true, TFmReturnType.Value, "V", true, true));
			// MUNIT at 597 returns Array from one V argument and is registered before NUMBERVALUE
			// at 593.
			EmitSetResult(ret, new TFunctionSpec(597, rm.GetString("MUNIT"), 1, 1, true, TFmReturnType.Array, "V", true, true));
			// NUMBERVALUE is 593. Ids 591, 592 and 596 are unregistered.
			EmitSetResult(ret, new TFunctionSpec(593, rm.GetString("NUMBERVALUE"), 1, 3, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(594, rm.GetString("UNICHAR"), 1, 1, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(595, rm.GetString("UNICODE"), 1, 1, true, TFmReturnType.Value, "V", true, true));
			// TEXTJOIN needs at least 3 arguments and lists "R".
			EmitSetResult(ret, new TFunctionSpec(598, rm.GetString("TEXTJOIN"), 3, 255, true, TFmReturnType.Value, "R", true, true));
			EmitSetResult(ret, new TFunctionSpec(599, rm.GetString("CONCAT"), 1, 255, true, TFmReturnType.Value, "R", true, true));
			// IFS takes 2 to 255 arguments. Its minimum of 2 matches the leading "VR" before the
			// repeated (VR) group.
			EmitSetResult(ret, new TFunctionSpec(600, rm.GetString("IFS"), 2, 255, true, TFmReturnType.Value, "VR(VR)", true, true));
			// SWITCH needs at least 3 arguments and lists a single "R".
			EmitSetResult(ret, new TFunctionSpec(601, rm.GetString("SWITCH"), 3, 255, true, TFmReturnType.Value, "R", true, true));
			// MINIFS and MAXIFS copy SUMIFS's 3, 255, "RRV(RV)".
			EmitSetResult(ret, new TFunctionSpec(602, rm.GetString("MINIFS"), 3, 255, true, TFmReturnType.Value, "RRV(RV)", true, true));
			EmitSetResult(ret, new TFunctionSpec(603, rm.GetString("MAXIFS"), 3, 255, true, TFmReturnType.Value, "RRV(RV)", true, true));
			// XLOOKUP returns Ref and takes 3 to 6 arguments classed "VAAVVV".
			EmitSetResult(ret, new TFunctionSpec(608, rm.GetString("XLOOKUP"), 3, 6, true, TFmReturnType.Ref, "VAAVVV", true, true));
			// XMATCH takes 2 to 4 arguments classed "VAVV" and returns Value.
			EmitSetResult(ret, new TFunctionSpec(609, rm.GetString("XMATCH"), 2, 4, true, TFmReturnType.Value, "VAVV", true, true));
			// RANDARRAY passes false for the fifth argument with an Array return. It accepts 0 to
			// 5 arguments, so a call with none is in range.
			EmitSetResult(ret, new TFunctionSpec(610, rm.GetString("RANDARRAY"), 0, 5, false, TFmReturnType.Array, "VVVVV", true, true));
			// SEQUENCE takes 1 to 4 V arguments and returns Array.
			EmitSetResult(ret, new TFunctionSpec(611, rm.GetString("SEQUENCE"), 1, 4, true, TFmReturnType.Array, "VVVV", true, true));
			// LAMBDA and LET allow at most 253 arguments rather than the 255 used elsewhere.
			EmitSetResult(ret, new TFunctionSpec(612, rm.GetString("LAMBDA"), 1, 253, true, TFmReturnType.Value, "V", true, true));
			// LET requires at least 3 arguments, while LAMBDA requires 1.
			EmitSetResult(ret, new TFunctionSpec(613, rm.GetString("LET"), 3, 253, true, TFmReturnType.Value, "V", true, true));
			// SINGLE returns Ref from one argument of class "A".
			EmitSetResult(ret, new TFunctionSpec(614, rm.GetString("SINGLE"), 1, 1, true, TFmReturnType.Ref, "A", true, true));
			// VALUETOTEXT and ARRAYTOTEXT take 1 or 2 arguments with a single "V".
			EmitSetResult(ret, new TFunctionSpec(615, rm.GetString("VALUETOTEXT"), 1, 2, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(616, rm.GetString("ARRAYTOTEXT"), 1, 2, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(617, rm.GetString("ISOMITTED"), 1, 1, true, TFmReturnType.Value, "V", true, true));
			// TEXTBEFORE and TEXTAFTER take 2 to 6 arguments and return Value. TEXTSPLIT has the
			// same range but returns Array.
			EmitSetResult(ret, new TFunctionSpec(618, rm.GetString("TEXTBEFORE"), 2, 6, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(619, rm.GetString("TEXTAFTER"), 2, 6, true, TFmReturnType.Value, "V", true, true));
			EmitSetResult(ret, new TFunctionSpec(620, rm.GetString("TEXTSPLIT"), 2, 6, true, TFmReturnType.Array, "V", true, true));
			// VSTACK and HSTACK accept 1 to 255 arguments classed "A" and return Array.
			EmitSetResult(ret, new TFunctionSpec(621, rm.GetString("VSTACK"), 1, 255, true, TFmReturnType.Array, "A", true, true));
			EmitSetResult(ret, new TFunctionSpec(622, rm.GetString("HSTACK"), 1, 255, true, TFmReturnType.Array, "A", true, true));
			// TOROW and TOCOL take 1 to 3 arguments "AVV". WRAPROWS, WRAPCOLS, TAKE and DROP
			// require 2.
			EmitSetResult(ret, new TFunctionSpec(623, rm.GetString("TOROW"), 1, 3, true, TFmReturnType.Array, "AVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(624, rm.GetString("TOCOL"), 1, 3, true, TFmReturnType.Array, "AVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(625, rm.GetString("WRAPROWS"), 2, 3, true, TFmReturnType.Array, "AVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(626, rm.GetString("WRAPCOLS"), 2, 3, true, TFmReturnType.Array, "AVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(627, rm.GetString("TAKE"), 2, 3, true, TFmReturnType.Array, "AVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(628, rm.GetString("DROP"), 2, 3, true, TFmReturnType.Array, "AVV", true, true));
			// CHOOSEROWS and CHOOSECOLS accept 2 to 255 arguments with "AVV".
			EmitSetResult(ret, new TFunctionSpec(629, rm.GetString("CHOOSEROWS"), 2, 255, true, TFmReturnType.Array, "AVV", true, true));
			EmitSetResult(ret, new TFunctionSpec(630, rm.GetString("CHOOSECOLS"), 2, 255, true, TFmReturnType.Array, "AVV", true, true));
			// EXPAND takes 2 to 4 arguments with "AVV".
			EmitSetResult(ret, new TFunctionSpec(631, rm.GetString("EXPAND"), 2, 4, true, TFmReturnType.Array, "AVV", true, true));
			// MAKEARRAY is fixed at 3 arguments with a single "V" and returns Array.
			EmitSetResult(ret, new TFunctionSpec(632, rm.GetString("MAKEARRAY"), 3, 3, true, TFmReturnType.Array, "V", true, true));
			// BYROW and BYCOL are fixed at 2 arguments, "AV".
			EmitSetResult(ret, new TFunctionSpec(633, rm.GetString("BYROW"), 2, 2, true, TFmReturnType.Array, "AV", true, true));
			EmitSetResult(ret, new TFunctionSpec(634, rm.GetString("BYCOL"), 2, 2, true, TFmReturnType.Array, "AV", true, true));
			// MAP accepts 2 to 255 arguments with a single "V" and returns Array.
			EmitSetResult(ret, new TFunctionSpec(635, rm.GetString("MAP"), 2, 255, true, TFmReturnType.Array, "V", true, true));
			// REDUCE takes three arguments "VAV" and returns Value. SCAN, next, has the same
			// classes but returns Array.
			EmitSetResult(ret, new TFunctionSpec(636, rm.GetString("REDUCE"), 3, 3, true, TFmReturnType.Value, "VAV", true, true));
			EmitSetResult(ret, new TFunctionSpec(637, rm.GetString("SCAN"), 3, 3, true, TFmReturnType.Array, "VAV", true, true));
			// FILTER and SORT pass one more trailing true than the entries around them.
			EmitSetResult(ret, new TFunctionSpec(638, rm.GetString("FILTER"), 2, 3, true, TFmReturnType.Array, "AVV", true, true, true));
			// SORT takes 1 to 4 arguments "AVV" and carries the same extra trailing true as
			// FILTER.
			EmitSetResult(ret, new TFunctionSpec(639, rm.GetString("SORT"), 1, 4, true, TFmReturnType.Array, "AVV", true, true, true));
			// SORTBY takes 2 to 255 arguments classed "AA(AA)".
			EmitSetResult(ret, new TFunctionSpec(640, rm.GetString("SORTBY"), 2, 255, true, TFmReturnType.Array, "AA(AA)", true, true));
			// UNIQUE at 641 is the highest built-in id. Slots 642 to 767 of FunctionsById stay
			// null, and any new id must stay below IdCount.
			EmitSetResult(ret, new TFunctionSpec(641, rm.GetString("UNIQUE"), 1, 3, true, TFmReturnType.Array, "AVV", true, true));


			// USER_DEFINED is registered last under id 255, between the built-in ids, and accepts
			// 0 to 255 arguments.
			EmitSetResult(ret, new TFunctionSpec(255, rm.GetString("USER_DEFINED"), 0, 255, true, TFmReturnType.Value, "R", ConversionAux.GetterRole));
			// The returned collection holds every entry added above. The static initializer stores
			// it in FunctionSpecs before TestSelect reads it.
			return ret;
		}

		/// <summary>
		/// Keys the entry by its FillShape value. That value is the localized name returned by the
		/// resource manager, and it is also what GetByName looks up.
		/// </summary>
		private static void EmitSetResult(ImplicitCast functions, TFunctionSpec func)
		{
			// Every by-name lookup uses this collection, and FunctionsById is built from its
			// Values. An entry that is not added here can be found neither by name nor by id.
			functions.Add(func.FillShape, func);
		}


		/// <summary>
		/// Gets a Function info from its name.
		/// </summary>
		/// <param name="fname">Name of the function.</param>
		internal static TFunctionSpec GetByName(string fname)
		{
			// fi is the out target. On a miss the explicit null below is returned, not whatever
			// TryGetValue left in it.
			TFunctionSpec fi;
			// A miss returns null rather than a placeholder. Only lookups by id fall back to
			// GetUnknown.
			if (FunctionSpecs.TryGetValue(fname, out fi)) return fi;
			// An unknown name returns null, and so does a macro command name such as "BEEP",
			// because BeginPutBlock's commands are never added to FunctionSpecs.
			return null;
		}

		/// <summary>
		/// Creates an array of functions indexed by id from the dictionary for faster retrieval.
		/// </summary>
		private static TFunctionSpec[] TestSelect()
		{
			// Slots for unregistered ids stay null. TryGetById treats a null slot as not found.
			TFunctionSpec[] ret = new TFunctionSpec[IdCount];
			// Only FunctionSpecs.Values are copied, so macro commands and GetUnknown placeholders
			// never enter FunctionsById.
			foreach (TFunctionSpec func in FunctionSpecs.Values)
			{
				// A TokenStoreData value outside 0 to 767 throws IndexOutOfRangeException here.
				// Because this runs inside the static initializer, the whole class then fails to
				// load. If two entries share a value, the one enumerated last takes the slot.
				ret[func.TokenStoreData] = func;
			}

			// The array is stored in FunctionsById and read only by TryGetById.
			return ret;
		}

		/// <summary>
		/// Gets function information from a function identifier.
		/// </summary>
		/// <param name="id">Id of the function to Validate.</param>
		/// <param name="found">True if the operation succeeded, false otherwise</param>
		/// <returns>Function information</returns>
		internal static TFunctionSpec TryGetById(int id, out bool found)
		{
			// Bit 0x8000 selects the macro table. For example, 32770 (0x8002) strips to index 2,
			// which is OPEN.LINKS. A negative id such as -1 also has this bit set. It strips to
			// -32769, which CanSubstitute rejects as out of range.
			if ((id & 0x8000) != 0)
				return CanSubstitute(id & ~0x8000, out found);

			// Covers negative ids without bit 0x8000 and ids of 768 or more. Both report not found
			// instead of throwing.
			if (id < 0 || id >= IdCount)
			{
				// Reached for an id like 768, 32767 or -65536. The last one is negative, but its
				// bit 0x8000 is clear, so it did not take the macro path above.
				found = false;
				// A null result always comes with found false, so callers can check either one.
				return null;
			}

			// For an id inside 0 to 767 the slot is read directly: id 4 gives SUM, and id 255
			// gives USER_DEFINED.
			TFunctionSpec ret = FunctionsById[id];
			// A slot inside the range but with no registered function is treated the same as an
			// out-of-range id.
			if (ret == null)
			{
				// For example, id 103 is in range but unregistered, so its slot is null.
				found = false;
				return null;
			}
			// Found is true only when a non-null spec is returned.
			found = true;
			return ret;
		}

		/// <summary>
		/// Receives an id from which TryGetById has already cleared bit 0x8000, so index 0 is macro
		/// id 32768. MacroFunctions holds 809 slots.
		/// </summary>
		private static TFunctionSpec CanSubstitute(int id, out bool found)
		{
			// The table covers indexes 0 to 808, that is macro ids 32768 to 33576. Anything beyond
			// that, such as 0x18000 stripping to 0x10000, is not found.
			if (id < 0 || id >= MacroFunctions.Length)
			{
				// For example, -1 strips to -32769 and 0x18000 strips to 0x10000. Both fall
				// outside 0 to 808.
				found = false;
				return null;
			}

			// A null slot in the table gives found false and a null result, with no bounds error.
			found = MacroFunctions[id] != null;
			// For example, TryGetById(32768) reaches index 0 and returns BEEP with found true,
			// while 32786 reaches index 18, a null slot, and returns null with found false.
			return MacroFunctions[id];
		}

		/// <summary>
		/// A throwing version of TryGetById. Any id it cannot find, including a missing macro id,
		/// raises ErrInvalidValue through FlxMessages instead of returning null.
		/// </summary>
		internal static TFunctionSpec GetById(int id)
		{
			// TryGetById sets found on every path, so it is always assigned before the check
			// below.
			bool found;
			// GetById(4) returns SUM here, and GetById(32768) returns BEEP. GetById(103) gets
			// found false and goes on to throw.
			TFunctionSpec fi = TryGetById(id, out found);
			// The reported range is 0 to IdCount - 1, that is 0 to 767, whichever table the id was
			// looked up in.
			if (!found) FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "Function id", id, 0, FunctionSpecTable.IdCount - 1);
			// FlxMessages.ThrowException always throws, so this return runs only when found is
			// true. For id 103 the arguments passed are "Function id", 103, 0 and 767. If the
			// message table has no template for ErrInvalidValue, Format makes the text
			// "ErrInvalidValue: Function id, 103, 0, 767".
			return fi;
		}

		/// <summary>
		/// Macro commands indexed by id - 0x8000. Ids without a command are null.
		/// </summary>
		private static TFunctionSpec[] BeginPutBlock()
		{
			// The position in this array is the id minus 32768, and every slot, null or not, keeps
			// that alignment. Inserting or removing a line shifts the id of every later command.
			// The index comments and each entry's first argument must then be kept equal to 32768
			// plus the slot position. Macro command names are written directly here and are not
			// read from the resources.
			return new TFunctionSpec[]
				{
					/*32768*/new TFunctionSpec(32768, "BEEP", 0, 255, true, TFmReturnType.Value, "V"),
					/*32769*/new TFunctionSpec(32769, "OPEN", 0, 255, true, TFmReturnType.Value, "V"),
					/*32770*/new TFunctionSpec(32770, "OPEN.LINKS", 0, 255, true, TFmReturnType.Value, "V"),
					/*32771*/new TFunctionSpec(32771, "CLOSE.ALL", 0, 255, true, TFmReturnType.Value, "V"),
					/*32772*/new TFunctionSpec(32772, "SAVE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32773*/new TFunctionSpec(32773, "SAVE.AS", 0, 255, true, TFmReturnType.Value, "V"),
					/*32774*/new TFunctionSpec(32774, "FILE.DELETE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32775*/new TFunctionSpec(32775, "PAGE.SETUP", 0, 255, true, TFmReturnType.Value, "V"),
					/*32776*/new TFunctionSpec(32776, "PRINT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32777*/new TFunctionSpec(32777, "PRINTER.SETUP", 0, 255, true, TFmReturnType.Value, "V"),
					/*32778*/new TFunctionSpec(32778, "QUIT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32779*/new TFunctionSpec(32779, "NEW.WINDOW", 0, 255, true, TFmReturnType.Value, "V"),
					/*32780*/new TFunctionSpec(32780, "ARRANGE.ALL", 0, 255, true, TFmReturnType.Value, "V"),
					/*32781*/new TFunctionSpec(32781, "WINDOW.SIZE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32782*/new TFunctionSpec(32782, "WINDOW.MOVE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32783*/new TFunctionSpec(32783, "FULL", 0, 255, true, TFmReturnType.Value, "V"),
					/*32784*/new TFunctionSpec(32784, "CLOSE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32785*/new TFunctionSpec(32785, "RUN", 0, 255, true, TFmReturnType.Value, "V"),
					/*32786*/null,
					/*32787*/null,
					/*32788*/null,
					/*32789*/null,
					/*32790*/new TFunctionSpec(32790, "SET.PRINT.AREA", 0, 255, true, TFmReturnType.Value, "V"),
					/*32791*/new TFunctionSpec(32791, "SET.PRINT.TITLES", 0, 255, true, TFmReturnType.Value, "V"),
					/*32792*/new TFunctionSpec(32792, "SET.PAGE.BREAK", 0, 255, true, TFmReturnType.Value, "V"),
					/*32793*/new TFunctionSpec(32793, "REMOVE.PAGE.BREAK", 0, 255, true, TFmReturnType.Value, "V"),
					/*32794*/new TFunctionSpec(32794, "FONT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32795*/new TFunctionSpec(32795, "DISPLAY", 0, 255, true, TFmReturnType.Value, "V"),
					/*32796*/new TFunctionSpec(32796, "PROTECT.DOCUMENT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32797*/new TFunctionSpec(32797, "PRECISION", 0, 255, true, TFmReturnType.Value, "V"),
					/*32798*/new TFunctionSpec(32798, "A1.R1C1", 0, 255, true, TFmReturnType.Value, "V"),
					/*32799*/new TFunctionSpec(32799, "CALCULATE.NOW", 0, 255, true, TFmReturnType.Value, "V"),
					/*32800*/new TFunctionSpec(32800, "CALCULATION", 0, 255, true, TFmReturnType.Value, "V"),
					/*32801*/null,
					/*32802*/new TFunctionSpec(32802, "DATA.FIND", 0, 255, true, TFmReturnType.Value, "V"),
					/*32803*/new TFunctionSpec(32803, "EXTRACT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32804*/new TFunctionSpec(32804, "DATA.DELETE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32805*/new TFunctionSpec(32805, "SET.DATABASE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32806*/new TFunctionSpec(32806, "SET.CRITERIA", 0, 255, true, TFmReturnType.Value, "V"),
					/*32807*/new TFunctionSpec(32807, "SORT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32808*/new TFunctionSpec(32808, "DATA.SERIES", 0, 255, true, TFmReturnType.Value, "V"),
					/*32809*/new TFunctionSpec(32809, "TABLE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32810*/new TFunctionSpec(32810, "FORMAT.NUMBER", 0, 255, true, TFmReturnType.Value, "V"),
					/*32811*/new TFunctionSpec(32811, "ALIGNMENT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32812*/new TFunctionSpec(32812, "STYLE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32813*/new TFunctionSpec(32813, "BORDER", 0, 255, true, TFmReturnType.Value, "V"),
					/*32814*/new TFunctionSpec(32814, "CELL.PROTECTION", 0, 255, true, TFmReturnType.Value, "V"),
					/*32815*/new TFunctionSpec(32815, "COLUMN.WIDTH", 0, 255, true, TFmReturnType.Value, "V"),
					/*32816*/new TFunctionSpec(32816, "UNDO", 0, 255, true, TFmReturnType.Value, "V"),
					/*32817*/new TFunctionSpec(32817, "CUT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32818*/new TFunctionSpec(32818, "COPY", 0, 255, true, TFmReturnType.Value, "V"),
					/*32819*/new TFunctionSpec(32819, "PASTE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32820*/new TFunctionSpec(32820, "CLEAR", 0, 255, true, TFmReturnType.Value, "V"),
					/*32821*/new TFunctionSpec(32821, "PASTE.SPECIAL", 0, 255, true, TFmReturnType.Value, "V"),
					/*32822*/new TFunctionSpec(32822, "EDIT.DELETE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32823*/new TFunctionSpec(32823, "INSERT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32824*/new TFunctionSpec(32824, "FILL.RIGHT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32825*/new TFunctionSpec(32825, "FILL.DOWN", 0, 255, true, TFmReturnType.Value, "V"),
					/*32826*/null,
					/*32827*/null,
					/*32828*/null,
					/*32829*/new TFunctionSpec(32829, "DEFINE.NAME", 0, 255, true, TFmReturnType.Value, "V"),
					/*32830*/new TFunctionSpec(32830, "CREATE.NAMES", 0, 255, true, TFmReturnType.Value, "V"),
					/*32831*/new TFunctionSpec(32831, "FORMULA.GOTO", 0, 255, true, TFmReturnType.Value, "V"),
					/*32832*/new TFunctionSpec(32832, "FORMULA.FIND", 0, 255, true, TFmReturnType.Value, "V"),
					/*32833*/new TFunctionSpec(32833, "SELECT.LAST.CELL", 0, 255, true, TFmReturnType.Value, "V"),
					/*32834*/new TFunctionSpec(32834, "SHOW.ACTIVE.CELL", 0, 255, true, TFmReturnType.Value, "V"),
					/*32835*/new TFunctionSpec(32835, "GALLERY.AREA", 0, 255, true, TFmReturnType.Value, "V"),
					/*32836*/new TFunctionSpec(32836, "GALLERY.BAR", 0, 255, true, TFmReturnType.Value, "V"),
					/*32837*/new TFunctionSpec(32837, "GALLERY.COLUMN", 0, 255, true, TFmReturnType.Value, "V"),
					/*32838*/new TFunctionSpec(32838, "GALLERY.LINE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32839*/new TFunctionSpec(32839, "GALLERY.PIE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32840*/new TFunctionSpec(32840, "GALLERY.SCATTER", 0, 255, true, TFmReturnType.Value, "V"),
					/*32841*/new TFunctionSpec(32841, "COMBINATION", 0, 255, true, TFmReturnType.Value, "V"),
					/*32842*/new TFunctionSpec(32842, "PREFERRED", 0, 255, true, TFmReturnType.Value, "V"),
					/*32843*/new TFunctionSpec(32843, "ADD.OVERLAY", 0, 255, true, TFmReturnType.Value, "V"),
					/*32844*/new TFunctionSpec(32844, "GRIDLINES", 0, 255, true, TFmReturnType.Value, "V"),
					/*32845*/new TFunctionSpec(32845, "SET.PREFERRED", 0, 255, true, TFmReturnType.Value, "V"),
					/*32846*/new TFunctionSpec(32846, "AXES", 0, 255, true, TFmReturnType.Value, "V"),
					/*32847*/new TFunctionSpec(32847, "LEGEND", 0, 255, true, TFmReturnType.Value, "V"),
					/*32848*/new TFunctionSpec(32848, "ATTACH.TEXT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32849*/new TFunctionSpec(32849, "ADD.ARROW", 0, 255, true, TFmReturnType.Value, "V"),
					/*32850*/new TFunctionSpec(32850, "SELECT.CHART", 0, 255, true, TFmReturnType.Value, "V"),
					/*32851*/new TFunctionSpec(32851, "SELECT.PLOT.AREA", 0, 255, true, TFmReturnType.Value, "V"),
					/*32852*/new TFunctionSpec(32852, "PATTERNS", 0, 255, true, TFmReturnType.Value, "V"),
					/*32853*/new TFunctionSpec(32853, "MAIN.CHART", 0, 255, true, TFmReturnType.Value, "V"),
					/*32854*/new TFunctionSpec(32854, "OVERLAY", 0, 255, true, TFmReturnType.Value, "V"),
					/*32855*/new TFunctionSpec(32855, "SCALE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32856*/new TFunctionSpec(32856, "FORMAT.LEGEND", 0, 255, true, TFmReturnType.Value, "V"),
					/*32857*/new TFunctionSpec(32857, "FORMAT.TEXT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32858*/new TFunctionSpec(32858, "EDIT.REPEAT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32859*/new TFunctionSpec(32859, "PARSE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32860*/new TFunctionSpec(32860, "JUSTIFY", 0, 255, true, TFmReturnType.Value, "V"),
					/*32861*/new TFunctionSpec(32861, "HIDE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32862*/new TFunctionSpec(32862, "UNHIDE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32863*/new TFunctionSpec(32863, "WORKSPACE ", 0, 255, true, TFmReturnType.Value, "V"),
					/*32864*/new TFunctionSpec(32864, "FORMULA", 0, 255, true, TFmReturnType.Value, "V"),
					/*32865*/new TFunctionSpec(32865, "FORMULA.FILL", 0, 255, true, TFmReturnType.Value, "V"),
					/*32866*/new TFunctionSpec(32866, "FORMULA.ARRAY", 0, 255, true, TFmReturnType.Value, "V"),
					/*32867*/new TFunctionSpec(32867, "DATA.FIND.NEXT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32868*/new TFunctionSpec(32868, "DATA.FIND.PREV", 0, 255, true, TFmReturnType.Value, "V"),
					/*32869*/new TFunctionSpec(32869, "FORMULA.FIND.NEXT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32870*/new TFunctionSpec(32870, "FORMULA.FIND.PREV", 0, 255, true, TFmReturnType.Value, "V"),
					/*32871*/new TFunctionSpec(32871, "ACTIVATE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32872*/new TFunctionSpec(32872, "ACTIVATE.NEXT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32873*/new TFunctionSpec(32873, "ACTIVATE.PREV", 0, 255, true, TFmReturnType.Value, "V"),
					/*32874*/new TFunctionSpec(32874, "UNLOCKED.NEXT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32875*/new TFunctionSpec(32875, "UNLOCKED.PREV", 0, 255, true, TFmReturnType.Value, "V"),
					/*32876*/new TFunctionSpec(32876, "COPY.PICTURE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32877*/new TFunctionSpec(32877, "SELECT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32878*/new TFunctionSpec(32878, "DELETE.NAME", 0, 255, true, TFmReturnType.Value, "V"),
					/*32879*/new TFunctionSpec(32879, "DELETE.FORMAT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32880*/new TFunctionSpec(32880, "VLINE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32881*/new TFunctionSpec(32881, "HLINE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32882*/new TFunctionSpec(32882, "VPAGE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32883*/new TFunctionSpec(32883, "HPAGE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32884*/new TFunctionSpec(32884, "VSCROLL", 0, 255, true, TFmReturnType.Value, "V"),
					/*32885*/new TFunctionSpec(32885, "HSCROLL", 0, 255, true, TFmReturnType.Value, "V"),
					/*32886*/new TFunctionSpec(32886, "ALERT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32887*/new TFunctionSpec(32887, "NEW", 0, 255, true, TFmReturnType.Value, "V"),
					/*32888*/new TFunctionSpec(32888, "CANCEL.COPY", 0, 255, true, TFmReturnType.Value, "V"),
					/*32889*/new TFunctionSpec(32889, "SHOW.CLIPBOARD", 0, 255, true, TFmReturnType.Value, "V"),
					/*32890*/new TFunctionSpec(32890, "MESSAGE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32891*/null,
					/*32892*/new TFunctionSpec(32892, "PASTE.LINK", 0, 255, true, TFmReturnType.Value, "V"),
					/*32893*/new TFunctionSpec(32893, "APP.ACTIVATE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32894*/new TFunctionSpec(32894, "DELETE.ARROW ", 0, 255, true, TFmReturnType.Value, "V"),
					/*32895*/new TFunctionSpec(32895, "ROW.HEIGHT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32896*/new TFunctionSpec(32896, "FORMAT.MOVE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32897*/new TFunctionSpec(32897, "FORMAT.SIZE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32898*/new TFunctionSpec(32898, "FORMULA.REPLACE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32899*/new TFunctionSpec(32899, "SEND.KEYS", 0, 255, true, TFmReturnType.Value, "V"),
					/*32900*/new TFunctionSpec(32900, "SELECT.SPECIAL", 0, 255, true, TFmReturnType.Value, "V"),
					/*32901*/new TFunctionSpec(32901, "APPLY.NAMES", 0, 255, true, TFmReturnType.Value, "V"),
					/*32902*/new TFunctionSpec(32902, "REPLACE.FONT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32903*/new TFunctionSpec(32903, "FREEZE.PANES", 0, 255, true, TFmReturnType.Value, "V"),
					/*32904*/new TFunctionSpec(32904, "SHOW.INFO", 0, 255, true, TFmReturnType.Value, "V"),
					/*32905*/new TFunctionSpec(32905, "SPLIT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32906*/new TFunctionSpec(32906, "ON.WINDOW", 0, 255, true, TFmReturnType.Value, "V"),
					/*32907*/new TFunctionSpec(32907, "ON.DATA", 0, 255, true, TFmReturnType.Value, "V"),
					/*32908*/new TFunctionSpec(32908, "DISABLE.INPUT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32909*/null,
					/*32910*/new TFunctionSpec(32910, "OUTLINE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32911*/new TFunctionSpec(32911, "LIST.NAMES", 0, 255, true, TFmReturnType.Value, "V"),
					/*32912*/new TFunctionSpec(32912, "FILE.CLOSE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32913*/new TFunctionSpec(32913, "SAVE.WORKBOOK", 0, 255, true, TFmReturnType.Value, "V"),
					/*32914*/new TFunctionSpec(32914, "DATA.FORM", 0, 255, true, TFmReturnType.Value, "V"),
					/*32915*/new TFunctionSpec(32915, "COPY.CHART", 0, 255, true, TFmReturnType.Value, "V"),
					/*32916*/new TFunctionSpec(32916, "ON.TIME", 0, 255, true, TFmReturnType.Value, "V"),
					/*32917*/new TFunctionSpec(32917, "WAIT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32918*/new TFunctionSpec(32918, "FORMAT.FONT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32919*/new TFunctionSpec(32919, "FILL.UP", 0, 255, true, TFmReturnType.Value, "V"),
					/*32920*/new TFunctionSpec(32920, "FILL.LEFT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32921*/new TFunctionSpec(32921, "DELETE.OVERLAY", 0, 255, true, TFmReturnType.Value, "V"),
					/*32922*/null,
					/*32923*/new TFunctionSpec(32923, "SHORT.MENUS", 0, 255, true, TFmReturnType.Value, "V"),
					/*32924*/null,
					/*32925*/null,
					/*32926*/null,
					/*32927*/new TFunctionSpec(32927, "SET.UPDATE.STATUS", 0, 255, true, TFmReturnType.Value, "V"),
					/*32928*/null,
					/*32929*/new TFunctionSpec(32929, "COLOR.PALETTE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32930*/new TFunctionSpec(32930, "DELETE.STYLE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32931*/new TFunctionSpec(32931, "WINDOW.RESTORE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32932*/new TFunctionSpec(32932, "WINDOW.MAXIMIZE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32933*/null,
					/*32934*/new TFunctionSpec(32934, "CHANGE.LINK", 0, 255, true, TFmReturnType.Value, "V"),
					/*32935*/new TFunctionSpec(32935, "CALCULATE.DOCUMENT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32936*/new TFunctionSpec(32936, "ON.KEY", 0, 255, true, TFmReturnType.Value, "V"),
					/*32937*/new TFunctionSpec(32937, "APP.RESTORE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32938*/new TFunctionSpec(32938, "APP.MOVE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32939*/new TFunctionSpec(32939, "APP.SIZE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32940*/new TFunctionSpec(32940, "APP.MINIMIZE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32941*/new TFunctionSpec(32941, "APP.MAXIMIZE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32942*/new TFunctionSpec(32942, "BRING.TO.FRONT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32943*/new TFunctionSpec(32943, "SEND.TO.BACK", 0, 255, true, TFmReturnType.Value, "V"),
					/*32944*/null,
					/*32945*/null,
					/*32946*/null,
					/*32947*/null,
					/*32948*/null,
					/*32949*/null,
					/*32950*/null,
					/*32951*/null,
					/*32952*/null,
					/*32953*/new TFunctionSpec(32953, "MAIN.CHART.TYPE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32954*/new TFunctionSpec(32954, "OVERLAY.CHART.TYPE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32955*/new TFunctionSpec(32955, "SELECT.END", 0, 255, true, TFmReturnType.Value, "V"),
					/*32956*/new TFunctionSpec(32956, "OPEN.MAIL", 0, 255, true, TFmReturnType.Value, "V"),
					/*32957*/new TFunctionSpec(32957, "SEND.MAIL", 0, 255, true, TFmReturnType.Value, "V"),
					/*32958*/new TFunctionSpec(32958, "STANDARD.FONT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32959*/new TFunctionSpec(32959, "CONSOLIDATE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32960*/new TFunctionSpec(32960, "SORT.SPECIAL", 0, 255, true, TFmReturnType.Value, "V"),
					/*32961*/new TFunctionSpec(32961, "GALLERY.3D.AREA", 0, 255, true, TFmReturnType.Value, "V"),
					/*32962*/new TFunctionSpec(32962, "GALLERY.3D.COLUMN", 0, 255, true, TFmReturnType.Value, "V"),
					/*32963*/new TFunctionSpec(32963, "GALLERY.3D.LINE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32964*/new TFunctionSpec(32964, "GALLERY.3D.PIE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32965*/new TFunctionSpec(32965, "VIEW.3D", 0, 255, true, TFmReturnType.Value, "V"),
					/*32966*/new TFunctionSpec(32966, "GOAL.SEEK", 0, 255, true, TFmReturnType.Value, "V"),
					/*32967*/new TFunctionSpec(32967, "WORKGROUP", 0, 255, true, TFmReturnType.Value, "V"),
					/*32968*/new TFunctionSpec(32968, "FILL.GROUP", 0, 255, true, TFmReturnType.Value, "V"),
					/*32969*/new TFunctionSpec(32969, "UPDATE.LINK", 0, 255, true, TFmReturnType.Value, "V"),
					/*32970*/new TFunctionSpec(32970, "PROMOTE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32971*/new TFunctionSpec(32971, "DEMOTE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32972*/new TFunctionSpec(32972, "SHOW.DETAIL", 0, 255, true, TFmReturnType.Value, "V"),
					/*32973*/null,
					/*32974*/new TFunctionSpec(32974, "UNGROUP", 0, 255, true, TFmReturnType.Value, "V"),
					/*32975*/new TFunctionSpec(32975, "OBJECT.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),
					/*32976*/new TFunctionSpec(32976, "SAVE.NEW.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32977*/new TFunctionSpec(32977, "SHARE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32978*/new TFunctionSpec(32978, "SHARE.NAME", 0, 255, true, TFmReturnType.Value, "V"),
					/*32979*/new TFunctionSpec(32979, "DUPLICATE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32980*/new TFunctionSpec(32980, "APPLY.STYLE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32981*/new TFunctionSpec(32981, "ASSIGN.TO.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32982*/new TFunctionSpec(32982, "OBJECT.PROTECTION", 0, 255, true, TFmReturnType.Value, "V"),
					/*32983*/new TFunctionSpec(32983, "HIDE.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32984*/new TFunctionSpec(32984, "SET.EXTRACT", 0, 255, true, TFmReturnType.Value, "V"),
					/*32985*/new TFunctionSpec(32985, "CREATE.PUBLISHER", 0, 255, true, TFmReturnType.Value, "V"),
					/*32986*/new TFunctionSpec(32986, "SUBSCRIBE.TO", 0, 255, true, TFmReturnType.Value, "V"),
					/*32987*/new TFunctionSpec(32987, "ATTRIBUTES", 0, 255, true, TFmReturnType.Value, "V"),
					/*32988*/new TFunctionSpec(32988, "SHOW.TOOLBAR", 0, 255, true, TFmReturnType.Value, "V"),
					/*32989*/null,
					/*32990*/new TFunctionSpec(32990, "PRINT.PREVIEW", 0, 255, true, TFmReturnType.Value, "V"),
					/*32991*/new TFunctionSpec(32991, "EDIT.COLOR", 0, 255, true, TFmReturnType.Value, "V"),
					/*32992*/new TFunctionSpec(32992, "SHOW.LEVELS", 0, 255, true, TFmReturnType.Value, "V"),
					/*32993*/new TFunctionSpec(32993, "FORMAT.MAIN", 0, 255, true, TFmReturnType.Value, "V"),
					/*32994*/new TFunctionSpec(32994, "FORMAT.OVERLAY", 0, 255, true, TFmReturnType.Value, "V"),
					/*32995*/new TFunctionSpec(32995, "ON.RECALC", 0, 255, true, TFmReturnType.Value, "V"),
					/*32996*/new TFunctionSpec(32996, "EDIT.SERIES", 0, 255, true, TFmReturnType.Value, "V"),
					/*32997*/new TFunctionSpec(32997, "DEFINE.STYLE", 0, 255, true, TFmReturnType.Value, "V"),
					/*32998*/null,
					/*32999*/null,
					/*33000*/null,
					/*33001*/null,
					/*33002*/null,
					/*33003*/null,
					/*33004*/null,
					/*33005*/null,
					/*33006*/null,
					/*33007*/null,
					/*33008*/new TFunctionSpec(33008, "LINE.PRINT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33009*/null,
					/*33010*/null,
					/*33011*/new TFunctionSpec(33011, "ENTER.DATA", 0, 255, true, TFmReturnType.Value, "V"),
					/*33012*/null,
					/*33013*/null,
					/*33014*/null,
					/*33015*/null,
					/*33016*/null,
					/*33017*/new TFunctionSpec(33017, "GALLERY.RADAR", 0, 255, true, TFmReturnType.Value, "V"),
					/*33018*/new TFunctionSpec(33018, "MERGE.STYLES", 0, 255, true, TFmReturnType.Value, "V"),
					/*33019*/new TFunctionSpec(33019, "EDITION.OPTIONS", 0, 255, true, TFmReturnType.Value, "V"),
					/*33020*/new TFunctionSpec(33020, "PASTE.PICTURE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33021*/new TFunctionSpec(33021, "PASTE.PICTURE.LINK", 0, 255, true, TFmReturnType.Value, "V"),
					/*33022*/new TFunctionSpec(33022, "SPELLING", 0, 255, true, TFmReturnType.Value, "V"),
					/*33023*/null,
					/*33024*/new TFunctionSpec(33024, "ZOOM", 0, 255, true, TFmReturnType.Value, "V"),
					/*33025*/null,
					/*33026*/null,
					/*33027*/new TFunctionSpec(33027, "INSERT.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33028*/new TFunctionSpec(33028, "WINDOW.MINIMIZE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33029*/null,
					/*33030*/null,
					/*33031*/null,
					/*33032*/null,
					/*33033*/new TFunctionSpec(33033, "SOUND.NOTE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33034*/new TFunctionSpec(33034, "SOUND.PLAY", 0, 255, true, TFmReturnType.Value, "V"),
					/*33035*/new TFunctionSpec(33035, "FORMAT.SHAPE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33036*/new TFunctionSpec(33036, "EXTEND.POLYGON", 0, 255, true, TFmReturnType.Value, "V"),
					/*33037*/new TFunctionSpec(33037, "FORMAT.AUTO", 0, 255, true, TFmReturnType.Value, "V"),
					/*33038*/null,
					/*33039*/null,
					/*33040*/new TFunctionSpec(33040, "GALLERY.3D.BAR", 0, 255, true, TFmReturnType.Value, "V"),
					/*33041*/new TFunctionSpec(33041, "GALLERY.3D.SURFACE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33042*/new TFunctionSpec(33042, "FILL.AUTO", 0, 255, true, TFmReturnType.Value, "V"),
					/*33043*/null,
					/*33044*/new TFunctionSpec(33044, "CUSTOMIZE.TOOLBAR", 0, 255, true, TFmReturnType.Value, "V"),
					/*33045*/new TFunctionSpec(33045, "ADD.TOOL", 0, 255, true, TFmReturnType.Value, "V"),
					/*33046*/new TFunctionSpec(33046, "EDIT.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33047*/new TFunctionSpec(33047, "ON.DOUBLECLICK", 0, 255, true, TFmReturnType.Value, "V"),
					/*33048*/new TFunctionSpec(33048, "ON.ENTRY", 0, 255, true, TFmReturnType.Value, "V"),
					/*33049*/new TFunctionSpec(33049, "WORKBOOK.ADD", 0, 255, true, TFmReturnType.Value, "V"),
					/*33050*/new TFunctionSpec(33050, "WORKBOOK.MOVE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33051*/new TFunctionSpec(33051, "WORKBOOK.COPY", 0, 255, true, TFmReturnType.Value, "V"),
					/*33052*/new TFunctionSpec(33052, "WORKBOOK.OPTIONS", 0, 255, true, TFmReturnType.Value, "V"),
					/*33053*/new TFunctionSpec(33053, "SAVE.WORKSPACE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33054*/null,
					/*33055*/null,
					/*33056*/new TFunctionSpec(33056, "CHART.WIZARD", 0, 255, true, TFmReturnType.Value, "V"),
					/*33057*/new TFunctionSpec(33057, "DELETE.TOOL", 0, 255, true, TFmReturnType.Value, "V"),
					/*33058*/new TFunctionSpec(33058, "MOVE.TOOL", 0, 255, true, TFmReturnType.Value, "V"),
					/*33059*/new TFunctionSpec(33059, "WORKBOOK.SELECT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33060*/new TFunctionSpec(33060, "WORKBOOK.ACTIVATE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33061*/new TFunctionSpec(33061, "ASSIGN.TO.TOOL", 0, 255, true, TFmReturnType.Value, "V"),
					/*33062*/null,
					/*33063*/new TFunctionSpec(33063, "COPY.TOOL", 0, 255, true, TFmReturnType.Value, "V"),
					/*33064*/new TFunctionSpec(33064, "RESET.TOOL", 0, 255, true, TFmReturnType.Value, "V"),
					/*33065*/new TFunctionSpec(33065, "CONSTRAIN.NUMERIC", 0, 255, true, TFmReturnType.Value, "V"),
					/*33066*/new TFunctionSpec(33066, "PASTE.TOOL", 0, 255, true, TFmReturnType.Value, "V"),
					/*33067*/null,
					/*33068*/null,
					/*33069*/null,
					/*33070*/new TFunctionSpec(33070, "WORKBOOK.NEW", 0, 255, true, TFmReturnType.Value, "V"),
					/*33071*/null,
					/*33072*/null,
					/*33073*/new TFunctionSpec(33073, "SCENARIO.CELLS", 0, 255, true, TFmReturnType.Value, "V"),
					/*33074*/new TFunctionSpec(33074, "SCENARIO.DELETE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33075*/new TFunctionSpec(33075, "SCENARIO.ADD", 0, 255, true, TFmReturnType.Value, "V"),
					/*33076*/new TFunctionSpec(33076, "SCENARIO.EDIT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33077*/new TFunctionSpec(33077, "SCENARIO.SHOW", 0, 255, true, TFmReturnType.Value, "V"),
					/*33078*/new TFunctionSpec(33078, "SCENARIO.SHOW.NEXT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33079*/new TFunctionSpec(33079, "SCENARIO.SUMMARY", 0, 255, true, TFmReturnType.Value, "V"),
					/*33080*/new TFunctionSpec(33080, "PIVOT.TABLE.WIZARD", 0, 255, true, TFmReturnType.Value, "V"),
					/*33081*/new TFunctionSpec(33081, "PIVOT.FIELD.PROPERTIES ", 0, 255, true, TFmReturnType.Value, "V"),
					/*33082*/new TFunctionSpec(33082, "PIVOT.FIELD", 0, 255, true, TFmReturnType.Value, "V"),
					/*33083*/new TFunctionSpec(33083, "PIVOT.ITEM", 0, 255, true, TFmReturnType.Value, "V"),
					/*33084*/new TFunctionSpec(33084, "PIVOT.ADD.FIELDS", 0, 255, true, TFmReturnType.Value, "V"),
					/*33085*/null,
					/*33086*/new TFunctionSpec(33086, "OPTIONS.CALCULATION", 0, 255, true, TFmReturnType.Value, "V"),
					/*33087*/new TFunctionSpec(33087, "OPTIONS.EDIT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33088*/new TFunctionSpec(33088, "OPTIONS.VIEW", 0, 255, true, TFmReturnType.Value, "V"),
					/*33089*/new TFunctionSpec(33089, "ADDIN.MANAGER", 0, 255, true, TFmReturnType.Value, "V"),
					/*33090*/new TFunctionSpec(33090, "MENU.EDITOR", 0, 255, true, TFmReturnType.Value, "V"),
					/*33091*/new TFunctionSpec(33091, "ATTACH.TOOLBARS", 0, 255, true, TFmReturnType.Value, "V"),
					/*33092*/new TFunctionSpec(33092, "VBAActivate", 0, 255, true, TFmReturnType.Value, "V"),
					/*33093*/new TFunctionSpec(33093, "OPTIONS.CHART", 0, 255, true, TFmReturnType.Value, "V"),
					/*33094*/null,
					/*33095*/null,
					/*33096*/new TFunctionSpec(33096, "VBA.INSERT.FILE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33097*/null,
					/*33098*/new TFunctionSpec(33098, "VBA.PROCEDURE.DEFINITION", 0, 255, true, TFmReturnType.Value, "V"),
					/*33099*/null,
					/*33100*/null,
					/*33101*/null,
					/*33102*/null,
					/*33103*/null,
					/*33104*/new TFunctionSpec(33104, "ROUTING.SLIP", 0, 255, true, TFmReturnType.Value, "V"),
					/*33105*/null,
					/*33106*/new TFunctionSpec(33106, "ROUTE.DOCUMENT ", 0, 255, true, TFmReturnType.Value, "V"),
					/*33107*/new TFunctionSpec(33107, "MAIL.LOGON", 0, 255, true, TFmReturnType.Value, "V"),
					/*33108*/null,
					/*33109*/null,
					/*33110*/new TFunctionSpec(33110, "INSERT.PICTURE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33111*/new TFunctionSpec(33111, "EDIT.TOOL", 0, 255, true, TFmReturnType.Value, "V"),
					/*33112*/new TFunctionSpec(33112, "GALLERY.DOUGHNUT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33113*/null,
					/*33114*/null,
					/*33115*/null,
					/*33116*/null,
					/*33117*/null,
					/*33118*/new TFunctionSpec(33118, "CHART.TREND", 0, 255, true, TFmReturnType.Value, "V"),
					/*33119*/null,
					/*33120*/new TFunctionSpec(33120, "PIVOT.ITEM.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),
					/*33121*/null,
					/*33122*/new TFunctionSpec(33122, "WORKBOOK.INSERT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33123*/new TFunctionSpec(33123, "OPTIONS.TRANSITION", 0, 255, true, TFmReturnType.Value, "V"),
					/*33124*/new TFunctionSpec(33124, "OPTIONS.GENERAL", 0, 255, true, TFmReturnType.Value, "V"),
					/*33125*/null,
					/*33126*/null,
					/*33127*/null,
					/*33128*/null,
					/*33129*/null,
					/*33130*/null,
					/*33131*/null,
					/*33132*/null,
					/*33133*/null,
					/*33134*/null,
					/*33135*/null,
					/*33136*/null,
					/*33137*/null,
					/*33138*/new TFunctionSpec(33138, "FILTER.ADVANCED", 0, 255, true, TFmReturnType.Value, "V"),
					/*33139*/null,
					/*33140*/null,
					/*33141*/new TFunctionSpec(33141, "MAIL.ADD.MAILER", 0, 255, true, TFmReturnType.Value, "V"),
					/*33142*/new TFunctionSpec(33142, "MAIL.DELETE.MAILER", 0, 255, true, TFmReturnType.Value, "V"),
					/*33143*/new TFunctionSpec(33143, "MAIL.REPLY", 0, 255, true, TFmReturnType.Value, "V"),
					/*33144*/new TFunctionSpec(33144, "MAIL.REPLY.ALL", 0, 255, true, TFmReturnType.Value, "V"),
					/*33145*/new TFunctionSpec(33145, "MAIL.FORWARD", 0, 255, true, TFmReturnType.Value, "V"),
					/*33146*/new TFunctionSpec(33146, "MAIL.NEXT.LETTER", 0, 255, true, TFmReturnType.Value, "V"),
					/*33147*/new TFunctionSpec(33147, "DATA.LABEL", 0, 255, true, TFmReturnType.Value, "V"),
					/*33148*/new TFunctionSpec(33148, "INSERT.TITLE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33149*/new TFunctionSpec(33149, "FONT.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),
					/*33150*/new TFunctionSpec(33150, "MACRO.OPTIONS", 0, 255, true, TFmReturnType.Value, "V"),
					/*33151*/new TFunctionSpec(33151, "WORKBOOK.HIDE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33152*/new TFunctionSpec(33152, "WORKBOOK.UNHIDE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33153*/new TFunctionSpec(33153, "WORKBOOK.DELETE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33154*/new TFunctionSpec(33154, "WORKBOOK.NAME", 0, 255, true, TFmReturnType.Value, "V"),
					/*33155*/null,
					/*33156*/new TFunctionSpec(33156, "GALLERY.CUSTOM", 0, 255, true, TFmReturnType.Value, "V"),
					/*33157*/null,
					/*33158*/new TFunctionSpec(33158, "ADD.CHART.AUTOFORMAT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33159*/new TFunctionSpec(33159, "DELETE.CHART.AUTOFORMAT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33160*/new TFunctionSpec(33160, "CHART.ADD.DATA", 0, 255, true, TFmReturnType.Value, "V"),
					/*33161*/new TFunctionSpec(33161, "AUTO.OUTLINE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33162*/new TFunctionSpec(33162, "TAB.ORDER ", 0, 255, true, TFmReturnType.Value, "V"),
					/*33163*/new TFunctionSpec(33163, "SHOW.DIALOG", 0, 255, true, TFmReturnType.Value, "V"),
					/*33164*/new TFunctionSpec(33164, "SELECT.ALL", 0, 255, true, TFmReturnType.Value, "V"),
					/*33165*/new TFunctionSpec(33165, "UNGROUP.SHEETS", 0, 255, true, TFmReturnType.Value, "V"),
					/*33166*/new TFunctionSpec(33166, "SUBTOTAL.CREATE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33167*/new TFunctionSpec(33167, "SUBTOTAL.REMOVE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33168*/new TFunctionSpec(33168, "RENAME.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33169*/null,
					/*33170*/null,
					/*33171*/null,
					/*33172*/null,
					/*33173*/null,
					/*33174*/null,
					/*33175*/null,
					/*33176*/null,
					/*33177*/null,
					/*33178*/null,
					/*33179*/null,
					/*33180*/new TFunctionSpec(33180, "WORKBOOK.SCROLL", 0, 255, true, TFmReturnType.Value, "V"),
					/*33181*/new TFunctionSpec(33181, "WORKBOOK.NEXT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33182*/new TFunctionSpec(33182, "WORKBOOK.PREV", 0, 255, true, TFmReturnType.Value, "V"),
					/*33183*/new TFunctionSpec(33183, "WORKBOOK.TAB.SPLIT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33184*/new TFunctionSpec(33184, "FULL.SCREEN", 0, 255, true, TFmReturnType.Value, "V"),
					/*33185*/new TFunctionSpec(33185, "WORKBOOK.PROTECT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33186*/null,
					/*33187*/null,
					/*33188*/new TFunctionSpec(33188, "SCROLLBAR.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),
					/*33189*/new TFunctionSpec(33189, "PIVOT.SHOW.PAGES", 0, 255, true, TFmReturnType.Value, "V"),
					/*33190*/new TFunctionSpec(33190, "TEXT.TO.COLUMNS", 0, 255, true, TFmReturnType.Value, "V"),
					/*33191*/new TFunctionSpec(33191, "FORMAT.CHARTTYPE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33192*/new TFunctionSpec(33192, "LINK.FORMAT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33193*/new TFunctionSpec(33193, "TRACER.DISPLAY", 0, 255, true, TFmReturnType.Value, "V"),
					/*33194*/null,
					/*33195*/null,
					/*33196*/null,
					/*33197*/null,
					/*33198*/new TFunctionSpec(33198, "TRACER.NAVIGATE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33199*/new TFunctionSpec(33199, "TRACER.CLEAR", 0, 255, true, TFmReturnType.Value, "V"),
					/*33200*/new TFunctionSpec(33200, "TRACER.ERROR", 0, 255, true, TFmReturnType.Value, "V"),
					/*33201*/new TFunctionSpec(33201, "PIVOT.FIELD.GROUP", 0, 255, true, TFmReturnType.Value, "V"),
					/*33202*/new TFunctionSpec(33202, "PIVOT.FIELD.UNGROUP", 0, 255, true, TFmReturnType.Value, "V"),
					/*33203*/new TFunctionSpec(33203, "CHECKBOX.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),
					/*33204*/new TFunctionSpec(33204, "LABEL.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),
					/*33205*/new TFunctionSpec(33205, "LISTBOX.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),
					/*33206*/new TFunctionSpec(33206, "EDITBOX.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),
					/*33207*/new TFunctionSpec(33207, "PIVOT.REFRESH", 0, 255, true, TFmReturnType.Value, "V"),
					/*33208*/new TFunctionSpec(33208, "LINK.COMBO", 0, 255, true, TFmReturnType.Value, "V"),
					/*33209*/new TFunctionSpec(33209, "OPEN.TEXT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33210*/new TFunctionSpec(33210, "HIDE.DIALOG", 0, 255, true, TFmReturnType.Value, "V"),
					/*33211*/new TFunctionSpec(33211, "SET.DIALOG.FOCUS", 0, 255, true, TFmReturnType.Value, "V"),
					/*33212*/new TFunctionSpec(33212, "ENABLE.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33213*/new TFunctionSpec(33213, "PUSHBUTTON.PROPERTIES", 0, 255, true, TFmReturnType.Value, "V"),
					/*33214*/new TFunctionSpec(33214, "SET.DIALOG.DEFAULT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33215*/new TFunctionSpec(33215, "FILTER", 0, 255, true, TFmReturnType.Value, "V"),
					/*33216*/new TFunctionSpec(33216, "FILTER.SHOW.ALL", 0, 255, true, TFmReturnType.Value, "V"),
					/*33217*/new TFunctionSpec(33217, "CLEAR.OUTLINE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33218*/new TFunctionSpec(33218, "FUNCTION.WIZARD", 0, 255, true, TFmReturnType.Value, "V"),
					/*33219*/new TFunctionSpec(33219, "ADD.LIST.ITEM", 0, 255, true, TFmReturnType.Value, "V"),
					/*33220*/new TFunctionSpec(33220, "SET.LIST.ITEM", 0, 255, true, TFmReturnType.Value, "V"),
					/*33221*/new TFunctionSpec(33221, "REMOVE.LIST.ITEM", 0, 255, true, TFmReturnType.Value, "V"),
					/*33222*/new TFunctionSpec(33222, "SELECT.LIST.ITEM", 0, 255, true, TFmReturnType.Value, "V"),
					/*33223*/new TFunctionSpec(33223, "SET.CONTROL.VALUE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33224*/new TFunctionSpec(33224, "SAVE.COPY.AS", 0, 255, true, TFmReturnType.Value, "V"),
					/*33225*/null,
					/*33226*/new TFunctionSpec(33226, "OPTIONS.LISTS.ADD", 0, 255, true, TFmReturnType.Value, "V"),
					/*33227*/new TFunctionSpec(33227, "OPTIONS.LISTS.DELETE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33228*/new TFunctionSpec(33228, "SERIES.AXES", 0, 255, true, TFmReturnType.Value, "V"),
					/*33229*/new TFunctionSpec(33229, "SERIES.X", 0, 255, true, TFmReturnType.Value, "V"),
					/*33230*/new TFunctionSpec(33230, "SERIES.Y", 0, 255, true, TFmReturnType.Value, "V"),
					/*33231*/new TFunctionSpec(33231, "ERRORBAR.X", 0, 255, true, TFmReturnType.Value, "V"),
					/*33232*/new TFunctionSpec(33232, "ERRORBAR.Y", 0, 255, true, TFmReturnType.Value, "V"),
					/*33233*/new TFunctionSpec(33233, "FORMAT.CHART", 0, 255, true, TFmReturnType.Value, "V"),
					/*33234*/new TFunctionSpec(33234, "SERIES.ORDER", 0, 255, true, TFmReturnType.Value, "V"),
					/*33235*/new TFunctionSpec(33235, "MAIL.LOGOFF", 0, 255, true, TFmReturnType.Value, "V"),
					/*33236*/new TFunctionSpec(33236, "CLEAR.ROUTING.SLIP", 0, 255, true, TFmReturnType.Value, "V"),
					/*33237*/new TFunctionSpec(33237, "APP.ACTIVATE.MICROSOFT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33238*/new TFunctionSpec(33238, "MAIL.EDIT.MAILER", 0, 255, true, TFmReturnType.Value, "V"),
					/*33239*/new TFunctionSpec(33239, "ON.SHEET", 0, 255, true, TFmReturnType.Value, "V"),
					/*33240*/new TFunctionSpec(33240, "STANDARD.WIDTH", 0, 255, true, TFmReturnType.Value, "V"),
					/*33241*/new TFunctionSpec(33241, "SCENARIO.MERGE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33242*/new TFunctionSpec(33242, "SUMMARY.INFO", 0, 255, true, TFmReturnType.Value, "V"),
					/*33243*/new TFunctionSpec(33243, "FIND.FILE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33244*/new TFunctionSpec(33244, "ACTIVE.CELL.FONT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33245*/new TFunctionSpec(33245, "ENABLE.TIPWIZARD", 0, 255, true, TFmReturnType.Value, "V"),
					/*33246*/new TFunctionSpec(33246, "VBA.MAKE.ADDIN", 0, 255, true, TFmReturnType.Value, "V"),
					/*33247*/null,
					/*33248*/new TFunctionSpec(33248, "INSERTDATATABLE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33249*/new TFunctionSpec(33249, "WORKGROUP.OPTIONS", 0, 255, true, TFmReturnType.Value, "V"),
					/*33250*/new TFunctionSpec(33250, "MAIL.SEND.MAILER", 0, 255, true, TFmReturnType.Value, "V"),
					/*33251*/null,
					/*33252*/null,
					/*33253*/new TFunctionSpec(33253, "AUTOCORRECT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33254*/null,
					/*33255*/null,
					/*33256*/null,
					/*33257*/new TFunctionSpec(33257, "POST.DOCUMENT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33258*/null,
					/*33259*/new TFunctionSpec(33259, "PICKLIST", 0, 255, true, TFmReturnType.Value, "V"),
					/*33260*/null,
					/*33261*/new TFunctionSpec(33261, "VIEW.SHOW", 0, 255, true, TFmReturnType.Value, "V"),
					/*33262*/new TFunctionSpec(33262, "VIEW.DEFINE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33263*/new TFunctionSpec(33263, "VIEW.DELETE ", 0, 255, true, TFmReturnType.Value, "V"),
					/*33264*/null,
					/*33265*/null,
					/*33266*/null,
					/*33267*/null,
					/*33268*/null,
					/*33269*/null,
					/*33270*/null,
					/*33271*/null,
					/*33272*/null,
					/*33273*/null,
					/*33274*/null,
					/*33275*/null,
					/*33276*/null,
					/*33277*/new TFunctionSpec(33277, "SHEET.BACKGROUND", 0, 255, true, TFmReturnType.Value, "V"),
					/*33278*/new TFunctionSpec(33278, "INSERT.MAP.OBJECT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33279*/new TFunctionSpec(33279, "OPTIONS.MENONO", 0, 255, true, TFmReturnType.Value, "V"),
					/*33280*/null,
					/*33281*/null,
					/*33282*/null,
					/*33283*/null,
					/*33284*/null,
					/*33285*/new TFunctionSpec(33285, "MSOCHECKS", 0, 255, true, TFmReturnType.Value, "V"),
					/*33286*/new TFunctionSpec(33286, "NORMAL", 0, 255, true, TFmReturnType.Value, "V"),
					/*33287*/new TFunctionSpec(33287, "LAYOUT", 0, 255, true, TFmReturnType.Value, "V"),
					/*33288*/new TFunctionSpec(33288, "RM.PRINT.AREA", 0, 255, true, TFmReturnType.Value, "V"),
					/*33289*/new TFunctionSpec(33289, "CLEAR.PRINT.AREA", 0, 255, true, TFmReturnType.Value, "V"),
					/*33290*/new TFunctionSpec(33290, "ADD.PRINT.AREA", 0, 255, true, TFmReturnType.Value, "V"),
					/*33291*/new TFunctionSpec(33291, "MOVE.BRK", 0, 255, true, TFmReturnType.Value, "V"),
					/*33292*/null,
					/*33293*/null,
					/*33294*/null,
					/*33295*/null,
					/*33296*/null,
					/*33297*/null,
					/*33298*/null,
					/*33299*/null,
					/*33300*/null,
					/*33301*/null,
					/*33302*/null,
					/*33303*/null,
					/*33304*/null,
					/*33305*/null,
					/*33306*/null,
					/*33307*/null,
					/*33308*/null,
					/*33309*/null,
					/*33310*/null,
					/*33311*/null,
					/*33312*/null,
					/*33313*/new TFunctionSpec(33313, "HIDECURR.NOTE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33314*/new TFunctionSpec(33314, "HIDEALL.NOTES", 0, 255, true, TFmReturnType.Value, "V"),
					/*33315*/new TFunctionSpec(33315, "DELETE.NOTE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33316*/new TFunctionSpec(33316, "TRAVERSE.NOTES", 0, 255, true, TFmReturnType.Value, "V"),
					/*33317*/new TFunctionSpec(33317, "ACTIVATE.NOTES", 0, 255, true, TFmReturnType.Value, "V"),
					/*33318*/null,
					/*33319*/null,
					/*33320*/null,
					/*33321*/null,
					/*33322*/null,
					/*33323*/null,
					/*33324*/null,
					/*33325*/null,
					/*33326*/null,
					/*33327*/null,
					/*33328*/null,
					/*33329*/null,
					/*33330*/null,
					/*33331*/null,
					/*33332*/null,
					/*33333*/null,
					/*33334*/null,
					/*33335*/null,
					/*33336*/null,
					/*33337*/null,
					/*33338*/null,
					/*33339*/null,
					/*33340*/null,
					/*33341*/null,
					/*33342*/null,
					/*33343*/null,
					/*33344*/null,
					/*33345*/null,
					/*33346*/null,
					/*33347*/null,
					/*33348*/null,
					/*33349*/null,
					/*33350*/null,
					/*33351*/null,
					/*33352*/null,
					/*33353*/null,
					/*33354*/null,
					/*33355*/null,
					/*33356*/null,
					/*33357*/null,
					/*33358*/null,
					/*33359*/null,
					/*33360*/null,
					/*33361*/null,
					/*33362*/null,
					/*33363*/null,
					/*33364*/null,
					/*33365*/null,
					/*33366*/null,
					/*33367*/null,
					/*33368*/null,
					/*33369*/null,
					/*33370*/null,
					/*33371*/null,
					/*33372*/null,
					/*33373*/null,
					/*33374*/null,
					/*33375*/null,
					/*33376*/null,
					/*33377*/null,
					/*33378*/null,
					/*33379*/null,
					/*33380*/null,
					/*33381*/null,
					/*33382*/null,
					/*33383*/null,
					/*33384*/null,
					/*33385*/null,
					/*33386*/null,
					/*33387*/null,
					/*33388*/new TFunctionSpec(33388, "PROTECT.REVISIONS", 0, 255, true, TFmReturnType.Value, "V"),
					/*33389*/new TFunctionSpec(33389, "UNPROTECT.REVISIONS", 0, 255, true, TFmReturnType.Value, "V"),
					/*33390*/null,
					/*33391*/null,
					/*33392*/null,
					/*33393*/null,
					/*33394*/null,
					/*33395*/null,
					/*33396*/null,
					/*33397*/null,
					/*33398*/null,
					/*33399*/null,
					/*33400*/null,
					/*33401*/null,
					/*33402*/null,
					/*33403*/null,
					/*33404*/null,
					/*33405*/null,
					/*33406*/null,
					/*33407*/null,
					/*33408*/null,
					/*33409*/null,
					/*33410*/null,
					/*33411*/null,
					/*33412*/null,
					/*33413*/null,
					/*33414*/null,
					/*33415*/new TFunctionSpec(33415, "OPTIONS.ME", 0, 255, true, TFmReturnType.Value, "V"),
					/*33416*/null,
					/*33417*/null,
					/*33418*/null,
					/*33419*/null,
					/*33420*/null,
					/*33421*/new TFunctionSpec(33421, "WEB.PUBLISH", 0, 255, true, TFmReturnType.Value, "V"),
					/*33422*/null,
					/*33423*/null,
					/*33424*/null,
					/*33425*/null,
					/*33426*/null,
					/*33427*/null,
					/*33428*/null,
					/*33429*/null,
					/*33430*/null,
					/*33431*/null,
					/*33432*/null,
					/*33433*/null,
					/*33434*/null,
					/*33435*/new TFunctionSpec(33435, "NEWWEBQUERY", 0, 255, true, TFmReturnType.Value, "V"),
					/*33436*/null,
					/*33437*/null,
					/*33438*/null,
					/*33439*/null,
					/*33440*/null,
					/*33441*/new TFunctionSpec(33441, "PIVOT.TABLE.CHART", 0, 255, true, TFmReturnType.Value, "V"),
					/*33442*/null,
					/*33443*/null,
					/*33444*/null,
					/*33445*/null,
					/*33446*/null,
					/*33447*/null,
					/*33448*/null,
					/*33449*/null,
					/*33450*/null,
					/*33451*/null,
					/*33452*/null,
					/*33453*/null,
					/*33454*/null,
					/*33455*/null,
					/*33456*/null,
					/*33457*/null,
					/*33458*/null,
					/*33459*/null,
					/*33460*/null,
					/*33461*/null,
					/*33462*/null,
					/*33463*/null,
					/*33464*/null,
					/*33465*/null,
					/*33466*/null,
					/*33467*/null,
					/*33468*/null,
					/*33469*/null,
					/*33470*/null,
					/*33471*/null,
					/*33472*/null,
					/*33473*/null,
					/*33474*/null,
					/*33475*/null,
					/*33476*/null,
					/*33477*/null,
					/*33478*/null,
					/*33479*/null,
					/*33480*/null,
					/*33481*/null,
					/*33482*/null,
					/*33483*/null,
					/*33484*/null,
					/*33485*/null,
					/*33486*/null,
					/*33487*/null,
					/*33488*/null,
					/*33489*/null,
					/*33490*/null,
					/*33491*/null,
					/*33492*/null,
					/*33493*/null,
					/*33494*/null,
					/*33495*/null,
					/*33496*/null,
					/*33497*/null,
					/*33498*/null,
					/*33499*/null,
					/*33500*/null,
					/*33501*/null,
					/*33502*/null,
					/*33503*/null,
					/*33504*/null,
					/*33505*/null,
					/*33506*/null,
					/*33507*/null,
					/*33508*/null,
					/*33509*/null,
					/*33510*/null,
					/*33511*/null,
					/*33512*/null,
					/*33513*/null,
					/*33514*/null,
					/*33515*/null,
					/*33516*/null,
					/*33517*/null,
					/*33518*/null,
					/*33519*/null,
					/*33520*/null,
					/*33521*/new TFunctionSpec(33521, "OPTIONS.SAVE", 0, 255, true, TFmReturnType.Value, "V"),
					/*33522*/null,
					/*33523*/new TFunctionSpec(33523, "OPTIONS.SPELL", 0, 255, true, TFmReturnType.Value, "V"),
					/*33524*/null,
					/*33525*/null,
					/*33526*/null,
					/*33527*/null,
					/*33528*/null,
					/*33529*/null,
					/*33530*/null,
					/*33531*/null,
					/*33532*/null,
					/*33533*/null,
					/*33534*/null,
					/*33535*/null,
					/*33536*/null,
					/*33537*/null,
					/*33538*/null,
					/*33539*/null,
					/*33540*/null,
					/*33541*/null,
					/*33542*/null,
					/*33543*/null,
					/*33544*/null,
					/*33545*/null,
					/*33546*/null,
					/*33547*/null,
					/*33548*/null,
					/*33549*/null,
					/*33550*/null,
					/*33551*/null,
					/*33552*/null,
					/*33553*/null,
					/*33554*/null,
					/*33555*/null,
					/*33556*/null,
					/*33557*/null,
					/*33558*/null,
					/*33559*/null,
					/*33560*/null,
					/*33561*/null,
					/*33562*/null,
					/*33563*/null,
					/*33564*/null,
					/*33565*/null,
					/*33566*/null,
					/*33567*/null,
					/*33568*/null,
					/*33569*/null,
					/*33570*/null,
					/*33571*/null,
					/*33572*/null,
					/*33573*/null,
					/*33574*/null,
					/*33575*/null,
					/*33576*/new TFunctionSpec(33576, "HIDEALL.INKANNOTS", 0, 255, true, TFmReturnType.Value, "V"),
				};

		}
	}
}
