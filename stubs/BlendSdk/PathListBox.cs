// Stand-in for the Blend SDK PathListBox and LayoutPath: a ListBox that carries its layout paths
// and shows its items as a ListBox does; it does not lay them along the path.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Expression.Controls
{
    public enum Distribution
    {
        Padded,
        Even
    }

    public enum Orientation
    {
        None,
        OrientToPath
    }

    public class LayoutPath : DependencyObject
    {
        public static readonly DependencyProperty SourceElementProperty = DependencyProperty.Register("SourceElement", typeof(FrameworkElement), typeof(LayoutPath));

        public FrameworkElement SourceElement { get => (FrameworkElement)GetValue(SourceElementProperty); set => SetValue(SourceElementProperty, value); }

        public Distribution Distribution { get; set; }

        public Orientation Orientation { get; set; }
    }

    public class PathListBox : ListBox
    {
        public ObservableCollection<LayoutPath> LayoutPaths { get; } = new ObservableCollection<LayoutPath>();
    }
}
