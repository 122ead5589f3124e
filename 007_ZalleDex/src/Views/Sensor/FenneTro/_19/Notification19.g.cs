namespace ZalleDex.Views.Sensor.FenneTro._19 {
    
    
    /// <summary>
    /// Notification19
    /// </summary>
    public partial class Notification19 : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        #pragma warning disable 1591
    
        
        #line 40 "..\..\..\..\..\..\Views\Sensor\FenneTro\19\Notification19.xaml"
        internal System.Windows.Controls.Label uxLabel;
        
        #line default
        #line hidden
        
        
        #line 46 "..\..\..\..\..\..\Views\Sensor\FenneTro\19\Notification19.xaml"
        internal System.Windows.Controls.ComboBox uxCompareType;
        
        #line default
        #line hidden
        
        
        #line 49 "..\..\..\..\..\..\Views\Sensor\FenneTro\19\Notification19.xaml"
        internal System.Windows.Controls.TextBox uxCompareValue;
        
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
            System.Uri resourceLocater = new System.Uri("/Express;component/views/sensor/fennetro/19/notification19.xaml" +
                    "", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\..\Views\Sensor\FenneTro\19\Notification19.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.uxLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 2:
            this.uxCompareType = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 3:
            this.uxCompareValue = ((System.Windows.Controls.TextBox)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
