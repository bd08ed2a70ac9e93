/*
 * Holds a named definition with parallel arrays of parameter names and values, and collects such
 * definitions in an ordered list that can be emptied, appended to, indexed, counted and
 * enumerated. Each definition is read-only after construction. The collection keeps insertion
 * order and accepts duplicates, because it only wraps a List without checking entries.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class ExistsCommand
	{
        private readonly string Name;
		private readonly string Definition;
		private readonly string[] ParamNames;
		private readonly string[] ParamValues;
		/// <summary>
		/// The arrays are kept as the references passed in, so later changes to those arrays show
		/// through OptionTwo and LanguageParser.
		/// </summary>
		public ExistsCommand(string name, string definition, string[] paramNames, string[] paramValues)
        {
            Name = name;
			Definition = definition;
			ParamNames = paramNames;
			ParamValues = paramValues;
		}

        public string[] OptionTwo
		{
			get {return ParamNames;}
		}

		public string[] LanguageParser
		{
			get {return ParamValues;}
		}

		public string CatchBlocks
		{
			get {return Name;}
		}

		public string FilterString
		{
			get {return Definition;}
		}
    }

	internal sealed class AccountStrings: System.Collections.Generic.IEnumerable<ExistsCommand>
    {
        private readonly System.Collections.Generic.List<ExistsCommand> Items;
        public AccountStrings()
        {Items = new System.Collections.Generic.List<ExistsCommand>();}

        /// <summary>
        /// Removes every definition; the count drops to zero.
        /// </summary>
        public void CallMoveNext()
		{
            Items.Clear();
		}

		public void PersistNull(ExistsCommand item)
		{
            Items.Add(item);
		}

		/// <summary>
		/// An index outside 0 to ParentElement minus 1 throws ArgumentOutOfRangeException from the
		/// inner list.
		/// </summary>
		public ExistsCommand this[int index]
		{
			get{return Items[index];}
		}

		public int ParentElement
		{
			get{return Items.Count;}
		}


		#region IEnumerable Members

        /// <summary>
        /// Both enumerators come from the same list, so adding or clearing during a foreach throws
        /// InvalidOperationException.
        /// </summary>
        System.Collections.Generic.IEnumerator<ExistsCommand> System.Collections.Generic.IEnumerable<ExistsCommand>.GetEnumerator() 
		{
            return Items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() 
		{
			return Items.GetEnumerator();
		}
		#endregion
    }
}
