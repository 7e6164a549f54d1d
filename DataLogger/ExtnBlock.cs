/*
 * Stores graph display settings for a log file in a two-sector extension block inside a raw byte
 * buffer, and restores them from it. ReadExtensionBlock finds the block and checks its CRC. It
 * then parses the version-1 layout into the public fields and the private per-trace array, and
 * pushes the result onto the LogFileInfo through setGlobalAxesSettings. WriteExtensionBlock works
 * the other way: setLocalAxesSettings captures the current state, the fields are written in the
 * order the reader expects, and a CRC closes the first section. Both directions share the
 * YAxesSettings array, which GetYAxisSettings searches afterwards.
 */
using System;
using System.Drawing.Drawing2D;
using System.Text;

namespace DataLogger
{
    public class ExtnBlock
    {
        /// <summary>
        /// Marker held in the first two bytes of a sector of the block; both sector scans compare
        /// against it, and the writer puts it at the start of each section.
        /// </summary>
        public const ushort EXTN_BLK_XFC300_ID = 0x05;
        /// <summary>
        /// Size of the whole block; with 512-byte sectors it spans two sections, each ending in a
        /// two-byte CRC.
        /// </summary>
        public const int EXTN_BLK_XFC300_SECTION_LENGTH = 1024;
        public const int CURRENT_EXTN_BLOCK_VERSION_NO = 1;
        /// <summary>
        /// Title length in UTF-16 characters, so the stored title always takes 240 bytes.
        /// </summary>
        public const int GRAPH_TITLE_SIZE = 120;
        /// <summary>
        /// Passed as the first time stamp offset to mean "reuse the existing block and keep its
        /// stored start time" in WriteExtensionBlock.
        /// </summary>
        public const float INVALID_TIME_OFFSET = float.MinValue;

        /// <summary>
        /// One entry per trace; entries stay null until a read or write fills them, which
        /// GetYAxisSettings allows for.
        /// </summary>
        private YAxisSettings[] YAxesSettings = new YAxisSettings[DataLoggerControl.MAX_TRACES];

        public int ExtensionBlockVersion;
        public int SelectedXTimeUnitId;
        public int[] SelectedUnitIds;
        public double StartTimeSecs;
        public double XMinSecs;
        public double XMaxSecs;
        public string GraphTitle;

