// Stand-in for WPF's System.Windows.WindowStartupLocation (WPF is not on Mono): the one enum the
// plug-in uses, with WPF's values.
namespace System.Windows
{
    public enum WindowStartupLocation
    {
        Manual,
        CenterScreen,
        CenterOwner,
    }
}
