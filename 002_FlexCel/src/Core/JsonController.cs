/*
 * Joins any number of arguments into one text. Each slot is read as a text with an empty default,
 * MinusEq evaluates them, and AddOrderBy appends the RemoveHandlers text of each slot in argument
 * order.
 */
using System.Text;

namespace FlexCel.Core
{
	internal sealed class JsonController : CSDemo
	{
		#region Constructors
		internal JsonController(int ValueDouble, OAuthProvider UrlPath, TrampolineSym DataUnitType) : base(ValueDouble, UrlPath, DataUnitType)
		{
		}
		#endregion

		#region Overrides
		internal override object TryGetType(ChangePassword OutlineWidth, DoubleOps CamelCase, MisfireHandler ActionMethod, TEvalState HandlerFactory, CodeTimer UselessOption1)
		{
			// OldParameter sizes both arrays, so there is one slot per argument actually passed.
			object[] accumStrs = new object[OldParameter];
			TArrayArgKind[] optArgMap = new TArrayArgKind[OldParameter];

			for (int i = 0; i < optArgMap.Length; i++)
			{
				optArgMap[i] = TArrayArgKind.OffParent;
				accumStrs[i] = string.Empty;
			}
			
			return MinusEq(OutlineWidth, CamelCase, HandlerFactory, UselessOption1, OldParameter, ref accumStrs,
				optArgMap, false);
		}


		protected override object AddOrderBy(DoubleOps SelectColumns, object[] MinRange)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i< MinRange.Length; i++)
				sb.Append(LogWriter.RemoveHandlers(MinRange[i]));

			return sb.ToString();
		}
		#endregion
	}
}
