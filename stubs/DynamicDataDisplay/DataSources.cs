// Stand-in for the DynamicDataDisplay chart library: data sources that map sequences to the x and y of points.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    // Reads its sequence anew at each enumeration, so changes to an array are seen after RaiseDataChanged.
    public class EnumerableDataSource<T>
    {
        internal readonly IEnumerable<T> Data;
        internal Func<T, double> XMapping;
        internal Func<T, double> YMapping;

        public event EventHandler DataChanged;

        public EnumerableDataSource(IEnumerable<T> data)
        {
            Data = data;
        }

        public void SetXMapping(Func<T, double> mapping)
        {
            XMapping = mapping;
        }

        public void SetYMapping(Func<T, double> mapping)
        {
            YMapping = mapping;
        }

        public void RaiseDataChanged()
        {
            DataChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    // Point i takes its x from the part mapped to x and its y from the part mapped to y.
    public class CompositeDataSource
    {
        private readonly EnumerableDataSource<double>[] parts;

        public event EventHandler DataChanged;

        public CompositeDataSource(params EnumerableDataSource<double>[] parts)
        {
            this.parts = parts;
            foreach (EnumerableDataSource<double> part in parts)
            {
                part.DataChanged += (sender, e) => DataChanged?.Invoke(this, e);
            }
        }

        public IEnumerable<Point> GetPoints()
        {
            EnumerableDataSource<double> xPart = parts.First(part => part.XMapping != null);
            EnumerableDataSource<double> yPart = parts.First(part => part.YMapping != null);
            return xPart.Data.Select(xPart.XMapping).Zip(yPart.Data.Select(yPart.YMapping), (x, y) => new Point(x, y));
        }
    }
}
