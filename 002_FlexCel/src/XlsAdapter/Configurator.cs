/*
 * Groups the per-item settings in a sequentially laid out struct; only InnerValidator has any
 * logic.
 */
using FlexCel.Core;
using System.Runtime.InteropServices;

namespace FlexCel.XlsAdapter
{
    #region Code for legacy support
    #pragma warning disable 1591



	[StructLayout(LayoutKind.Sequential)]
	internal struct Configurator
	{
		#region  Variables Section

		internal TFormulaRecord TypeOf;
		internal int ClientFactory;
		private SimpleThunk xAct;

		/// <summary>
		/// Creates the SimpleThunk on first read and returns that same instance on later reads.
		/// </summary>
		internal SimpleThunk InnerValidator
		{
			get
			{
				if (xAct == null) xAct = new SimpleThunk();
				return xAct;
			}
		}
		internal FieldBinder Event0;
		public THyperlinkRecord APIKEY;

		public int StateError;

		public bool TopicPrompt;
		internal ResultSegment LoginName1;


		#endregion

	}
	#endregion // Code for legacy support
}
