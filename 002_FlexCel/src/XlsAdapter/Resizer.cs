/*
 * Resizer.IsResumeNext builds a copy. Bearer is assigned by value, and each reference field is
 * copied through its type's own method when non-null. DbResult goes through
 * TypeDefProps.ApplyCondition, and BuildLambda lets GetViewFolder update DbResult by ref.
 */
namespace FlexCel.XlsAdapter
{
	#region Used Types
	









	#endregion
	internal class Resizer
	{
		internal long Bearer = default(long);
		internal FlexCel.Core.TObjectProperties UsedNonces = null;
		internal FlexCel.Core.ProcSymMips NonVariant;
		internal MemberGetter NewProxy = null;
		internal ParameterBase Bubbles = null;
		public TypeDefProps DbResult = null;
		internal Resizer IsResumeNext()
		{
			Resizer Clone = new Resizer();
			// A long is copied by value.
			Clone.Bearer = this.Bearer;
			if(this.UsedNonces != null)
			{
				Clone.UsedNonces = (FlexCel.Core.TObjectProperties)this.UsedNonces.Clone();
			}
			// NonVariant goes through ReleaseChunk without a null test.
			Clone.NonVariant = this.NonVariant.ReleaseChunk();
			if(this.NewProxy != null)
			{
				Clone.NewProxy = this.NewProxy.AddQueryInput();
			}
			if(this.Bubbles != null)
			{
				Clone.Bubbles = this.Bubbles.TestJoin();
			}
			Clone.DbResult = TypeDefProps.ApplyCondition(this.DbResult);
			return Clone;
		}
		/// <summary>
		/// Passing the field by ref lets GetViewFolder assign a different TypeDefProps to DbResult.
		/// </summary>
		internal void BuildLambda(SparkleFetcher Tenant)
		{
			TypeDefProps.GetViewFolder(ref this.DbResult, Tenant);
		}
	}
}
