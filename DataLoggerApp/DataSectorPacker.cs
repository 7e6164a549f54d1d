using System;
using System.Collections.Generic;
using DataLogger;

namespace DataLoggerApp
{
    /// <summary>
    /// Packs telegrams into 512-byte data sectors: sector number, telegram count, the telegram
    /// records (time stamp, type, object number, data count, data) and the CRC in the last two
    /// bytes. A record that would not fit goes into the next sector.
    /// </summary>
    public class DataSectorPacker
    {
        private const int SECTOR_SIZE = DataLoggerControl.SECTOR_SIZE;
        private uint nextSectorNo;
        private byte[] sector;
        private int offset;
        private ushort count;
        private List<byte[]> sectors = new List<byte[]>();

        public void Add(uint timeStamp, byte type, ushort objectNo, byte[] data)
        {
            if (sector != null && offset + SysalixLogFileIO.TELEGRAM_HEADER_SIZE + data.Length > SECTOR_SIZE - DataLoggerControl.SIZEOF_CRC16)
                closeSector();
            if (sector == null)
            {
                sector = new byte[SECTOR_SIZE];
                offset = SysalixLogFileIO.DATA_SECTOR_HEADER_SIZE;
                count = 0;
            }
            SysalixLogFileIO.WriteValue(sector, timeStamp, ref offset);
            SysalixLogFileIO.WriteValue(sector, type, ref offset);
            SysalixLogFileIO.WriteValue(sector, objectNo, ref offset);
            SysalixLogFileIO.WriteValue(sector, (byte)data.Length, ref offset);
            SysalixLogFileIO.WriteValue(sector, data, ref offset);
            count++;
        }

        /// <summary>
        /// The sectors completed so far, the last one closed as it is.
        /// </summary>
        public List<byte[]> TakeSectors()
        {
            if (sector != null)
                closeSector();
            List<byte[]> done = sectors;
            sectors = new List<byte[]>();
            return done;
        }

        private void closeSector()
        {
            int o = 0;
            SysalixLogFileIO.WriteValue(sector, nextSectorNo++, ref o);
            SysalixLogFileIO.WriteValue(sector, count, ref o);
            o = SECTOR_SIZE - DataLoggerControl.SIZEOF_CRC16;
            SysalixLogFileIO.WriteValue(sector, SysalixLogFileIO.CalcCRC(sector, 0, o), ref o);
            sectors.Add(sector);
            sector = null;
        }
    }
}