        public bool ReadExtensionBlock(Byte[] buf, LogFileInfo lfi)
        {
            // Gets the first sector starting with the block marker, or -1 when fewer marked
            // sectors exist than the block needs.
            int dlExtBlkOffset = findDLExtnBlock(buf, lfi.SectorSize);

            if (dlExtBlkOffset == -1)
                return false;

            // Check the CRC of the DL extension block
            if (!SysalixLogFileIO.CheckCrc(buf, dlExtBlkOffset, lfi.SectorSize))
                return false;

            // Increment the offset pointer past the block and section numbers
            dlExtBlkOffset += 4;

            ExtensionBlockVersion = BitConverter.ToInt32(buf, dlExtBlkOffset);
            dlExtBlkOffset += 4;

            // Version 0 means nothing usable was stored and gives false; any version other than 0
            // or 1 throws instead of returning.
            switch (ExtensionBlockVersion)
            {
                case 0:
                    return false;
                case 1:
                    SelectedXTimeUnitId = BitConverter.ToInt32(buf, dlExtBlkOffset);
                    dlExtBlkOffset += 4;

                    int count = BitConverter.ToInt32(buf, dlExtBlkOffset);
                    dlExtBlkOffset += 4;

                    // More stored unit groups than the log file has is rejected; fewer is
                    // accepted, and later only the first count unit lists are updated.
                    if (count > lfi.UnitLists.Count)
                        throw new Exception("Unsupported extension block version.  Too many unit groups.");

                    SelectedUnitIds = new int[count];
                    for (int i = 0; i < count; i++)
                    {
                        SelectedUnitIds[i] = BitConverter.ToInt32(buf, dlExtBlkOffset);
                        dlExtBlkOffset += 4;
                    }

                    StartTimeSecs = BitConverter.ToDouble(buf, dlExtBlkOffset);
                    dlExtBlkOffset += 8;

                    XMinSecs = BitConverter.ToDouble(buf, dlExtBlkOffset);
                    dlExtBlkOffset += 8;

                    XMaxSecs = BitConverter.ToDouble(buf, dlExtBlkOffset);
                    dlExtBlkOffset += 8;

                    // Entries are created only when missing and then reused, so a repeated read
                    // overwrites the same objects.
                    for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                    {
                        if (YAxesSettings[i] == null)
                            YAxesSettings[i] = new YAxisSettings();
                    }

                    // Each enabled flag takes a single byte, unlike the four- and eight-byte
                    // per-trace fields that follow.
                    for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                    {
                        YAxesSettings[i].Enabled = BitConverter.ToBoolean(buf, dlExtBlkOffset);
                        dlExtBlkOffset++;
                    }

                    for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                    {
                        Parameter param = lfi.ConvType.ParamList.GetParameterById(BitConverter.ToInt32(buf, dlExtBlkOffset));

                        // An id missing from the parameter list disables that trace and points it
                        // at the first parameter, so setGlobalAxesSettings still has a unit to
                        // convert with.
                        if (param != null)
                            YAxesSettings[i].Parameter = param;
                        else
                        {
                            YAxesSettings[i].Enabled = false;
                            YAxesSettings[i].Parameter = lfi.ConvType.ParamList[0];
                        }
                        dlExtBlkOffset += 4;
                    }

                    for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                    {
                        // Axis limits are stored in standard units; setGlobalAxesSettings converts
                        // them into each parameter's unit.
                        YAxesSettings[i].YAxisMin = BitConverter.ToDouble(buf, dlExtBlkOffset);
                        dlExtBlkOffset += 8;
                    }

                    for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                    {
                        YAxesSettings[i].YAxisMax = BitConverter.ToDouble(buf, dlExtBlkOffset);
                        dlExtBlkOffset += 8;
                    }

                    for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                    {
                        YAxesSettings[i].SymbolType = (ZedGraph.SymbolType)BitConverter.ToInt32(buf, dlExtBlkOffset);
                        dlExtBlkOffset += 4;
                    }

                    for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                    {
                        YAxesSettings[i].SymbolSize = BitConverter.ToSingle(buf, dlExtBlkOffset);
                        dlExtBlkOffset += 4;
                    }

                    for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                    {
                        // Colours round-trip as the 32-bit ARGB values that ToArgb produces in the
                        // writer.
                        YAxesSettings[i].LineColour = System.Drawing.Color.FromArgb(BitConverter.ToInt32(buf, dlExtBlkOffset));
                        dlExtBlkOffset += 4;
                    }

                    for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                    {
                        YAxesSettings[i].LineWidth = BitConverter.ToSingle(buf, dlExtBlkOffset);
                        dlExtBlkOffset += 4;
                    }

                    for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                    {
                        YAxesSettings[i].LineDashStyle = (DashStyle)BitConverter.ToInt32(buf, dlExtBlkOffset);
                        dlExtBlkOffset += 4;
                    }

                    // The writer always stores 240 here; the trailing '\0' padding of the
                    // fixed-size title is trimmed after decoding.
                    int byteCount = BitConverter.ToInt32(buf, dlExtBlkOffset);
                    dlExtBlkOffset += 4;
                    GraphTitle = Encoding.Unicode.GetString(buf, dlExtBlkOffset, byteCount).Trim('\0');

                    // Values reach the LogFileInfo only after every field is parsed, so a throw
                    // above leaves it unchanged.
                    setGlobalAxesSettings(lfi);

                    return true;
                default:
                    throw new Exception("Unsupported extension block version.");
            }
        }

