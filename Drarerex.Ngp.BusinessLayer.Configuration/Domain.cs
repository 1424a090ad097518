/*
 * The visual elements of a camera's scene (lines, areas, masks) that detectors use, as 049 reads and changes them.
 * Written from 049's callers: a detector keeps them as child units of its own values (VisualElements).
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Drarerex.Ngp.BusinessLayer.Configuration.Domain
{
    /// <summary>A visual element of a scene: a unit of its own, kept with its owner.</summary>
    public interface IVisualElement : IUnit { }
}

namespace Drarerex.Ngp.BusinessLayer.Configuration
{
    /// <summary>Which side of a line an object crosses to.</summary>
    public enum NormalDirection { LEFT, RIGHT, BOTH }

    public interface IPolyline : Domain.IVisualElement
    {
        IList<PointF> Points { get; set; }
        NormalDirection NormalDirection { get; set; }
    }

    public interface IRectangle : Domain.IVisualElement
    {
        RectangleF Shape { get; set; }
    }

    /// <summary>A mask of cells over the frame: rows by columns, true where the cell is masked.</summary>
    public interface IImageMask : Domain.IVisualElement
    {
        bool[,] Data { get; }
    }
}

namespace Drarerex.Ngp.BusinessLayer.Configuration.Domain
{
    using System;
    using System.Globalization;
    using System.Linq;
    using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;

    /// <summary>
    /// A visual element kept in its detector's values; its key is its kind and a number of its own
    /// ("RegionOfInterest.&lt;guid&gt;"), so that a loaded element is made of its kind again.
    /// </summary>
    public abstract class VisualElementUnit : BaseUnit, IVisualElement
    {
        protected VisualElementUnit(string id) : base(id) { }

        internal static string NewKey(string typeName) { return typeName + "." + Guid.NewGuid().ToString("N"); }

        protected static float[] Numbers(string text)
        {
            return text.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
        }

        protected static string Text(IEnumerable<float> numbers)
        {
            return string.Join(",", numbers.Select(n => n.ToString(CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>A line that objects cross (its points, in frame fractions, and the side counted).</summary>
    public class CrossingLineUnit : VisualElementUnit, IPolyline
    {
        public const string TypeName = "CrossingLine";
        public CrossingLineUnit(string id) : base(id) { }

        [Browsable(false)]
        public IList<PointF> Points
        {
            get { var n = Numbers(GetValue("Points", string.Empty)); return Enumerable.Range(0, n.Length / 2).Select(i => new PointF(n[2 * i], n[2 * i + 1])).ToList(); }
            set { SetValue("Points", Text(value.SelectMany(p => new[] { p.X, p.Y }))); }
        }

        public NormalDirection NormalDirection { get { return GetValue("NormalDirection", NormalDirection.BOTH); } set { SetValue("NormalDirection", value); } }
    }

    /// <summary>The part of the frame a detector looks at (in frame fractions).</summary>
    public class RegionOfInterestUnit : VisualElementUnit, IRectangle
    {
        public const string TypeName = "RegionOfInterest";
        public RegionOfInterestUnit(string id) : base(id) { }

        [Browsable(false)]
        public RectangleF Shape
        {
            get { var n = Numbers(GetValue("Shape", "0,0,1,1")); return new RectangleF(n[0], n[1], n[2], n[3]); }
            set { SetValue("Shape", Text(new[] { value.X, value.Y, value.Width, value.Height })); }
        }
    }

    /// <summary>A mask of 32 by 32 cells, kept as one hexadecimal number a row (bit n: column n masked).</summary>
    public class ImageMaskUnit : VisualElementUnit, IImageMask
    {
        public const string TypeName = "ImageMask";
        private const int Size = 32;
        private bool[,] _data;

        public ImageMaskUnit(string id) : base(id) { }

        [Browsable(false)]
        public bool[,] Data
        {
            get
            {
                if (_data == null)
                {
                    _data = new bool[Size, Size];
                    var rows = GetValue("Data", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int row = 0; row < Size && row < rows.Length; row++)
                    {
                        long bits = Convert.ToInt64(rows[row], 16);
                        for (int col = 0; col < Size; col++)
                            _data[row, col] = ((bits >> col) & 1) == 1;
                    }
                }
                return _data;
            }
        }

        internal override void BeforeSave()
        {
            if (_data != null)
                SetValue("Data", string.Join(",", Enumerable.Range(0, Size).Select(row =>
                    Enumerable.Range(0, Size).Where(col => _data[row, col]).Aggregate(0L, (bits, col) => bits | (1L << col)).ToString("x"))));
        }

        internal override void AfterLoad() { _data = null; base.AfterLoad(); }
    }

    /// <summary>A detector's visual elements: the kinds above, at most one region and one mask.</summary>
    public class VisualElementCollection : UnitCollection<VisualElementUnit>, IUnitCollection<IVisualElement>
    {
        private static readonly IUnitCollectionItemFactory[] Kinds =
        {
            new UnitCollectionItemFactory(CrossingLineUnit.TypeName, () => new CrossingLineUnit(VisualElementUnit.NewKey(CrossingLineUnit.TypeName)), typeof(CrossingLineUnit)),
            new UnitCollectionItemFactory(RegionOfInterestUnit.TypeName, () => new RegionOfInterestUnit(VisualElementUnit.NewKey(RegionOfInterestUnit.TypeName)), typeof(RegionOfInterestUnit), 1),
            new UnitCollectionItemFactory(ImageMaskUnit.TypeName, () => new ImageMaskUnit(VisualElementUnit.NewKey(ImageMaskUnit.TypeName)), typeof(ImageMaskUnit), 1),
        };

        public VisualElementCollection(BaseUnit owner) : base(owner, "VisualElements", Create, Kinds) { }

        private static VisualElementUnit Create(string key)
        {
            var kind = Kinds.FirstOrDefault(k => key.StartsWith(k.TypeName + ".", StringComparison.Ordinal));
            var type = kind == null ? typeof(RegionOfInterestUnit) : kind.DotNetType;
            return (VisualElementUnit)Activator.CreateInstance(type, key);
        }

        void IUnitCollection<IVisualElement>.Add(string key, IVisualElement unit) { Add(key, (VisualElementUnit)unit); }
        IVisualElement IUnitCollection<IVisualElement>.Find(string key) { return Find(key); }
        IEnumerator<IVisualElement> IEnumerable<IVisualElement>.GetEnumerator() { return ((IEnumerable<VisualElementUnit>)this).GetEnumerator(); }

        public override string ToString() { return string.Join(",", ((IEnumerable<VisualElementUnit>)this).Select(e => e.Id)); }
    }
}

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel
{
    using Drarerex.Ngp.BusinessLayer.Configuration.Domain;

    public partial class DeviceDetectorUnit
    {
        /// <summary>The detector's lines, region and mask.</summary>
        public IUnitCollection<IVisualElement> VisualElements { get; private set; }
    }

    public partial class Detector2BaseUnit
    {
        public IUnitCollection<IVisualElement> VisualElements { get; private set; }
    }
}
