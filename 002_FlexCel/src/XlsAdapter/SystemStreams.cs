/*
 * SystemStreams is a base for OAuthToken subclasses that keep a flag at slot 0, exposed as
 * LogOnType. Its three subclasses differ only in the number passed to the base: 18 for
 * NewDelegate, 99 for MvxContentType and 25 for OperationBase. Their parameterless constructors
 * start from a 2-byte body. NewDelegate and OperationBase also have a constructor that sets the
 * flag.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class SystemStreams: OAuthToken
	{
		internal SystemStreams(int RetryToolTip, byte[] LocalEndPoint, DebuggerObject UseDBLocks):base(RetryToolTip, LocalEndPoint, UseDBLocks)
		{
		}

		internal bool LogOnType
		{
			get
			{
				// Any stored value other than 1 reads as false.
				return GetThisValue(0) == 1;
			}
			set
			{
				if (value)
				{
					BuildTextMap(0, 1);
				}
				else
				{
					BuildTextMap(0, 0);
				}
			}
		}
	}

	internal class NewDelegate: SystemStreams
	{
		internal NewDelegate(int CanRead, byte[] ByteProperty, DebuggerObject RoutePattern):base(CanRead, ByteProperty, RoutePattern)
		{
		}

		internal NewDelegate():base(18, new byte[2], null)
		{
		}

		internal NewDelegate(bool SkipLockedRows): this()
		{
			LogOnType = SkipLockedRows;
		}
	}

	internal class MvxContentType: SystemStreams
	{
		internal MvxContentType(int UrlPath, byte[] ForeignKeysSql, DebuggerObject TaskQueue):base(UrlPath, ForeignKeysSql, TaskQueue)
		{
		}

		internal MvxContentType():base(99, new byte[2], null)
		{
		}
	}


	internal class OperationBase: SystemStreams
	{
		internal OperationBase(int MidName, byte[] Postfixes, DebuggerObject ModelBinders):base(MidName, Postfixes, ModelBinders)
		{
		}

		internal OperationBase():base(25, new byte[2], null)
		{
		}

		internal OperationBase(bool SkipReason): this()
		{
			LogOnType = SkipReason;
		}
	}
}
