// Stand-in for MahApps.Metro's MetroWindow (not served here): a plain WPF window.
namespace MahApps.Metro.Controls;

public class MetroWindow : System.Windows.Window
{
}
