namespace Belvador
{
    /// <summary>
    /// How a reading is compared against an alert's value. The screens spell the same comparison
    /// several ways; each spelling keeps its own value (screens switch over several of them) and
    /// BelvadorApplicationBase.BelvadorApplicationCompare groups them by meaning.
    /// </summary>
    public enum eCompareType
    {
        NotSet = 0, None, Disable, NoCompare, Reset,
        // reading above the alert's value
        GreaterThan, Greater_Than, GreaterThen, GreaterThenHard, IsGreaterThan, ValueAbove, Above, AboveAlarm, AboneAbsolute,
        High, HighRecovery, MaximumBound, MaxValueNotificationThreshold, MaxValueNotificationHysteresis, GreaterThanCurrent,
        LastAlertGreaterThan, MaximumLastLevel, OutOfRange,
        // reading at or above
        GreaterThanOrEqualTo, GreaterThanOrEqual, GreaterThanEqual, GreaterThenOrEqualTo, Greater_Than_Or_Equal,
        IsGreaterThanOrEqualTo, GreaterThenInclusive, GreaterThanOrEqualFor,
        // reading below
        LessThan, Less_Than, LessThen, LessThenHard, IsLessThan, ValueBelow, Below, BelowAlarm, BelowAbsolute,
        Low, LowRecovery, LowBattery, MinimumBound, MinValueNotificationThreshold, MinValueNotificationHysteresis, LessThanCurrent,
        LastAlertLessThan, MinumumLastLevel,
        // reading at or below
        LessThanOrEqualTo, LessThanOrEqual, LessThanEqual, LessThenOrEqualTo, Less_Than_Or_Equal,
        IsLessThanOrEqualTo, LessThenInclusive, LessThanOrEqualFor,
        // reading equal
        Equal, EqualTo, Equal_To, IsEqualTo, EQUALS, IS, IsMatch, BinaryState, Boolean,
        // reading not equal
        NotEqual, NotEquals, NotEqualTo, Not_Equal_To, NoMatch, Change,
        // state changes and every reading
        ChangeFromOff, ChangeFromOn, Regular, Any,
        IsNaN, NotNaN,
        // reading equal: the spelling some alert screens use, kept last so the stored numbers above stay
        Equals
    }

    /// <summary>
    /// Kind of alert. The screens name one kind several ways (an alert made as SensorTriggered is
    /// evaluated as BelvadorApplication), so those names share a value.
    /// </summary>
    public enum eNotificationClass
    {
        NotSet = 0,
        Invalid = NotSet,
        BelvadorApplication = 1,
        SensorTriggered = BelvadorApplication,
        SensorValueNotification = BelvadorApplication,
        BatteryReading = 2,
        BatteryWarning = BatteryReading,
        BatteryLow = BatteryReading,
        Inactivity = 3,
        InactivityAlert = Inactivity,
        RawReading = 4,
        Advanced = RawReading
    }

    public enum eApplicationProfileType
    {
        Interval = 0,
        Trigger = 1,
        Triggered = Trigger
    }

    public enum eSensorStatus
    {
        OK = 0,
        Alert = 1,
        Alarm = 2,
        Inactive = 3,
        Sleeping = 4
    }

    public enum eNotificationDaySchedule
    {
        SendAlways = 0,
        AllDay = 1
    }

    public enum eNotificationType
    {
        AutoControlSend = 1,
        ControlMessage = 2
    }

    /// <summary>Wi-Fi transmit rates of a Wi-Fi gateway's configuration page (one byte each).</summary>
    public enum eWIFITransmitionRates : byte
    {
        Auto = 0,
        Rate1Mbps = 1,
        Rate2Mbps = 2,
        Rate5_5Mbps = 3,
        Rate11Mbps = 4
    }
}
