#region Imports

using System.Collections.Concurrent;
#if(WPF)
using Rectangle = System.Windows.Rect;
using Point = System.Windows.Point;
using Thickness = System.Windows.Thickness;
using Size = System.Windows.Size;
#else
using System.Drawing;
#endif
using System.Linq.Expressions;


#endregion

namespace FlexCel.Core
{
	internal abstract class DisposeMethod: TParsedToken
	{
		protected DisposeMethod(int StreamId): base(StreamId) {}

		internal override TParsedToken TestNoLock()
		{
			return this;
		}
	}
}
