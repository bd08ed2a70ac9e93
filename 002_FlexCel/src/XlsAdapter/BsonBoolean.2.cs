/*
 * Generic list of ValueMapping items that forwards each of three calls, with its arguments, to
 * every non-null item in list order.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// T is bound to ValueMapping&lt;K&gt;, which is what makes the item methods called below
	/// available here.
	/// </summary>
	internal class BsonBoolean<K, T> 
		where K: InstanceOfExpr
		where T: ValueMapping<K>
		
	{
		private List<T> SelectForLock;

		internal BsonBoolean()
		{
			SelectForLock = new List<T>();
		}


		/// <summary>
		/// Forwards to each item's EnforceType; AsAlpha and GenerateValue do the same for
		/// OnAnyFailure and AfterRender.
		/// </summary>
		internal void AddRule(TXlsCellRange TypeAlias, int StateData, int EndTimeWindows, StreamMetadata StackState)
		{
			for(int i = 0; i < IdHack.Count;i++)
			{
				T sh = IdHack[i]; if (sh != null) sh.EnforceType(TypeAlias, StateData, EndTimeWindows, StackState);				
			}
		}


		internal void AsAlpha(TXlsCellRange ViewMatrix, int MethodType, int XmlDefaultMethod, StreamMetadata MinOrdinal)
		{
			for(int i = 0; i < IdHack.Count;i++)
			{
				T sh = IdHack[i]; if (sh != null) sh.OnAnyFailure(ViewMatrix, MethodType, XmlDefaultMethod, MinOrdinal);				
			}

			
		}
		/// <summary>
		/// Returns the live list itself, so items added through it are the ones the forwarding
		/// methods reach.
		/// </summary>
		internal List<T> IdHack
		{ 
			get{return SelectForLock;} 
		}

		internal virtual void TestObjectId(BsonBoolean<K, T> ExpectsNull, ErrorUtilities SecondMediaType)
		{
			for(int i = 0; i < SelectForLock.Count;i++)
			{
			
			}			
		}

		
		internal void GenerateValue(int ForceNot, int ErrorMessageKeys, SubDest2 BeforeMarginTop)
		{
			for(int i = 0; i < IdHack.Count;i++)
			{
				T sh = IdHack[i]; if (sh != null) sh.AfterRender(ForceNot, ErrorMessageKeys, BeforeMarginTop);
			}
		}

	}

}
