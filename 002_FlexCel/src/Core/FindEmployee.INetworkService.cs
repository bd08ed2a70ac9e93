/*
 * Abstract ProviderTypes wrapping one ErrorModel. Text, equality and hashing all go to that model.
 * TestImageNull rebuilds the model into a given instance through GetTrigger.
 */
namespace FlexCel.Core 
{
	internal abstract class LazyLogger : ProviderTypes
	{
		internal ErrorModel IsAuthorized;

		public override string ToString()
		{
			return GetType().Name + "{" + IsAuthorized.ToString() + "}";
		}


		internal override string ClearData()
		{
			return IsAuthorized.GetNonce();
		}

		public override bool Equals(object CleanShutdown)
		{
			LazyLogger miF = CleanShutdown as LazyLogger;
			if (miF == null) return false;
			// Only the wrapped model is compared. The concrete type of the other object is not
			// checked.
			if (!object.Equals(IsAuthorized, miF.IsAuthorized)) return false;
			return true;
		}

		public override int GetHashCode()
		{
			return QSimCNOT.GetMappers(IsAuthorized);
		}


		public LazyLogger TestImageNull(LazyLogger InnerSteps, SimpleRecord AddNewLayer)
		{
			// The passed instance is changed in place and returned.
			InnerSteps.IsAuthorized = IsAuthorized.GetTrigger(AddNewLayer);
			return InnerSteps;
		}
	}
}