        /// <summary>
        /// Writes the current graph state into buf. Passing INVALID_TIME_OFFSET reuses an existing
        /// block and skips its stored start time; any other value is written as the start time.
        /// Returns without writing if buf is under 1024 bytes or no location is found.
        /// </summary>
        public void WriteExtensionBlock(Byte[] buf, double offsetFirstTimeStampSecs, LogFileInfo lfi)
        {
            if (buf.Length < EXTN_BLK_XFC300_SECTION_LENGTH)
                return;

            int dlExtBlkOffset = -1;
            // float.MinValue widens exactly to double, so only that sentinel value takes the reuse
            // path.
            if (offsetFirstTimeStampSecs == INVALID_TIME_OFFSET)
                dlExtBlkOffset = findDLExtnBlock(buf, lfi.SectorSize);

            if (dlExtBlkOffset == -1)
            {
                // Uses the first sector whose first two bytes are zero, provided enough such
                // sectors exist for the block.
                dlExtBlkOffset = findDLExtnBlockSpace(buf, lfi.SectorSize);

                if (dlExtBlkOffset == -1)
                    return;
            }
            // The block start is kept because both CRC positions are computed from it after the
            // offset has moved on.
            int dlExtBlkStart = dlExtBlkOffset;

            // Set the private data members in preperation for writing it to the file.
            setLocalAxesSettings(lfi);
            // The first section is numbered 1, and the header of the second section gets 2.
            ushort dlExtBlkSectionNo = 1;

            for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                YAxesSettings[i] = lfi.ConvType.YAxesSettings[i].Clone();

            // Write the block number to the buffer
            SysalixLogFileIO.WriteValue(buf, EXTN_BLK_XFC300_ID, ref dlExtBlkOffset);

            // Write the section number to the buffer
            SysalixLogFileIO.WriteValue(buf, dlExtBlkSectionNo, ref dlExtBlkOffset);

            // Write the extension block version
            SysalixLogFileIO.WriteValue(buf, CURRENT_EXTN_BLOCK_VERSION_NO, ref dlExtBlkOffset);

            // Selected Unit for x-axis
            SysalixLogFileIO.WriteValue(buf, lfi.XTimeUnits.SelectedUnit.Id, ref dlExtBlkOffset);

            // Selected Units for Y Axes
            SysalixLogFileIO.WriteValue(buf, lfi.UnitLists.Count, ref dlExtBlkOffset);

            for (int i = 0; i < lfi.UnitLists.Count; i++)
            {
                SysalixLogFileIO.WriteValue(buf, lfi.UnitLists[i].SelectedUnit.Id, ref dlExtBlkOffset);
            }

            // Leaves the eight start-time bytes as they already are in buf; when an existing block
            // is reused these hold the start time stored earlier.
            if (offsetFirstTimeStampSecs == INVALID_TIME_OFFSET)
                dlExtBlkOffset += 8;
            else
                SysalixLogFileIO.WriteValue(buf, offsetFirstTimeStampSecs, ref dlExtBlkOffset);

            // The X range is stored in seconds whatever time unit is selected, matching
            // ConvertXTimeFromSecs on read.
            SysalixLogFileIO.WriteValue(buf, lfi.ConvertXTimeToSecs(lfi.GraphPane.XAxis.Scale.Min), ref dlExtBlkOffset);
            SysalixLogFileIO.WriteValue(buf, lfi.ConvertXTimeToSecs(lfi.GraphPane.XAxis.Scale.Max), ref dlExtBlkOffset);

            for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                SysalixLogFileIO.WriteValue(buf, Convert.ToByte(YAxesSettings[i].Enabled), ref dlExtBlkOffset);

            for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                SysalixLogFileIO.WriteValue(buf, YAxesSettings[i].Parameter.Id, ref dlExtBlkOffset);

            // Y limits come from each curve's axis scale in the pane rather than from the cloned
            // settings, converted to standard units; CurveList needs at least MAX_TRACES curves.
            for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                SysalixLogFileIO.WriteValue(buf, SysalixLogFileIO.ConvertToStdUnits(lfi.GraphPane.CurveList[i].GetYAxis(lfi.GraphPane).Scale.Min, YAxesSettings[i].Parameter.Unit), ref dlExtBlkOffset);

            for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                SysalixLogFileIO.WriteValue(buf, SysalixLogFileIO.ConvertToStdUnits(lfi.GraphPane.CurveList[i].GetYAxis(lfi.GraphPane).Scale.Max, YAxesSettings[i].Parameter.Unit), ref dlExtBlkOffset);

            for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                SysalixLogFileIO.WriteValue(buf, (int)YAxesSettings[i].SymbolType, ref dlExtBlkOffset);

            for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                SysalixLogFileIO.WriteValue(buf, YAxesSettings[i].SymbolSize, ref dlExtBlkOffset);

            for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                SysalixLogFileIO.WriteValue(buf, YAxesSettings[i].LineColour.ToArgb(), ref dlExtBlkOffset);

            for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                SysalixLogFileIO.WriteValue(buf, YAxesSettings[i].LineWidth, ref dlExtBlkOffset);

            for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                SysalixLogFileIO.WriteValue(buf, (int)YAxesSettings[i].LineDashStyle, ref dlExtBlkOffset);

            byte[] byteBuffer = new byte[GRAPH_TITLE_SIZE * 2];
            string graphTitle = lfi.GraphPane.Title.Text;

            if (graphTitle == null)
                graphTitle = string.Empty;

            // Padding to 120 characters and encoding exactly 120 keeps the title at 240 bytes; a
            // longer title is cut to its first 120 characters. For example, "Run A" becomes 5
            // characters plus 115 '\0', giving 240 bytes.
            Encoding.Unicode.GetBytes(graphTitle.PadRight(GRAPH_TITLE_SIZE, '\0'), 0, GRAPH_TITLE_SIZE, byteBuffer, 0);
            SysalixLogFileIO.WriteValue(buf, byteBuffer.Length, ref dlExtBlkOffset);
            SysalixLogFileIO.WriteValue(buf, byteBuffer, ref dlExtBlkOffset);

            // Write the CRC
            dlExtBlkOffset = dlExtBlkStart + 510;
            // This CRC covers block bytes 0 to 509 and is stored at 510 and 511, so every field
            // written above has to end before byte 510.
            SysalixLogFileIO.WriteValue(buf, SysalixLogFileIO.CalcCRC(buf, dlExtBlkStart, 510), ref dlExtBlkOffset);

            // Write the block number to the buffer
            SysalixLogFileIO.WriteValue(buf, EXTN_BLK_XFC300_ID, ref dlExtBlkOffset);
            // Only the header of the second section is written here; its bytes between the header
            // and its CRC keep whatever buf already held.
            dlExtBlkSectionNo++;

            // Write the section number to the buffer
            SysalixLogFileIO.WriteValue(buf, dlExtBlkSectionNo, ref dlExtBlkOffset);

            // Write the CRC
            dlExtBlkOffset = dlExtBlkStart + EXTN_BLK_XFC300_SECTION_LENGTH - 2;
            // Covers bytes 512 to 1021 of the block and is written at its bytes 1022 and 1023.
            SysalixLogFileIO.WriteValue(buf, SysalixLogFileIO.CalcCRC(buf, dlExtBlkStart + lfi.SectorSize, 510), ref dlExtBlkOffset);
        }

