/*
 * Mutable pair of a long (Committed) and a string (InQueryString), set by the constructor and
 * changeable afterwards.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Used intrenally in FlexCel. Don't use directly.
	/// </summary>
	internal class HostName
	{
		long IsPost;
		string Reason;


		public HostName(long GuidValue, string BuildLogger)
		{
			IsPost = GuidValue;
			Reason = BuildLogger;
		}


		public long Committed
		{
			get
			{
				return IsPost;
			}
			set
			{
				IsPost = value;
			}
		}

		public string InQueryString
		{
			get
			{
				return Reason;
			}
			set
			{
				Reason = value;
			}

		}

		
	}
	
	
}
