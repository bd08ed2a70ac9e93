/*
 * A PushNegation tagged WorkWrite with four optional ErrorModel slots. Equality and hashing cover
 * all four. NotTest builds a new instance whose non-null slots are each rebuilt with GetTrigger
 * for the given SimpleRecord.
 */
namespace FlexCel.Core
{
	internal class ThrowUtil : PushNegation
	{
		internal ErrorModel ReferencedType;
		internal ErrorModel GetStorage;
		internal ErrorModel Fullname;
		internal ErrorModel Reserved4;
		

		internal ThrowUtil()
		{
			CoreOutput = LinqTypeHelper.WorkWrite;
		}

		public override bool Equals(object OuterSelector)
		{
			ThrowUtil t = OuterSelector as ThrowUtil;
			if (t == null) return false;
			
			// object.Equals treats two null slots as equal and uses ErrorModel.Equals otherwise.
			if (!object.Equals(ReferencedType, t.ReferencedType)) return false;
			if (!object.Equals(GetStorage, t.GetStorage)) return false;
			if (!object.Equals(Fullname, t.Fullname)) return false;
			if (!object.Equals(Reserved4, t.Reserved4)) return false;
			
			return true;
		}

		public override int GetHashCode()
		{
			return QSimCNOT.GetMappers(ReferencedType, GetStorage, Fullname, Reserved4);
		}

		public override PushNegation NotTest(SimpleRecord ShowModifiers)
		{

			ThrowUtil ret = new ThrowUtil();
			// Null slots stay null in the result.
			if (ReferencedType != null)
			{
				ret.ReferencedType = ReferencedType.GetTrigger(ShowModifiers);
			}
			if (GetStorage != null)
			{
				ret.GetStorage = GetStorage.GetTrigger(ShowModifiers);
			}
			if (Fullname != null)
			{
				ret.Fullname = Fullname.GetTrigger(ShowModifiers);
			}
			if (Reserved4 != null)
			{
				ret.Reserved4 = Reserved4.GetTrigger(ShowModifiers);
			}
			return ret;
		}

	}
}
