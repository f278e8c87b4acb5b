/*
 * Draws a spinner of NumberSpoke spokes between the inner and outer radii around the control's
 * centre. A Windows Forms timer, running only while Active, moves the lit spoke one step per
 * RotationSpeed milliseconds and repaints, and spokes further behind the lit one are drawn
 * fainter. Setters clamp their values so the timer interval and spoke count stay at least 1, and
 * disposing the control disposes the timer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SelviTo.Checkout
{
    /// <summary>
    /// A spinner: spokes drawn around a circle, the lit spoke turning on a timer while Active.
    /// </summary>
    public class LoadingCircle : Control
    {
        public enum StylePresets
        {
            Custom,
            IE7
        }

        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, so the tick handler can call Invalidate
        /// directly.
        /// </summary>
        private readonly Timer timer = new Timer();
        private int litSpoke;
        private int numberSpoke = 12;
        private StylePresets stylePreset = StylePresets.Custom;

        public LoadingCircle()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            timer.Tick += (s, e) =>
            {
                // Wraps around: with 12 spokes, spoke 11 is followed by spoke 0.
                litSpoke = (litSpoke + 1) % NumberSpoke;
                Invalidate();
            };
            // Sets the timer interval to 80 ms through the clamping setter.
            RotationSpeed = 80;
        }

        public Color Color { get; set; } = Color.DarkGray;
        public int InnerCircleRadius { get; set; } = 8;
        public int OuterCircleRadius { get; set; } = 10;
        public int SpokeThickness { get; set; } = 4;

        public int NumberSpoke
        {
            get { return numberSpoke; }
            // Reducing litSpoke keeps it below the new count; with lit spoke 10 and a new count of
            // 8, the lit spoke becomes 2.
            set { numberSpoke = Math.Max(1, value); litSpoke %= numberSpoke; Invalidate(); }
        }

        /// <summary>
        /// Milliseconds between two steps of the spinner.
        /// </summary>
        public int RotationSpeed
        {
            get { return timer.Interval; }
            // The Windows Forms timer rejects intervals of zero or less, so values below 1 become
            // 1.
            set { timer.Interval = Math.Max(1, value); }
        }

        [DefaultValue(false)]
        public bool Active
        {
            get { return timer.Enabled; }
            // Repaints on both start and stop.
            set { timer.Enabled = value; Invalidate(); }
        }

        /// <summary>
        /// IE7 sets the dimensions of that browser's spinner; Custom keeps the ones set.
        /// </summary>
        public StylePresets StylePreset
        {
            get { return stylePreset; }
            set
            {
                stylePreset = value;
                if (value == StylePresets.IE7)
                {
                    // Only IE7 changes the dimensions; switching back to Custom keeps whatever IE7
                    // last set.
                    InnerCircleRadius = 8;
                    OuterCircleRadius = 9;
                    NumberSpoke = 24;
                    SpokeThickness = 4;
                }
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            var centre = new PointF(Width / 2f, Height / 2f);

            for (int i = 0; i < NumberSpoke; i++)
            {
                // Spokes behind the lit one fade towards the background.
                int age = (litSpoke - i + NumberSpoke) % NumberSpoke;
                int alpha = 255 - (200 * age / NumberSpoke);
                // Spoke 0 points right; since screen y grows downward, rising angles go clockwise.
                double angle = 2 * Math.PI * i / NumberSpoke;

                // One pen per spoke, disposed right after drawing, because each spoke has its own
                // alpha.
                using (var pen = new Pen(Color.FromArgb(alpha, Color), SpokeThickness) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                {
                    e.Graphics.DrawLine(pen, PointOn(centre, angle, InnerCircleRadius), PointOn(centre, angle, OuterCircleRadius));
                }
            }
        }

        private static PointF PointOn(PointF centre, double angle, int radius)
        {
            return new PointF(centre.X + (float)(radius * Math.Cos(angle)), centre.Y + (float)(radius * Math.Sin(angle)));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposed only on an explicit dispose, not from a finalizer.
                timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
