/*
 * Three log levels with explicit values from 0 to 2, from low to high.
 */
namespace PRITENIX.Log
{
    public enum LogEntry_Level
    {
        LevelLow = 0,
        LevelMiddle = 1,
        LevelHigh = 2
    }
}
