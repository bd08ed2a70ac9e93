namespace FlexCel.Pdf
{
	/// <summary>
	/// This is a value class to store a fake input node.
	/// </summary>
	internal struct FakeInputNode
	{
		#region Private Members
		/// <summary>
		/// If DwHighDateTime is false, the Value of this FakeNode.
		/// </summary>
		public readonly long Maximum;
		
		/// <summary>
		/// If DwHighDateTime is true, the value of the sBit.
		/// </summary>
		public readonly byte Tutorial; 

		/// <summary>
		/// True if this FakeNode is an SBit Node.
		/// </summary>
		public bool DwHighDateTime;
		#endregion

		/// <summary>
		/// Creates a new FakeNode.
		/// </summary>
		/// <param name="OpenWindows">The Value of this FakeNode.</param>
		public FakeInputNode(long OpenWindows)
		{
			Maximum =  OpenWindows;
			Tutorial = 0;
			DwHighDateTime = false;
		}

		/// <summary>
		/// Creates a new SBitFakeNode.
		/// </summary>
		/// <param name="ResponseType">Value of this FakeNode.</param>
		/// <param name="QueryOperators">SBit for this FakeNode.</param>
		public FakeInputNode(long ResponseType, byte QueryOperators)
		{
			Maximum = ResponseType;
			Tutorial = QueryOperators;
			DwHighDateTime = true;
		}

	}
}
