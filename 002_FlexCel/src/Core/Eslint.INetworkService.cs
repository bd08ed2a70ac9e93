/*
 * A SavedTreeNode carrying a SomeViewModel. AssertAreEqual takes the base result and replaces
 * UpdateLock with SelectToken's result when it is present.
 */
namespace FlexCel.Core
{
	internal class ImageState : SavedTreeNode
	{
		internal SomeViewModel UpdateLock;
		
		internal ImageState(SomeViewModel IsGenericTask)
		{
			UpdateLock = IsGenericTask;
		}

		internal override SavedTreeNode AssertAreEqual()
		{
			ImageState ret = (ImageState)base.AssertAreEqual();
			if (UpdateLock != null) ret.UpdateLock = UpdateLock.SelectToken();
			return ret;
		}
	}
}
