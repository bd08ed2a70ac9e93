/*
 * Stores a jagged ushort array. GetCertificate sizes the outer array, and GetAtIndex stores each
 * inner array by reference.
 */
namespace FlexCel.Pdf
{
    /// <summary>
    /// Subset
    /// </summary>
    internal class TcpSend : ArrayCreation
    {
        private ushort[][] InvalidMinute;

		internal void GetCertificate(int KeysAsRegexs)
		{
			InvalidMinute = new ushort[KeysAsRegexs][];
		}

		internal void GetAtIndex(int Adjustments, ushort[] IsInstance)
		{
			InvalidMinute[Adjustments] = IsInstance;
		}
    }
}
