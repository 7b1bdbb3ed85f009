/*
 * Builds event commands and sends them through CoreAppTracker.Current. A plain event goes out at
 * once with duration 0. A timed event is held in a dictionary under a new id from BeginTrack and
 * sent by EndTrack with the seconds elapsed since its start. One lock guards the id counter and
 * the dictionary, while the duration is computed outside it from the start time stored as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Ralnotro.MobileDissector.Tracker
{
    class EventTracker
    {
        private int _previousId;

        public void Track(string action, string category, string label, int value)
        {
            // Null or empty texts are replaced by the default value before the command is built.
            if (String.IsNullOrEmpty(action)) action = DefaultValues.DefaultTextValue;
            if (String.IsNullOrEmpty(category)) category = DefaultValues.DefaultTextValue;
            if (String.IsNullOrEmpty(label)) label = DefaultValues.DefaultTextValue;

            var happenTime = DateTime.Now;

            var eventCommand = new EventCommand()
            {
                Action = action,
                Category = category,
                Label = label,
                Value = value,
                EventType = (int)EventType.DotEvent,
                HappenTime = TimeUtility.GetDateTimeString(happenTime),
                Duration = 0
            };

            CoreAppTracker.Current.NotifyDataPackageCommandReadyToSend(eventCommand);
        }

        /// <summary>
        /// EventType.DurationEvent marks a timed event; it is stored under a new id and sent only
        /// when EndTrack is called with that id.
        /// </summary>
        public int BeginTrack(string action, string category, string label, int value)
        {
            if (String.IsNullOrEmpty(action)) action = DefaultValues.DefaultTextValue;
            if (String.IsNullOrEmpty(category)) category = DefaultValues.DefaultTextValue;
            if (String.IsNullOrEmpty(label)) label = DefaultValues.DefaultTextValue;

            var happenTime = DateTime.Now;

            var eventCommand = new EventCommand()
            {
                Action = action,
                Category = category,
                Label = label,
                Value = value,
                EventType = (int)EventType.DurationEvent,
                HappenTime = TimeUtility.GetDateTimeString(happenTime),
                Duration = 0
            };
            
            // Each call gets the next number from a counter starting at 1, so each pending event
            // has its own key.
            var eventId = GenerateId();

            lock (_lockedObject)
            {
                _unfinishedDurationEventCommands.Add(eventId, eventCommand);
            }
            return eventId;
        }

        /// <summary>
        /// An id that was never issued, or has already been ended, is ignored.
        /// </summary>
        public void EndTrack(int eventId)
        {
            EventCommand eventCommand;
            lock (_lockedObject)
            {
                if (!_unfinishedDurationEventCommands.ContainsKey(eventId)) return;

                eventCommand = _unfinishedDurationEventCommands[eventId];
            }

            DateTime beginHappenTime = DateTime.MinValue;
            try
            {
                // The start time is recovered by parsing the text BeginTrack stored, so
                // TimeUtility's format string must match what GetDateTimeString writes. If parsing
                // fails, the duration is sent as 0.
                beginHappenTime = DateTime.ParseExact(eventCommand.HappenTime,
                                             TimeUtility.DateTimeFormatString,
                                             CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                
            }

            int duration = 0;
            if (beginHappenTime == DateTime.MinValue)
            {
                duration = 0;
            }
            else
            {
                DateTime endHappenTime = DateTime.Now;
                TimeSpan timeSpan = endHappenTime - beginHappenTime;
                // Truncated to whole seconds: a start at 10:00:00 and an end at 10:02:30.7 gives
                // 150. A clock set back before the start gives 0.
                int durationInSeconds = (int)timeSpan.TotalSeconds;
                if (durationInSeconds < 0)
                {
                    duration = 0;
                }
                else
                {
                    duration = durationInSeconds;
                }
            }

            eventCommand.Duration = duration;

            lock (_lockedObject)
            {
                // Of two concurrent calls with the same id, only the one that removes it sends.
                if (!_unfinishedDurationEventCommands.Remove(eventId)) return;
            }

            CoreAppTracker.Current.NotifyDataPackageCommandReadyToSend(eventCommand);
        }

        /// <summary>
        /// Increments under the lock, so concurrent BeginTrack calls never get the same id.
        /// </summary>
        int GenerateId()
        {
            lock (_lockedObject)
            {
                _previousId++;
                return _previousId;
            }
        }

        private readonly object _lockedObject = new object();
        private readonly IList<EventCommand> _eventCommands = new List<EventCommand>();
        /// <summary>
        /// Pending timed events by id. An entry stays until EndTrack removes it, so events that are
        /// never ended remain for the tracker's lifetime.
        /// </summary>
        private readonly IDictionary<int, EventCommand> _unfinishedDurationEventCommands = new Dictionary<int, EventCommand>(); 
    }
}
