using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DRAREREX.Framework.UI.WinFormControls.AnimatedImage
{
    /// <summary>
    /// An animated image (the theme's wait spinner) that its owner steps one frame at a time with ProcessAnimation,
    /// from its own timer. The theme names the animation by an id; the product has the one spinner: twelve spokes,
    /// one frame a spoke, the lit spoke going round.
    /// </summary>
    public class AnimatedImageBox : Control
    {
        private const int SPOKES = 12;

        private int _frame;

        /// <summary>Whether the animation starts again after its last frame (else it stays on it).</summary>
        public bool IsLooped { get; }

        public AnimatedImageBox(string animationId, bool isLooped)
        {
            IsLooped = isLooped;
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            BackColor = Color.Transparent;
            Size = new Size(32, 32);
        }

        /// <summary>Shows the next frame.</summary>
        public void ProcessAnimation()
        {
            if (_frame < SPOKES - 1)
                _frame++;
            else if (IsLooped)
                _frame = 0;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            var center = new PointF(Width / 2f, Height / 2f);
            var outer = Math.Min(Width, Height) / 2f - 2;
            var inner = outer / 2f;
            for (var spoke = 0; spoke < SPOKES; spoke++)
            {
                // The lit spoke is the current frame's; the ones behind it fade.
                var age = (_frame - spoke + SPOKES) % SPOKES;
                var alpha = 255 - age * 200 / SPOKES;
                var angle = spoke * 2 * Math.PI / SPOKES;
                var cos = (float)Math.Cos(angle);
                var sin = (float)Math.Sin(angle);
                using (var pen = new Pen(Color.FromArgb(alpha, ForeColor), Math.Max(2f, outer / 6f)) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                    graphics.DrawLine(pen, center.X + inner * cos, center.Y + inner * sin, center.X + outer * cos, center.Y + outer * sin);
            }
        }
    }
}
