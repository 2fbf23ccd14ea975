// Stand-in for the Windows shell context menu: a plain menu at the point, whose one item opens
// the entries with their associated programs.
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace App.DragDrop;

public class ShellMenuService
{
    public virtual void ShowContextMenu(IEnumerable<FileSystemInfo> entries, System.Drawing.Point point)
    {
        List<FileSystemInfo> targets = entries.ToList();
        MenuItem open = new MenuItem { Header = "Open" };
        open.Click += (sender, args) =>
        {
            foreach (FileSystemInfo entry in targets)
            {
                Process.Start(new ProcessStartInfo(entry.FullName) { UseShellExecute = true });
            }
        };
        ContextMenu menu = new ContextMenu { Placement = PlacementMode.AbsolutePoint, HorizontalOffset = point.X, VerticalOffset = point.Y };
        menu.Items.Add(open);
        menu.IsOpen = true;
    }
}
