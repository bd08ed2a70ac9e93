/*
 * Stores shallow clones of items through HandleKeyPress. GetHttpVerb passes two numbers only to
 * the items added since its previous call and then moves Roles to the end of the list, so each
 * item receives numbers exactly once.
 */
using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region MixinCall
	internal class MixinCall: IEnumerable<TypeArguments>
	{
		#region Variables
		private readonly List<TypeArguments> StateExecuting;
		private int Roles;
		#endregion
		
		#region Constructors
		internal MixinCall()
		{
			StateExecuting = new List<TypeArguments>();
			Roles = 0;
		}
		#endregion

		#region Methods
		internal void HandleKeyPress(TypeArguments Value5)
		{
			StateExecuting.Add(Value5.ExtensionTest1());
		}

		internal void GetHttpVerb(int PrimaryKey, int ExternalTcpIp)
		{
			int ValueCount = StateExecuting.Count;
			for (int i = Roles; i < ValueCount; i++)
			{
				StateExecuting[i].AggregatePaths(PrimaryKey, ExternalTcpIp);
			}
			Roles = ValueCount;
		}
	#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return StateExecuting.GetEnumerator();
		}

		IEnumerator<TypeArguments> IEnumerable<TypeArguments>.GetEnumerator()
		{
			return StateExecuting.GetEnumerator();
		}
		#endregion
	}
    #endregion
}
