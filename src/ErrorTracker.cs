/*
 * Turns an error report into an ErrorCommand and sends it at once through CoreAppTracker.Current.
 * Null or empty text fields are replaced by DefaultValues.DefaultTextValue, the happen time is the
 * moment of the call, and isCaught is stored as 1 or 0.
 */
using System;

namespace Ralnotro.MobileDissector.Tracker
{
    class ErrorTracker
    {
        public void TrackError(string message, string stackTrace,
                                      string exceptionType, bool isCaught)
        {
            if(String.IsNullOrEmpty(message)) message = DefaultValues.DefaultTextValue;
            if (String.IsNullOrEmpty(stackTrace)) stackTrace = DefaultValues.DefaultTextValue;
            if (String.IsNullOrEmpty(exceptionType)) exceptionType = DefaultValues.DefaultTextValue;

            var errorCommand = new ErrorCommand()
                {
                    ExceptionName = exceptionType,
                    HappenTime = TimeUtility.NowDateTimeString,
                    Message = message,
                    StackTrace = stackTrace
                };
            if (isCaught)
            {
                errorCommand.IsCaught = 1;
            }
            else
            {
                errorCommand.IsCaught = 0;
            }

            CoreAppTracker.Current.NotifyDataPackageCommandReadyToSend(errorCommand);
        }
    }
}
