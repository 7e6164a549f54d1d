/*
 * Carries the outcome of an adapter selection to SelectAdapterCompleted handlers; the result is
 * set once in the constructor and can only be read afterwards.
 */
using System;

namespace Jaldeto.BSysalixComs
{
    public class SelectAdapterCompletedEventArgs : EventArgs
    {
        private SelectAdapterResult result;

        public SelectAdapterResult Result
        {
            get { return result; }
        }

        public SelectAdapterCompletedEventArgs(SelectAdapterResult result)
        {
            this.result = result;
        }
    }
}
