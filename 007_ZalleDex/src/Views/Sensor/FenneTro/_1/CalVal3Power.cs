/*
 * Defines four named power options; None is zero, the enum's default value.
 */
namespace ZalleDex.Views.Sensor.FenneTro._1
{
    using Belvador;

    public enum CalVal3Power
    {
        None = 0,
        Digital_High = 1,
        Digital_Low = 2,
        Amplifier_SP9_Active_Low = 3
    }
}
