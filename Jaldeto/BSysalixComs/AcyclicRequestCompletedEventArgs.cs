using System;

namespace Jaldeto.BSysalixComs
{
    /// <summary>
    /// Carries the outcome of SendAcyclicRequest; IsDelayedResponse is set when the converter
    /// answered with a delay first.
    /// </summary>
    public class AcyclicRequestCompletedEventArgs : EventArgs
    {
        private AcyclicRequestResult result;
        private bool isDelayedResponse;

        public AcyclicRequestResult Result
        {
            get { return result; }
        }

        public bool IsDelayedResponse
        {
            get { return isDelayedResponse; }
        }

        public AcyclicRequestCompletedEventArgs(AcyclicRequestResult result, bool isDelayedResponse)
        {
            this.result = result;
            this.isDelayedResponse = isDelayedResponse;
        }
    }
}
