/*
 * Runs code that touches XAML objects on the main view's UI thread, calling it directly when
 * already there and otherwise dispatching it and waiting.
 */
#pragma warning disable 1591

using System;
using Windows.Graphics.Imaging;
using Windows.UI.Core;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Imaging;
using System.Threading.Tasks;

using System.Runtime.CompilerServices;
using Windows.Foundation;

namespace FlexCel.Draw
{
	internal class WithType
	{
		public static void Run(DispatchedHandler action)
		{
			CoreDispatcher Local_Dispatcher = Windows.ApplicationModel.Core.CoreApplication.MainView.CoreWindow.Dispatcher;
			// Off the UI thread the call blocks until the dispatched action has run, so any values
			// it assigns are set by the time Run returns.
			if (Local_Dispatcher.HasThreadAccess)
				action();
			else
				Local_Dispatcher.RunAsync(CoreDispatcherPriority.Normal, action).AsTask().GetAwaiter().GetResult();
		}

		public static async Task InitDocument(Func<Task> asyncAction)
		{
			CoreDispatcher Local_Dispatcher = Windows.ApplicationModel.Core.CoreApplication.MainView.CoreWindow.Dispatcher;
			if (Local_Dispatcher.HasThreadAccess)
				await asyncAction();
			else
			{
				TaskAwaiter Local_Ready = default(TaskAwaiter);
				await Local_Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => { Local_Ready = asyncAction().GetAwaiter(); });
				while (!Local_Ready.IsCompleted) await Task.Delay(10); //wait for the document to be really ready.
				Local_Ready.GetResult();
			}
		}
	}
}
#pragma warning restore 1591
