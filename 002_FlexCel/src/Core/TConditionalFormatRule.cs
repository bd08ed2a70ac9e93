using System;


namespace FlexCel.Core
{
	///<summary>
	///The kind of rule (condition) used in a conditional format expression.
	///</summary>
	///<seealso cref="TConditionalCellIsRule"/>
	///<seealso cref="TConditionalExpressionRule"/>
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
	public abstract class TConditionalFormatRule
	{
		private TConditionalFormatKind fKind;
		private int fPriority;
		private bool fStopIfTrue;

		/// <summary>
		/// Inicializes a new instance.
		/// </summary>
		protected TConditionalFormatRule(TConditionalFormatKind aKind, int aPriority, bool aStopIfTrue)
		{
			// Subclasses fix the kind in their constructor, but Kind has a public setter, so it
			// can still be changed after construction.
			fKind = aKind;
			fPriority = aPriority;
			fStopIfTrue = aStopIfTrue;
		}

		///<summary>
		///The kind of condition to check in this rule.
		///</summary>
		public TConditionalFormatKind Kind
		{
			get {return fKind;}
			set {fKind = value;}
		}

		///<summary>
		///The order of evaluation of the rules (the lower is evaluated first)
		///</summary>
		public int Priority
		{
			get {return fPriority;}
			set {fPriority = value;}
		}

		///<summary>
		///If true, no more rules are evaluated after this one, so if two rules do conflicting formats,
		///only the earlier rule is applied, but not the later.
		///</summary>
		public bool StopIfTrue
		{
			get {return fStopIfTrue;}
			set {fStopIfTrue = value;}
		}

		/// <summary>
		///Determines whether the specified Object is equal to the current object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object. </param>
		/// <returns><b>true</b> if the specified Object is equal to the current Object; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			TConditionalFormatRule Rule2 = obj as TConditionalFormatRule;
			if (Rule2 == null) return false;
			// Only these three shared fields are compared here; subclasses call this first and
			// then compare their own data.
			if (Rule2.Kind != Kind) return false;
			if (Rule2.Priority != Priority) return false;
			if (Rule2.StopIfTrue != StopIfTrue) return false;
			return true;			
		}

