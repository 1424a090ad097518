/*
 * The picture of a volume's blocks that mainForm shows: one square cell a block, row by row, coloured
 * by the block's type (free blocks white), selected blocks drawn dark with a frame. Clearing the
 * selection repaints each selected block and reports it (BlockProcessed), which moves the form's
 * progress bar. A point of the picture maps to the index of the cell under it (past the last block
 * for the empty rest of the last row).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MMStorageMonitor
{
    public delegate void BlockProcessedHandler(int idx);

    public interface IVolumeView
    {
        event BlockProcessedHandler BlockProcessed;
        Image Image { get; }
        void SetBlock(int id, int type);
        void SelectBlock(int id);
        void RemoveSelection();
        int idxFromCoord(int x, int y);
    }

    public static class VV
    {
        /// <summary>A picture of the given number of blocks, all free.</summary>
        public static IVolumeView Create(int blocks)
        {
            return new VolumeView(blocks);
        }

        private class VolumeView : IVolumeView
        {
            private const int Side = 512;
            private static readonly Color[] TypeColors = { Color.White, Color.SteelBlue, Color.SeaGreen, Color.Goldenrod, Color.IndianRed, Color.MediumPurple };

            private readonly int[] _types;
            private readonly HashSet<int> _selected = new HashSet<int>();
            private readonly int _columns, _cell;
            private readonly Bitmap _image;

            public event BlockProcessedHandler BlockProcessed;

            public VolumeView(int blocks)
            {
                _types = new int[blocks];
                _columns = Math.Max(1, (int)Math.Ceiling(Math.Sqrt(blocks)));
                _cell = Math.Max(2, Side / _columns);
                int rows = Math.Max(1, (blocks + _columns - 1) / _columns);
                _image = new Bitmap(_columns * _cell, rows * _cell);
                using (Graphics g = Graphics.FromImage(_image))
                    g.Clear(Color.LightGray);
                for (int i = 0; i < blocks; i++)
                    Paint(i);
            }

            public Image Image { get { return _image; } }

            public void SetBlock(int id, int type)
            {
                _types[id] = type;
                Paint(id);
            }

            public void SelectBlock(int id)
            {
                _selected.Add(id);
                Paint(id);
            }

            public void RemoveSelection()
            {
                int[] selected = new int[_selected.Count];
                _selected.CopyTo(selected);
                _selected.Clear();
                foreach (int id in selected)
                {
                    Paint(id);
                    if (BlockProcessed != null)
                        BlockProcessed(id);
                }
            }

            public int idxFromCoord(int x, int y)
            {
                return (y / _cell) * _columns + x / _cell;
            }

            private void Paint(int id)
            {
                Color color = TypeColors[(int)((uint)_types[id] % TypeColors.Length)];
                Rectangle cell = new Rectangle(id % _columns * _cell, id / _columns * _cell, _cell, _cell);
                using (Graphics g = Graphics.FromImage(_image))
                {
                    bool selected = _selected.Contains(id);
                    using (Brush fill = new SolidBrush(selected ? ControlPaint.Dark(color, 0.5f) : color))
                        g.FillRectangle(fill, cell);
                    if (_cell > 3)
                        g.DrawRectangle(selected ? Pens.Black : Pens.Gainsboro, cell.X, cell.Y, cell.Width - 1, cell.Height - 1);
                }
            }
        }
    }
}
