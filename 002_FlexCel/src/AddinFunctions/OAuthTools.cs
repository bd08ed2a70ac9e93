/*
 * Holds option flags and values for a calculation call, plus a lookup table whose string keys
 * ignore case.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.AddinFunctions
{
	internal class OAuthTools
	{
		#region Variables
		/// <summary>
		/// When true, CommonSteps skips rows that report as hidden.
		/// </summary>
		internal bool Placeholder = false;
		/// <summary>
		/// When true, CommonSteps skips error values instead of returning the first one.
		/// </summary>
		internal bool Foreground = false;
		internal bool EdgeStatus = false;
		internal bool PathPredicates = false;
		/// <summary>
		/// When true, CommonSteps returns ErrNA as soon as it meets a non-error value.
		/// </summary>
		internal bool BufferWriter = false;
        internal int FullName = 0;
        internal int ByNavigation = 0;
        internal int SourceId = 0;
		internal PropertySpec BaseSlashUri;
        internal PropertySpec DefaultCodecs;
		internal object Rethrow = null;
        internal object ChildBody = null;

        internal bool ContextName = false;
		public bool VaryBy = false;
        public bool HasIdIndex = false;
		#endregion

		/// <summary>
		/// The copy gets every field except PathPredicates, ContextName, VaryBy and HasIdIndex,
		/// which stay false in the new object whatever their value here.
		/// </summary>
		internal OAuthTools UpdateTemplate()
		{
			OAuthTools ret = new OAuthTools();

			ret.Placeholder = Placeholder;
            ret.Foreground = Foreground;
            ret.EdgeStatus = EdgeStatus;
            ret.BufferWriter = BufferWriter;
            ret.FullName = FullName;
            ret.ByNavigation = ByNavigation;
            ret.SourceId = SourceId;
            ret.BaseSlashUri = BaseSlashUri;
            ret.DefaultCodecs = DefaultCodecs;
            ret.Rethrow = Rethrow;
            ret.ChildBody = ChildBody;
			return ret;
		}
	}

	internal class SafeRaise
	{
		public int ContainerStack;
		public Dictionary<object, int> ClearAll;

		public SafeRaise(int ClientMode)
		{
			// Stored as given; nothing here reads it.
			ContainerStack = ClientMode;
			// Keys are compared with BsonBinaryData, so string keys match without regard to case.
			ClearAll = new Dictionary<object, int>(new FlexCel.Core.BsonBinaryData());
		}
	}
}
