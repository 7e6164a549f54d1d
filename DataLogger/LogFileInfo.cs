/*
 * Collects the state for one log file or live recording: header offsets and sizes, telegram
 * filters, raw global and sensor byte blocks, an extension block, ZedGraph plot objects and
 * per-trace scaling limits. Other code fills in and reads these public fields directly. Only the
 * two time-conversion methods compute anything, and both need XTimeUnits to have a selected unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ZedGraph;

namespace DataLogger
{
    public class LogFileInfo
	{
        /// <summary>
        /// StartLoggingDateTime starts at this value. Comparing against it tells whether a real
        /// start time has been recorded yet.
        /// </summary>
        public static readonly DateTime INVALID_DATETIME = DateTime.MaxValue;

        // Configuration header
        public  int FileTypeVersion;
        public  int FileGeneratorId;
        public  int DataCompressionMethod;
        public  int Offset_ConfigData;
        public  int Size_ConfigData;
        public  int Offset_ParamHeader;
        public  int Size_ParamHeader;
        public  int Offset_GblParamBlock;
        public  int Size_GblParamBlock;
        public  int Size_ExtensionBlock;
        public  int Offset_ExtensionBlock;
        public  int Offset_SysalixData;
        public  int Size_SysalixData;

        // Global header section
        public uint TelegramType0Filter;
        public uint TelegramType1Filter;
        public uint TelegramType2Filter;
        public uint TelegramType3Filter;
        public uint TelegramType4Filter;
        public UInt16 TelegramType5FilterMinObjNo;
        public UInt16 TelegramType5FilterMaxObjNo;
        public UInt16 TelegramType6FilterMinObjNo;
        public UInt16 TelegramType6FilterMaxObjNo;
        public UInt16 TelegramType7Filter;
        public UInt16 PowerUpAction;
        public UInt16 CyclicCommunication;
        public UInt16 FileNoWrap;
	    public uint ElectronicSerialNo;
	    public byte[] CGNumber;
        public byte[] GlobalDataHeader;

        // Global parameter section
        public byte[] GlobalParameterBlock;

        // Sensor ID section
        public byte[] SensorSerialNo;

        // Variables to record when user starts logging
        public DateTime StartLoggingDateTime = INVALID_DATETIME;
        public double FirstTimeStampSecs;

        //Rt Version - sector no of SYSALIX data start
        public  int SysalixDataStartIndex = Int32.MaxValue;
        public  int SysalixDataEndIndex;

        //Extension block
        public bool HasValidExtnBlock;
        public ExtnBlock ExtnBlock = new ExtnBlock();

        // GUI util        
        public  GraphPane GraphPane;

        public   ZedGraph.DynFilteredPointList[] PLists;

        public  ConverterType ConvType;

        public  List<UnitList> UnitLists;             
        public  UnitList XTimeUnits; 

        //To store Max and Min Values for scaling the Y axis
        public  double[] MaxValues = new double[DataLoggerControl.MAX_TRACES];
        public  double[] MinValues = new double[DataLoggerControl.MAX_TRACES]; 
        
        //SectorSize 
        public int SectorSize = DataLoggerControl.SECTOR_SIZE;
        
        //Used for RT logging
        public string FileName = string.Empty;

        //used to make sure that only changed values are recorded
        public bool OnlyShowPointIfValueChanges;

        public double StartTime;
        public double StopTime = 1;
        public double StartTimeSecs;

        /// <summary>
        /// These are untyped ArrayLists, so readers must cast each element back to the type that
        /// was stored in it.
        /// </summary>
        public ArrayList SectorStartTimesSecs = new ArrayList();
        public ArrayList TimeStampRollOverSectors = new ArrayList();

        /// <summary>
        /// Seconds are multiplied by the selected unit's factor. For example, with a factor of
        /// 1000, 2.5 s becomes 2500. This throws if XTimeUnits or its selected unit is null.
        /// </summary>
        public double ConvertXTimeFromSecs(double timeSecs)
        {
            return timeSecs * XTimeUnits.SelectedUnit.Factor;
        }

        /// <summary>
        /// This is the inverse of ConvertXTimeFromSecs. With a factor of 1000, 2500 becomes 2.5 s.
        /// A factor of zero would give infinity or NaN.
        /// </summary>
        public double ConvertXTimeToSecs(double time)
        {
            return time / XTimeUnits.SelectedUnit.Factor;
        }
    }
}
