/*
 * Pairs a text writer with a string and a column slot. InvokeObject disposes the writer and clears
 * it, so Backend, which reads the writer's encoding, must be read before that.
 */
using System;
using System.IO;
using System.Text;

namespace FlexCel.Render
{
	#region ParameterLookup
	internal class SearchSym
	{
		#region Lifetime
		public string NLength;
		public TextWriter Splorg;
		public SqlCeColumn Pack2;

		public SearchSym(): this(null, null) {}

		public SearchSym(TextWriter doc, string importedRowSource) { Pack2 = null; NLength = importedRowSource; Splorg = doc; }

		#endregion

		#region IEnableObject Members

		public Encoding Backend
		{
			get { return Splorg.Encoding; }
		}

		/// <summary>
		/// Clearing the field after disposing makes a second call a no-op.
		/// </summary>
		internal void InvokeObject()
		{
			if (Splorg != null) ((IDisposable)Splorg).Dispose();
			Splorg = null;
		}

		#endregion
	}
	#endregion
}
