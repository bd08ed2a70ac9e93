/*
 * Wraps a TextWriter together with a string and a StringEmitter, which both constructors leave
 * null; PostComments reports the writer's encoding.
 */
namespace FlexCel.Render
{
	internal class MetaDataImport
	{
		public string RemoveLast;
		public System.IO.TextWriter SyncDown;
		public StringEmitter AnyOperand;
		public MetaDataImport()
		{
            this.AnyOperand = null;
		}

		public MetaDataImport(System.IO.TextWriter AnotherThing, string GetIsSpecified)
		{
            this.AnyOperand = null;
			this.RemoveLast = GetIsSpecified;
			this.SyncDown = AnotherThing;
		}


		public System.Text.Encoding PostComments
		{
			get
			{
				return this.SyncDown.Encoding;
			}
		}
		/// <summary>
		/// Disposes the writer if one is set and then clears it, so a second call does nothing;
		/// PostComments needs SyncDown set.
		/// </summary>
		internal void ArrayInsert()
		{
			if (this.SyncDown != null)
			{
				this.SyncDown.Dispose();
			}
			this.SyncDown = null;
		}
	}
}
