// Stand-in for the DynamicDataDisplay chart library: the plotter, its header and the pen description,
// with only the members that GarvaNex calls.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay")]

namespace Microsoft.Research.DynamicDataDisplay
{
    // Headers added to Children stand in the top row, above the plot area.
    public class ChartPlotter : Grid
    {
        private readonly Grid area = new Grid { ClipToBounds = true };
        private readonly List<LineGraph> graphs = new List<LineGraph>();

        internal Rect Visible = new Rect(0, 0, 1, 1);

        public StackPanel Legend { get; } = new StackPanel { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top };

        /// <summary>
        /// Builds only a header row, a plot area and a text legend, whereas the library's
        /// ChartPlotter also draws axes and offers mouse panning and zooming.
        /// </summary>
        public ChartPlotter()
        {
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition());
            SetRow(area, 1);
            SetRow(Legend, 1);
            Children.Add(area);
            Children.Add(Legend);
        }

        /// <summary>
        /// Returns nothing, unlike the library's AddLineGraph, which is an extension method that
        /// returns the LineGraph it creates. Here every DataChanged of the source also refits the
        /// view.
        /// </summary>
        public void AddLineGraph(CompositeDataSource source, Pen pen, PenDescription description)
        {
            LineGraph graph = new LineGraph(this, source, pen);
            graphs.Add(graph);
            area.Children.Add(graph);
            Legend.Children.Add(new TextBlock { Text = description.Description, Foreground = pen.Brush });
            source.DataChanged += (sender, e) => FitToView();
        }

        // Fits the scale to the bounds of all points; a flat extent is widened to one unit.
        public void FitToView()
        {
            Rect bounds = Rect.Empty;
            foreach (Point point in graphs.SelectMany(graph => graph.Source.GetPoints()))
            {
                bounds.Union(point);
            }
            if (bounds.IsEmpty)
            {
                return;
            }
            bounds.Inflate(bounds.Width == 0 ? 0.5 : 0, bounds.Height == 0 ? 0.5 : 0);
            Visible = bounds;
            foreach (LineGraph graph in graphs)
            {
                graph.InvalidateVisual();
            }
        }
    }

    internal class LineGraph : FrameworkElement
    {
        private readonly ChartPlotter plotter;
        private readonly Pen pen;

        internal CompositeDataSource Source { get; }

        internal LineGraph(ChartPlotter plotter, CompositeDataSource source, Pen pen)
        {
            this.plotter = plotter;
            this.pen = pen;
            Source = source;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Rect visible = plotter.Visible;
            StreamGeometry line = new StreamGeometry();
            using (StreamGeometryContext context = line.Open())
            {
                bool first = true;
                foreach (Point point in Source.GetPoints())
                {
                    Point screen = new Point((point.X - visible.X) / visible.Width * ActualWidth, (visible.Bottom - point.Y) / visible.Height * ActualHeight);
                    if (first)
                    {
                        context.BeginFigure(screen, false, false);
                        first = false;
                    }
                    else
                    {
                        context.LineTo(screen, true, false);
                    }
                }
            }
            drawingContext.DrawGeometry(null, pen, line);
        }
    }

    public class Header : ContentControl
    {
    }

    public class PenDescription
    {
        public string Description { get; }

        public PenDescription(string description)
        {
            Description = description;
        }
    }
}
