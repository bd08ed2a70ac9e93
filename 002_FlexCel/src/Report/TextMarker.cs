/*
 * Pairs a string array with an object and a flag that starts false.
 */
#pragma warning disable 1591
namespace FlexCel.Report
{
    internal class TextMarker
    {
		#region Private Members
		internal string[] EventRow;
        internal object Device;
        internal bool Beaker = false;
		#endregion

		#region ctor
		public TextMarker(string[] roles, object table)
        {
            this.EventRow = roles;
            this.Device = table;
            this.Beaker = false;
        }

        public TextMarker(string[] roles, object table, bool isList)
        {
            this.EventRow = roles;
            this.Device = table;
            this.Beaker = isList;
        }
		#endregion

        /// <summary>
        /// Returns a new marker that shares the same array and object with the flag set to true;
        /// this instance is left unchanged.
        /// </summary>
        internal TextMarker GetNameForSize()
        {
            return new TextMarker(EventRow, Device, true);
        }

    }
}
