namespace ZalleDex.Views.Sensor.FenneTro._19 {
    
    
    /// <summary>
    /// AdvancedEdit19
    /// </summary>
    public partial class AdvancedEdit19 : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, IDesktopInstance {
        
        #pragma warning disable 1591
    
        
        #line 34 "..\..\..\..\..\..\Views\Sensor\FenneTro\19\AdvancedEdit19.xaml"
        internal ZalleDex.Views.Sensor.FenneTro._19._SensorName uxSensorNameGrid;
        
        #line default
        #line hidden
        
        
        #line 37 "..\..\..\..\..\..\Views\Sensor\FenneTro\19\AdvancedEdit19.xaml"
        internal ZalleDex.Views.Sensor.FenneTro._19._LsActive uxIsActiveGrid;
        
        #line default
        #line hidden
        
        
        #line 38 "..\..\..\..\..\..\Views\Sensor\FenneTro\19\AdvancedEdit19.xaml"
        internal ZalleDex.Views.Sensor.FenneTro._19._ReportInterval uxReportIntervalGrid;
        
        #line default
        #line hidden
        
        
        #line 39 "..\..\..\..\..\..\Views\Sensor\FenneTro\19\AdvancedEdit19.xaml"
        internal ZalleDex.Views.Sensor.FenneTro._19._StartEndTime uxStartEndTimeGrid;
        
        #line default
        #line hidden
        
        
        #line 43 "..\..\..\..\..\..\Views\Sensor\FenneTro\19\AdvancedEdit19.xaml"
        internal ZalleDex.Views.Sensor.FenneTro._19._Recovery uxRecoveryGrid;
        
        #line default
        #line hidden
        
        
        #line 44 "..\..\..\..\..\..\Views\Sensor\FenneTro\19\AdvancedEdit19.xaml"
        internal ZalleDex.Views.Sensor.FenneTro._19._AdvancedWiFiSensor uxWifiSensor;
        
        #line default
        #line hidden
        
        
        #line 46 "..\..\..\..\..\..\Views\Sensor\FenneTro\19\AdvancedEdit19.xaml"
        internal System.Windows.Controls.Button uxSave;
        
        #line default
        #line hidden
        
        #pragma warning restore 1591

        private bool _contentLoaded;

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Express;component/views/sensor/fennetro/19/advancededit19.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\..\Views\Sensor\FenneTro\19\AdvancedEdit19.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.Loaded += new System.Windows.RoutedEventHandler(this.Page_Load);
            return;
            case 2:
            this.uxSensorNameGrid = ((ZalleDex.Views.Sensor.FenneTro._19._SensorName)(target));
            return;
            case 3:
            this.uxIsActiveGrid = ((ZalleDex.Views.Sensor.FenneTro._19._LsActive)(target));
            return;
            case 4:
            this.uxReportIntervalGrid = ((ZalleDex.Views.Sensor.FenneTro._19._ReportInterval)(target));
            return;
            case 5:
            this.uxStartEndTimeGrid = ((ZalleDex.Views.Sensor.FenneTro._19._StartEndTime)(target));
            return;
            case 6:
            this.uxRecoveryGrid = ((ZalleDex.Views.Sensor.FenneTro._19._Recovery)(target));
            return;
            case 7:
            this.uxWifiSensor = ((ZalleDex.Views.Sensor.FenneTro._19._AdvancedWiFiSensor)(target));
            return;
            case 8:
            this.uxSave = ((System.Windows.Controls.Button)(target));
            
            #line 46 "..\..\..\..\..\..\Views\Sensor\FenneTro\19\AdvancedEdit19.xaml"
            this.uxSave.Click += new System.Windows.RoutedEventHandler(this.uxSave_Click);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}
