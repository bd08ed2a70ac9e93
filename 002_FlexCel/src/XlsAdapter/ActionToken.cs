using System;

namespace FlexCel.XlsAdapter
{
	#region ActionToken

	/// <summary>
	/// Token to use for using clause. It allows you to define actions to happen inside the curly
	/// braces of a using clause.
	/// </summary>
	sealed internal class ActionToken: IDisposable
	{
		readonly Model4 LogsJson;
		internal ActionToken(Model4 Rulers)
		{
			Rulers.InitObj1();
			LogsJson = Rulers;
		}

		#region IDisposable Members

		public void Dispose()
		{
			// A second Dispose calls TestPut again, so dispose only once.
			if (LogsJson != null) LogsJson.TestPut();
            GC.SuppressFinalize(this);
		}

		#endregion
	}
	#endregion
}