		/// <summary>
		///Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			// The hash is built from the same shared fields that Equals compares. Subclasses do
			// not add their fields to the hash.
			return (Kind.GetHashCode() * 31 + Priority) * 2 + (StopIfTrue ? 1 : 0);
		}

		/// <summary>
		/// Clones this rule.
		/// </summary>
		public virtual TConditionalFormatRule Clone()
		{
			// This is a shallow copy. Subclasses that own definition objects override it to copy
			// those objects as well.
			return (TConditionalFormatRule)MemberwiseClone();
		}

		/// <summary>
		/// Checks this rule for errors.
		/// </summary>
		public virtual CondFmtError CheckIsValid()
		{
			// Priorities start at 1. Zero and negative values are rejected.
			if (Priority <= 0) return CondFmtError.PriorityMustBeBiggerThanZero;
			return CondFmtError.NoError;
		}
	}

	///<summary>
	///Base class for custom conditional format rules.
	///</summary>
	///<seealso cref="TConditionalCellIsRule"/>
	///<seealso cref="TConditionalExpressionRule"/>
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
	public abstract class TConditionalFormatStandardDefRule: TConditionalFormatRule
	{
		private TConditionalFormatDefStandard fFormatDef;
		
		/// <summary>
		/// Creates a new object
		/// </summary>
		protected TConditionalFormatStandardDefRule(TConditionalFormatKind aKind, int aPriority, bool aStopIfTrue):base(aKind, aPriority, aStopIfTrue)
		{
			// Every standard rule starts with an empty format definition. The property has no
			// setter, so it is edited in place.
			fFormatDef = new TConditionalFormatDefStandard();
		}

		/// <summary>
		/// The standard format definition of this rule (compatible with all excel versions).
		/// </summary>
		public TConditionalFormatDefStandard FormatDef
		{
			get {return fFormatDef;}
		}


		/// <summary>
		///Determines whether the specified Object is equal to the current object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object. </param>
		/// <returns><b>true</b> if the specified Object is equal to the current Object; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			// The base comparison runs first, so a rule of a different kind is rejected before the
			// cast.
			if (!base.Equals(obj)) return false;

			TConditionalFormatStandardDefRule Rule2 = obj as TConditionalFormatStandardDefRule;
			if (Rule2 == null) return false;
			// Object.Equals also handles the case where either definition is null.
			return Object.Equals(Rule2.FormatDef, FormatDef);
		}

		/// <summary>
		///Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Clones this rule.
		/// </summary>
		public override TConditionalFormatRule Clone()
		{
			TConditionalFormatStandardDefRule Result = (TConditionalFormatStandardDefRule)MemberwiseClone();
			// A new definition is created for the copy, so the clone and the original can be
			// formatted independently.
			Result.fFormatDef = (TConditionalFormatDefStandard)fFormatDef.Clone();
			return Result;
		}

		/// <summary>
		/// Checks this rule for errors.
		/// </summary>
		public override CondFmtError CheckIsValid()
		{
			// The base priority check result is stored in baseFmtError and returned if it fails.
			CondFmtError baseFmtError = base.CheckIsValid();
			if (baseFmtError != CondFmtError.NoError) return baseFmtError;

			// FormatDef cannot be reassigned after construction, so this check only guards against
			// a null from the constructor path.
			if (FormatDef != null)
			{
				CondFmtError fmtError = FormatDef.CheckIsValid();
				if (fmtError != CondFmtError.NoError) return fmtError;
			}
			return CondFmtError.NoError;
		}
	}

	/// <summary>
	/// A user defined conditional format that is formulated with a single formula that is true.
	/// </summary>
	/// <seealso cref="TConditionalFormatRule.StopIfTrue"/> 
	public class TConditionalExpressionRule: TConditionalFormatStandardDefRule
	{
		private string fAddress;

		/// <summary>
		/// Creates a new Expression Rule.
		/// </summary>
		/// <param name="aPriority">The order of evaluation of the rules (the lower is evaluated first).</param>
		/// <param name="aStopIfTrue">If true, no more rules are evaluated after this one, so if two rules do conflicting formats, only the earlier rule is applied, but not the later.</param>
		/// <param name="aFormula">A valid Excel formula.</param>
		public TConditionalExpressionRule(int aPriority, bool aStopIfTrue, string aFormula): base(TConditionalFormatKind.Expression, aPriority, aStopIfTrue)
		{
			// The formula is stored in a field named fAddress; Formula reads and writes this same
			// field.
			fAddress = aFormula;
		}

		/// <summary>
		/// The valid Excel formula that will be used to select the cells to conditional format.
		/// </summary>
		/// <remarks>Any cell that evaluates to true will get the conditional formatting defined in <see cref="TConditionalFormatStandardDefRule.FormatDef"/>.</remarks>
		public string Formula
		{
			get {return fAddress;}
			set {fAddress = value;}
		}

		/// <summary>
		///Determines whether the specified Object is equal to the current object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object. </param>
		/// <returns><b>true</b> if the specified Object is equal to the current Object; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			if (!base.Equals(obj)) return false;

			TConditionalExpressionRule Rule2 = obj as TConditionalExpressionRule;
			if (Rule2 == null) return false;
			// Formulas that differ only in letter case count as equal. Two null formulas also
			// compare equal.
			return String.Equals(Rule2.Formula, Formula, StringComparison.OrdinalIgnoreCase);			
		}

		/// <summary>
		///Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

    /// <summary>
    /// A user defined conditional format that applies formating to cells based on the value of the cell versus a constant.
    /// </summary>
    /// <seealso cref="TConditionalFormatRule.StopIfTrue"/>
    public class TConditionalCellIsRule: TConditionalFormatStandardDefRule
    {
        private TConditionType fConditionType;
        private string fFormula1;
        private string fFormula2;

        /// <summary>
        /// Creates a new Cell Is Rule.
        /// </summary>
        /// <param name="aPriority">The order of evaluation of the rules (the lower is evaluated first).</param>
        /// <param name="aStopIfTrue">If true, no more rules are evaluated after this one, so if two rules do conflicting formats, only the earlier rule is applied, but not the later.</param>
        /// <param name="aConditionType"> The type of comparison to evaluate.</param>
        /// <param name="aFormula1">A valid Excel formula for the first comparison.</param>
        /// <param name="aFormula2">A valid Excel formula for the second comparison if the conditionType is Between or NotBetween.</param>
        public TConditionalCellIsRule(int aPriority, bool aStopIfTrue, TConditionType aConditionType, string aFormula1, string aFormula2)
            : base(TConditionalFormatKind.CellIs, aPriority, aStopIfTrue)
        {
            fConditionType = aConditionType;
            fFormula1 = aFormula1;
            // Formula2 is stored as given for every condition type, even when the comparison uses
            // only Formula1.
            fFormula2 = aFormula2;
        }

        /// <summary>
        /// The type of comparison to evaluate.
        /// </summary>
        public TConditionType ConditionType
        {
            get { return fConditionType; }
            set { fConditionType = value; }

        }
        /// <summary>
        /// A valid Excel formula for the first comparison.
        /// </summary>
        public string Formula1
        {
            get { return fFormula1; }
            set { fFormula1 = value; }
        }

        /// <summary>
        /// A valid Excel formula for the second comparison if the <see cref="ConditionType"/> is Between or NotBetween.
        /// </summary>
        public string Formula2
        {
            get { return fFormula2; }
            set { fFormula2 = value; }
        }

        /// <summary>
        ///Determines whether the specified Object is equal to the current object.
        /// </summary>
        /// <param name="obj">The Object to compare with the current Object. </param>
        /// <returns><b>true</b> if the specified Object is equal to the current Object; otherwise, <b>false</b>.</returns>
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            TConditionalCellIsRule Rule2 = obj as TConditionalCellIsRule;
            if (Rule2 == null) return false;
            if (Rule2.ConditionType != ConditionType) return false;
            // Both formula comparisons ignore case. A null formula equals only another null.
            if (!String.Equals(Rule2.Formula1, Formula1, StringComparison.OrdinalIgnoreCase)) return false;
            if (!String.Equals(Rule2.Formula2, Formula2, StringComparison.OrdinalIgnoreCase)) return false;

            return true;
        }

        /// <summary>
        ///Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current Object.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

	/// <summary>
	/// Base class for conditional format rules based on comparisons with values in the spreadsheet (color scales, data bars and icon sets)
	/// </summary>
	public abstract class TConditionalFormatValuesRule: TConditionalFormatRule
	{
		/// <summary>
		/// This formula is optional, so it may be null.
		/// </summary>
		private string fFormula;

		/// <summary>
		/// Creates a new object.
		/// </summary>
		protected TConditionalFormatValuesRule(TConditionalFormatKind aKind, int aPriority, bool aStopIfTrue, string aFormula):base(aKind, aPriority, aStopIfTrue)
		{
			fFormula = aFormula;
		}

		/// <summary>
		/// An optional logical formula used to filter cells. Cells that evaluate to true will include conditional format.
		/// </summary>
		public string Formula
		{
			get {return fFormula;}
			set {fFormula = value;}
		}
		
		/// <summary>
		///Determines whether the specified Object is equal to the current object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object. </param>
		/// <returns><b>true</b> if the specified Object is equal to the current Object; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			if (!base.Equals(obj)) return false;

			TConditionalFormatValuesRule Rule2 = obj as TConditionalFormatValuesRule;
			if (Rule2 == null) return false;
			// Letter case is ignored, and two null filter formulas count as equal.
			return String.Equals(Rule2.Formula, Formula, StringComparison.OrdinalIgnoreCase);			
		}

		/// <summary>
		///Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	///<summary>
	///A user defined conditional format that pseudocolors cells by intesity or color.
	///</summary>
	///<seealso cref="TConditionalFormatRule.StopIfTrue"/> 
	public class TConditionalColorScaleRule: TConditionalFormatValuesRule
	{
		private TConditionalFormatDefColorScale fFormatDef;
		
		/// <summary>
		/// Creates a new Color Scale Rule.
		/// </summary>
		/// <param name="aPriority">The order of evaluation of the rules (the lower is evaluated first).</param>
		/// <param name="aFormula">An optional logical formula used to filter cells. Cells that evaluate to true will include conditional format.</param>
		public TConditionalColorScaleRule(int aPriority, string aFormula): base(TConditionalFormatKind.ColorScale, aPriority, false, aFormula)
		{
			fFormatDef = new TConditionalFormatDefColorScale();
		}

		///<summary>
		///The definition of this color scale.
		///</summary>
		public TConditionalFormatDefColorScale FormatDef
		{
			get {return fFormatDef;}
		}

		/// <summary>
		///Determines whether the specified Object is equal to the current object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object. </param>
		/// <returns><b>true</b> if the specified Object is equal to the current Object; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			if (!base.Equals(obj)) return false;

			TConditionalColorScaleRule Rule2 = obj as TConditionalColorScaleRule;
			if (Rule2 == null) return false;
			return Object.Equals(Rule2.FormatDef, FormatDef);			
		}

		/// <summary>
		///Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Clones this object.
		/// </summary>
		public override TConditionalFormatRule Clone()
		{
			TConditionalColorScaleRule Result = (TConditionalColorScaleRule)MemberwiseClone();
			// The definition is deep-copied, so the clone's stops are independent of the
			// original's.
			if (fFormatDef != null) Result.fFormatDef = (TConditionalFormatDefColorScale)fFormatDef.Clone();
		
			return Result;
		}

		/// <summary>
		/// Checks this object for errors.
		/// </summary>
		public override CondFmtError CheckIsValid()
		{
			// The priority check result is kept in baseFmtError and returned if it fails.
			CondFmtError baseFmtError = base.CheckIsValid();
			if (baseFmtError != CondFmtError.NoError) return baseFmtError;

			if (FormatDef != null)
			{
				CondFmtError fmtError = FormatDef.CheckIsValid();
				if (fmtError != CondFmtError.NoError) return fmtError;
			}
			return CondFmtError.NoError;
		}
	}

	/// <summary>
	/// A user defined conditional format that displays a colored bar depending on the values of the cells.
	/// </summary>
	/// <seealso cref="TConditionalFormatRule.StopIfTrue"/> 
	public class TConditionalDataBarRule: TConditionalFormatValuesRule
	{
		private TConditionalFormatDefDataBar fFormatDef;
		
		/// <summary>
		/// Creates a new Data bar Rule.
		/// </summary>
		/// <param name="aPriority">The order of evaluation of the rules (the lower is evaluated first).</param>
		/// <param name="aFormula">An optional logical formula used to filter cells. Cells that evaluate to true will include conditional format.</param>
		public TConditionalDataBarRule(int aPriority, string aFormula): base(TConditionalFormatKind.DataBar, aPriority, false, aFormula)
		{
			fFormatDef = new TConditionalFormatDefDataBar();
		}

		///<summary>
		///The definition of this data bar.
		///</summary>
		public TConditionalFormatDefDataBar FormatDef
		{
			get {return fFormatDef;}
		}

		/// <summary>
		///Determines whether the specified Object is equal to the current object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object. </param>
		/// <returns><b>true</b> if the specified Object is equal to the current Object; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			if (!base.Equals(obj)) return false;

			TConditionalDataBarRule Rule2 = obj as TConditionalDataBarRule;
			if (Rule2 == null) return false;
			return Object.Equals(Rule2.FormatDef, FormatDef);			
		}

		/// <summary>
		///Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		///<summary>
		///Clones this object.
		///</summary>
		public override TConditionalFormatRule Clone()
		{
			TConditionalDataBarRule Result = (TConditionalDataBarRule)MemberwiseClone();
			// The copy gets its own data bar definition, including its own Colors object.
			if (fFormatDef != null) Result.fFormatDef = (TConditionalFormatDefDataBar)fFormatDef.Clone();
		
			return Result;
		}

		///<summary>
		///Checks this object for errors.
		///</summary>
		public override CondFmtError CheckIsValid()
		{
			// As in the other value rules, the priority error is returned before the definition's.
			CondFmtError baseFmtError = base.CheckIsValid();
			if (baseFmtError != CondFmtError.NoError) return baseFmtError;

			if (FormatDef != null)
			{
				CondFmtError fmtError = FormatDef.CheckIsValid();
				if (fmtError != CondFmtError.NoError) return fmtError;
			}
			return CondFmtError.NoError;
		}

	}

	/// <summary>
	/// A user defined conditional format that displays three, four or five icons depending on the values of the cells.
	/// </summary>
	/// <seealso cref="TConditionalFormatRule.StopIfTrue"/> 
	/// <seealso cref="TCondFmtIconSet"/>
	public class TConditionalIconSetRule: TConditionalFormatValuesRule
	{
		private TConditionalFormatDefIconSet fFormatDef;
		
		/// <summary>
		/// Creates a new Icon Set Rule.
		/// </summary>
		/// <param name="aPriority">The order of evaluation of the rules (the lower is evaluated first).</param>
		/// <param name="aFormula">An optional logical formula used to filter cells. Cells that evaluate to true will include conditional format.</param>
		public TConditionalIconSetRule(int aPriority, string aFormula): base(TConditionalFormatKind.IconSet, aPriority, false, aFormula)
		{
			fFormatDef = new TConditionalFormatDefIconSet();
		}

		///<summary>
		///The definition of this Icon Set.
		///</summary>
		public TConditionalFormatDefIconSet FormatDef
		{
			get {return fFormatDef;}
		}
	
		/// <summary>
		///Determines whether the specified Object is equal to the current object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object. </param>
		/// <returns><b>true</b> if the specified Object is equal to the current Object; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			if (!base.Equals(obj)) return false;

			TConditionalIconSetRule Rule2 = obj as TConditionalIconSetRule;
			if (Rule2 == null) return false;
			return Object.Equals(Rule2.FormatDef, FormatDef);			
		}

		/// <summary>
		///Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Clones this object.
		/// </summary>
		public override TConditionalFormatRule Clone()
		{
			// Unlike the other value rules, this calls base.Clone(), which is a plain
			// MemberwiseClone at the root. The result is then cast back to the concrete type.
			TConditionalIconSetRule Result = (TConditionalIconSetRule)base.Clone();
			// The definition is copied afterwards, so the clone does not share its values list or
			// custom icon array.
			if (fFormatDef != null) Result.fFormatDef = (TConditionalFormatDefIconSet)fFormatDef.Clone();
		
			return Result;
		}

		/// <summary>
		/// Checks this object for errors.
		/// </summary>
		public override CondFmtError CheckIsValid()
		{
			// The priority result stored here is returned first if it is an error.
			CondFmtError baseFmtError = base.CheckIsValid();
			if (baseFmtError != CondFmtError.NoError) return baseFmtError;

			if (FormatDef != null)
			{
				CondFmtError fmtError = FormatDef.CheckIsValid();
				if (fmtError != CondFmtError.NoError) return fmtError;
			}
			return CondFmtError.NoError;
		}
	}

	///<summary>
	///A user defined conditional format that formats the top or bottom rank values.
	///</summary>
	///<seealso cref="TConditionalFormatRule.StopIfTrue"/> 
	public class TConditionalTopNRule: TConditionalFormatStandardDefRule
	{
		private bool fIsBottom;
		private bool fIsPercent;
		private int fRank;

		
		/// <summary>
		/// Creates a new Top N Rule.
		/// </summary>
		/// <param name="aPriority">The order of evaluation of the rules (the lower is evaluated first)</param>
		/// <param name="aStopIfTrue">If true, no more rules are evaluated after this one, so if two rules do conflicting formats, only the earlier rule is applied, but not the later</param>
		/// <param name="aRank">The <see cref="IsPercent">rank percent</see> or number of <see cref="IsBottom">items to format</see></param>
		/// <param name="aIsBottom">If true, the format is applied to the bottom values, if false, it is applied to the top values</param>
		/// <param name="aIsPercent">If true, the <see cref="Rank"/> is specified in percent of the number of values in the range. If false, it is specified in number of values as specified in <see cref="Rank"/></param>
		public TConditionalTopNRule(int aPriority, bool aStopIfTrue, int aRank, bool aIsBottom, bool aIsPercent): base(TConditionalFormatKind.TopN, aPriority, aStopIfTrue)
		{
			// Rank means a count when IsPercent is false and a percentage when it is true. For
			// example, 10 selects either the top 10 values or the top 10%.
			fRank = aRank;
			fIsBottom = aIsBottom;
			fIsPercent = aIsPercent;
		}

		/// <summary>
		///The <see cref="IsPercent">rank percent</see> or <see cref="IsBottom">number of items to format</see>
		///</summary>
		public int Rank
		{
			get {return fRank;}
			set {fRank = value;}
		}

		/// <summary>
		///If true, the format is applied to the bottom values, if false, it is applied to the top values
		///</summary>
		public bool IsBottom
		{
			get {return fIsBottom;}
			set {fIsBottom = value;}
		}

		/// <summary>
		///If true, the <see cref="Rank"/> is specified in percent of the number of values in the range. If false, it is specified in number of values as specified in <see cref="Rank"/>
		///</summary>
		public bool IsPercent
		{
			get {return fIsPercent;}
			set {fIsPercent = value;}
		}

		/// <summary>
		///Determines whether the specified Object is equal to the current object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object. </param>
		/// <returns><b>true</b> if the specified Object is equal to the current Object; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			if (!base.Equals(obj)) return false;

			TConditionalTopNRule Rule2 = obj as TConditionalTopNRule;
			if (Rule2 == null) return false;
			// Rank, direction and mode must all match. Top 10 and top 10% are therefore different
			// rules.
			if (Rule2.Rank != Rank) return false;
			if (Rule2.IsBottom != IsBottom) return false;
			if (Rule2.IsPercent != IsPercent) return false;

			return true;			
		}

		/// <summary>
		///Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

	}

    /// <summary>
    /// A user defined conditional format that formats unique values
    /// </summary>
    /// <seealso cref="TConditionalFormatRule.StopIfTrue"/> 
    public class TConditionalUniqueValuesRule : TConditionalFormatStandardDefRule
    {
        /// <summary>
        /// Creates a new Unique Values Rule.
        /// </summary>
        /// <param name="aPriority">The order of evaluation of the rules (the lower is evaluated first)</param>
        /// <param name="aStopIfTrue">If true, no more rules are evaluated after this one, so if two rules do conflicting formats, only the earlier rule is applied, but not the later</param>
        public TConditionalUniqueValuesRule(int aPriority, bool aStopIfTrue)
            : base(TConditionalFormatKind.UniqueValues, aPriority, aStopIfTrue)
        {
        }
    }

    /// <summary>
    /// A user defined conditional format that formats duplicate values
    /// </summary>
    /// <seealso cref="TConditionalFormatRule.StopIfTrue"/> 
    public class TConditionalDuplicateValuesRule : TConditionalFormatStandardDefRule
    {
        /// <summary>
        /// Creates a new Duplicate Values Rule.
        /// </summary>
        /// <param name="aPriority">The order of evaluation of the rules (the lower is evaluated first)</param>
        /// <param name="aStopIfTrue">If true, no more rules are evaluated after this one, so if two rules do conflicting formats, only the earlier rule is applied, but not the later</param>
        public TConditionalDuplicateValuesRule(int aPriority, bool aStopIfTrue)
            : base(TConditionalFormatKind.DuplicateValues, aPriority, aStopIfTrue)
        {
        }
    }

	/// <summary>
	///A user defined conditional format that formats cells that Contains, doesn't contain, begin or end with a specific text.
	///</summary>
	///<seealso cref="TConditionalFormatRule.StopIfTrue"/> 
    public abstract class TConditionalBaseTextRule: TConditionalFormatStandardDefRule
	{
		private string fText;

		

		//HideFromDocs
		protected TConditionalBaseTextRule(TConditionalFormatKind aKind, int aPriority, bool aStopIfTrue,  string aText):base(aKind, aPriority, aStopIfTrue)
		{
			// The search text is stored as given; it may be null.
			fText = aText;
        }

		///<summary>
		///The text to search.
		///</summary>
		public string Text
        {
			get {return fText;}
			set {fText = value;}
		}

		/// <summary>
		///Determines whether the specified Object is equal to the current object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object. </param>
		/// <returns><b>true</b> if the specified Object is equal to the current Object; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			if (!base.Equals(obj)) return false;

            TConditionalBaseTextRule Rule2 = obj as TConditionalBaseTextRule;
			if (Rule2 == null) return false;
			// The string != operator compares ordinally and is case-sensitive, unlike the
			// case-insensitive formula comparisons in other rules.
			if (Rule2.Text != Text) return false;

			return true;			
		}

		/// <summary>
		///Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

	}

	///<summary>
	///A user defined conditional format that formats cells that contains a specific text.
	///</summary>
	///<seealso cref="TConditionalFormatRule.StopIfTrue"/> 
    public class TConditionalContainsTextRule: TConditionalBaseTextRule
	{
		
		/// <summary>
		/// Creates a new Contains Text Rule.
		/// </summary>
		/// <param name="aPriority">The order of evaluation of the rules (the lower is evaluated first).</param>
		/// <param name="aStopIfTrue">If true, no more rules are evaluated after this one, so if two rules do conflicting formats, only the earlier rule is applied, but not the later.</param>
		/// <param name="aText">The text to search.</param>
		public TConditionalContainsTextRule(int aPriority, bool aStopIfTrue, string aText):base(TConditionalFormatKind.ContainsText, aPriority, aStopIfTrue, aText)
		{
		}
	}

	///<summary>
	///A user defined conditional format that formats cells that does not contains a specific text.
	///</summary>
	///<seealso cref="TConditionalFormatRule.StopIfTrue"/> 
    public class TConditionalNotContainsTextRule: TConditionalBaseTextRule
	{
		
		/// <summary>
		/// Creates a new NotContains Text Rule.
		/// </summary>
		/// <param name="aPriority">The order of evaluation of the rules (the lower is evaluated first).</param>
		/// <param name="aStopIfTrue">If true, no more rules are evaluated after this one, so if two rules do conflicting formats, only the earlier rule is applied, but not the later.</param>
		/// <param name="aText">The text to search.</param>
		public TConditionalNotContainsTextRule(int aPriority, bool aStopIfTrue, string aText):base(TConditionalFormatKind.NotContainsText, aPriority, aStopIfTrue, aText)
		{
		}
	}

	///<summary>
	///A user defined conditional format that formats cells that begin with a specific text.
	///</summary>
	///<seealso cref="TConditionalFormatRule.StopIfTrue"/> 
    public class TConditionalBeginsWithTextRule: TConditionalBaseTextRule
	{
		
		/// <summary>
		/// Creates a new begins with Text Rule.
		/// </summary>
		/// <param name="aPriority">The order of evaluation of the rules (the lower is evaluated first).</param>
		/// <param name="aStopIfTrue">If true, no more rules are evaluated after this one, so if two rules do conflicting formats, only the earlier rule is applied, but not the later.</param>
		/// <param name="aText">The text to search.</param>
		public TConditionalBeginsWithTextRule(int aPriority, bool aStopIfTrue, string aText):base(TConditionalFormatKind.BeginsWith, aPriority, aStopIfTrue, aText)
		{
		}
	}

	///<summary>
	///A user defined conditional format that formats cells that end with a specific text.
	///</summary>
	///<seealso cref="TConditionalFormatRule.StopIfTrue"/> 
    public class TConditionalEndsWithTextRule: TConditionalBaseTextRule
	{
		
		/// <summary>
		/// Creates a new Ends With Text Rule.
		/// </summary>
		/// <param name="aPriority">The order of evaluation of the rules (the lower is evaluated first).</param>
		/// <param name="aStopIfTrue">If true, no more rules are evaluated after this one, so if two rules do conflicting formats, only the earlier rule is applied, but not the later.</param>
		/// <param name="aText">The text to search.</param>
		public TConditionalEndsWithTextRule(int aPriority, bool aStopIfTrue, string aText):base(TConditionalFormatKind.EndsWith, aPriority, aStopIfTrue, aText)
		{
		}
	}

    /// <summary>
    /// A user defined conditional format that formats cells that contain blank(spaces only) values.
    /// </summary>
    /// <seealso cref="TConditionalFormatRule.StopIfTrue"/> 
    public class TConditionalContainsBlanksRule : TConditionalFormatStandardDefRule
    {

        /// <summary>
        /// Creates a new Contains Blanks Rule.
        /// </summary>
        /// <param name="aPriority">The order of evaluation of the rules (the lower is evaluated first).</param>
        /// <param name="aStopIfTrue">If true, no more rules are evaluated after this one, so if two rules do conflicting formats, only the earlier rule is applied, but not the later.</param>
        public TConditionalContainsBlanksRule(int aPriority, bool aStopIfTrue)
            : base(TConditionalFormatKind.ContainsBlanks, aPriority, aStopIfTrue)
        {
        }
    }

    /// <summary>
    /// A user defined conditional format that formats cells that do not contain blank(spaces only) values.
    /// </summary>
    /// <seealso cref="TConditionalFormatRule.StopIfTrue"/> 
    public class TConditionalNotContainsBlanksRule : TConditionalFormatStandardDefRule
    {

        /// <summary>
        /// Creates a new Not Contains Blanks Rule.
        /// </summary>
        /// <param name="aPriority">The order of evaluation of the rules (the lower is evaluated first).</param>
        /// <param name="aStopIfTrue">If true, no more rules are evaluated after this one, so if two rules do conflicting formats, only the earlier rule is applied, but not the later.</param>
        public TConditionalNotContainsBlanksRule(int aPriority, bool aStopIfTrue)
            : base(TConditionalFormatKind.NotContainsBlanks, aPriority, aStopIfTrue)
        {
        }
    }

    /// <summary>
    /// A user defined conditional format that formats cells that contain errors.
    /// </summary>
    /// <seealso cref="TConditionalFormatRule.StopIfTrue"/> 
    public class TConditionalContainsErrorsRule : TConditionalFormatStandardDefRule
    {

        /// <summary>
        /// Creates a new Contains Errors Rule.
        /// </summary>
        /// <param name="aPriority">The order of evaluation of the rules (the lower is evaluated first).</param>
        /// <param name="aStopIfTrue">If true, no more rules are evaluated after this one, so if two rules do conflicting formats, only the earlier rule is applied, but not the later.</param>
        public TConditionalContainsErrorsRule(int aPriority, bool aStopIfTrue)
            : base(TConditionalFormatKind.ContainsErrors, aPriority, aStopIfTrue)
        {
        }
    }

    /// <summary>
    /// A user defined conditional format that formats cells that do not contain errors.
    /// </summary>
    /// <seealso cref="TConditionalFormatRule.StopIfTrue"/> 
    public class TConditionalNotContainsErrorsRule : TConditionalFormatStandardDefRule
    {

        /// <summary>
        /// Creates a new Not Contains Errors Rule.
        /// </summary>
        /// <param name="aPriority">The order of evaluation of the rules (the lower is evaluated first).</param>
        /// <param name="aStopIfTrue">If true, no more rules are evaluated after this one, so if two rules do conflicting formats, only the earlier rule is applied, but not the later.</param>
        public TConditionalNotContainsErrorsRule(int aPriority, bool aStopIfTrue)
            : base(TConditionalFormatKind.NotContainsErrors, aPriority, aStopIfTrue)
        {
        }
    }

    
    /// <summary>
    /// A user defined conditional format that formats cells that contain a date that contains any of the dates in the timePeriod enumeration
    /// </summary>
    /// <seealso cref="TConditionalFormatRule.StopIfTrue"/> 
    public class TConditionalTimePeriodRule : TConditionalFormatStandardDefRule
    {
        private TTimePeriod fTimePeriod;

        /// <summary>
        /// Creates a new TimePeriod Rule.
        /// </summary>
        /// <param name="aPriority">The order of evaluation of the rules (the lower is evaluated first).</param>
        /// <param name="aStopIfTrue">If true, no more rules are evaluated after this one, so if two rules do conflicting formats, only the earlier rule is applied, but not the later.</param>
        /// <param name="aTimePeriod">The time period to test in the cells.</param>
        public TConditionalTimePeriodRule(int aPriority, bool aStopIfTrue, TTimePeriod aTimePeriod)
            : base(TConditionalFormatKind.TimePeriod, aPriority, aStopIfTrue)
        {
            // This assignment goes through the property setter, which here just stores the value.
            TimePeriod = aTimePeriod;
        }

        /// <summary>
        /// The time period to test in the cells.
        /// </summary>
        public TTimePeriod TimePeriod
        {
            get { return fTimePeriod; }
            set { fTimePeriod = value; }
        }


        /// <summary>
        ///Determines whether the specified Object is equal to the current object.
        /// </summary>
        /// <param name="obj">The Object to compare with the current Object. </param>
        /// <returns><b>true</b> if the specified Object is equal to the current Object; otherwise, <b>false</b>.</returns>
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            TConditionalTimePeriodRule Rule2 = obj as TConditionalTimePeriodRule;
            if (Rule2 == null) return false;
            // Only the period is compared; the format definition is already compared in the base
            // class.
            if (Rule2.TimePeriod != TimePeriod) return false;

            return true;
        }

        /// <summary>
        ///Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current Object.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

	///<summary>
	///A user defined conditional format that formats above or below average values.
	///</summary>
	///<seealso cref="TConditionalFormatRule.StopIfTrue"/> 
	public class TConditionalAboveAverageRule: TConditionalFormatStandardDefRule
	{
		private bool fIsBelowAverage;
		private bool fIncludeAverage;
		private int fStdDev;

		
		/// <summary>
		/// Creates a new Above Average Rule.
		/// </summary>
		/// <param name="aPriority">The order of evaluation of the rules (the lower is evaluated first)</param>
		/// <param name="aStopIfTrue">If true, no more rules are evaluated after this one, so if two rules do conflicting formats, only the earlier rule is applied, but not the later</param>
		/// <param name="aIsBelowAverage">If true, the format is applied to the values below the average, if false, it is applied to the values above the average</param>
		/// <param name="aIncludeAverage">If true, the format is applied to the values below or above the average and the average itself, otherwise, it is applied to values strictly above or strictly below the average</param>
		/// <param name="aStdDev">If 0, the format is applied to the values above or below the average of the range, if bigger than 0, the format is applied to the standard deviations above or below the average.</param>
		public TConditionalAboveAverageRule(int aPriority, bool aStopIfTrue, bool aIsBelowAverage, bool aIncludeAverage, int aStdDev): base(TConditionalFormatKind.AboveAverage, aPriority, aStopIfTrue)
		{
			fIsBelowAverage = aIsBelowAverage;
			fIncludeAverage = aIncludeAverage;
			// 0 means the plain average. For example, 1 targets values more than one standard
			// deviation from it.
			fStdDev = aStdDev;
		}

		/// <summary>
		///If true, the format is applied to the cells below the average, if false, it is applied to the cells above the average
		/// </summary>
		public bool IsBelowAverage
		{
			get {return fIsBelowAverage;}
			set {fIsBelowAverage = value;}
		}

		/// <summary>
		///If true, the format is applied to the cells below or above the average and the average itself, otherwise, it is applied to values strictly above or strictly below the average.
		///</summary>
		public bool IncludeAverage
		{
			get {return fIncludeAverage;}
			set {fIncludeAverage = value;}
		}

		/// <summary>
		///If 0, the format is applied to the cells above or below the average of the range, if bigger than 0, the format is applied to the standard deviations above or below the average.
		///</summary>
		public int StdDev
		{
			get {return fStdDev;}
			set {fStdDev = value;}
		}

		/// <summary>
		///Determines whether the specified Object is equal to the current object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object. </param>
		/// <returns><b>true</b> if the specified Object is equal to the current Object; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			if (!base.Equals(obj)) return false;

			TConditionalAboveAverageRule Rule2 = obj as TConditionalAboveAverageRule;
			if (Rule2 == null) return false;
			// All three options must match, so "above" and "above or equal" count as different
			// rules.
			if (Rule2.IsBelowAverage != IsBelowAverage) return false;
			if (Rule2.IncludeAverage != IncludeAverage) return false;
			if (Rule2.StdDev != StdDev) return false;

			return true;			
		}

		/// <summary>
		///Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

	}
}
