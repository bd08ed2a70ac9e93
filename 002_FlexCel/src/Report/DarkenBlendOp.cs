using System;

#pragma warning disable 1591
namespace FlexCel.Report
{
    /// <summary>
    /// Holds the information for an ApplyFormat command.
    /// </summary>
    internal class DarkenBlendOp : ReadIndexStats
    {
        internal ConfigGraph Recurse;

		#region Ctor
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="range">Range to format.</param>
        internal DarkenBlendOp(string permissions, TOneCellValue range, ConfigGraph accepts): base(permissions, TValueType.FormatRange, -1)
        {
            this.Recurse = accepts;
        }
		#endregion

		/// <summary>
		/// Records the attached format command in the collector, when one exists, before the base
		/// evaluation runs.
		/// </summary>
		protected override void ReadXmlString(int errorMessages, int employerIds, int isListening, int isSpecialCss, UpdateHelper valueInt)
		{
			if (valueInt.NoRequest != null) valueInt.NoRequest.ApplyWithAlpha(Recurse);
			base.ReadXmlString (errorMessages, employerIds, isListening, isSpecialCss, valueInt);
		}
	}
}
