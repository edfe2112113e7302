/*
 * Extends WebView with a bindable Uri string and a single string callback. RegisterAction stores
 * the callback, InvokeAction passes data to it, and Cleanup drops it so later calls do nothing.
 */
namespace SOLDETRO.Helpers;

public class HybridWebView : WebView
{
    private Action<string> action;
    public static readonly BindableProperty UriProperty = BindableProperty.Create(
                                                    propertyName: "Uri",
                                                    returnType: typeof(string),
                                                    declaringType: typeof(HybridWebView),
                                                    defaultValue: default(string));

    public string Uri
    {
        get { return (string)GetValue(UriProperty); }
        set { SetValue(UriProperty, value); }
    }

    /// <summary>
    /// Replaces any earlier callback, since only one is kept.
    /// </summary>
    public void RegisterAction(Action<string> callback)
    {
        action = callback;
    }

    public void Cleanup()
    {
        action = null;
    }

    public void InvokeAction(string data)
    {
        // Null data never reaches the callback, so the callback can rely on receiving a non-null
        // string.
        if (action == null || data == null)
        {
            return;
        }
        action.Invoke(data);
    }
}
