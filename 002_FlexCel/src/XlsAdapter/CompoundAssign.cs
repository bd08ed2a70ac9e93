using System.Collections.Generic;
#if (MONOTOUCH)
using UIKit ;
#else
#endif

namespace FlexCel.XlsAdapter
{
    #region CompoundAssign
    internal class CompoundAssign
	{
		private readonly List<SimpleQuery> Impersonation = new List<SimpleQuery>();

		internal SimpleQuery GetMetaInfo(int ExecutingQuery)
		{
            if (ExecutingQuery < 0 || ExecutingQuery > 0xFFFA) return null;
            for (int i = Impersonation.Count; i <=  ExecutingQuery; i++)
			{
				Impersonation.Add(null);
			}
			if (Impersonation[ExecutingQuery] == null) Impersonation[ExecutingQuery] = new SimpleQuery();
			return Impersonation[ExecutingQuery];
		}

        public CompoundAssign ToUint(OperatorCast BaseIdentifier)
		{
			CompoundAssign Result = new CompoundAssign();
            for (int i = 0; i < Impersonation.Count; i++)
            {
                Result.Impersonation.Add(Impersonation[i] == null ? null : Impersonation[i].EnumToString(BaseIdentifier));
            }
			return Result;
		}

       
	}
    #endregion
}
