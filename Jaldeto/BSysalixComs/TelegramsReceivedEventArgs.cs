/*
 * Carries one batch of telegrams from the monitoring callback to TelegramsReceived handlers; the
 * array is kept by reference, so all handlers share it.
 */
using Jaldeto.BasicSYSALIX;
using System;

namespace Jaldeto.BSysalixComs
{
    public class TelegramsReceivedEventArgs : EventArgs
    {
        private readonly SysalixTelegram[] telegrams;

        public TelegramsReceivedEventArgs(SysalixTelegram[] telegrams)
        {
            this.telegrams = telegrams;
        }

        public SysalixTelegram[] Telegrams
        {
            get { return telegrams; }
        }
    }
}
