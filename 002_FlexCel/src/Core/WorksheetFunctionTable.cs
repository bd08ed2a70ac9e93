/*
 * Keeps a fixed catalogue of worksheet function descriptors and answers lookups by name or by
 * numeric id. Static fields initialize in declaration order: GetItemById fills the name collection
 * from resource strings, IsClosureType builds the macro array, and RudeAbort then copies the
 * name-collection entries into a 768-slot array indexed by each entry's Counter6. TryGetById sends
 * ids with the 0x8000 bit set to the macro array and all other ids to the 768-slot array, and
 * GetById wraps it to report undefined ids through FlxMessages. GetUnknown holds the only state
 * that changes after start-up, a lock-guarded cache of placeholders. Nullable annotations are off,
 * so the null results here raise no compiler warnings and callers must check them.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace FlexCel.Core
{
	/// <summary>
	/// Every member is static and initialized once per process, so all callers share the same
	/// tables and descriptor instances. After type initialization, only JobExecDates in GetUnknown
	/// changes.
	/// </summary>
	internal static class WorksheetFunctionTable
	{
		/// <summary>
		/// Size of the direct-lookup array for built-in ids, so every built-in id must be below
		/// 768. The highest one registered is 641. It is also the exclusive upper bound checked in
		/// TryGetById and the bound reported by GetById (0 to 767).
		/// </summary>
		internal const int IdCount = 768;

		/// <summary>
		/// This field must stay declared above Ifstack. Static field initializers run in textual
		/// order, and RudeAbort enumerates TrackedCommits.Values. If this field came later it would
		/// still be null at that point, and the resulting NullReferenceException would surface as a
		/// TypeInitializationException on first use of the class.
		/// </summary>
		private static readonly LeafCobol0 TrackedCommits = GetItemById();

		/// <summary>
		/// Returns the placeholder for an id that has no real entry. The first call for an id
		/// creates the placeholder and caches it, and later calls return that same instance.
		/// Placeholders go only into JobExecDates, never into the name collection or the id array,
		/// so GetByName and TryGetById still report the id as unknown.
		/// </summary>
		public static TWorksheetFunctionInfo GetUnknown(int LuisAction)
		{
			// The cache check and the Add below run as one step under this lock. Without it, two
			// threads asking for the same unseen id could both miss, and Dictionary.Add would
			// throw ArgumentException for the second. The lock also keeps a reader from seeing the
			// dictionary while another thread resizes it. Every access to JobExecDates in this
			// class sits inside this lock.
			lock (CountdownEvent)
			{
				// On a hit the cached instance is returned. Repeated calls for, say, 103 therefore
				// hand back the same object, and reference comparisons between them hold.
				if (JobExecDates.TryGetValue(LuisAction, out var sendBeacon))
					return sendBeacon;

				// The name is built from the id: 103 gives "Unknown103" and -5 gives "Unknown-5".
				// The integer pair 0 and 255, true, TFmReturnType.Value and "V" are the same
				// whatever the id. Nothing checks the id against the registered tables, so a call
				// for an id that does have an entry still gets a separate placeholder.
				sendBeacon = new TWorksheetFunctionInfo(LuisAction, "Unknown" + LuisAction, 0, 255, true, TFmReturnType.Value, "V");
				// Add cannot meet an existing key here, because the TryGetValue miss above
				// happened inside the same lock.
				JobExecDates.Add(LuisAction, sendBeacon);
				// The returned object is the one just cached, so later callers for this id reach
				// it through the early return above.
				return sendBeacon;
			}
		}

		/// <summary>
		/// Runs once, from the TrackedCommits initializer. It builds every built-in descriptor,
		/// passes each to FindNodes, and returns the filled collection. Registration order does not
		/// decide positions in Ifstack, because RudeAbort places each entry by its Counter6. For
		/// that reason, the out-of-sequence blocks further down (606 and 607 before 512, 564 before
		/// 563, 579 before 573) have no effect on id lookup.
		/// </summary>
		private static LeafCobol0 GetItemById()
		{
			// Display names come from this resource manager by key, not from the key literals.
			// Editing a resource value therefore changes the name a descriptor carries without
			// touching this table. Only GetString is used, so the base ResourceManager type is
			// enough for the local.
			System.Resources.ResourceManager rm = new FunctionNamesResourceManager();

			// The collection stays local until the method returns. TrackedCommits receives it only
			// after every FindNodes call has run, so the field never holds a half-filled
			// collection.
			LeafCobol0 thegetter = new LeafCobol0();

			// Id 0 is a real entry here, so zero is not used as an "absent" marker anywhere in
			// these tables. A single type letter paired with an upper integer of 255 recurs for
			// the open-ended aggregates such as SUM, AVERAGE, MIN and MAX just below.
			FindNodes(thegetter, new TWorksheetFunctionInfo(0, rm.GetString("COUNT"), 1, 255, true, TFmReturnType.Value, "R"));
			// Registered with TFmReturnType.Ref instead of Value. The type string "VRR" has three
			// letters, matching the upper integer 3. Later entries such as ARGUMENT and DAYS do
			// not keep that match, so the letter count cannot stand in for the integer.
			FindNodes(thegetter, new TWorksheetFunctionInfo(1, rm.GetString("IF"), 2, 3, true, TFmReturnType.Ref, "VRR"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(2, rm.GetString("ISNA"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(3, rm.GetString("ISERROR"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(4, rm.GetString("SUM"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(5, rm.GetString("AVERAGE"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(6, rm.GetString("MIN"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(7, rm.GetString("MAX"), 1, 255, true, TFmReturnType.Value, "R"));
			// The lower integer is 0 with an upper of 1. COLUMN on the next line uses the same
			// pair.
			FindNodes(thegetter, new TWorksheetFunctionInfo(8, rm.GetString("ROW"), 0, 1, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(9, rm.GetString("COLUMN"), 0, 1, true, TFmReturnType.Value, "R"));
			// No-argument entry: the pair is 0 and 0 and the type string is "-". PI, TRUE and
			// FALSE use the same shape, and RAND, NOW and TODAY use it with false in the fifth
			// position.
			FindNodes(thegetter, new TWorksheetFunctionInfo(10, rm.GetString("NA"), 0, 0, true, TFmReturnType.Value, "-"));
			// The pair 2 and 255 comes with the two-letter string "VR". The string is shorter than
			// the upper integer, a shape CHOOSE and SUBTOTAL share further on.
			FindNodes(thegetter, new TWorksheetFunctionInfo(11, rm.GetString("NPV"), 2, 255, true, TFmReturnType.Value, "VR"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(12, rm.GetString("STDEV"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(13, rm.GetString("DOLLAR"), 1, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(14, rm.GetString("FIXED"), 1, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(15, rm.GetString("SIN"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(16, rm.GetString("COS"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(17, rm.GetString("TAN"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(18, rm.GetString("ATAN"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(19, rm.GetString("PI"), 0, 0, true, TFmReturnType.Value, "-"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(20, rm.GetString("SQRT"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(21, rm.GetString("EXP"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(22, rm.GetString("LN"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(23, rm.GetString("LOG10"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(24, rm.GetString("ABS"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(25, rm.GetString("INT"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(26, rm.GetString("SIGN"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(27, rm.GetString("ROUND"), 2, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(28, rm.GetString("LOOKUP"), 2, 3, true, TFmReturnType.Value, "VRR"));
			// Second entry returning TFmReturnType.Ref. The pair 2 and 4 matches the four letters
			// of "RVVV".
			FindNodes(thegetter, new TWorksheetFunctionInfo(29, rm.GetString("INDEX"), 2, 4, true, TFmReturnType.Ref, "RVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(30, rm.GetString("REPT"), 2, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(31, rm.GetString("MID"), 3, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(32, rm.GetString("LEN"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(33, rm.GetString("VALUE"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(34, rm.GetString("TRUE"), 0, 0, true, TFmReturnType.Value, "-"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(35, rm.GetString("FALSE"), 0, 0, true, TFmReturnType.Value, "-"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(36, rm.GetString("AND"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(37, rm.GetString("OR"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(38, rm.GetString("NOT"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(39, rm.GetString("MOD"), 2, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(40, rm.GetString("DCOUNT"), 3, 3, true, TFmReturnType.Value, "RRR"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(41, rm.GetString("DSUM"), 3, 3, true, TFmReturnType.Value, "RRR"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(42, rm.GetString("DAVERAGE"), 3, 3, true, TFmReturnType.Value, "RRR"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(43, rm.GetString("DMIN"), 3, 3, true, TFmReturnType.Value, "RRR"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(44, rm.GetString("DMAX"), 3, 3, true, TFmReturnType.Value, "RRR"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(45, rm.GetString("DSTDEV"), 3, 3, true, TFmReturnType.Value, "RRR"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(46, rm.GetString("VAR"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(47, rm.GetString("DVAR"), 3, 3, true, TFmReturnType.Value, "RRR"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(48, rm.GetString("TEXT"), 2, 2, true, TFmReturnType.Value, "VV"));
			// First entry with TFmReturnType.Array. TREND, LOGEST and GROWTH follow with the same
			// lower integer 1 and four-letter strings, differing only in the third letter.
			FindNodes(thegetter, new TWorksheetFunctionInfo(49, rm.GetString("LINEST"), 1, 4, true, TFmReturnType.Array, "RRVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(50, rm.GetString("TREND"), 1, 4, true, TFmReturnType.Array, "RRRV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(51, rm.GetString("LOGEST"), 1, 4, true, TFmReturnType.Array, "RRVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(52, rm.GetString("GROWTH"), 1, 4, true, TFmReturnType.Array, "RRRV"));
			// First entry passing GetGuidFunc.DraggingState as an eighth argument. This selects a
			// constructor overload with one more parameter than the seven-argument entries above
			// it.
			FindNodes(thegetter, new TWorksheetFunctionInfo(53, rm.GetString("GOTO"), 1, 1, true, TFmReturnType.Value, "R", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(54, rm.GetString("HALT"), 0, 1, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(55, rm.GetString("RETURN"), 0, 1, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(56, rm.GetString("PV"), 3, 5, true, TFmReturnType.Value, "VVVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(57, rm.GetString("FV"), 3, 5, true, TFmReturnType.Value, "VVVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(58, rm.GetString("NPER"), 3, 5, true, TFmReturnType.Value, "VVVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(59, rm.GetString("PMT"), 3, 5, true, TFmReturnType.Value, "VVVVV"));
			// Six type letters for an upper integer of 6, one more than PV, FV, NPER and PMT just
			// above, which stop at five.
			FindNodes(thegetter, new TWorksheetFunctionInfo(60, rm.GetString("RATE"), 3, 6, true, TFmReturnType.Value, "VVVVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(61, rm.GetString("MIRR"), 3, 3, true, TFmReturnType.Value, "RVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(62, rm.GetString("IRR"), 1, 2, true, TFmReturnType.Value, "RV"));
			// False in the fifth position, unlike its neighbours. NOW (74), TODAY (221) and
			// RANDARRAY (610) are other no-argument or array entries registered with false there.
			FindNodes(thegetter, new TWorksheetFunctionInfo(63, rm.GetString("RAND"), 0, 0, false, TFmReturnType.Value, "-"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(64, rm.GetString("MATCH"), 2, 3, true, TFmReturnType.Value, "VRR"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(65, rm.GetString("DATE"), 3, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(66, rm.GetString("TIME"), 3, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(67, rm.GetString("DAY"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(68, rm.GetString("MONTH"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(69, rm.GetString("YEAR"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(70, rm.GetString("WEEKDAY"), 1, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(71, rm.GetString("HOUR"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(72, rm.GetString("MINUTE"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(73, rm.GetString("SECOND"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(74, rm.GetString("NOW"), 0, 0, false, TFmReturnType.Value, "-"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(75, rm.GetString("AREAS"), 1, 1, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(76, rm.GetString("ROWS"), 1, 1, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(77, rm.GetString("COLUMNS"), 1, 1, true, TFmReturnType.Value, "R"));
			// Combines TFmReturnType.Ref with false in the fifth position. INDIRECT (148) is the
			// other entry in this method registered with that combination.
			FindNodes(thegetter, new TWorksheetFunctionInfo(78, rm.GetString("OFFSET"), 3, 5, false, TFmReturnType.Ref, "RVVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(79, rm.GetString("ABSREF"), 2, 2, true, TFmReturnType.Ref, "RVV", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(80, rm.GetString("RELREF"), 2, 2, true, TFmReturnType.Ref, "RVV", GetGuidFunc.DraggingState));
			// The upper integer is 3 but the type string is the single letter "V". The letter
			// count and the upper integer are passed independently and need not agree.
			FindNodes(thegetter, new TWorksheetFunctionInfo(81, rm.GetString("ARGUMENT"), 1, 3, true, TFmReturnType.Ref, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(82, rm.GetString("SEARCH"), 2, 3, true, TFmReturnType.Value, "VVV"));
			// Returns TFmReturnType.Array and uses the letter "A" in its type string, a letter the
			// later matrix and statistics entries also use.
			FindNodes(thegetter, new TWorksheetFunctionInfo(83, rm.GetString("TRANSPOSE"), 1, 1, true, TFmReturnType.Array, "A"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(84, rm.GetString("ERROR"), 0, 2, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			// The pair is 0 and 0, yet the type string is "V" rather than the "-" that NA and PI
			// use for the same pair.
			FindNodes(thegetter, new TWorksheetFunctionInfo(85, rm.GetString("STEP"), 0, 0, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			// From TYPE onward some entries pass an extra boolean before the DraggingState value.
			// This selects a different TWorksheetFunctionInfo constructor overload, so the number and order of
			// trailing arguments must match an existing overload.
			FindNodes(thegetter, new TWorksheetFunctionInfo(86, rm.GetString("TYPE"), 1, 1, true, TFmReturnType.Value, "V", true));
			// Passes both the extra boolean and DraggingState, so it needs a nine-argument
			// overload. The entry just above passes the boolean without DraggingState.
			FindNodes(thegetter, new TWorksheetFunctionInfo(87, rm.GetString("ECHO"), 0, 1, true, TFmReturnType.Value, "V", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(88, rm.GetString("SET_NAME"), 1, 2, true, TFmReturnType.Value, "VR", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(89, rm.GetString("CALLER"), 0, 0, true, TFmReturnType.Value, "V", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(90, rm.GetString("DEREF"), 1, 1, true, TFmReturnType.Value, "R", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(91, rm.GetString("WINDOWS"), 0, 2, true, TFmReturnType.Value, "VV", true, GetGuidFunc.DraggingState));
			// The lower integer 4 is larger than the length of the one-letter type string, another
			// case where the pair and the string are given independently.
			FindNodes(thegetter, new TWorksheetFunctionInfo(92, rm.GetString("SERIES"), 4, 5, true, TFmReturnType.Value, "V", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(93, rm.GetString("DOCUMENTS"), 0, 2, true, TFmReturnType.Value, "VV", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(94, rm.GetString("ACTIVE_CELL"), 0, 0, true, TFmReturnType.Value, "V", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(95, rm.GetString("SELECTION"), 0, 0, true, TFmReturnType.Value, "V", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(96, rm.GetString("RESULT"), 0, 1, true, TFmReturnType.Value, "V", true, GetGuidFunc.DraggingState));
			// Back to the seven-argument form after the run of boolean-plus-DraggingState entries
			// that ends at RESULT (96).
			FindNodes(thegetter, new TWorksheetFunctionInfo(97, rm.GetString("ATAN2"), 2, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(98, rm.GetString("ASIN"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(99, rm.GetString("ACOS"), 1, 1, true, TFmReturnType.Value, "V"));
			// Returns TFmReturnType.Ref with the pair 2 and 255 and only two type letters, "VR".
			FindNodes(thegetter, new TWorksheetFunctionInfo(100, rm.GetString("CHOOSE"), 2, 255, true, TFmReturnType.Ref, "VR"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(101, rm.GetString("HLOOKUP"), 3, 4, true, TFmReturnType.Value, "VRRV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(102, rm.GetString("VLOOKUP"), 3, 4, true, TFmReturnType.Value, "VRRV"));
			// Ids 103 and 104 are skipped, as are 110, 122, 123, 132 to 139 and others further on.
			// Lookups of a skipped id return null with the defined flag false, and GetUnknown serves
			// a placeholder instead.
			FindNodes(thegetter, new TWorksheetFunctionInfo(105, rm.GetString("ISREF"), 1, 1, true, TFmReturnType.Value, "R"));
			// Ids 106 to 108 use the eight-argument DraggingState form, while LOG at 109 returns
			// to the seven-argument form.
			FindNodes(thegetter, new TWorksheetFunctionInfo(106, rm.GetString("GET_FORMULA"), 1, 1, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(107, rm.GetString("GET_NAME"), 1, 2, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(108, rm.GetString("SET_VALUE"), 2, 2, true, TFmReturnType.Value, "RV", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(109, rm.GetString("LOG"), 1, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(111, rm.GetString("CHAR"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(112, rm.GetString("LOWER"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(113, rm.GetString("UPPER"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(114, rm.GetString("PROPER"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(115, rm.GetString("LEFT"), 1, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(116, rm.GetString("RIGHT"), 1, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(117, rm.GetString("EXACT"), 2, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(118, rm.GetString("TRIM"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(119, rm.GetString("REPLACE"), 4, 4, true, TFmReturnType.Value, "VVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(120, rm.GetString("SUBSTITUTE"), 3, 4, true, TFmReturnType.Value, "VVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(121, rm.GetString("CODE"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(124, rm.GetString("FIND"), 2, 3, true, TFmReturnType.Value, "VVV"));
			// False in the fifth position together with a two-letter "VR" string. It is the only
			// entry in the 111 to 144 stretch registered with false.
			FindNodes(thegetter, new TWorksheetFunctionInfo(125, rm.GetString("CELL"), 1, 2, false, TFmReturnType.Value, "VR"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(126, rm.GetString("ISERR"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(127, rm.GetString("ISTEXT"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(128, rm.GetString("ISNUMBER"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(129, rm.GetString("ISBLANK"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(130, rm.GetString("T"), 1, 1, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(131, rm.GetString("N"), 1, 1, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(140, rm.GetString("DATEVALUE"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(141, rm.GetString("TIMEVALUE"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(142, rm.GetString("SLN"), 3, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(143, rm.GetString("SYD"), 4, 4, true, TFmReturnType.Value, "VVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(144, rm.GetString("DDB"), 4, 5, true, TFmReturnType.Value, "VVVVV"));
			// No registration here carries 145, 146 or 147, so INDIRECT follows DDB (144)
			// directly. Like OFFSET, it pairs TFmReturnType.Ref with false in the fifth position.
			FindNodes(thegetter, new TWorksheetFunctionInfo(148, rm.GetString("INDIRECT"), 1, 2, false, TFmReturnType.Ref, "VV"));
			// The upper integer is 32 rather than 255, and CALL on the next line uses the same
			// bounds. Both also pass the extra boolean before DraggingState.
			FindNodes(thegetter, new TWorksheetFunctionInfo(149, rm.GetString("REGISTER"), 1, 32, true, TFmReturnType.Value, "V", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(150, rm.GetString("CALL"), 1, 32, true, TFmReturnType.Value, "V", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(151, rm.GetString("ADD_BAR"), 0, 1, true, TFmReturnType.Value, "V", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(152, rm.GetString("ADD_MENU"), 2, 4, true, TFmReturnType.Value, "V", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(153, rm.GetString("ADD_COMMAND"), 3, 5, true, TFmReturnType.Value, "V", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(154, rm.GetString("ENABLE_COMMAND"), 4, 5, true, TFmReturnType.Value, "V", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(155, rm.GetString("CHECK_COMMAND"), 4, 5, true, TFmReturnType.Value, "V", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(156, rm.GetString("RENAME_COMMAND"), 4, 5, true, TFmReturnType.Value, "V", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(157, rm.GetString("SHOW_BAR"), 0, 1, true, TFmReturnType.Value, "V", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(158, rm.GetString("DELETE_MENU"), 2, 3, true, TFmReturnType.Value, "V", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(159, rm.GetString("DELETE_COMMAND"), 3, 4, true, TFmReturnType.Value, "V", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(160, rm.GetString("GET_CHART_ITEM"), 1, 3, true, TFmReturnType.Value, "V", true, GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(161, rm.GetString("DIALOG_BOX"), 1, 1, true, TFmReturnType.Value, "V", true, GetGuidFunc.DraggingState));
			// First seven-argument entry after the run of boolean-plus-DraggingState entries from
			// REGISTER (149) to DIALOG_BOX (161).
			FindNodes(thegetter, new TWorksheetFunctionInfo(162, rm.GetString("CLEAN"), 1, 1, true, TFmReturnType.Value, "V"));
			// Returns TFmReturnType.Value while taking an "A" type string. MINVERSE and MMULT
			// right after it return TFmReturnType.Array with "A" strings.
			FindNodes(thegetter, new TWorksheetFunctionInfo(163, rm.GetString("MDETERM"), 1, 1, true, TFmReturnType.Value, "A"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(164, rm.GetString("MINVERSE"), 1, 1, true, TFmReturnType.Array, "A"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(165, rm.GetString("MMULT"), 2, 2, true, TFmReturnType.Array, "AA"));
			// No registration uses 166. IPMT and PPMT share the pair 4 and 6 with six type
			// letters.
			FindNodes(thegetter, new TWorksheetFunctionInfo(167, rm.GetString("IPMT"), 4, 6, true, TFmReturnType.Value, "VVVVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(168, rm.GetString("PPMT"), 4, 6, true, TFmReturnType.Value, "VVVVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(169, rm.GetString("COUNTA"), 1, 255, true, TFmReturnType.Value, "R"));
			// From CANCEL_KEY (170) to GET_BAR (182), the DraggingState entries also pass false in
			// the fifth position, unlike GOTO and the earlier DraggingState entries, which pass
			// true.
			FindNodes(thegetter, new TWorksheetFunctionInfo(170, rm.GetString("CANCEL_KEY"), 1, 2, false, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(171, rm.GetString("FOR"), 3, 4, false, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(172, rm.GetString("WHILE"), 1, 1, false, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(173, rm.GetString("BREAK"), 0, 0, false, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(174, rm.GetString("NEXT"), 0, 0, false, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(175, rm.GetString("INITIATE"), 2, 2, false, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(176, rm.GetString("REQUEST"), 2, 2, false, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(177, rm.GetString("POKE"), 3, 3, false, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(178, rm.GetString("EXECUTE"), 2, 2, false, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(179, rm.GetString("TERMINATE"), 1, 1, false, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(180, rm.GetString("RESTART"), 0, 1, false, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(181, rm.GetString("HELP"), 0, 1, false, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(182, rm.GetString("GET_BAR"), 0, 4, false, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			// True in the fifth position again, between two runs of false-valued DraggingState
			// entries.
			FindNodes(thegetter, new TWorksheetFunctionInfo(183, rm.GetString("PRODUCT"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(184, rm.GetString("FACT"), 1, 1, true, TFmReturnType.Value, "V"));
			// Entries 185 to 188 return to false in the fifth position with DraggingState.
			FindNodes(thegetter, new TWorksheetFunctionInfo(185, rm.GetString("GET_CELL"), 1, 2, false, TFmReturnType.Value, "VR", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(186, rm.GetString("GET_WORKSPACE"), 1, 1, false, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(187, rm.GetString("GET_WINDOW"), 1, 2, false, TFmReturnType.Value, "VV", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(188, rm.GetString("GET_DOCUMENT"), 1, 2, false, TFmReturnType.Value, "VV", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(189, rm.GetString("DPRODUCT"), 3, 3, true, TFmReturnType.Value, "RRR"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(190, rm.GetString("ISNONTEXT"), 1, 1, true, TFmReturnType.Value, "V"));
			// DraggingState entries from here to 192 pass true in the fifth position, unlike the
			// 185 to 188 run.
			FindNodes(thegetter, new TWorksheetFunctionInfo(191, rm.GetString("GET_NOTE"), 0, 3, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(192, rm.GetString("NOTE"), 0, 4, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(193, rm.GetString("STDEVP"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(194, rm.GetString("VARP"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(195, rm.GetString("DSTDEVP"), 3, 3, true, TFmReturnType.Value, "RRR"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(196, rm.GetString("DVARP"), 3, 3, true, TFmReturnType.Value, "RRR"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(197, rm.GetString("TRUNC"), 1, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(198, rm.GetString("ISLOGICAL"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(199, rm.GetString("DCOUNTA"), 3, 3, true, TFmReturnType.Value, "RRR"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(200, rm.GetString("DELETE_BAR"), 1, 1, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(201, rm.GetString("UNREGISTER"), 1, 1, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			// Nothing registers 202 or 203. USDOLLAR repeats the pair 1 and 2 and the "VV" string
			// of DOLLAR (13).
			FindNodes(thegetter, new TWorksheetFunctionInfo(204, rm.GetString("USDOLLAR"), 1, 2, true, TFmReturnType.Value, "VV"));
			// The B-suffixed entries from 205 to 211 repeat the integer pairs and type strings of
			// FIND, SEARCH, REPLACE, LEFT, RIGHT, MID and LEN exactly. A change to one of those
			// shapes has a twin here to match.
			FindNodes(thegetter, new TWorksheetFunctionInfo(205, rm.GetString("FINDB"), 2, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(206, rm.GetString("SEARCHB"), 2, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(207, rm.GetString("REPLACEB"), 4, 4, true, TFmReturnType.Value, "VVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(208, rm.GetString("LEFTB"), 1, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(209, rm.GetString("RIGHTB"), 1, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(210, rm.GetString("MIDB"), 3, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(211, rm.GetString("LENB"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(212, rm.GetString("ROUNDUP"), 2, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(213, rm.GetString("ROUNDDOWN"), 2, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(214, rm.GetString("ASC"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(215, rm.GetString("DBSC"), 1, 1, true, TFmReturnType.Value, "V"));
			// The type string "VRV" puts the R in the middle, the same letters RANK_EQ and
			// RANK_AVG repeat later with two trailing booleans.
			FindNodes(thegetter, new TWorksheetFunctionInfo(216, rm.GetString("RANK"), 2, 3, true, TFmReturnType.Value, "VRV"));
			// No registration uses 217 or 218. ADDRESS takes the pair 2 and 5 with five type
			// letters.
			FindNodes(thegetter, new TWorksheetFunctionInfo(219, rm.GetString("ADDRESS"), 2, 5, true, TFmReturnType.Value, "VVVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(220, rm.GetString("DAYS360"), 2, 3, true, TFmReturnType.Value, "VVV"));
			// Another no-argument entry with false in the fifth position, the same shape as NOW
			// (74).
			FindNodes(thegetter, new TWorksheetFunctionInfo(221, rm.GetString("TODAY"), 0, 0, false, TFmReturnType.Value, "-"));
			// The pair 5 and 7 comes with seven type letters, the longest fixed string among the
			// seven-argument entries.
			FindNodes(thegetter, new TWorksheetFunctionInfo(222, rm.GetString("VDB"), 5, 7, true, TFmReturnType.Value, "VVVVVVV"));
			// Uses the "-" string together with DraggingState and false, unlike STEP, whose
			// no-argument DraggingState entry uses "V".
			FindNodes(thegetter, new TWorksheetFunctionInfo(223, rm.GetString("ELSE"), 0, 0, false, TFmReturnType.Value, "-", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(224, rm.GetString("ELSE_IF"), 1, 1, false, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(225, rm.GetString("END_IF"), 0, 0, false, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(226, rm.GetString("FOR_CELL"), 1, 3, false, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(227, rm.GetString("MEDIAN"), 1, 255, true, TFmReturnType.Value, "R"));
			// Returns TFmReturnType.Value with the pair 1 and 255 and the single letter "A", the
			// same shape MODE (330) uses.
			FindNodes(thegetter, new TWorksheetFunctionInfo(228, rm.GetString("SUMPRODUCT"), 1, 255, true, TFmReturnType.Value, "A"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(229, rm.GetString("SINH"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(230, rm.GetString("COSH"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(231, rm.GetString("TANH"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(232, rm.GetString("ASINH"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(233, rm.GetString("ACOSH"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(234, rm.GetString("ATANH"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(235, rm.GetString("DGET"), 3, 3, true, TFmReturnType.Value, "RRR"));
			// The upper integer 11 is unique in this table. The type string stays the one letter
			// "V".
			FindNodes(thegetter, new TWorksheetFunctionInfo(236, rm.GetString("CREATE_OBJECT"), 2, 11, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(237, rm.GetString("VOLATILE"), 0, 1, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(238, rm.GetString("LAST_ERROR"), 0, 0, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(239, rm.GetString("CUSTOM_UNDO"), 0, 2, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(240, rm.GetString("CUSTOM_REPEAT"), 0, 3, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(241, rm.GetString("FORMULA_CONVERT"), 1, 5, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(242, rm.GetString("GET_LINK_INFO"), 2, 4, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(243, rm.GetString("TEXT_BOX"), 1, 4, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(244, rm.GetString("INFO"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(245, rm.GetString("GROUP"), 0, 0, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(246, rm.GetString("GET_OBJECT"), 1, 5, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(247, rm.GetString("DB"), 4, 5, true, TFmReturnType.Value, "VVVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(248, rm.GetString("PAUSE"), 0, 1, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			// No registration uses 249 or 250, so RESUME follows PAUSE (248) with a gap of two.
			FindNodes(thegetter, new TWorksheetFunctionInfo(251, rm.GetString("RESUME"), 0, 1, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			// Returns TFmReturnType.Array with a fixed "RR" string, unlike the variable-length
			// Array entries near the end.
			FindNodes(thegetter, new TWorksheetFunctionInfo(252, rm.GetString("FREQUENCY"), 2, 2, true, TFmReturnType.Array, "RR"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(253, rm.GetString("ADD_TOOLBAR"), 1, 2, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(254, rm.GetString("DELETE_TOOLBAR"), 1, 1, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			// Slot 255 is skipped here. It is filled by USER_DEFINED, which is registered at the
			// very end of this method.
			FindNodes(thegetter, new TWorksheetFunctionInfo(256, rm.GetString("RESET_TOOLBAR"), 0, 1, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(257, rm.GetString("EVALUATE"), 1, 1, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(258, rm.GetString("GET_TOOLBAR"), 1, 2, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(259, rm.GetString("GET_TOOL"), 3, 3, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(260, rm.GetString("SPELLING_CHECK"), 1, 3, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(261, rm.GetString("ERROR_TYPE"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(262, rm.GetString("APP_TITLE"), 0, 1, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(263, rm.GetString("WINDOW_TITLE"), 0, 1, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(264, rm.GetString("SAVE_TOOLBAR"), 0, 2, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(265, rm.GetString("ENABLE_TOOL"), 2, 3, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(266, rm.GetString("PRESS_TOOL"), 2, 3, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(267, rm.GetString("REGISTER_ID"), 2, 3, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(268, rm.GetString("GET_WORKBOOK"), 1, 2, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(269, rm.GetString("AVEDEV"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(270, rm.GetString("BETADIST"), 3, 5, true, TFmReturnType.Value, "VVVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(271, rm.GetString("GAMMALN"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(272, rm.GetString("BETAINV"), 3, 5, true, TFmReturnType.Value, "VVVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(273, rm.GetString("BINOMDIST"), 4, 4, true, TFmReturnType.Value, "VVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(274, rm.GetString("CHIDIST"), 2, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(275, rm.GetString("CHIINV"), 2, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(276, rm.GetString("COMBIN"), 2, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(277, rm.GetString("CONFIDENCE"), 3, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(278, rm.GetString("CRITBINOM"), 3, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(279, rm.GetString("EVEN"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(280, rm.GetString("EXPONDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(281, rm.GetString("FDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(282, rm.GetString("FINV"), 3, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(283, rm.GetString("FISHER"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(284, rm.GetString("FISHERINV"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(285, rm.GetString("FLOOR"), 2, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(286, rm.GetString("GAMMADIST"), 4, 4, true, TFmReturnType.Value, "VVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(287, rm.GetString("GAMMAINV"), 3, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(288, rm.GetString("CEILING"), 2, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(289, rm.GetString("HYPGEOMDIST"), 4, 4, true, TFmReturnType.Value, "VVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(290, rm.GetString("LOGNORMDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(291, rm.GetString("LOGINV"), 3, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(292, rm.GetString("NEGBINOMDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(293, rm.GetString("NORMDIST"), 4, 4, true, TFmReturnType.Value, "VVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(294, rm.GetString("NORMSDIST"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(295, rm.GetString("NORMINV"), 3, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(296, rm.GetString("NORMSINV"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(297, rm.GetString("STANDARDIZE"), 3, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(298, rm.GetString("ODD"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(299, rm.GetString("PERMUT"), 2, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(300, rm.GetString("POISSON"), 3, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(301, rm.GetString("TDIST"), 3, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(302, rm.GetString("WEIBULL"), 4, 4, true, TFmReturnType.Value, "VVVV"));
			// Entries 303 to 315 all use the two-letter "AA" string with the pair 2 and 2.
			// FORECAST (309) differs with a leading "V" and the pair 3 and 3.
			FindNodes(thegetter, new TWorksheetFunctionInfo(303, rm.GetString("SUMXMY2"), 2, 2, true, TFmReturnType.Value, "AA"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(304, rm.GetString("SUMX2MY2"), 2, 2, true, TFmReturnType.Value, "AA"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(305, rm.GetString("SUMX2PY2"), 2, 2, true, TFmReturnType.Value, "AA"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(306, rm.GetString("CHITEST"), 2, 2, true, TFmReturnType.Value, "AA"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(307, rm.GetString("CORREL"), 2, 2, true, TFmReturnType.Value, "AA"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(308, rm.GetString("COVAR"), 2, 2, true, TFmReturnType.Value, "AA"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(309, rm.GetString("FORECAST"), 3, 3, true, TFmReturnType.Value, "VAA"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(310, rm.GetString("FTEST"), 2, 2, true, TFmReturnType.Value, "AA"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(311, rm.GetString("INTERCEPT"), 2, 2, true, TFmReturnType.Value, "AA"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(312, rm.GetString("PEARSON"), 2, 2, true, TFmReturnType.Value, "AA"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(313, rm.GetString("RSQ"), 2, 2, true, TFmReturnType.Value, "AA"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(314, rm.GetString("STEYX"), 2, 2, true, TFmReturnType.Value, "AA"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(315, rm.GetString("SLOPE"), 2, 2, true, TFmReturnType.Value, "AA"));
			// The pair 4 and 4 with "AAVV". PROB on the next line keeps the same string but lowers
			// the first integer to 3.
			FindNodes(thegetter, new TWorksheetFunctionInfo(316, rm.GetString("TTEST"), 4, 4, true, TFmReturnType.Value, "AAVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(317, rm.GetString("PROB"), 3, 4, true, TFmReturnType.Value, "AAVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(318, rm.GetString("DEVSQ"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(319, rm.GetString("GEOMEAN"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(320, rm.GetString("HARMEAN"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(321, rm.GetString("SUMSQ"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(322, rm.GetString("KURT"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(323, rm.GetString("SKEW"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(324, rm.GetString("ZTEST"), 2, 3, true, TFmReturnType.Value, "RVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(325, rm.GetString("LARGE"), 2, 2, true, TFmReturnType.Value, "RV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(326, rm.GetString("SMALL"), 2, 2, true, TFmReturnType.Value, "RV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(327, rm.GetString("QUARTILE"), 2, 2, true, TFmReturnType.Value, "RV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(328, rm.GetString("PERCENTILE"), 2, 2, true, TFmReturnType.Value, "RV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(329, rm.GetString("PERCENTRANK"), 2, 3, true, TFmReturnType.Value, "RVV"));
			// Value return, pair 1 and 255, single "A". MODE_SNGL (536) repeats exactly this shape
			// with two trailing booleans.
			FindNodes(thegetter, new TWorksheetFunctionInfo(330, rm.GetString("MODE"), 1, 255, true, TFmReturnType.Value, "A"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(331, rm.GetString("TRIMMEAN"), 2, 2, true, TFmReturnType.Value, "RV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(332, rm.GetString("TINV"), 2, 2, true, TFmReturnType.Value, "VV"));
			// No registration uses 333 to 335. CONCATENATE pairs 1 and 255 with the single letter
			// "V" rather than the "R" of the aggregate entries.
			FindNodes(thegetter, new TWorksheetFunctionInfo(336, rm.GetString("CONCATENATE"), 1, 255, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(337, rm.GetString("POWER"), 2, 2, true, TFmReturnType.Value, "VV"));
			// The pair 0 and 9 appears only here. Like other DraggingState entries, it carries a
			// single "V".
			FindNodes(thegetter, new TWorksheetFunctionInfo(338, rm.GetString("PIVOT_ADD_DATA"), 0, 9, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(339, rm.GetString("GET_PIVOT_TABLE"), 1, 2, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(340, rm.GetString("GET_PIVOT_FIELD"), 0, 3, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(341, rm.GetString("GET_PIVOT_ITEM"), 1, 4, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(342, rm.GetString("RADIANS"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(343, rm.GetString("DEGREES"), 1, 1, true, TFmReturnType.Value, "V"));
			// The pair 2 and 255 with the two-letter "VR", the same shape CHOOSE (100) uses, but
			// with a Value return.
			FindNodes(thegetter, new TWorksheetFunctionInfo(344, rm.GetString("SUBTOTAL"), 2, 255, true, TFmReturnType.Value, "VR"));
			// The three-letter "RVR" matches the upper integer 3. AVERAGEIF (483) repeats the pair
			// and string with two trailing booleans.
			FindNodes(thegetter, new TWorksheetFunctionInfo(345, rm.GetString("SUMIF"), 2, 3, true, TFmReturnType.Value, "RVR"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(346, rm.GetString("COUNTIF"), 2, 2, true, TFmReturnType.Value, "RV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(347, rm.GetString("COUNTBLANK"), 1, 1, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(348, rm.GetString("SCENARIO_GET"), 1, 2, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(349, rm.GetString("OPTIONS_LISTS_GET"), 1, 1, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(350, rm.GetString("ISPMT"), 4, 4, true, TFmReturnType.Value, "VVVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(351, rm.GetString("DATEDIF"), 3, 3, true, TFmReturnType.Value, "VVV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(352, rm.GetString("DATESTRING"), 1, 1, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(353, rm.GetString("NUMBERSTRING"), 2, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(354, rm.GetString("ROMAN"), 1, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(355, rm.GetString("OPEN_DIALOG"), 0, 4, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(356, rm.GetString("SAVE_DIALOG"), 0, 5, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			FindNodes(thegetter, new TWorksheetFunctionInfo(357, rm.GetString("VIEW_GET"), 1, 2, true, TFmReturnType.Value, "V", GetGuidFunc.DraggingState));
			// The lower integer 2 and upper 255 come with the single letter "V", unlike SUBTOTAL's
			// "VR" for the same pair.
			FindNodes(thegetter, new TWorksheetFunctionInfo(358, rm.GetString("GETPIVOTDATA"), 2, 255, true, TFmReturnType.Value, "V"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(359, rm.GetString("HYPERLINK"), 1, 2, true, TFmReturnType.Value, "VV"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(360, rm.GetString("PHONETIC"), 1, 1, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(361, rm.GetString("AVERAGEA"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(362, rm.GetString("MAXA"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(363, rm.GetString("MINA"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(364, rm.GetString("STDEVPA"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(365, rm.GetString("VARPA"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(366, rm.GetString("STDEVA"), 1, 255, true, TFmReturnType.Value, "R"));
			FindNodes(thegetter, new TWorksheetFunctionInfo(367, rm.GetString("VARA"), 1, 255, true, TFmReturnType.Value, "R"));
			// Last entry of the contiguous older block. No registration uses 369 to 479, so those
			// Ifstack slots stay null unless some Counter6 lands there.
			FindNodes(thegetter, new TWorksheetFunctionInfo(368, rm.GetString("BAHTTEXT"), 1, 1, true, TFmReturnType.Value, "V"));

			// First entry passing two trailing booleans, true then false, after the type string.
			// COUNTIFS through AVERAGEIFS, and later CUMIPMT and CUMPRINC, use the same
			// true-then-false pair.
			FindNodes(thegetter, new TWorksheetFunctionInfo(480, rm.GetString("IFERROR"), 2, 2, true, TFmReturnType.Value, "VV", true, false));
			// The type string holds a parenthesised group, "(RV)". SUMIFS, AVERAGEIFS, IFS,
			// MINIFS, MAXIFS and SORTBY also use parentheses, so code reading these strings must
			// handle that character, not just letters and "-".
			FindNodes(thegetter, new TWorksheetFunctionInfo(481, rm.GetString("COUNTIFS"), 2, 255, true, TFmReturnType.Value, "(RV)", true, false));
			// The type string "RRV(RV)" has three letters before the parentheses and a lower
			// integer of 3. The same string and pair recur in AVERAGEIFS, MINIFS and MAXIFS.
			FindNodes(thegetter, new TWorksheetFunctionInfo(482, rm.GetString("SUMIFS"), 3, 255, true, TFmReturnType.Value, "RRV(RV)", true, false));
			FindNodes(thegetter, new TWorksheetFunctionInfo(483, rm.GetString("AVERAGEIF"), 2, 3, true, TFmReturnType.Value, "RVR", true, false));
			FindNodes(thegetter, new TWorksheetFunctionInfo(484, rm.GetString("AVERAGEIFS"), 3, 255, true, TFmReturnType.Value, "RRV(RV)", true, false));

			// 606 and 607 are registered here, out of numeric order and with true then false,
			// unlike the true-then-true entries around 604 and 608. The pair is 6 and 6 with a
			// single "V".
			FindNodes(thegetter, new TWorksheetFunctionInfo(606, rm.GetString("CUMIPMT"), 6, 6, true, TFmReturnType.Value, "V", true, false));
			FindNodes(thegetter, new TWorksheetFunctionInfo(607, rm.GetString("CUMPRINC"), 6, 6, true, TFmReturnType.Value, "V", true, false));

			// From here on, entries pass true then true as the trailing booleans. The exceptions
			// are FILTER and SORT, which add a third boolean.
			FindNodes(thegetter, new TWorksheetFunctionInfo(512, rm.GetString("CEILING_PRECISE"), 1, 2, true, TFmReturnType.Value, "VV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(513, rm.GetString("FLOOR_PRECISE"), 1, 2, true, TFmReturnType.Value, "VV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(514, rm.GetString("ISO_CEILING"), 1, 2, true, TFmReturnType.Value, "VV", true, true));
			// The pair 3 and 255 with "VVR": three fixed letters, then an open-ended upper bound.
			FindNodes(thegetter, new TWorksheetFunctionInfo(515, rm.GetString("AGGREGATE"), 3, 255, true, TFmReturnType.Value, "VVR", true, true));

			FindNodes(thegetter, new TWorksheetFunctionInfo(516, rm.GetString("PERCENTILE_EXC"), 2, 2, true, TFmReturnType.Value, "RV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(517, rm.GetString("QUARTILE_EXC"), 2, 2, true, TFmReturnType.Value, "RV", true, true));
			// 547 is registered before 518, out of order, which has no effect on Ifstack because
			// RudeAbort places entries by Counter6 rather than by registration order.
			FindNodes(thegetter, new TWorksheetFunctionInfo(547, rm.GetString("RANK_AVG"), 2, 3, true, TFmReturnType.Value, "VRV", true, true));

			// Six type letters and the pair 4 and 6, unlike BETADIST (270), which uses 3 and 5
			// with five letters, so the two entries are not interchangeable copies.
			FindNodes(thegetter, new TWorksheetFunctionInfo(518, rm.GetString("BETA_DIST"),4,6,true, TFmReturnType.Value, "VVVVVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(519, rm.GetString("BETA_INV"),3,5,true, TFmReturnType.Value, "VVVVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(520, rm.GetString("BINOM_DIST"),4,4,true, TFmReturnType.Value, "VVVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(521, rm.GetString("BINOM_INV"),3,3,true, TFmReturnType.Value, "VVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(522, rm.GetString("CHISQ_DIST_RT"),2,2,true, TFmReturnType.Value, "VV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(523, rm.GetString("CHISQ_INV_RT"),2,2,true, TFmReturnType.Value, "VV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(524, rm.GetString("CHISQ_TEST"),2,2,true, TFmReturnType.Value, "AA", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(525, rm.GetString("CONFIDENCE_NORM"),3,3,true, TFmReturnType.Value, "VVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(526, rm.GetString("COVARIANCE_P"),2,2,true, TFmReturnType.Value, "AA", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(527, rm.GetString("EXPON_DIST"),3,3,true, TFmReturnType.Value, "VVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(528, rm.GetString("F_DIST_RT"),3,3,true, TFmReturnType.Value, "VVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(529, rm.GetString("F_INV_RT"),3,3,true, TFmReturnType.Value, "VVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(530, rm.GetString("F_TEST"),2,2,true, TFmReturnType.Value, "AA", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(531, rm.GetString("GAMMA_DIST"),4,4,true, TFmReturnType.Value, "VVVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(532, rm.GetString("GAMMA_INV"),3,3,true, TFmReturnType.Value, "VVV", true, true));
			// The pair 5 and 5, one more than HYPGEOMDIST (289) at 4 and 4.
			FindNodes(thegetter, new TWorksheetFunctionInfo(533, rm.GetString("HYPGEOM_DIST"),5,5,true, TFmReturnType.Value, "VVVVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(534, rm.GetString("LOGNORM_DIST"),4,4,true, TFmReturnType.Value, "VVVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(535, rm.GetString("LOGNORM_INV"),3,3,true, TFmReturnType.Value, "VVV", true, true));
			// Same integer pair, return type and "A" string as MODE (330). Only the id, the name
			// key and the trailing booleans differ.
			FindNodes(thegetter, new TWorksheetFunctionInfo(536, rm.GetString("MODE_SNGL"),1,255,true, TFmReturnType.Value, "A", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(537, rm.GetString("NEGBINOM_DIST"),4,4,true, TFmReturnType.Value, "VVVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(538, rm.GetString("NORM_DIST"),4,4,true, TFmReturnType.Value, "VVVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(539, rm.GetString("NORM_INV"),3,3,true, TFmReturnType.Value, "VVV", true, true));
			// The pair 2 and 2, while NORMSDIST (294) uses 1 and 1.
			FindNodes(thegetter, new TWorksheetFunctionInfo(540, rm.GetString("NORM_S_DIST"),2,2,true, TFmReturnType.Value, "VV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(541, rm.GetString("NORM_S_INV"),1,1,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(542, rm.GetString("PERCENTILE_INC"),2,2,true, TFmReturnType.Value, "RV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(543, rm.GetString("QUARTILE_INC"),2,2,true, TFmReturnType.Value, "RV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(544, rm.GetString("PERCENTRANK_INC"),2,3,true, TFmReturnType.Value, "RVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(545, rm.GetString("POISSON_DIST"),3,3,true, TFmReturnType.Value, "VVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(546, rm.GetString("RANK_EQ"),2,3,true, TFmReturnType.Value, "VRV", true, true));
			// Pairs 1 and 255 with the single letter "R", the shape of the older STDEVP and VARP
			// entries, now with two trailing booleans.
			FindNodes(thegetter, new TWorksheetFunctionInfo(548, rm.GetString("STDEV_P"),1,255,true, TFmReturnType.Value, "R", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(549, rm.GetString("STDEV_S"),1,255,true, TFmReturnType.Value, "R", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(550, rm.GetString("T_DIST_2T"),2,2,true, TFmReturnType.Value, "VV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(551, rm.GetString("T_DIST_RT"),2,2,true, TFmReturnType.Value, "VV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(552, rm.GetString("T_INV_2T"),2,2,true, TFmReturnType.Value, "VV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(553, rm.GetString("T_TEST"),4,4,true, TFmReturnType.Value, "AAVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(554, rm.GetString("VAR_P"),1,255,true, TFmReturnType.Value, "R", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(555, rm.GetString("VAR_S"),1,255,true, TFmReturnType.Value, "R", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(556, rm.GetString("WEIBULL_DIST"),4,4,true, TFmReturnType.Value, "VVVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(557, rm.GetString("Z_TEST"),2,3,true, TFmReturnType.Value, "RVV", true, true));

            // 604 and 605 are registered before 558, again out of numeric order, with no effect on
            // id lookup.
            FindNodes(thegetter, new TWorksheetFunctionInfo(604, rm.GetString("CEILING_MATH"),1,3,true, TFmReturnType.Value, "VVV", true, true));
            FindNodes(thegetter, new TWorksheetFunctionInfo(605, rm.GetString("FLOOR_MATH"),1,3,true, TFmReturnType.Value, "VVV", true, true));

            // From here, many entries use the single letter "V" even with fixed pairs such as 2
            // and 2. The letter count and the pair are therefore not consistent in this block.
            FindNodes(thegetter, new TWorksheetFunctionInfo(558, rm.GetString("DAYS"),2,2,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(559, rm.GetString("ISOWEEKNUM"),1,1,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(560, rm.GetString("BITAND"),2,2,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(561, rm.GetString("BITOR"),2,2,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(562, rm.GetString("BITXOR"),2,2,true, TFmReturnType.Value, "V", true, true));
			// 564 is registered before 563. As with the other out-of-order lines, the Ifstack
			// placement comes from Counter6, so swapping these two lines changes nothing there.
			FindNodes(thegetter, new TWorksheetFunctionInfo(564, rm.GetString("BITLSHIFT"),2,2,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(563, rm.GetString("BITRSHIFT"),2,2,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(565, rm.GetString("PDURATION"),3,3,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(566, rm.GetString("RRI"),3,3,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(567, rm.GetString("ISFORMULA"),1,1,true, TFmReturnType.Value, "R", true, true));
			// The lower integer 0 with the single letter "R", a shape SHEETS on the next line
			// repeats.
			FindNodes(thegetter, new TWorksheetFunctionInfo(568, rm.GetString("SHEET"),0,1,true, TFmReturnType.Value, "R", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(569, rm.GetString("SHEETS"),0,1,true, TFmReturnType.Value, "R", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(570, rm.GetString("IFNA"),2,2,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(571, rm.GetString("XOR"),1,255,true, TFmReturnType.Value, "R", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(572, rm.GetString("FORMULATEXT"),1,1,true, TFmReturnType.Value, "R", true, true));
			// 579 comes before 573, and the COT/ACOT, COTH/ACOTH lines interleave two numeric
			// runs.
			FindNodes(thegetter, new TWorksheetFunctionInfo(579, rm.GetString("COT"),1,1,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(573, rm.GetString("ACOT"),1,1,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(580, rm.GetString("COTH"),1,1,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(574, rm.GetString("ACOTH"),1,1,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(581, rm.GetString("CSC"),1,1,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(582, rm.GetString("CSCH"),1,1,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(585, rm.GetString("SEC"),1,1,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(586, rm.GetString("SECH"),1,1,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(575, rm.GetString("ARABIC"),1,1,true, TFmReturnType.Value, "V", true, true));
			// No registration uses 577. Ifstack[577] stays null unless another entry's Counter6
			// lands there, and TryGetById(577) then returns null with false.
			FindNodes(thegetter, new TWorksheetFunctionInfo(576, rm.GetString("BASE"),2,3,true, TFmReturnType.Value, "V", true, true));
			// No registration uses 584. COMBINA (578) is registered after DECIMAL (583), out of
			// numeric order.
			FindNodes(thegetter, new TWorksheetFunctionInfo(583, rm.GetString("DECIMAL"),2,2,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(578, rm.GetString("COMBINA"),2,2,true, TFmReturnType.Value, "V", true, true));
			// No registration uses 587 to 589, nor 591 and 592.
			FindNodes(thegetter, new TWorksheetFunctionInfo(590, rm.GetString("PERMUTATIONA"),2,2,true, TFmReturnType.Value, "V", true, true));
			// Returns TFmReturnType.Array with a one-letter "V" string. MUNIT (597) is registered
			// before 593 to 595, and nothing registers 596.
			FindNodes(thegetter, new TWorksheetFunctionInfo(597, rm.GetString("MUNIT"),1,1,true, TFmReturnType.Array, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(593, rm.GetString("NUMBERVALUE"),1,3,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(594, rm.GetString("UNICHAR"),1,1,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(595, rm.GetString("UNICODE"),1,1,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(598, rm.GetString("TEXTJOIN"),3,255,true, TFmReturnType.Value, "R", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(599, rm.GetString("CONCAT"),1,255,true, TFmReturnType.Value, "R", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(600, rm.GetString("IFS"),2,255,true, TFmReturnType.Value, "VR(VR)", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(601, rm.GetString("SWITCH"),3,255,true, TFmReturnType.Value, "R", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(602, rm.GetString("MINIFS"),3,255,true, TFmReturnType.Value, "RRV(RV)", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(603, rm.GetString("MAXIFS"),3,255,true, TFmReturnType.Value, "RRV(RV)", true, true));
			// Returns TFmReturnType.Ref with six type letters matching the upper integer 6. SINGLE
			// (614) is the other Ref entry in this block.
			FindNodes(thegetter, new TWorksheetFunctionInfo(608, rm.GetString("XLOOKUP"),3,6,true, TFmReturnType.Ref, "VAAVVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(609, rm.GetString("XMATCH"),2,4,true, TFmReturnType.Value, "VAVV", true, true));
			// Array return with false in the fifth position, the same false value RAND (63)
			// carries.
			FindNodes(thegetter, new TWorksheetFunctionInfo(610, rm.GetString("RANDARRAY"),0,5,false, TFmReturnType.Array, "VVVVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(611, rm.GetString("SEQUENCE"),1,4,true, TFmReturnType.Array, "VVVV", true, true));
			// The upper integer 253 appears only for LAMBDA and LET. Both keep a single "V"
			// string.
			FindNodes(thegetter, new TWorksheetFunctionInfo(612, rm.GetString("LAMBDA"),1,253,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(613, rm.GetString("LET"),3,253,true, TFmReturnType.Value, "V", true, true));
			// Returns TFmReturnType.Ref with a single "A", the only Ref entry whose string uses
			// "A" alone.
			FindNodes(thegetter, new TWorksheetFunctionInfo(614, rm.GetString("SINGLE"),1,1,true, TFmReturnType.Ref, "A", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(615, rm.GetString("VALUETOTEXT"),1,2,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(616, rm.GetString("ARRAYTOTEXT"),1,2,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(617, rm.GetString("ISOMITTED"),1,1,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(618, rm.GetString("TEXTBEFORE"),2,6,true, TFmReturnType.Value, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(619, rm.GetString("TEXTAFTER"),2,6,true, TFmReturnType.Value, "V", true, true));
			// Array return with a single "V" string, while TEXTBEFORE and TEXTAFTER above take the
			// same pair 2 and 6 but return Value.
			FindNodes(thegetter, new TWorksheetFunctionInfo(620, rm.GetString("TEXTSPLIT"),2,6,true, TFmReturnType.Array, "V", true, true));
			// The pair 1 and 255 with the single letter "A" and an Array return, shared with
			// HSTACK on the next line.
			FindNodes(thegetter, new TWorksheetFunctionInfo(621, rm.GetString("VSTACK"),1,255,true, TFmReturnType.Array, "A", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(622, rm.GetString("HSTACK"),1,255,true, TFmReturnType.Array, "A", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(623, rm.GetString("TOROW"),1,3,true, TFmReturnType.Array, "AVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(624, rm.GetString("TOCOL"),1,3,true, TFmReturnType.Array, "AVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(625, rm.GetString("WRAPROWS"),2,3,true, TFmReturnType.Array, "AVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(626, rm.GetString("WRAPCOLS"),2,3,true, TFmReturnType.Array, "AVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(627, rm.GetString("TAKE"),2,3,true, TFmReturnType.Array, "AVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(628, rm.GetString("DROP"),2,3,true, TFmReturnType.Array, "AVV", true, true));
			// The pair 2 and 255 with the three-letter "AVV", so the string covers only the first
			// three positions of an open-ended range. CHOOSECOLS repeats it.
			FindNodes(thegetter, new TWorksheetFunctionInfo(629, rm.GetString("CHOOSEROWS"),2,255,true, TFmReturnType.Array, "AVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(630, rm.GetString("CHOOSECOLS"),2,255,true, TFmReturnType.Array, "AVV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(631, rm.GetString("EXPAND"),2,4,true, TFmReturnType.Array, "AVV", true, true));
			// The pair 3 and 3 with a single "V" and an Array return, unlike the "AVV" entries
			// just above.
			FindNodes(thegetter, new TWorksheetFunctionInfo(632, rm.GetString("MAKEARRAY"),3,3,true, TFmReturnType.Array, "V", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(633, rm.GetString("BYROW"),2,2,true, TFmReturnType.Array, "AV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(634, rm.GetString("BYCOL"),2,2,true, TFmReturnType.Array, "AV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(635, rm.GetString("MAP"),2,255,true, TFmReturnType.Array, "V", true, true));
			// Returns Value with "VAV", while SCAN on the next line takes the same pair and string
			// but returns Array.
			FindNodes(thegetter, new TWorksheetFunctionInfo(636, rm.GetString("REDUCE"),3,3,true, TFmReturnType.Value, "VAV", true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(637, rm.GetString("SCAN"),3,3,true, TFmReturnType.Array, "VAV", true, true));
			// FILTER and SORT are the only entries in this method that pass a third trailing
			// boolean. They therefore need one more constructor overload than their neighbours.
			FindNodes(thegetter, new TWorksheetFunctionInfo(638, rm.GetString("FILTER"),2,3,true, TFmReturnType.Array, "AVV", true, true, true));
			FindNodes(thegetter, new TWorksheetFunctionInfo(639, rm.GetString("SORT"),1,4,true, TFmReturnType.Array, "AVV", true, true, true));
			// The type string "AA(AA)" repeats its leading pair inside parentheses, with the lower
			// integer 2 and the upper 255.
			FindNodes(thegetter, new TWorksheetFunctionInfo(640, rm.GetString("SORTBY"),2,255,true, TFmReturnType.Array, "AA(AA)", true, true));
			// After this line, nothing registers 642 to 767. Those Ifstack slots stay null, and
			// TryGetById reports them undefined even though they are below IdCount.
			FindNodes(thegetter, new TWorksheetFunctionInfo(641, rm.GetString("UNIQUE"),1,3,true, TFmReturnType.Array, "AVV", true, true));

			// Registered last, yet its Ifstack position still comes from its Counter6, so it fills
			// whatever slot that names regardless of registration order. It takes the pair 0 and
			// 255, the letter "R" and DraggingState.
			FindNodes(thegetter, new TWorksheetFunctionInfo(255, rm.GetString("USER_DEFINED"), 0, 255, true, TFmReturnType.Value, "R", GetGuidFunc.DraggingState));

			return thegetter;
		}

		/// <summary>
		/// Keys each descriptor by its own ResourceFiles value, so the name-collection key always
		/// comes from the descriptor itself rather than from a separate argument. What happens to a
		/// repeated key is left to LeafCobol0.Add.
		/// </summary>
		private static void FindNodes(LeafCobol0 TheGuid1, TWorksheetFunctionInfo Func)
		{			
			// Every built-in registration in GetItemById passes through here. The macro entries
			// from IsClosureType and the placeholders from GetUnknown never do, which is why
			// GetByName cannot find them.
			TheGuid1.Add(Func.ResourceFiles, Func);
		}

		/// <summary>
		/// Cache of placeholders created by GetUnknown. It grows by one per distinct unknown id
		/// requested and is never cleared.
		/// </summary>
		private static readonly Dictionary<int, TWorksheetFunctionInfo> JobExecDates = new Dictionary<int, TWorksheetFunctionInfo>();
		/// <summary>
		/// Serves only as the lock target for JobExecDates in GetUnknown. It is a separate object
		/// from the dictionary it guards.
		/// </summary>
		private static readonly Lock CountdownEvent = new Lock();

		/// <summary>
		/// Looks the name up in the collection GetItemById filled, matching against the
		/// ResourceFiles keys with whatever comparison LeafCobol0 applies. A miss returns null, so
		/// callers must check. Names of macro-table entries and GetUnknown placeholders such as
		/// "Unknown103" always miss here.
		/// </summary>
		internal static TWorksheetFunctionInfo GetByName(string IsPointer)
		{
			if (TrackedCommits.TryGetValue(IsPointer, out var RAPerator)) return RAPerator;
			// Returns an explicit null on a miss, so the result does not depend on what
			// TryGetValue leaves in RAPerator when it fails.
			return null;
		}

		/// <summary>
		/// Macro table from IsClosureType, indexed by an id with the 0x8000 bit cleared, so index 0
		/// holds the entry constructed with 32768. It is initialized before Ifstack, and neither
		/// table reads the other.
		/// </summary>
		private static readonly TWorksheetFunctionInfo[] NextLine = IsClosureType();

		/// <summary>
		/// Turns the name collection into a direct-index array so that id lookups are a single
		/// array access. A Counter6 that is negative or at least IdCount throws
		/// IndexOutOfRangeException here, during type initialization. The class then fails on every
		/// later access with TypeInitializationException.
		/// </summary>
		private static TWorksheetFunctionInfo[] RudeAbort()
		{
			// IdCount slots, 0 to 767, all null until the loop below fills them. Slots no
			// descriptor targets stay null, and TryGetById treats null as undefined.
			TWorksheetFunctionInfo[] res = new TWorksheetFunctionInfo[IdCount];
			// Reads TrackedCommits, which is why Ifstack has to be declared after it.
			foreach (TWorksheetFunctionInfo f in TrackedCommits.Values)
			{
				// There is no duplicate check. If two descriptors share a Counter6, the one
				// enumerated later replaces the earlier in this array while both stay in the name
				// collection.
				res[f.Counter6] = f;
			}
			return res;
		}

		/// <summary>
		/// Holds the same descriptor instances as TrackedCommits. A function found both by
		/// GetByName and by TryGetById therefore comes back as the identical object.
		/// </summary>
		private static readonly TWorksheetFunctionInfo[] Ifstack = RudeAbort();

		/// <summary>
		/// Routes by the 0x8000 bit: set goes to NextLine with that bit cleared, clear goes to
		/// Ifstack. LineId is true only when a non-null descriptor is returned, so the flag alone
		/// tells the caller whether to use the result. Examples: 4 gives Ifstack[4], 32770 (0x8002)
		/// gives NextLine[2], and 800 is rejected by the range check with false.
		/// </summary>
		internal static TWorksheetFunctionInfo TryGetById(int ProductName, out bool LineId)
		{
			// The bit test runs before any range check, so a value with 0x8000 set is judged by
			// PerformCut alone. Many negatives have that bit set: -1 masks to -32769, which
			// PerformCut rejects. Values above 0xFFFF keep their upper bits after masking, so
			// 0x18002 becomes 0x10002 and falls to PerformCut's length check.
			if ((ProductName & 0x8000) != 0) return PerformCut(ProductName & ~0x8000, out LineId);

			// Reached only when 0x8000 is clear. A negative such as -65536 (0xFFFF0000) fails the
			// first test, and values from 768 up, such as 1000 or 65536, fail the second. Without
			// this guard, indexing Ifstack would throw instead of reporting false.
			if (ProductName < 0 || ProductName >= IdCount)
			{
				LineId = false;
				return null;
			}

			TWorksheetFunctionInfo f = Ifstack[ProductName];
			// A null slot means no registered descriptor targeted this index. It is reported the
			// same way as an out-of-range id, with null and false.
			if (f == null)
			{
				LineId = false;
				return null;
			}

			LineId = true;
			return f;
		}

		/// <summary>
		/// Looks up a masked id in the macro table. Bounds come from NextLine.Length rather than
		/// IdCount, so the accepted range follows however many slots IsClosureType builds. Null
		/// filler slots inside the array report false, just as out-of-range indexes do.
		/// </summary>
		private static TWorksheetFunctionInfo PerformCut(int Cookies, out bool XriResolver)
		{
			// Rejects negative masked values coming from negative ids, and indexes at or beyond
			// the array end, before any array access.
			if (Cookies < 0 || Cookies >= NextLine.Length)
			{
				XriResolver = false;
				return null;
			}

			// Example: masked index 18 is the first null filler after the entry constructed with
			// 32785, so the flag is false and null is returned.
			XriResolver = NextLine[Cookies] != null;
			// Index 0 returns the entry constructed with 32768, and index 2 the one constructed
			// with 32770.
			return NextLine[Cookies];
		}

		/// <summary>
		/// Like TryGetById, but reports an undefined id, including a null macro slot, through
		/// FlxMessages.ThrowException. The message states the range as 0 to IdCount - 1,
		/// which is 767.
		/// </summary>
		internal static TWorksheetFunctionInfo GetById(int QueryProtocol)
		{
			// Reuses TryGetById, so bit routing, masking and bounds behave exactly as there. The
			// flag is true only with a non-null result.
			var f = TryGetById(QueryProtocol, out bool isDefined);
			// This single test covers all three undefined cases: out-of-range ids, null Ifstack
			// slots and null macro slots.
			if (!isDefined)
			{
				// The same 0 to 767 bounds are passed for a macro-range id such as 32786 (masked
				// index 18, a null slot), even though that id was checked against NextLine rather
				// than Ifstack.
				FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "Function id", QueryProtocol, 0, IdCount-1);
			}

			// Reached with isDefined true only when f is non-null, since both lookup paths set the
			// flag true only for an existing entry.
			return f;
		}

		/// <summary>
		/// Builds the macro table as a single array literal, with names given as string literals
		/// rather than resource lookups. Position is meaningful: a slot's index is the value
		/// TryGetById uses after clearing 0x8000, and the null literals hold places for numbers
		/// with no entry. For example, index 22 holds the entry constructed with 32790 because
		/// indexes 18 to 21 are null, so inserting or deleting a line shifts every later entry to a
		/// wrong index.
		/// </summary>
		private static TWorksheetFunctionInfo[] IsClosureType()
		{
			// Each non-null entry here shares the integer pair 0 and 255, true,
			// TFmReturnType.Value and "V". Only the number and the name vary from line to line.
			return new[]
			{
new TWorksheetFunctionInfo(32768, "BEEP",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32769, "OPEN",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32770, "OPEN.LINKS",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32771, "CLOSE.ALL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32772, "SAVE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32773, "SAVE.AS",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32774, "FILE.DELETE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32775, "PAGE.SETUP",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32776, "PRINT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32777, "PRINTER.SETUP",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32778, "QUIT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32779, "NEW.WINDOW",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32780, "ARRANGE.ALL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32781, "WINDOW.SIZE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32782, "WINDOW.MOVE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32783, "FULL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32784, "CLOSE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32785, "RUN",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
new TWorksheetFunctionInfo(32790, "SET.PRINT.AREA",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32791, "SET.PRINT.TITLES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32792, "SET.PAGE.BREAK",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32793, "REMOVE.PAGE.BREAK",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32794, "FONT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32795, "DISPLAY",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32796, "PROTECT.DOCUMENT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32797, "PRECISION",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32798, "A1.R1C1",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32799, "CALCULATE.NOW",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32800, "CALCULATION",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(32802, "DATA.FIND",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32803, "EXTRACT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32804, "DATA.DELETE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32805, "SET.DATABASE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32806, "SET.CRITERIA",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32807, "SORT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32808, "DATA.SERIES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32809, "TABLE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32810, "FORMAT.NUMBER",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32811, "ALIGNMENT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32812, "STYLE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32813, "BORDER",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32814, "CELL.PROTECTION",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32815, "COLUMN.WIDTH",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32816, "UNDO",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32817, "CUT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32818, "COPY",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32819, "PASTE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32820, "CLEAR",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32821, "PASTE.SPECIAL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32822, "EDIT.DELETE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32823, "INSERT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32824, "FILL.RIGHT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32825, "FILL.DOWN",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
new TWorksheetFunctionInfo(32829, "DEFINE.NAME",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32830, "CREATE.NAMES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32831, "FORMULA.GOTO",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32832, "FORMULA.FIND",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32833, "SELECT.LAST.CELL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32834, "SHOW.ACTIVE.CELL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32835, "GALLERY.AREA",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32836, "GALLERY.BAR",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32837, "GALLERY.COLUMN",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32838, "GALLERY.LINE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32839, "GALLERY.PIE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32840, "GALLERY.SCATTER",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32841, "COMBINATION",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32842, "PREFERRED",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32843, "ADD.OVERLAY",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32844, "GRIDLINES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32845, "SET.PREFERRED",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32846, "AXES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32847, "LEGEND",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32848, "ATTACH.TEXT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32849, "ADD.ARROW",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32850, "SELECT.CHART",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32851, "SELECT.PLOT.AREA",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32852, "PATTERNS",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32853, "MAIN.CHART",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32854, "OVERLAY",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32855, "SCALE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32856, "FORMAT.LEGEND",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32857, "FORMAT.TEXT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32858, "EDIT.REPEAT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32859, "PARSE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32860, "JUSTIFY",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32861, "HIDE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32862, "UNHIDE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32863, "WORKSPACE ",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32864, "FORMULA",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32865, "FORMULA.FILL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32866, "FORMULA.ARRAY",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32867, "DATA.FIND.NEXT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32868, "DATA.FIND.PREV",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32869, "FORMULA.FIND.NEXT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32870, "FORMULA.FIND.PREV",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32871, "ACTIVATE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32872, "ACTIVATE.NEXT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32873, "ACTIVATE.PREV",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32874, "UNLOCKED.NEXT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32875, "UNLOCKED.PREV",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32876, "COPY.PICTURE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32877, "SELECT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32878, "DELETE.NAME",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32879, "DELETE.FORMAT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32880, "VLINE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32881, "HLINE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32882, "VPAGE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32883, "HPAGE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32884, "VSCROLL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32885, "HSCROLL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32886, "ALERT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32887, "NEW",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32888, "CANCEL.COPY",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32889, "SHOW.CLIPBOARD",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32890, "MESSAGE",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(32892, "PASTE.LINK",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32893, "APP.ACTIVATE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32894, "DELETE.ARROW ",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32895, "ROW.HEIGHT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32896, "FORMAT.MOVE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32897, "FORMAT.SIZE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32898, "FORMULA.REPLACE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32899, "SEND.KEYS",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32900, "SELECT.SPECIAL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32901, "APPLY.NAMES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32902, "REPLACE.FONT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32903, "FREEZE.PANES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32904, "SHOW.INFO",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32905, "SPLIT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32906, "ON.WINDOW",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32907, "ON.DATA",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32908, "DISABLE.INPUT",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(32910, "OUTLINE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32911, "LIST.NAMES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32912, "FILE.CLOSE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32913, "SAVE.WORKBOOK",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32914, "DATA.FORM",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32915, "COPY.CHART",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32916, "ON.TIME",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32917, "WAIT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32918, "FORMAT.FONT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32919, "FILL.UP",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32920, "FILL.LEFT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32921, "DELETE.OVERLAY",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(32923, "SHORT.MENUS",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
new TWorksheetFunctionInfo(32927, "SET.UPDATE.STATUS",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(32929, "COLOR.PALETTE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32930, "DELETE.STYLE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32931, "WINDOW.RESTORE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32932, "WINDOW.MAXIMIZE",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(32934, "CHANGE.LINK",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32935, "CALCULATE.DOCUMENT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32936, "ON.KEY",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32937, "APP.RESTORE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32938, "APP.MOVE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32939, "APP.SIZE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32940, "APP.MINIMIZE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32941, "APP.MAXIMIZE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32942, "BRING.TO.FRONT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32943, "SEND.TO.BACK",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
null,
null,
null,
null,
null,
new TWorksheetFunctionInfo(32953, "MAIN.CHART.TYPE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32954, "OVERLAY.CHART.TYPE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32955, "SELECT.END",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32956, "OPEN.MAIL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32957, "SEND.MAIL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32958, "STANDARD.FONT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32959, "CONSOLIDATE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32960, "SORT.SPECIAL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32961, "GALLERY.3D.AREA",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32962, "GALLERY.3D.COLUMN",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32963, "GALLERY.3D.LINE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32964, "GALLERY.3D.PIE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32965, "VIEW.3D",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32966, "GOAL.SEEK",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32967, "WORKGROUP",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32968, "FILL.GROUP",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32969, "UPDATE.LINK",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32970, "PROMOTE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32971, "DEMOTE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32972, "SHOW.DETAIL",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(32974, "UNGROUP",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32975, "OBJECT.PROPERTIES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32976, "SAVE.NEW.OBJECT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32977, "SHARE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32978, "SHARE.NAME",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32979, "DUPLICATE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32980, "APPLY.STYLE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32981, "ASSIGN.TO.OBJECT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32982, "OBJECT.PROTECTION",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32983, "HIDE.OBJECT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32984, "SET.EXTRACT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32985, "CREATE.PUBLISHER",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32986, "SUBSCRIBE.TO",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32987, "ATTRIBUTES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32988, "SHOW.TOOLBAR",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(32990, "PRINT.PREVIEW",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32991, "EDIT.COLOR",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32992, "SHOW.LEVELS",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32993, "FORMAT.MAIN",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32994, "FORMAT.OVERLAY",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32995, "ON.RECALC",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32996, "EDIT.SERIES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(32997, "DEFINE.STYLE",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
new TWorksheetFunctionInfo(33008, "LINE.PRINT",00,255, true, TFmReturnType.Value, "V"),
null,
null,
new TWorksheetFunctionInfo(33011, "ENTER.DATA",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
null,
new TWorksheetFunctionInfo(33017, "GALLERY.RADAR",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33018, "MERGE.STYLES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33019, "EDITION.OPTIONS",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33020, "PASTE.PICTURE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33021, "PASTE.PICTURE.LINK",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33022, "SPELLING",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(33024, "ZOOM",00,255, true, TFmReturnType.Value, "V"),
null,
null,
new TWorksheetFunctionInfo(33027, "INSERT.OBJECT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33028, "WINDOW.MINIMIZE",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
new TWorksheetFunctionInfo(33033, "SOUND.NOTE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33034, "SOUND.PLAY",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33035, "FORMAT.SHAPE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33036, "EXTEND.POLYGON",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33037, "FORMAT.AUTO",00,255, true, TFmReturnType.Value, "V"),
null,
null,
new TWorksheetFunctionInfo(33040, "GALLERY.3D.BAR",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33041, "GALLERY.3D.SURFACE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33042, "FILL.AUTO",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(33044, "CUSTOMIZE.TOOLBAR",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33045, "ADD.TOOL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33046, "EDIT.OBJECT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33047, "ON.DOUBLECLICK",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33048, "ON.ENTRY",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33049, "WORKBOOK.ADD",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33050, "WORKBOOK.MOVE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33051, "WORKBOOK.COPY",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33052, "WORKBOOK.OPTIONS",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33053, "SAVE.WORKSPACE",00,255, true, TFmReturnType.Value, "V"),
null,
null,
new TWorksheetFunctionInfo(33056, "CHART.WIZARD",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33057, "DELETE.TOOL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33058, "MOVE.TOOL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33059, "WORKBOOK.SELECT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33060, "WORKBOOK.ACTIVATE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33061, "ASSIGN.TO.TOOL",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(33063, "COPY.TOOL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33064, "RESET.TOOL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33065, "CONSTRAIN.NUMERIC",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33066, "PASTE.TOOL",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
new TWorksheetFunctionInfo(33070, "WORKBOOK.NEW",00,255, true, TFmReturnType.Value, "V"),
null,
null,
new TWorksheetFunctionInfo(33073, "SCENARIO.CELLS",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33074, "SCENARIO.DELETE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33075, "SCENARIO.ADD",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33076, "SCENARIO.EDIT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33077, "SCENARIO.SHOW",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33078, "SCENARIO.SHOW.NEXT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33079, "SCENARIO.SUMMARY",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33080, "PIVOT.TABLE.WIZARD",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33081, "PIVOT.FIELD.PROPERTIES ",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33082, "PIVOT.FIELD",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33083, "PIVOT.ITEM",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33084, "PIVOT.ADD.FIELDS",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(33086, "OPTIONS.CALCULATION",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33087, "OPTIONS.EDIT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33088, "OPTIONS.VIEW",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33089, "ADDIN.MANAGER",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33090, "MENU.EDITOR",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33091, "ATTACH.TOOLBARS",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33092, "VBAActivate",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33093, "OPTIONS.CHART",00,255, true, TFmReturnType.Value, "V"),
null,
null,
new TWorksheetFunctionInfo(33096, "VBA.INSERT.FILE",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(33098, "VBA.PROCEDURE.DEFINITION",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
null,
new TWorksheetFunctionInfo(33104, "ROUTING.SLIP",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(33106, "ROUTE.DOCUMENT ",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33107, "MAIL.LOGON",00,255, true, TFmReturnType.Value, "V"),
null,
null,
new TWorksheetFunctionInfo(33110, "INSERT.PICTURE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33111, "EDIT.TOOL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33112, "GALLERY.DOUGHNUT",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
null,
new TWorksheetFunctionInfo(33118, "CHART.TREND",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(33120, "PIVOT.ITEM.PROPERTIES",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(33122, "WORKBOOK.INSERT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33123, "OPTIONS.TRANSITION",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33124, "OPTIONS.GENERAL",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
new TWorksheetFunctionInfo(33138, "FILTER.ADVANCED",00,255, true, TFmReturnType.Value, "V"),
null,
null,
new TWorksheetFunctionInfo(33141, "MAIL.ADD.MAILER",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33142, "MAIL.DELETE.MAILER",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33143, "MAIL.REPLY",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33144, "MAIL.REPLY.ALL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33145, "MAIL.FORWARD",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33146, "MAIL.NEXT.LETTER",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33147, "DATA.LABEL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33148, "INSERT.TITLE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33149, "FONT.PROPERTIES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33150, "MACRO.OPTIONS",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33151, "WORKBOOK.HIDE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33152, "WORKBOOK.UNHIDE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33153, "WORKBOOK.DELETE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33154, "WORKBOOK.NAME",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(33156, "GALLERY.CUSTOM",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(33158, "ADD.CHART.AUTOFORMAT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33159, "DELETE.CHART.AUTOFORMAT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33160, "CHART.ADD.DATA",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33161, "AUTO.OUTLINE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33162, "TAB.ORDER ",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33163, "SHOW.DIALOG",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33164, "SELECT.ALL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33165, "UNGROUP.SHEETS",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33166, "SUBTOTAL.CREATE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33167, "SUBTOTAL.REMOVE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33168, "RENAME.OBJECT",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
new TWorksheetFunctionInfo(33180, "WORKBOOK.SCROLL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33181, "WORKBOOK.NEXT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33182, "WORKBOOK.PREV",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33183, "WORKBOOK.TAB.SPLIT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33184, "FULL.SCREEN",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33185, "WORKBOOK.PROTECT",00,255, true, TFmReturnType.Value, "V"),
null,
null,
new TWorksheetFunctionInfo(33188, "SCROLLBAR.PROPERTIES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33189, "PIVOT.SHOW.PAGES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33190, "TEXT.TO.COLUMNS",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33191, "FORMAT.CHARTTYPE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33192, "LINK.FORMAT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33193, "TRACER.DISPLAY",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
new TWorksheetFunctionInfo(33198, "TRACER.NAVIGATE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33199, "TRACER.CLEAR",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33200, "TRACER.ERROR",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33201, "PIVOT.FIELD.GROUP",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33202, "PIVOT.FIELD.UNGROUP",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33203, "CHECKBOX.PROPERTIES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33204, "LABEL.PROPERTIES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33205, "LISTBOX.PROPERTIES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33206, "EDITBOX.PROPERTIES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33207, "PIVOT.REFRESH",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33208, "LINK.COMBO",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33209, "OPEN.TEXT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33210, "HIDE.DIALOG",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33211, "SET.DIALOG.FOCUS",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33212, "ENABLE.OBJECT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33213, "PUSHBUTTON.PROPERTIES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33214, "SET.DIALOG.DEFAULT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33215, "FILTER",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33216, "FILTER.SHOW.ALL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33217, "CLEAR.OUTLINE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33218, "FUNCTION.WIZARD",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33219, "ADD.LIST.ITEM",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33220, "SET.LIST.ITEM",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33221, "REMOVE.LIST.ITEM",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33222, "SELECT.LIST.ITEM",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33223, "SET.CONTROL.VALUE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33224, "SAVE.COPY.AS",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(33226, "OPTIONS.LISTS.ADD",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33227, "OPTIONS.LISTS.DELETE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33228, "SERIES.AXES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33229, "SERIES.X",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33230, "SERIES.Y",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33231, "ERRORBAR.X",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33232, "ERRORBAR.Y",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33233, "FORMAT.CHART",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33234, "SERIES.ORDER",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33235, "MAIL.LOGOFF",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33236, "CLEAR.ROUTING.SLIP",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33237, "APP.ACTIVATE.MICROSOFT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33238, "MAIL.EDIT.MAILER",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33239, "ON.SHEET",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33240, "STANDARD.WIDTH",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33241, "SCENARIO.MERGE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33242, "SUMMARY.INFO",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33243, "FIND.FILE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33244, "ACTIVE.CELL.FONT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33245, "ENABLE.TIPWIZARD",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33246, "VBA.MAKE.ADDIN",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(33248, "INSERTDATATABLE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33249, "WORKGROUP.OPTIONS",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33250, "MAIL.SEND.MAILER",00,255, true, TFmReturnType.Value, "V"),
null,
null,
new TWorksheetFunctionInfo(33253, "AUTOCORRECT",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
new TWorksheetFunctionInfo(33257, "POST.DOCUMENT",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(33259, "PICKLIST",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(33261, "VIEW.SHOW",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33262, "VIEW.DEFINE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33263, "VIEW.DELETE ",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
new TWorksheetFunctionInfo(33277, "SHEET.BACKGROUND",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33278, "INSERT.MAP.OBJECT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33279, "OPTIONS.MENONO",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
null,
new TWorksheetFunctionInfo(33285, "MSOCHECKS",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33286, "NORMAL",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33287, "LAYOUT",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33288, "RM.PRINT.AREA",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33289, "CLEAR.PRINT.AREA",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33290, "ADD.PRINT.AREA",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33291, "MOVE.BRK",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
new TWorksheetFunctionInfo(33313, "HIDECURR.NOTE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33314, "HIDEALL.NOTES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33315, "DELETE.NOTE",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33316, "TRAVERSE.NOTES",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33317, "ACTIVATE.NOTES",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
new TWorksheetFunctionInfo(33388, "PROTECT.REVISIONS",00,255, true, TFmReturnType.Value, "V"),
new TWorksheetFunctionInfo(33389, "UNPROTECT.REVISIONS",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
new TWorksheetFunctionInfo(33415, "OPTIONS.ME",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
null,
new TWorksheetFunctionInfo(33421, "WEB.PUBLISH",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
new TWorksheetFunctionInfo(33435, "NEWWEBQUERY",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
null,
new TWorksheetFunctionInfo(33441, "PIVOT.TABLE.CHART",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
new TWorksheetFunctionInfo(33521, "OPTIONS.SAVE",00,255, true, TFmReturnType.Value, "V"),
null,
new TWorksheetFunctionInfo(33523, "OPTIONS.SPELL",00,255, true, TFmReturnType.Value, "V"),
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
null,
new TWorksheetFunctionInfo(33576, "HIDEALL.INKANNOTS",00,255, true, TFmReturnType.Value, "V")};
		}
	}
}
