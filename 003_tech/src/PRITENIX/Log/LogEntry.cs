/*
 * Immutable log record whose init-only properties carry the message, start time, duration, thread
 * and function labels, and a level that defaults to LevelLow. L formats Start and Message into
 * each log line.
 */
using System.Linq.Expressions;
using System;
//-----------------------------------
namespace PRITENIX.Log
{
    public record LogEntry
    {
        private String _function = "";

        public String Function { 
            get => _function; 
 
            init => _function = value; 
        }


        private String _Tread = "";

        public String Tread { get => _Tread; init => _Tread = value; }


        private DateTime _Start = DateTime.UtcNow;

        public DateTime Start
        {
            get => _Start;

            init => _Start = value;
        }


        private TimeSpan _Time = new TimeSpan();

        public TimeSpan Time
        {
            get => _Time;

            init => _Time = value;
        }

          //-----------------------------------
       
        private String _Message = "";

        public String Message { get => _Message; init => _Message = value; }


        public LogEntry_Level Type { get; init; } = LogEntry_Level.LevelLow;




        public LogEntry()
        {
            _Tread = "";
            _function = "";
            // The UtcNow field initializer runs first, but this line replaces it with
            // DateTime.Now, so an entry created without setting Start carries local time.
            _Start=DateTime.Now;  _Time=new TimeSpan();
        }
    }
}
