using System.Windows;
using System.Windows.Interop;

namespace Veldalin.Plugins;

/// <summary>A modeless window showing one web page of the UI service in a VeldalinWebView.</summary>
public class VeldalinDialog : Window
{
    private readonly Func<string> _url;

    protected VeldalinDialog(Func<string> url)
    {
        _url = url;
        Width = 960;
        Height = 720;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        WebView = new VeldalinWebView();
        WebView.Ready += HandleWebViewReady;
        Content = WebView;
        Closed += (_, _) => WebView.Dispose();
    }

    protected VeldalinWebView WebView { get; }

    public void SetOwner(IntPtr owner) => new WindowInteropHelper(this).Owner = owner;

    private void HandleWebViewReady(object sender, EventArgs e)
    {
        if (_url() is { } url)
        {
            WebView.TryNavigate(url);
        }
    }
}

public sealed class VeldalinDialog<T> : VeldalinDialog where T : BasePage
{
    public VeldalinDialog(T page) : base(page.GenerateUrl) => Page = page;

    public T Page { get; }
}

/// <summary>The sign-in page; the web view takes the OAuth callback and closes the dialog.</summary>
public sealed class LoginDialog : VeldalinDialog
{
    public LoginDialog() : base(() => PluginHost.Api.AuthorizeUrl) { }
}
