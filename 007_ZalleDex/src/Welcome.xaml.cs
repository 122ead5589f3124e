/*
 * Start page that shows either a gateway summary, a sensor summary or a plain text panel,
 * depending on the desktop's lists and selection. On load it applies titles, colours and body text
 * from the desktop's theme dictionary, falling back to built-in titles and black when a title or
 * colour key is absent. LoadList can be called again to switch panels, and it marshals each change
 * through the dispatcher. Clicking the support e-mail text opens the default mail client with the
 * product name as the subject.
 */
namespace ZalleDex
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Belvador;
    using System.Diagnostics;

    /// <summary>
    /// Interaction logic for Welcome.xaml
    /// </summary>
    public partial class Welcome : UserControl
    {
        /// <summary>
        /// The desktop passed in the constructor; LoadList reads its gateway and sensor lists and
        /// its selection flag.
        /// </summary>
        private Desktop _Desktop;
        public Welcome(Desktop desktop)
        {
            InitializeComponent();
            _Desktop = desktop;
        }

        private void Welcome_Loaded(object sender, RoutedEventArgs e)
        {
            LoadList();

            //Apply Themes
            uxWelcomeTitle.Content = Desktop.themeDict.ContainsKey("uxWelcomeTitle") ? Desktop.themeDict["uxWelcomeTitle"] : "Welcome to Express!";
            // A missing titleColor key falls back to black; the string is converted into a
            // SolidColorBrush by the WPF brush converter.
            uxWelcomeTitle.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString(Desktop.themeDict.ContainsKey("titleColor") ? Desktop.themeDict["titleColor"] : "#000000") as SolidColorBrush;

            uxSensorGlanceTitle.Content = Desktop.themeDict.ContainsKey("uxSensorGlanceTitle") ? Desktop.themeDict["uxSensorGlanceTitle"] : "At a Glance";
            uxSensorGlanceTitle.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString(Desktop.themeDict.ContainsKey("titleColor") ? Desktop.themeDict["titleColor"] : "#000000") as SolidColorBrush;

            uxGatewayGlanceTitle.Content = Desktop.themeDict.ContainsKey("uxGatewayGlanceTitle") ? Desktop.themeDict["uxGatewayGlanceTitle"] : "At a Glance";
            uxGatewayGlanceTitle.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString(Desktop.themeDict.ContainsKey("titleColor") ? Desktop.themeDict["titleColor"] : "#000000") as SolidColorBrush;

            // Cleared first so that a repeated Loaded event does not duplicate the body
            // paragraphs.
            uxWelcomeBody.Children.Clear();
            // The body text is split on '|', and each piece becomes its own paragraph. For
            // example, "A|B" gives two read-only boxes. Unlike the titles, this key and the two
            // support keys have no fallback.
            var items = Desktop.themeDict["uxWelcomeBody"].ToString().Split('|');
            for (int i = 0; i < items.Length; i++)
                uxWelcomeBody.Children.Add(new TextBox()
                {
                    Text = items[i],
                    Margin = new Thickness(0, 10, 0, 0),
                    TextWrapping = TextWrapping.Wrap,
                    IsReadOnly = true,
                    Background = new SolidColorBrush(Colors.Transparent),
                    BorderThickness = new Thickness(0)
                });

            uxWelcomeSupport.Text = Desktop.themeDict["uxWelcomeSupport"];
            uxWelcomeSupportEmail.Text = Desktop.themeDict["uxWelcomeSupportEmail"];
        }

        /// <summary>
        /// Chooses one of three states. With no gateways and no sensors, only the text panel shows.
        /// Otherwise the selection flag picks the gateway or the sensor summary, binds that list
        /// and hides the other panels.
        /// </summary>
        public void LoadList()
        {
            if (_Desktop.GatewayList.Count > 0 || _Desktop.SensorList.Count > 0)
            {
                // Gateway item was selected
                if (_Desktop.isGatewayListSelected)
                {
                    // Each change goes through Dispatcher.Invoke, which runs synchronously on the
                    // UI thread, so LoadList can be called from a non-UI thread.
                    uxGlance.Dispatcher.Invoke(new Action(() => { uxGlance.Visibility = Visibility.Hidden; }));
                    uxGatewayList.Dispatcher.Invoke(new Action(() => { uxGatewayList.DataContext = _Desktop.GatewayList; }));
                    uxText.Dispatcher.Invoke(new Action(() => { uxText.Visibility = Visibility.Hidden; }));
                    uxGatewayGlance.Dispatcher.Invoke(new Action(() => { uxGatewayGlance.Visibility = Visibility.Visible; }));

                }
                else // Sensor item was selected
                {
                    uxGatewayGlance.Dispatcher.Invoke(new Action(() => { uxGatewayGlance.Visibility = Visibility.Hidden; }));
                    uxSensorList.Dispatcher.Invoke(new Action(() => { uxSensorList.DataContext = _Desktop.SensorList; }));
                    uxText.Dispatcher.Invoke(new Action(() => { uxText.Visibility = Visibility.Hidden; }));
                    uxGlance.Dispatcher.Invoke(new Action(() => { uxGlance.Visibility = Visibility.Visible; }));
                }

            }
            else
            {
                uxGatewayGlance.Dispatcher.Invoke(new Action(() => { uxGatewayGlance.Visibility = Visibility.Hidden; }));
                uxGlance.Dispatcher.Invoke(new Action(() => { uxGlance.Visibility = Visibility.Hidden; }));
                uxText.Dispatcher.Invoke(new Action(() => { uxText.Visibility = Visibility.Visible; }));
            }
        }

        private void EmailLink_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Get assembly product name for subject
            object[] prodnames = System.Reflection.Assembly.GetEntryAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
            // Falls back to an empty subject when the entry assembly has no product attribute.
            string prodname = prodnames.Length == 0 ? "" : ((System.Reflection.AssemblyProductAttribute)prodnames[0]).Product;

            // Construct full link with subject as product name - this will open default mail client based on preferences for that link type
            string maillink = string.Format("mailto:{0}?subject={1}", (sender as TextBlock).Text, prodname);

            //open send mail with product explicitly
            var p = new Process();
            p.StartInfo.FileName = maillink;
            // Shell execution is needed so that Windows hands the mailto URI to the registered
            // mail client instead of treating it as an executable.
            p.StartInfo.UseShellExecute = true;
            p.StartInfo.RedirectStandardOutput = false;
            p.Start();
            // Dispose only releases this Process object's resources; the mail client keeps
            // running.
            p.Dispose();
          }
    }
}
