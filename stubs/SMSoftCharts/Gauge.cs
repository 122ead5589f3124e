// Stand-in for SMSoftCharts.Gauge from an outside chart library that no registry serves.
// Only what the desktop program (007, GaugeHelper.PercentageGauge) uses: Value (0-100), BackColor and DrawGauge(),
// which draws a half-circle dial on the back colour with a needle at Value percent.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SMSoftCharts
{
    public class Gauge
    {
        public int Value { get; set; }
        public Color BackColor { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public Gauge()
        {
            BackColor = Color.White;
            Width = 100;
            Height = 60;
        }

        public Image DrawGauge()
        {
            Bitmap image = new Bitmap(Width, Height);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.Clear(BackColor);

                int percent = Math.Max(0, Math.Min(100, Value));
                Rectangle dial = new Rectangle(5, 5, Width - 10, (Height - 10) * 2);
                using (Pen track = new Pen(Color.LightGray, 8))
                    g.DrawArc(track, dial, 180, 180);
                using (Pen level = new Pen(percent <= 25 ? Color.Red : percent <= 50 ? Color.Orange : Color.Green, 8))
                    g.DrawArc(level, dial, 180, 180f * percent / 100f);

                double angle = Math.PI * (1 - percent / 100.0);
                PointF center = new PointF(Width / 2f, Height - 5);
                float radius = Math.Min(Width / 2f, Height) - 12;
                PointF tip = new PointF(center.X + (float)(Math.Cos(angle) * radius), center.Y - (float)(Math.Sin(angle) * radius));
                using (Pen needle = new Pen(Color.Black, 2))
                    g.DrawLine(needle, center, tip);
            }
            return image;
        }
    }
}
