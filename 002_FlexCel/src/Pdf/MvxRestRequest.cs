/*
 * Maps the item at position 0 to a stored short value. Present writes that value back at position
 * 0.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class MvxRestRequest : OAuthStrings
	{
		#region Variables
		private int[] ProxyTypes;
		#endregion


		#region Constructors
		#endregion

		#region Properties
		#endregion
		#region Methods
		internal void BlendColorsWFP(int UserFlags)
		{
			ProxyTypes = new int[UserFlags];
		}

		internal void ProcessRecord(int SourceFiles, short IsBsonMaxKey)
		{
			// The short is widened to int on storage.
			ProxyTypes[SourceFiles] = IsBsonMaxKey;
		}
		#endregion

		#region ObjectBinder
		public override bool Present(ZoomTool HasParameters, PartialFilter IndentEnumBody, int LastReading, NewLineFinder Address2, ushort PurgingStore)
		{
			int TokenId = GroupName.EvenPow(HasParameters.WriteDateTime(0));
			if (TokenId < 0 || TokenId >= ProxyTypes.Length) return false;
			// The cast keeps the low 16 bits, so a stored -1 comes back as 65535.
			HasParameters.WriteToBuffer(0, (ushort)ProxyTypes[TokenId]);
			return true;
		}

		#endregion
	}
}
