using System.Drawing;

namespace Setup.Theme
{
    public interface IStyle
    {
        Color TitleForeColor { get; }
    }
}
