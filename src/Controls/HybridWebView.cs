using System;
using Xamarin.Forms;

namespace PriraZo.Controls
{
    /// <summary>
    /// A WebView whose page can call back into the app; the platform renderer passes the page's
    /// message to InvokeAction.
    /// </summary>
    public class HybridWebView : WebView
    {
        private Action<string> _action;

        public void RegisterAction(Action<string> callback)
        {
            _action = callback;
        }

        public void InvokeAction(string data)
        {
            _action?.Invoke(data);
        }
    }
}
