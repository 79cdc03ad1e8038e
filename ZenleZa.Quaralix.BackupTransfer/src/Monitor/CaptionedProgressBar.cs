using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenleZa.Quaralix.BackupTransfer.Monitor
{
    /// <summary>
    /// Pasek postępu z podpisem wypisanym na środku paska.
    /// </summary>
    internal class CaptionedProgressBar : Control
    {
        string _caption = "";
        double _current;
        double _total = 100;

        public CaptionedProgressBar()
        {
            // Double-buffered user painting with redraw on resize, so the fill and the centred
            // caption neither flicker nor keep a stale width.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public string Caption
        {
            get { return _caption; }
            set { _caption = value ?? ""; Invalidate(); }
        }

        public double Current
        {
            get { return _current; }
            set { _current = value; Invalidate(); }
        }

        public double Total
        {
            get { return _total; }
            set { _total = value; Invalidate(); }
        }

        /// <summary>
        /// Writes the fields directly, so only the Caption setter invalidates and three changes
        /// cost one repaint.
        /// </summary>
        public void SetValues(double current, double total, string caption)
        {
            _current = current;
            _total = total;
            Caption = caption;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // One pixel smaller than the control, so the border drawn by DrawRectangle stays
            // inside the client area.
            var bounds = new Rectangle(0, 0, Width - 1, Height - 1);
            e.Graphics.Clear(SystemColors.Window);
            // With Total zero or negative nothing is filled, which also avoids dividing by zero.
            if (_total > 0 && _current > 0)
            {
                // The ratio is capped at 1. Width 201 gives bounds.Width 200, and Current 50 of
                // Total 200 fills 50 pixels.
                var filled = (int)(bounds.Width * Math.Min(_current / _total, 1.0));
                e.Graphics.FillRectangle(Brushes.LightGreen, 1, 1, filled, bounds.Height - 1);
            }
            e.Graphics.DrawRectangle(SystemPens.ControlDark, bounds);
            TextRenderer.DrawText(e.Graphics, _caption, Font, bounds, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
