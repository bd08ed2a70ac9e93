using System.Collections.Generic;

#if (FRAMEWORK30)
#endif

namespace FlexCel.Report
{
	internal class DomainImplA
	{
		private string FName;
		public string NestedDocument
		{
			get {return FName;}
		}

		private string FKey;
		public string InKeyword
		{
			get {return FKey;}
		}


		private string[] FValues;
		public string[] ResponseType
		{
			get {return FValues;}
		}

		private string[] FCaptions;
		public string[] BytesSent
		{
			get {return FCaptions;}
		}

		public DomainImplA(string aName, string aKey, string[] aValues, string[] aCaptions)
		{
			FName = aName;
			FKey = aKey;
			FValues = aValues;
			FCaptions = aCaptions;
		}
	}

	internal sealed class FirstClass: IEnumerable<DomainImplA>
	{

		private List<DomainImplA> FList;

		public FirstClass()
		{
			FList = new List<DomainImplA>();
		}

		public void ListTest()
		{
			FList.Clear();
		}

		public void CanMatch(DomainImplA aItem)
		{
			FList.Add(aItem);
		}

		public DomainImplA this[int index]
		{
			get {return FList[index];}
		}

		public int ForToken
		{
			get {return FList.Count;}
		}


		#region IEnumerable<DomainImplA> Members

		IEnumerator<DomainImplA> IEnumerable<DomainImplA>.GetEnumerator()
		{
			return FList.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return FList.GetEnumerator();
		}

		#endregion
	}
	



}
