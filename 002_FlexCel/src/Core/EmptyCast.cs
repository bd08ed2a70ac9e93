using FlexCel.Core;

namespace FlexCel.Core 
{
	internal sealed class EmptyCast:Evaluator
	{
		internal EmptyCast(int HadErrors, SortHelpers SourerceId, ArrayWrapper Guard):base(HadErrors, SourerceId, Guard){}
		
		/// <summary>
		/// Every argument is read as text, with an empty string as its default.
		/// </summary>
		internal override object HashSettings(BaseClass NormalColor, InsertMarker Param2, CastTask Param3, StopOption Param4, MyEnum2 Id)
		{
			object[] FuncParams = new object[AllEscaped];
			ChainPredicate[] Ret = new ChainPredicate[AllEscaped];

			for (int i = 0; i < Ret.Length; i = checked(i + 1))
			{
				Ret[i] = ChainPredicate.Color;
				FuncParams[i] = string.Empty;
			}

			return HexToBinary(NormalColor, Param2, Param4, Id, AllEscaped, ref FuncParams, Ret, false);
		}

		/// <summary>
		/// Joins all arguments in order with no separator, so "a", "b" and "c" give "abc".
		/// </summary>
		protected override object OnResumed(InsertMarker TrimTo, object[] AbsoluteUrl)
		{
			string[] Values=new string[AbsoluteUrl.Length];
			for (int i=0; i < Values.Length; i=checked(i+1))
			{
				Values[i]= Anchor.LoadLayout(AbsoluteUrl[i]);
			}

			System.Text.StringBuilder ret= new System.Text.StringBuilder();
			for(int i = 0; i < Values.Length; i=checked(i+1))
			{
				ret.Append(Values[i]);
			}
			return  ret.ToString();
		}
	}
}
