/*
 * Draws a line chart of one sensor's stored readings over a date range the user can edit, with red
 * point markers on readings that meet the notification requirement. On the first visible load it
 * fetches up to 5000 messages for SensorID, builds the chart area and its two series, and sets a
 * seven-day default range. Each later Refresh only re-filters that cached list into the series.
 * New messages are never fetched after the first load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Forms.DataVisualization.Charting;
using Belvador;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for ApplicationChart.xaml
    /// </summary>
    public partial class ApplicationChart : UserControl, IDisposable
    {
        /// <summary>
        /// Stays null until the first visible load fills it. A non-null list is what stops the
        /// chart from being built twice.
        /// </summary>
        public List<DataMessage> MessageList { get; protected set; }

        public ApplicationChart()
        {
            InitializeComponent();
        }

        public long SensorID
        {
            get { return (long)GetValue(SensorIDProperty); }
            set { SetValue(SensorIDProperty, value); }
        }

        /// <summary>
        /// Defaults to 0, so the host must set the real ID before the control first loads visible.
        /// </summary>
        public static readonly DependencyProperty SensorIDProperty = DependencyProperty.Register("SensorID", typeof(long), typeof(ApplicationChart), new UIPropertyMetadata(0L));

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Skipped in the designer and while hidden, so an invisible control does no database
            // work until Refresh is clicked.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject()) && IsVisible)
            {
                if (MessageList == null)
                {
                    MessageList = DataMessage.LoadBySensorWithLimit(SensorID, 5000);

                    mainChart.Titles.Add(new Title(BelvadorApplicationBase.ApplicationName(Sensor.AppBaseID(SensorID)) + " Readings"));

                    ChartArea chartArea = new ChartArea("Main");
                    mainChart.ChartAreas.Add(chartArea);

                    Series series = new Series("Default");
                    series.ChartType = SeriesChartType.Line;
                    series.ChartArea = "Main";
                    mainChart.Series.Add(series);

                    Series highlightMessby = new Series("Highlight");
                    highlightMessby.ChartType = SeriesChartType.Point;
                    highlightMessby.Color = System.Drawing.Color.Red;
                    highlightMessby.ChartArea = "Main";
                    mainChart.Series.Add(highlightMessby);

                    // The default range covers the last seven whole days through today, for
                    // example from the 3rd through the 10th when today is the 10th.
                    StartDate = DateTime.Now.Date.AddDays(-7);
                    EndDate = DateTime.Now.Date;
                }

                BindChart();
            }
        }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        private void BindChart()
        {
            mainChart.Series["Default"].Points.Clear();
            mainChart.Series["Highlight"].Points.Clear();

            DateTime tryDateTime;
            // An unparsable box keeps the previous date instead of failing. The values are cut to
            // midnight.
            StartDate = DateTime.TryParse(uxStartDate.Text, out tryDateTime) ? tryDateTime.Date : StartDate;
            EndDate = DateTime.TryParse(uxEndDate.Text, out tryDateTime) ? tryDateTime.Date : EndDate;

            // Writes the dates back in short form so the boxes show what the filter actually used.
            uxStartDate.Text = StartDate.ToShortDateString();
            uxEndDate.Text = EndDate.ToShortDateString();

            // The upper bound is EndDate plus one day, inclusive. An end date of the 10th
            // therefore takes readings up to midnight at the start of the 11th.
            var messages = from m in MessageList
                           where m.MessageDate.ToLocalTime() >= StartDate && m.MessageDate.ToLocalTime() <= EndDate.AddDays(1)
                           orderby m.MessageDate
                           select m;

            foreach (var m in messages)
            {
                if (m.AppBase.ChartType != "None")
                {
                    // ChartType must be "None" or a SeriesChartType member name, since Enum.Parse
                    // throws otherwise. The series takes the type of the last plotted message.
                    mainChart.Series["Default"].ChartType = (SeriesChartType)Enum.Parse(typeof(SeriesChartType), m.AppBase.ChartType);
                    mainChart.Series["Default"].Points.AddXY(m.MessageDate.ToLocalTime(), m.AppBase.PlotValue);
                }


                // Highlights are added even for messages whose chart type is "None".
                if (m.MeetsNotificationRequirement)
                    mainChart.Series["Highlight"].Points.AddXY(m.MessageDate.ToLocalTime(), m.AppBase.PlotValue);
            }
        }

        private void uxRefresh_Click(object sender, RoutedEventArgs e)
        {
            UserControl_Loaded(sender, e); // builds the chart first when it was hidden at load, then binds it
        }

        public void Dispose()
        {
            // Drops the chart reference and empties its host so the chart can be released.
            mainChart = null;

            uxChartContent.Content = null;
        }
    }
}
