// Stand-in for SHDocVw, the COM interop of the Windows system browser, which this machine
// does not have. It holds only the one type that IWebBrowser.ActiveXInstance names.
namespace SHDocVw
{
    internal interface WebBrowser
    {
    }
}
