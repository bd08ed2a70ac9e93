using FlexCel.Core;

#if FRAMEWORK30
#endif

namespace FlexCel.XlsAdapter
{
	internal class IdMap3
	{
		#region Variables
		public FlexCel.Core.TXlsCellRange NewBsonInt32;
		public readonly System.Collections.Generic.List<ArgumentSource> NotAcceptable = new System.Collections.Generic.List<ArgumentSource>();
		public StatusList MainBox = null;
		public ThreadScope D2sLookupX = null;
		#endregion

		#region Functions
		public IdMap3 EmitInt(int InitCount, int SASToken)
		{
			IdMap3 a = new IdMap3();
			if (NewBsonInt32 != null) a.NewBsonInt32 = NewBsonInt32.Offset(NewBsonInt32.Top + InitCount, NewBsonInt32.Left + SASToken);
			
			for (int i = 0; i < NotAcceptable.Count; i++)
			{
				a.NotAcceptable.Add(NotAcceptable[i].BaseImplements());
			}
			if (MainBox != null) a.MainBox = MainBox.RaiseChanged();
			a.D2sLookupX = ThreadScope.EditHsl(D2sLookupX);
			return a;
		}
		#endregion
	}
}
