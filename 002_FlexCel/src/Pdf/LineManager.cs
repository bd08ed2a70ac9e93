/*
 * Holds one attachment's settings in read-only fields that are set once in the constructor.
 * OpenCommand stores one of these for each file name.
 */
using System;

namespace FlexCel.Pdf
{
	internal struct LineManager
	{
		public readonly TPdfAttachmentDataProviderDelegate Identification;
		public readonly string ConvertVisitor;
		public readonly DateTime HasSemantics;
		public readonly string StateChanges;
		public readonly TPdfAttachmentKind TcpPortJson;

		/// <summary>
		/// Field names don't match the parameters: ConvertVisitor gets subId, StateChanges gets
		/// relationship, HasSemantics gets creationDate, TcpPortJson gets kind, and Identification
		/// gets resultMethod.
		/// </summary>
		public LineManager(string subId, string relationship, DateTime creationDate, TPdfAttachmentKind kind, TPdfAttachmentDataProviderDelegate resultMethod)
		{
			this.Identification = resultMethod;
			this.ConvertVisitor = subId;
			this.StateChanges = relationship;
			this.HasSemantics = creationDate;
			this.TcpPortJson = kind;
		}
	}
}