        /// <summary>
        /// Gets the first trace whose parameter id equals paramId, or null when none matches or the
        /// array has not been filled yet.
        /// </summary>
        public YAxisSettings GetYAxisSettings(int paramId)
        {
            for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
            {
                if (YAxesSettings[i] != null && YAxesSettings[i].Parameter != null && YAxesSettings[i].Parameter.Id == paramId)
                    return YAxesSettings[i];
            }

            return null;
        }

        /// <summary>
        /// Copies the parsed fields onto logFileInfo. YAxisMin and YAxisMax are converted in place
        /// from standard units, so afterwards the local array holds limits in display units, and
        /// ConvType gets clones of them.
        /// </summary>
        private void setGlobalAxesSettings(LogFileInfo logFileInfo)
        {
            logFileInfo.XTimeUnits.SelectedUnit = logFileInfo.XTimeUnits.GetUnitById(SelectedXTimeUnitId);

            // Only the first SelectedUnitIds.Length unit lists are changed; any further lists keep
            // their current selection.
            for (int i = 0; i < SelectedUnitIds.Length; i++)
                logFileInfo.UnitLists[i].SelectedUnit = logFileInfo.UnitLists[i].GetUnitById(SelectedUnitIds[i]);

            logFileInfo.StartTimeSecs = StartTimeSecs;
            logFileInfo.StartTime = logFileInfo.ConvertXTimeFromSecs(logFileInfo.StartTimeSecs);
            logFileInfo.GraphPane.XAxis.Scale.Min = logFileInfo.ConvertXTimeFromSecs(XMinSecs);
            logFileInfo.GraphPane.XAxis.Scale.Max = logFileInfo.ConvertXTimeFromSecs(XMaxSecs);

            for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
            {
                YAxesSettings[i].YAxisMin = SysalixLogFileIO.ConvertFromStdUnits(YAxesSettings[i].YAxisMin, YAxesSettings[i].Parameter.Unit);
                YAxesSettings[i].YAxisMax = SysalixLogFileIO.ConvertFromStdUnits(YAxesSettings[i].YAxisMax, YAxesSettings[i].Parameter.Unit);
                logFileInfo.ConvType.YAxesSettings[i] = YAxesSettings[i].Clone();
            }

            logFileInfo.GraphPane.Title.Text = GraphTitle;
        }

