/*
 * Two small rendering data holders: a struct with three flags and a point array, and a class that
 * pairs a ContentFolder with an integer.
 */
using FlexCel.Core;
using System.Drawing.Drawing2D;

namespace FlexCel.Render
{
	#region TEventsStream
 
	internal struct EventsStream
	{
		internal bool CcRecipient;
		internal bool TheTag;
		internal bool NewCredentials;


		internal TPointF[] ProcID;

		internal EventsStream(bool ArrayLength, bool Schemas, bool MagicDate)
		{
			CcRecipient = ArrayLength;
			TheTag = Schemas;
			NewCredentials = MagicDate;

			// The point array is left null here, so any reader must handle null until something
			// assigns it.
			ProcID = null;
		}

	}
	#endregion

	#region FStreamCache
	internal class MockLambda
	{
		internal ContentFolder FailOperation;
		
		internal int OnceOnly;
		
		internal MockLambda(ContentFolder Deletejob, int ServerVersion)
		{
			FailOperation = Deletejob;
			OnceOnly = ServerVersion;
		}
	}
	#endregion
}
