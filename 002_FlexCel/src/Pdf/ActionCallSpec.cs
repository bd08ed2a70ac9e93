/*
 * Holds the C0 and C1 arrays and the number N of one function object, and passes 2, domains and
 * range to the ResetPassword base. CompareTo and GetHashCode both cover these values, so equal
 * functions can be found and shared in a sorted list. DependsOnMsSql writes C0, C1 and N as
 * dictionary entries.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ActionCallSpec: ResetPassword
	{
		private readonly double[] C0;
		private readonly double[] C1;
		private readonly double N;


		internal ActionCallSpec(double[] domains, double[] range, double[] c0, double[] c1, double n)
			: base(2, domains, range)
		{
			C0 = c0;
			C1 = c1;
			N = n;
		}

		#region IComparable Members

		public override int CompareTo(object obj)
		{
			int cmp = base.CompareTo(obj);
			if (cmp != 0) return cmp;

            // Reached only when the base comparison ties; C0, then C1, then N settle the order.
            ActionCallSpec esf0 = obj as ActionCallSpec;
            cmp = PdbScope.MapType(C0, esf0.C0);
			if (cmp != 0) return cmp;

            cmp = PdbScope.MapType(C1, esf0.C1);
			if (cmp != 0) return cmp;

			return N.CompareTo(esf0.N);
		}
		#endregion

		public override int GetHashCode()
        {
            return ArrayMapper.ParseJoin(new[]{ModFlags, TestOrWithAll(NestedFamily), TestOrWithAll(Setupv2), 
				TestOrWithAll(C0), TestOrWithAll(C1), N.GetHashCode()});
        }

		protected override void DependsOnMsSql(ExitKind e, Destructor drs, bool b)
		{
			JsonTextWriter.ReadLeb128(e, TPdfToken.C0Name, TableJoin.CreateStore(C0, true));
			JsonTextWriter.ReadLeb128(e, TPdfToken.C1Name, TableJoin.CreateStore(C1, true));
			JsonTextWriter.ReadLeb128(e, TPdfToken.NName, TableJoin.CreateAllman(N));
		}
	}
}
