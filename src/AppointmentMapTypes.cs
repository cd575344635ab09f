/// <summary>
/// How a date venue (appointment.type) is open: every day, or only on the weekdays listed in
/// its param.
/// </summary>
public enum appointmentMapType
{
    eAMT_Ever = 1,
    eAMT_Week = 2,
}

/// <summary>
/// Whether a date venue is open now. Invalid is 0, the value a venue has when built from config;
/// the team screens show a lock unless it is 1.
/// </summary>
public enum appointmentMapValidType
{
    eAMVT_Invalid = 0,
    eAMVT_Valid = 1,
}
