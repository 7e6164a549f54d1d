/*
 * Declares the enumerations shared by the data logger: graph/display states, X-axis time units,
 * power-up behaviour codes, result codes for file operations, and the background actions that
 * ShowProgressForm dispatches on.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.IO;

using ZedGraph;

namespace DataLogger
{
    public enum DataLoggerState
	{
		NoGraph,
		FileLoaded,
		ReadyToLog,
		Logging
	};

    public enum XAxisTimeUnits
    {
        hrs = 0,
        mins = 1,
        secs = 2
    }

    /// <summary>
    /// Backed by ushort with explicit values starting at 1, so zero matches no named member.
    /// </summary>
    public enum PowerUpActionType : ushort
    {
        [EnumPresenter.Description("Continue logging")]
        ContinueLogging = 0x0001,
        [EnumPresenter.Description("Overwrite existing data")]
        Overwrite = 0x0002,
        [EnumPresenter.Description("Stop if file contains data")]
        StopIfData = 0x0003,
    };

    /// <summary>
    /// ShowProgressForm casts each background operation's result to this type, and reports
    /// OperationCancelled itself when the worker is cancelled.
    /// </summary>
    public enum DLErrorCode
    {
        [EnumPresenter.Description("No Error")]
        NoError,
        [EnumPresenter.Description("Argument Out Of Range")]
        ArgumentOutOfRange,
        [EnumPresenter.Description("Argument Null")]
        ArgumentNull,
        [EnumPresenter.Description("Argument Error")]
        ArgumentError,
        [EnumPresenter.Description("File Operation Error")]
        FileOperationError,
        [EnumPresenter.Description("File Format Error")]
        FileFormatError,
        [EnumPresenter.Description("Failed CRC Check")]
        FailedCrcCheck,
        [EnumPresenter.Description("No Data To Export")]
        NoDataToExport,
        [EnumPresenter.Description("No Information To Display")]
        NoInfoToDisplay,
        [EnumPresenter.Description("Operation cancelled")]
        OperationCancelled,
        [EnumPresenter.Description("Unsupported Converter Electronics")]
        UnsupportedConverterElectronics
    }

    /// <summary>
    /// ShowProgressForm resets to Idle after each run, and its DoWork falls through to
    /// ArgumentError for Idle or any unlisted value.
    /// </summary>
    public enum DLActionType
    {
        Idle,
        LoadData,
        ExportAsCsv,
        ExportAsLog,
        SetupSdCard
    }
}
