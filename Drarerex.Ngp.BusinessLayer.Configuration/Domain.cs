/*
 * The visual elements of a camera's scene (lines, areas, masks) that detectors use, as 049 reads and changes them.
 * Written from 049's callers.
 */
using System.Collections.Generic;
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
