/*
 * Replaces the item at position 0 with a stored value, but only when the items around it pass the
 * context checks. EmptyUrl checks Exhaust against the items before position 0 and QueryProcess
 * against the items after it. Each entry must find its item through EvenPow. The arrays are sized
 * and filled by the paired setter methods, and either context array may stay null to skip that
 * side.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ObjectParser : OAuthStrings
	{
		#region Variables
		private FadeInFunction[] Exhaust;
		private FadeInFunction[] QueryProcess;
		/// <summary>
		/// This array is indexed by the GroupName result for the item at position 0.
		/// </summary>
		private ushort[] BlacklistHosts;
		#endregion

		#region Methods
		internal void PointToPalette(int Counter1)
		{
			Exhaust = new FadeInFunction[Counter1];
		}

		internal void SimplifyMacros(int DefaultCreator)
		{
			QueryProcess = new FadeInFunction[DefaultCreator];
		}

		internal void DrawFoldLines(int Mapped, FadeInFunction InsideBehavior)
		{
			Exhaust[Mapped] = InsideBehavior;
		}

		internal void GetFolderValue(int Window, FadeInFunction WrappedObject)
		{
			QueryProcess[Window] = WrappedObject;
		}

		internal void ImportTypes(int ObjectIdType)
		{
			BlacklistHosts = new ushort[ObjectIdType];
		}

		internal void RecordEvents(int ArrayLength, ushort UseRegex)
		{
			BlacklistHosts[ArrayLength] = UseRegex;
		}
		#endregion

		#region Object Methods
		public override bool Present(ZoomTool OwnerEmail, PartialFilter IconFile, int Ethnicity, NewLineFinder HasGetHashCode, ushort DateType)
		{
			int CustomCommand = GroupName.EvenPow(OwnerEmail.WriteDateTime(0));
			if (CustomCommand < 0 || CustomCommand >= BlacklistHosts.Length) return false;
			// The context is checked only after the index passes its bounds check. A failed
			// context leaves the sequence unchanged.
			if (!EmptyUrl(OwnerEmail, HasGetHashCode, DateType)) return false;
			ushort result = BlacklistHosts[CustomCommand];
			OwnerEmail.WriteToBuffer(0, result);
			return true;
		}
		#endregion

		private bool EmptyUrl(ZoomTool Performers, NewLineFinder Broadcast, ushort GREETING)
		{
			#region Find Rules to match
			// Exhaust[0] is tested against position -1, Exhaust[1] against the next non-skipped
			// item before it, and so on.
			if (Exhaust != null)
			{
				int k = 0;
				int j = 0;
				while (j < Exhaust.Length)
				{
					--k;
					if (Performers.IsValidType(k))
						return false;

					ushort TokenValue = Performers.WriteDateTime(k);

					// A skipped item moves k but not j, so GetIndent-flagged items never use up a
					// context entry.
					if (Broadcast.GetIndent(TokenValue, GREETING)) continue;
					if (Exhaust[j].EvenPow(TokenValue) < 0) return false;
					j++;
				}
			}

			// Same walk as above, but forward from position 1.
			if (QueryProcess != null)
			{
				int k = 0;
				int j = 0;
				while (j < QueryProcess.Length)
				{
					++k;
					if (Performers.IsValidType(k))
						return false;

					ushort TokenValue = Performers.WriteDateTime(k);

					if (Broadcast.GetIndent(TokenValue, GREETING)) continue;
					if (QueryProcess[j].EvenPow(TokenValue) < 0) return false;
					j++;
				}
			}
			#endregion

			return true;
		}
	}
}
