/*
 * Holds one static method whose body is empty, so calling it has no effect.
 */
using UnityEngine;

public class NoSleepiOS
{
    public static void setIdleTimerDisabledYes()
    {
    }
}
