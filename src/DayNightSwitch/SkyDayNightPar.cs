/*
 * Holds a day and a night Vector4 set on the component, with no behaviour of its own.
 */
using UnityEngine;

namespace DayNightSwitch
{
    public class SkyDayNightPar : MonoBehaviour
    {
        public Vector4 Day;
        public Vector4 Night;
    }
}
