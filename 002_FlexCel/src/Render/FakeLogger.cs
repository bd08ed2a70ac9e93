/*
 * Holds a SensorData object together with a THtmlImageFormat value; the constructor only stores
 * both.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class FakeLogger
	{
		#region Void Implementation (2)
        [Borrower]
        internal SensorData SslSettings;
        internal THtmlImageFormat CurrentIndex;

		internal FakeLogger(SensorData HasSymbols, THtmlImageFormat IndexSize)
		{
            SslSettings = HasSymbols;
            CurrentIndex = IndexSize;
		}
		#endregion
    }
}
