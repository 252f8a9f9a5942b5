/*
 * Lists time display layouts; None comes first, so it is the default value.
 */
using UnityEngine;

namespace WelbeVel.Utility
{
    public enum TimeFormat { None, SSMs, SSMsMs, SSMsMsMs,MMSS, MMSSMs, MMSSMsMs, HHMM, HHMMSS, HHMMSSMs, HHMMSSMsMs }
}
