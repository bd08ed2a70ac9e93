/*
 * Holds a set of table settings and makes deep copies of them. Contact copies value fields
 * directly and gives the object fields new instances through GetNextReply, Clone, PathForView and
 * ThreadScope.EditHsl. Null object fields stay null in the copy.
 */
using FlexCel.Core;

#nullable disable
namespace FlexCel.XlsAdapter
{
	internal class TableType
	{
        internal long GenderEncoder;

        internal bool UnaryNegation;

        internal LambdaMethod Emit1Data;

        internal bool SessionCount;

        /// <summary>
        /// Nullable, so the copy keeps the difference between "no value" and zero.
        /// </summary>
        internal long?  LastRight;

        internal TObjectProperties TagsReadOnly;

        internal MatcherHelpers NoEmailContent;

        public ThreadScope DebugMode;

        /// <summary>
        /// Each object field is copied only when non-null, because its copy method is called on the
        /// field itself.
        /// </summary>
        internal TableType Contact()
		{
			TableType typeEquates = new TableType();
			typeEquates.GenderEncoder = this.GenderEncoder;
			typeEquates.UnaryNegation = this.UnaryNegation;
			if (this.Emit1Data != null)
			{
				typeEquates.Emit1Data = this.Emit1Data.GetNextReply();
			}

			typeEquates.SessionCount = this.SessionCount;
			typeEquates.LastRight = this.LastRight;
			if (this.TagsReadOnly != null)
			{
				typeEquates.TagsReadOnly = (TObjectProperties)this.TagsReadOnly.Clone();
			}

			if (this.NoEmailContent != null)
			{
				typeEquates.NoEmailContent = this.NoEmailContent.PathForView();
			}

			typeEquates.DebugMode = ThreadScope.EditHsl(this.DebugMode);
			return typeEquates;
		}

        internal void ReleaseObject(Customer CustomerName)
		{
			// DebugMode is passed by ref, so CtorNullType can replace the field itself.
			ThreadScope.CtorNullType(ref this.DebugMode, CustomerName);
		}
	}
}
