/*
 * Sits between the source of live data sectors and the file writer. While not paused, each sector
 * goes straight to the file. Between BufferRtDataSectors and AddBufferedRtDataSectors, the file is
 * closed and sectors are queued instead. Resuming reopens the file at the saved position and
 * writes the queue in arrival order.
 */
using System.Collections.Generic;

using System.Threading;

namespace DataLogger
{
    public class RTDataController
    {
        private SysalixLogFileIO fileIO;  
        private Queue<byte[]> dataSectorsQueue;
        private bool paused = false;
        private long savedFilePos;

        public RTDataController(SysalixLogFileIO fileIO)
        {
            this.fileIO = fileIO;
            dataSectorsQueue = new Queue<byte[]>();            
        }
        public bool Paused
        {
            get { return paused; }
        }

        public void AddRtDataSector(byte[] buf)
        {
            if (paused)
            {
                // The buffer is copied because it is held until resume, and the caller may reuse
                // it for the next sector.
                dataSectorsQueue.Enqueue((byte[])buf.Clone());
            }
            else
            {
                fileIO.AddRtDataSector(buf);
            }
        }

        public void BufferRtDataSectors()
        {
            // The position is saved before closing, so resume can continue writing at the same
            // point instead of at the file's start.
            savedFilePos = fileIO.GetRTFilePos();
            fileIO.CloseRtLogFile();
            paused = true;
        }

        public void AddBufferedRtDataSectors()
        {
            // SynchronizationContext.Current must be non-null on the calling thread, or this
            // throws. Paused stays true until the posted delegate runs, so sectors that arrive
            // meanwhile still join the queue and are drained with the rest.
            SynchronizationContext.Current.Post(delegate
            {                
               fileIO.OpenRtLogFile(fileIO.Lfi.FileName, false);
               fileIO.SetRTFilePos(savedFilePos);
               paused = false;
               while (dataSectorsQueue.Count > 0)
                   fileIO.AddRtDataSector(dataSectorsQueue.Dequeue());
            },null);
        }
    }
}
