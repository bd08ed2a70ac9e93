/*
 * Keeps one NoRetry chain of printers: the first TryResolve creates it, later calls replace it
 * with MembersMatch's result, and SetMaxCount clears it.
 */
namespace FlexCel.XlsAdapter
{
	#region Using Directives
	using System.Collections.Generic;
	using FlexCel.Core;
	#endregion //Using Directives


	#region FakePolicy
	internal class FakePolicy3<T> where T : ReportPrinter
	{
		NoRetry<T> RootScope;

		public void TryResolve(T SourceCodeLine)
		{
			if (RootScope == null)
			{
				RootScope = new NoRetry<T>(SourceCodeLine);					
				return;
			}
				
			RootScope = RootScope.MembersMatch(SourceCodeLine);
		}

		public List<T> OnRowDeleting(int TestRegister, int FieldCount, out ReportPrinter Mappings)
		{
			// Before any TryResolve, or after SetMaxCount, both the list and Mappings are null.
			if (RootScope == null) 
			{
				Mappings = null;
				return null;
			}

			return RootScope.GetMsgTypeId(TestRegister, FieldCount, out Mappings);				
		}

		internal void SetMaxCount()
		{			
			RootScope = null;
		}
	}
	#endregion 
}
