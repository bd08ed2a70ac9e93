/*
 * Resolves a dataset by name when constructed, opens an AccessToken over its table and computes an
 * index from the member text. Each evaluation runs the base step first, then stores DeleteUser's
 * count in Floating. When that count is positive, it also stores OnRestore's value for the
 * caller's EqualTo position. This object owns the AccessToken and disposes it.
 */
using FlexCel.Core;


using FlexCel.Report;
using FlexCel.Render;


namespace FlexCel.Report
{
	internal class EventStore: SkipException
	{
		private readonly AccessToken SingleNodeWeb;
		private readonly int AllNodes;
        internal EventStore(string Artist, TOneCellValue NextInChain, string LineContent, int FilterChain, FlexCelReport InternalTcpIp, string UrlPath): base(Artist, TValueType.FullDataSetCaptions, FilterChain)
        {
            ViewController a = InternalTcpIp.SaveChunk(LineContent);
            // A missing dataset and a dataset without a table both raise
            // ErrDataSetNotFoundInExpression with the dataset name.
            if (a == null)
                FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, LineContent, string.Empty);

            VirtualDataTable m = a.Alignment;
            if (m == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, LineContent, string.Empty);

            SingleNodeWeb = new AccessToken(LineContent, m, InternalTcpIp.MethodDefOrRef, InternalTcpIp.Interfaces, null, string.Empty, InternalTcpIp);

            AllNodes = SingleNodeWeb.OnDomainUnload(UrlPath);
        }

		protected override void ExecuteResult(int SerializedData, int TextViewState, int CamelCased, int AssemblyId, TimerMessage HasUsers)
		{
			base.ExecuteResult(SerializedData, TextViewState, CamelCased, AssemblyId, HasUsers);
			HasUsers.Floating = SingleNodeWeb.DeleteUser(AllNodes);
			// When the count is zero or less, the result is null and DropDatabase is not called.
			if (HasUsers.Floating > 0)
                HasUsers.Committed2 = SingleNodeWeb.OnRestore(SingleNodeWeb.DropDatabase(HasUsers.EqualTo, AllNodes));
			else HasUsers.Committed2 = null;
		}

		protected override void Dispose(bool CanonicalUrl)
		{
			try
			{
				if (CanonicalUrl)
				{
					// Only the AccessToken is released here; InternalTcpIp and the table are not.
					if (SingleNodeWeb != null) SingleNodeWeb.Dispose();
				}
			}
			finally
			{
				base.Dispose(CanonicalUrl);
			}
		}

	}
}
