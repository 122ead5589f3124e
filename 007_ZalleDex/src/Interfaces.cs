/*
 * Small contracts that views implement so a host can hand them a desktop, sensor or notification
 * object, push new gateway or data messages into them, or be told through an event when they close
 * themselves. The file also declares comparison settings for application controls and ranked
 * program levels.
 */
namespace ZalleDex
{
    using System;
    using Belvador;

    public interface ISelfClosingControl
    {
        event EventHandler FormClose;
    }

    public interface IDesktopInstance
    {
        Desktop DesktopInstance { get; set; }
    }

    public interface IMainNavigation 
    {
        Desktop DesktopInstance { get; set; }
    }

    public interface ISensor
    {
        Belvador.Sensor Sensor { get; set; }
    }

    public interface INotification
    {
        Notification Notification { get; set; }
    }

    public interface IUpdateOnGatewayMessage
    {
        void NewGatewayMessage(GatewayMessage message);
    }

    public interface IUpdateOnDataMessage
    {
        void NewDataMessage(DataMessage message);
    }

    public interface IApplicationControlBase
    {
        eCompareType CompareType { get; set; }
        string CompareValue { get; set; }
        string CompareLabel { get; }

    }

    /// <summary>
    /// Values are spaced 0, 1, 20 and 50 rather than being consecutive, so only their numeric order
    /// is fixed here.
    /// </summary>
    public enum eProgramLevel
    {
        Free = 0,
        Basic = 1,
        Advanced = 20,
        Gold = 50

    }
}
