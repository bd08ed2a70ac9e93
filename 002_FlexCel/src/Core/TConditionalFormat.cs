using System;


namespace FlexCel.Core
{
	///<summary>
	///A conditional formatting group. (http://msdn.microsoft.com/en-us/library/aa342180.aspx)
	///</summary>
	///<remarks>A <b>TConditionalFormat</b> is a set of rules to be applied in a set of cells. A class that implements the <see cref="TConditionalFormatRule"/> interface applies the formatting requested 
	///to the cell.
	///One or more <see cref="TConditionalFormatRule"/> can be applied and will be evaluated in order depending 
	///on the <see cref="TConditionalFormatRule.Priority"/> field of the rule. 
	///If more than one rule apply  to a specific cell, Excel will use the <see cref="TConditionalFormatRule.Priority"/> and <see cref="TConditionalFormatRule.StopIfTrue"/> properties to figure 
	///out which formatting should be applied.
	///<remarks>
	///<para>Each rule applied will define what color will be applied to the conditional formatted cells, all the conditional format properties that apply only to the data in the conditional formatted range. You, however can define each rule conditional format independently so that Excel applies certain formatting based on the range, and some formatting based on the data in the conditional formatted range.</para>
	///<para>When the rule applies a formatting that defines a differential format (a format that is not specified with the cells) and the differential formats of the different rules are in conflict, excel will use a trick to mix both.
	///Some formatting properties (like <see cref="FlxCore.ColorPattern"/>) are mixed only if they are specified in each of the conflicting rules, and will use the corresponding property of the cell format if they are not.</para>
	///<para>Others (for example <see cref="FlxCore.FontStyle"/> or <see cref="FlxCore.Border"/>) are considered mutually exclusive, so if they are specified on each of the conflicting rules, only the one on the rule with the higher priority (lower value) is applied.
	///If there is only one conditional format that specifies the attribute, then all cells will have it regardless if the cell format had it or not. The end result will be the union of both. </para>
	///<para>So for example, a conditional format that has a red font, and no border can be mixed with another one that has a double border and no color, and excel will generate a cell format that has red font and double border.
	///But if two conditional formats have a double border, the one with the higher priority will be used. If two conditional formats have a blue font, only one of them will apply the formatting, but since their pattern colors are red, the cells will be formatted with a blue font and a red background.</para>
	///</remarks>
	///</remarks>
	public class TConditionalFormat
	{
		private TConditionalFormatRule[] fRules;
		private TXlsCellRange[] fRanges;
		private bool fIsPivot;

		///<summary>
		///Creates a new conditional format. 
		///</summary>
		public TConditionalFormat(TXlsCellRange[] aRanges, TConditionalFormatRule[] aRules, bool aIsPivot)
		{
			// The arrays are stored as references, not copied. Changes the caller makes to them
			// later show up here.
			fRanges = aRanges;
			fRules = aRules;
			fIsPivot = aIsPivot;
		}

		///<summary>
		///The <see cref="TConditionalFormatRule">rules</see> used in this conditional format group.
		///</summary>
		///<seealso cref="TConditionalExpressionRule"/>
		///<seealso cref="TConditionalCellIsRule"/>
		///<seealso cref="TConditionalColorScaleRule"/>
		///<seealso cref="TConditionalDataBarRule"/>
		///<seealso cref="TConditionalIconSetRule"/>
		///<seealso cref="TConditionalTopNRule"/>
		///<seealso cref="TConditionalUniqueValuesRule"/>
		///<seealso cref="TConditionalDuplicateValuesRule"/>
		///<seealso cref="TConditionalContainsTextRule"/>
		///<seealso cref="TConditionalNotContainsTextRule"/>
		///<seealso cref="TConditionalBeginsWithTextRule"/>
		///<seealso cref="TConditionalEndsWithTextRule"/>
		///<seealso cref="TConditionalContainsBlanksRule"/>
		///<seealso cref="TConditionalNotContainsBlanksRule"/>
		///<seealso cref="TConditionalContainsErrorsRule"/>
		///<seealso cref="TConditionalNotContainsErrorsRule"/>
		///<seealso cref="TConditionalTimePeriodRule"/>
		///<seealso cref="TConditionalAboveAverageRule"/>
		public TConditionalFormatRule[] Rules
		{
			get {return fRules;}
			set {fRules = value;}
		}