        /// <summary>
        /// Captures the current unit selections, start time, X range in seconds, per-trace settings
        /// and title from logFileInfo into this object's fields.
        /// </summary>
        private void setLocalAxesSettings(LogFileInfo logFileInfo)
        {
            SelectedXTimeUnitId = logFileInfo.XTimeUnits.SelectedUnit.Id;
            SelectedUnitIds = new int[logFileInfo.UnitLists.Count];

            for (int i = 0; i < logFileInfo.UnitLists.Count; i++)
                SelectedUnitIds[i] = logFileInfo.UnitLists[i].SelectedUnit.Id;

            StartTimeSecs = logFileInfo.StartTimeSecs;
            XMinSecs = logFileInfo.ConvertXTimeToSecs(logFileInfo.GraphPane.XAxis.Scale.Min);
            XMaxSecs = logFileInfo.ConvertXTimeToSecs(logFileInfo.GraphPane.XAxis.Scale.Max);

            // Clones are stored so that later changes to the ConvType settings do not alter what
            // this object holds.
            for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                YAxesSettings[i] = logFileInfo.ConvType.YAxesSettings[i].Clone();

            GraphTitle = logFileInfo.GraphPane.Title.Text;
        }

        /// <summary>
        /// Loop through the buffer to find a DL Extension block.  The first is used and the rest are used to
        /// confirm that there is one extension block.
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="sectorSize"></param>
        /// <returns>-1 if no block was found, offset into the buffer to the first block found</returns>
        private int findDLExtnBlock(Byte[] buf, int sectorSize)
        {
            int result = -1;
            int totalFound = 0;

            // Only sector starts are tested, one every sectorSize bytes, and the marked sectors
            // need not be adjacent.
            for (int offset = 0; offset < buf.Length; offset += sectorSize)
            {
                if (BitConverter.ToUInt16(buf, offset) == EXTN_BLK_XFC300_ID)
                {
                    totalFound++;

                    if (result == -1)
                        result = offset;
                }
            }

            // With 512-byte sectors two marked sectors are needed, and with 1024-byte sectors one;
            // sectors larger than 1024 give a threshold of 0, so result is returned as it is.
            if (totalFound < EXTN_BLK_XFC300_SECTION_LENGTH / sectorSize)
                return -1;

            return result;
        }

        /// <summary>
        /// Loop through the buffer to find a DL Extension block.  The first is used and the rest are used to
        /// confirm that there is enough space for an extension block.  This should only used when writing 
        /// a new extension block to the memory.  
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="sectorSize"></param>
        /// <returns>-1 if no block was found, offset into the buffer to the first block found</returns>
        private int findDLExtnBlockSpace(Byte[] buf, int sectorSize)
        {
            int result = -1;
            int totalFound = 0;

            for (int offset = 0; offset < buf.Length; offset += sectorSize)
            {
                // A sector counts as free when its first two bytes are both zero.
                if (BitConverter.ToUInt16(buf, offset) == 0)
                {
                    totalFound++;

                    if (result == -1)
                        result = offset;
                }
            }

            if (totalFound < EXTN_BLK_XFC300_SECTION_LENGTH / sectorSize)
                return -1;

            return result;
        }
    }
}
