/*
 * Keeps a workbook's collections of formats, styles, document properties, fonts, borders and one
 * more item list; it finds an entry by name and makes a full copy. Name lookup tries styles first,
 * then formats, then, on request, ProcessState.Generic. The copy is a new instance with the same
 * name, and every item is rebuilt against that new owner. When copying, formats can be replaced by
 * same-named entries from another collection.
 */
using System;
using FlexCel.Render;
using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// Defines the current information of a workbook.
    /// </summary>
    internal class QueryBuilder
    {
        #region Variables

        /// <summary>
        /// Name given to the constructor; read through InitCount and passed unchanged to every copy
        /// made by VerifyErrorUri.
        /// </summary>
        internal string ContentCanvas;

        /// <summary>
        /// Contains the format objects.
        /// </summary>
        internal ExplainPlan Grammar;

        /// <summary>
        /// Contains style objects.
        /// </summary>
        internal ExplainPlan CreditedAmount;

        /// <summary>
        /// Contains Document properties.
        /// </summary>
        internal ASomethingDoer JobgroupField;

        /// <summary>
        /// Contains font objects.
        /// </summary>
        internal States Resolved;

        /// <summary>
        /// Contains borders.
        /// </summary>
        internal Reversible TestEvents;

        internal FieldGetter CookieName;

        #endregion

		public string InitCount
		{
			get { return ContentCanvas; }
		}
        #region Constructors
        /// <summary>
        /// Creates every collection empty except TestEvents, which stays null until assigned
        /// elsewhere.
        /// </summary>
        public QueryBuilder(string SomeCoolValue)
        {
            ContentCanvas = SomeCoolValue;
            Grammar = new ExplainPlan();
            CreditedAmount = new ExplainPlan();
            JobgroupField = new ASomethingDoer();
            Resolved = new States();
            CookieName = new FieldGetter();
        }
		#endregion

        #region Methods

        /// <summary>
        /// Styles are searched before formats, so a style wins when both hold the same name.
        /// Returns false, with ExpectedTag null, when nothing matches.
        /// </summary>
        internal bool GetRank(string OpenRecent, bool Employer, out Handlers ExpectedTag)
        {
            ExpectedTag = CreditedAmount.GetTemplate(OpenRecent);
			if (ExpectedTag != null) {
				return true;
			}

            ExpectedTag = Grammar.GetTemplate(OpenRecent);
			if (ExpectedTag != null) {
				return true;
			}

            if (Employer && ProcessState.Generic(OpenRecent, out ExpectedTag))
			{
				return true;
			}

            // Forces the out value to null on failure, whatever ProcessState.Generic assigned to
            // it.
            ExpectedTag = null;
            return false;
        }

        /// <summary>
        /// Passing Grammar itself makes the reference check in VerifyErrorUri fail, so every format
        /// is copied as it is.
        /// </summary>
        internal QueryBuilder CastAndInvoke()
        {
            return VerifyErrorUri(Grammar);
        }

        /// <summary>
        /// Each item is rebuilt by its own clone method with Ret passed in, and order is kept. When
        /// IsCancel is a different collection, a format is replaced by the IsCancel entry with the
        /// same ConfigItems, if there is one.
        /// </summary>
        internal QueryBuilder VerifyErrorUri(ExplainPlan IsCancel)
        {
            QueryBuilder Ret = new QueryBuilder(InitCount);

            #region Clone Type
            foreach (Handlers s in Grammar)
            {
                Handlers Cs = s;

                if (!object.ReferenceEquals(Grammar, IsCancel))
                {
                    // Example: a format named X here and an entry named X in IsCancel puts the
                    // IsCancel entry in the copy. A name missing from IsCancel, or a null name,
                    // keeps the original.
                    Handlers ParentType = GetILOffset(IsCancel, s.ConfigItems);
                    if (ParentType != null) Cs = ParentType;
                }
                Ret.Grammar.ProcessLine(Cs.ProcessAlpha(Ret));
            }
            #endregion

            #region Clone CellStyle
            foreach (Handlers _IsPublicize in CreditedAmount)
            {
                Ret.CreditedAmount.ProcessLine(_IsPublicize.ProcessAlpha(Ret));
            }

            #endregion

            #region Clone DocumentProperties
            foreach (EmitContext it in JobgroupField)
            {
                Ret.JobgroupField.Add(it.IsInvocable(Ret));
            }
            #endregion

            #region Clone Font
            foreach (EdmType s in Resolved)
            {
                Ret.Resolved.Add(s.TestIntersect(Ret));
            }
            #endregion

            #region Clone TUIColorData
            // Needed because the constructor never creates TestEvents, so it may still be null.
            if (TestEvents != null)
                Ret.TestEvents = TestEvents.FindAndModify(Ret);
            #endregion

            #region Clone TUIGraphicsPath
            foreach (AlphaFixture _UserHistory in CookieName)
            {
                Ret.CookieName.Add(_UserHistory.EmptyLine(Ret));
            }
            #endregion

            return Ret;
        }

        /// <summary>
        /// Linear search that matches ConfigItems exactly, case included, and returns the first
        /// hit. A null name returns null without searching.
        /// </summary>
        private Handlers GetILOffset(ExplainPlan BaseClassValue, string SmtpServer)
        {
            if (SmtpServer == null) return null;

            foreach (Handlers f in BaseClassValue)
            {
                if (f.ConfigItems == SmtpServer) return f;
            }
            return null;
        }




		/// <summary>
		/// Compares the six collections with object.Equals, which also counts two nulls as equal.
		/// ContentCanvas is not part of the comparison.
		/// </summary>
		public override bool Equals(object MaxSideLength)
		{
			QueryBuilder Temp = MaxSideLength as QueryBuilder;
			if (Temp == null) return false;

			return
				object.Equals(Grammar, Temp.Grammar) &&
				object.Equals(CreditedAmount, Temp.CreditedAmount) &&
				object.Equals(JobgroupField, Temp.JobgroupField) &&
				object.Equals(Resolved, Temp.Resolved) &&
				object.Equals(TestEvents, Temp.TestEvents) &&
				object.Equals(CookieName, Temp.CookieName);
		}


		public override int GetHashCode()
		{
            return BadDest.BuildSections(InitCount,
				CookieName);
		}
        #endregion
    }
}