		///<summary>
		/// The ranges where the conditional format will be applied.
		/// </summary>
		public TXlsCellRange[] Ranges
		{
			get {return fRanges;}
			set {fRanges = value;}
		}

	
		///<summary>
		///Flag that indicates that the conditional format will be moved when the pivot table it belongs to is moved. 
		///</summary>
		public bool IsPivot
		{
			get {return fIsPivot;}
			set {fIsPivot = value;}
		}

		
		/// <summary>
		/// Checks this object for errors.
		/// </summary>
		public CondFmtError CheckIsValid()
		{
			// At least one range and at least one rule are required before any further checks run.
			if (fRanges == null || fRanges.Length == 0) return CondFmtError.NullRange;
			if (fRules == null || fRules.Length == 0) return CondFmtError.NullRules;
			for (int i = 0; i < fRanges.Length; i++)
			{
				TXlsCellRange cr = fRanges[i];
				// A non-positive Top is reported as LeftLessThan0; there is no separate code for
				// the top edge. Rows and columns are 1-based.
				if (cr.Top <= 0) return CondFmtError.LeftLessThan0;
				if (cr.Bottom > FlxConsts.MaxRowCount) return CondFmtError.BottomMoreThanMax;
				// Ranges are checked in order and the first problem found is returned. Each range
				// must lie within the sheet limits and must not be inverted.
				if (cr.Bottom < cr.Top) return CondFmtError.BottomLessThanTop;
				if (cr.Left <= 0) return CondFmtError.LeftLessThan0;
				if (cr.Right > FlxConsts.MaxColCount) return CondFmtError.RightMoreThanMax;
				if (cr.Right < cr.Left) return CondFmtError.RightLessThanLeft;
			}

			for (int i = 0; i < fRules.Length; i++)
			{
				CondFmtError cfRule;
				// Rules are checked in array order and the first rule error is returned. A null
				// entry in the array would throw here.
				if ((cfRule = fRules[i].CheckIsValid()) != CondFmtError.NoError) return cfRule;
			}
			return CondFmtError.NoError;
		}

		///<summary>
		///Determines whether the specified Object is equal to the current object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object. </param>
		/// <returns><b>true</b> if the specified Object is equal to the current Object; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			TConditionalFormat CF2 = obj as TConditionalFormat;
			if (CF2 == null) return false;
			// If the other object has no ranges, the result depends only on whether this one has
			// none too. The rules and IsPivot are then never compared.
			if (CF2.Ranges == null || CF2.Ranges.Length == 0) return (Ranges == null || Ranges.Length == 0);
			if (CF2.Ranges.Length != Ranges.Length) return false;
			for (int i = 0; i < Ranges.Length; i++)
			{
				// Ranges are compared by position, so the same ranges in a different order are not
				// equal.
				if (!Object.Equals(Ranges[i], CF2.Ranges[i])) return false;
			}
			
			// An empty rule list on the other side also ends the comparison early, and IsPivot is
			// skipped.
			if (CF2.Rules == null || CF2.Rules.Length == 0) return (Rules == null || Rules.Length == 0);
			if (CF2.Rules.Length != Rules.Length) return false;
			for (int i = 0; i < Rules.Length; i++)
			{
				// Rules are compared by position as well, so reordered rules make the formats
				// unequal.
				if (!Object.Equals(Rules[i], CF2.Rules[i])) return false;
			}

			if (IsPivot != CF2.IsPivot) return false;

			return true;
		}

		/// <summary>
		///Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			// Null entries are skipped in the hash, but the order of the entries still affects the
			// result.
			int r = 0;
			if (Ranges != null)
			{
				for (int i = 0; i < Ranges.Length; i++)
				{
					if (Ranges[i] != null) r = QSimCNOT.BitwiseOr(r, Ranges[i].GetHashCode());
				}
			}

			if (Rules != null)
			{
				for (int i = 0; i < Rules.Length; i++)
				{
					// Rule hashes are reference-based, so equal groups that hold distinct rule
					// objects can get different hashes.
					if (Rules[i] != null) r = QSimCNOT.BitwiseOr(r, Rules[i].GetHashCode());
				}
			}
			
			r = QSimCNOT.BitwiseOr(r, IsPivot.GetHashCode());

			return r;
		}

	}

}
