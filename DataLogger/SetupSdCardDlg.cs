/*
 * Shows a modal dialog for preparing a microSD card. The user picks a ready removable drive, a log
 * file size in MB and a power-up action. Each drive selection goes through setDriveName, which
 * first disables the inputs. It then checks the file system, checks that a temporary file can be
 * created, and works out the size limit from free space plus any existing log file. The inputs are
 * enabled again only if every check passes. The trackbar and the numeric box mirror each other
 * through their event handlers under a shared maximum. OK checks free space again before closing,
 * and the caller then reads FileSizeMB, FullFileName and PowerUpAction.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DataLogger
{
	public class SetupSdCardDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// Bytes per MB (2^20); dividing byte counts by this truncates to whole MB.
		/// </summary>
		private const int SIZE_1MB = 1048576;

		// default filename used by Datalogger
		private const String DEFAULT_FILENAME = @"GDCLOG.dat";

		// drive + filename selected by combo box and trackbar
		private String fullFileName;

		// FileInfo object of fullFileName
		private System.IO.FileInfo fileInfo;

		// DriveInfo of selected drive
		private System.IO.DriveInfo driveInfo;

		// array of PowerUpActionType values
		private Array powerUpActionArr = Enum.GetValues( typeof( PowerUpActionType ) );

		/// <summary>
		/// Constructor.
		/// </summary>
		public SetupSdCardDlg()
		{
			InitializeComponent();

			// initialise PowerUpAction combo box contents
			comboBox_PowerUpAction.Items.Clear();
			// Items are added in the order of powerUpActionArr, so a combo index maps straight
			// back to an enum value in PowerUpAction.
			foreach ( PowerUpActionType enumVal in powerUpActionArr )
				comboBox_PowerUpAction.Items.Add( EnumPresenter.GetDescriptionOf( enumVal ) );
			comboBox_PowerUpAction.SelectedIndex = Array.IndexOf( powerUpActionArr, PowerUpActionType.ContinueLogging );

			initDrives();
		}

		/// <summary>
		/// Size of file selected in MB.
		/// </summary>
		public int FileSizeMB {
			get { return trackBar_FileSize.Value; }
		}

		/// <summary>
		/// Full drive + file path.
		/// </summary>
		public String FullFileName {
			get { return fullFileName; }
		}

		/// <summary>
		/// New PowerUpAction value selected (need to upload to device).
		/// </summary>
		public int PowerUpAction {
			// The unboxing cast needs PowerUpActionType's underlying type to be ushort, or it
			// throws InvalidCastException; the result is then widened to int.
			get { return ( ushort ) ( powerUpActionArr.GetValue( comboBox_PowerUpAction.SelectedIndex ) ); }
		}

		/// <summary>
		/// Initialise drive combo box.
		/// </summary>
		private void initDrives()
		{
			try
			{
				comboBox_Drives.Items.Clear();

				// The DriveInfo objects themselves become the items; comboBox_Drives_Format
				// supplies their display text.
				foreach ( System.IO.DriveInfo drive in System.IO.DriveInfo.GetDrives() )
				{
					// only allow removable drives
					if ( drive.IsReady && drive.DriveType == System.IO.DriveType.Removable )
						comboBox_Drives.Items.Add( drive );
				}
			}
			finally
			{
				// Restores the cursor that button_RefreshDrives_Click set, even if drive
				// enumeration throws. No item is selected after the refill, so setDriveName
				// receives null and the inputs stay disabled until the user picks a drive.
				this.Cursor = Cursors.Default;
			}        

			// set current drive
			setDriveName( (System.IO.DriveInfo) comboBox_Drives.SelectedItem );

			// refresh trackbar to limit to maximum file size allowed
			setFileSize( trackBar_FileSize.Value );
		}

		/// <summary>
		/// Sets maximum file size for given filename.
		/// </summary>
		/// <param name="maxFileSizeMB"></param>
		private void setMaxFileSizeMB( int maxFileSizeMB )
		{
			// Both maxima are kept equal so the mirroring handlers never assign a value outside
			// the other control's range.
			numericUpDown_FileSize.Maximum = trackBar_FileSize.Maximum = maxFileSizeMB;
		}

		/// <summary>
		/// Updates estimated time label.
		/// </summary>
		private void updateEstTimeLabel()
        {
			// Assumes 8 MB of log per hour: 200 MB gives 25 hours, and 10 MB gives 1.25 hours.
			TimeSpan estTime = new TimeSpan( (long) ( ( ( double ) numericUpDown_FileSize.Value ) / 8.0 * TimeSpan.TicksPerHour ) );
			// 10 MB (1.25 h) shows "75.0 mins". 200 MB (25 h, over one day) shows "1.0 days".
			// Anything from 1.5 h up to a day shows hours.
			if ( estTime.TotalHours < 1.5 )
			{
				label_TimeVal.Text = String.Format( "{0:0.0}", estTime.TotalMinutes );
				label_TimeUnits.Text = "mins";
			}
			else if ( estTime.TotalDays < 1.0 )
			{
				label_TimeVal.Text = String.Format( "{0:0.0}", estTime.TotalHours );
				label_TimeUnits.Text = "hrs";
			}
			else
			{
				label_TimeVal.Text = String.Format( "{0:0.0}", estTime.TotalDays );
				label_TimeUnits.Text = "days";
			}
        }

		/// <summary>
		/// Sets a new file size.
		/// </summary>
		/// <param name="fileSize"></param>
		private void setFileSize( int fileSize )
		{
			// Sizes above the current maximum are ignored, leaving both controls and the label
			// unchanged.
			if ( fileSize <= ( int ) numericUpDown_FileSize.Maximum )
			{
				numericUpDown_FileSize.Value = trackBar_FileSize.Value = fileSize;
				updateEstTimeLabel();
			}
		}

		/// <summary>
		/// Enables/disables all controls that allow OK to be pressed.
		/// </summary>
		/// <param name="enable"></param>
		private void enableControls( Boolean enable )
		{
			// With these disabled, OK cannot be pressed until a drive passes every check in
			// setDriveName.
			comboBox_PowerUpAction.Enabled = numericUpDown_FileSize.Enabled = trackBar_FileSize.Enabled =
				label_TimeVal.Enabled = button_OK.Enabled = enable;
		}

		/// <summary>
		/// Updates fields when a new drive or filename is selected.
		/// </summary>
		/// <param name="driveInfo"></param>
		private void setDriveName( System.IO.DriveInfo driveInfo )
		{
			// first disable OK button until we've checked
			enableControls( false );

			// Null when no drive is selected; the inputs stay disabled.
			if ( driveInfo == null )
				return;

			// check drive is formatted to FAT16
			if ( driveInfo.DriveFormat != "FAT" && driveInfo.DriveFormat != "FAT16" )
			{
				// Only the DriveFormat strings "FAT" and "FAT16" pass, so FAT32 and exFAT cards
				// are rejected.
				MessageBox.Show( @"Cannot use microSD card because it is not formatted to FAT16", DataLoggerControl.MessageBoxTitle,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
				return;
			}

			// check SD card is not write protected
			String tempFullFileName = driveInfo.Name + @"\tempSysalixLogSdCardCheckFile.dat";
			long existingOldFileSize = 0;
			FileStream fs = null;
			try
			{
				// try creating a temporary file
				fs = new System.IO.FileStream( tempFullFileName, System.IO.FileMode.Create,
					System.IO.FileAccess.Write, System.IO.FileShare.None, 16384, true );
			}
			catch ( IOException )		// file is write protected
			{
				// Any IOException from creating the probe file is reported as write protection.
				// Setting SelectedIndex to 0 re-runs setDriveName through SelectedIndexChanged
				// only when the index actually changes.
				MessageBox.Show( @"The memory card is write protected. Please unlock it if possible.", DataLoggerControl.MessageBoxTitle,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
				comboBox_Drives.SelectedIndex = 0;
				return;
			}
			catch ( Exception ex )		// were unable to access SD card for some reason, so show error
			{
				MessageBox.Show( @"Error: " + ex.Message, DataLoggerControl.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
				comboBox_Drives.SelectedIndex = 0;
				return;
			}
			finally
			{
				// Runs on success and failure alike, so the probe file is closed and removed
				// before any return.
				if ( fs != null )
					fs.Close();
				if ( File.Exists( tempFullFileName ) )
					File.Delete( tempFullFileName );
			}  

			// DriveInfo.Name ends in a separator, such as "E:\", giving "E:\GDCLOG.dat".
			fullFileName = driveInfo.Name + DEFAULT_FILENAME;
			this.driveInfo = driveInfo;
			fileInfo = new FileInfo( fullFileName );
			if ( File.Exists( fullFileName ) )
				existingOldFileSize = fileInfo.Length;
			// An existing log file counts as usable space because it will be overwritten. For
			// example, 500 MB free plus a 200 MB old file gives 700.
			int maxFileSizeMB = ( int ) ( ( driveInfo.AvailableFreeSpace + existingOldFileSize ) / SIZE_1MB );

			// check microSD card is not full
			if ( maxFileSizeMB < trackBar_FileSize.Minimum )
			{
				// Below the trackbar minimum of 1 MB the inputs remain disabled.
				MessageBox.Show( @"Insufficient free space available.", DataLoggerControl.MessageBoxTitle,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
				return;
			}

			// microSD card is ok
			enableControls( true );
			setMaxFileSizeMB( maxFileSizeMB );
		}

		private void trackBar_FileSize_Scroll( object sender, EventArgs e )
		{
			// Keeps the numeric box in step while dragging; its ValueChanged handler then
			// refreshes the time label.
			if ( trackBar_FileSize.Value <= ( int ) numericUpDown_FileSize.Maximum )
				numericUpDown_FileSize.Value = trackBar_FileSize.Value;
		}

		private void numericUpDown_FileSize_ValueChanged( object sender, EventArgs e )
		{
			// The label is refreshed even when the value exceeds the trackbar maximum and the
			// trackbar is left unchanged.
			if ( ( int ) numericUpDown_FileSize.Value <= trackBar_FileSize.Maximum )
				trackBar_FileSize.Value = ( int ) numericUpDown_FileSize.Value;
			updateEstTimeLabel();
		}

		private void comboBox_Drives_SelectedIndexChanged( object sender, EventArgs e )
		{
			ComboBox cb = sender as ComboBox;
			setDriveName( ( System.IO.DriveInfo ) cb.SelectedItem );
		}

		private void comboBox_Drives_Format( object sender, ListControlConvertEventArgs e )
		{
			System.IO.DriveInfo drive = e.ListItem as System.IO.DriveInfo;
			// Displays a drive as its volume label followed by the drive letter without the
			// backslash, for example "LOGGER (E:)".
			e.Value = drive.VolumeLabel + @" (" + drive.Name.Trim( '\\' ) + @")";
		}

		private void button_RefreshDrives_Click( object sender, EventArgs e )
		{
			// initDrives resets this cursor in its finally block.
			this.Cursor = Cursors.WaitCursor;
			initDrives();			
		}

		/// <summary>
		/// OK button pressed.
		/// </summary>
		private void button_OK_Click( object sender, EventArgs e )
		{
			// check for existing file
			if ( File.Exists( fullFileName ) )
			{
				// Answering No keeps the dialog open with the current settings.
				if ( MessageBox.Show( @"The file GDCLOG.dat already exists on the microSD card." + Environment.NewLine
					+ @"Do you want to continue and overwrite this file?", DataLoggerControl.MessageBoxTitle,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.No )
				{
					return;
				}
			}

			// refresh disk space available and existing file size
			fileInfo.Refresh();
			// Free space is read again because the card may have changed since it was selected;
			// the formula matches setDriveName.
			int maxFileSizeMB = ( int )
				( ( driveInfo.AvailableFreeSpace + ( ( fileInfo.Exists ) ? fileInfo.Length : 0 ) ) / SIZE_1MB );

			// Setting DialogResult closes the modal dialog; button_OK has no DialogResult of its
			// own, so this is the only path to OK.
			if ( trackBar_FileSize.Value <= maxFileSizeMB )			// close
				DialogResult = DialogResult.OK;
			else			// not enough space now!
			{
				MessageBox.Show( @"Insufficient free space on the microSD card." + Environment.NewLine
					+ @"Please confirm the file size you require.", DataLoggerControl.MessageBoxTitle,
					MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
				// Lowers both maxima to what fits now, so the user can confirm a smaller size.
				setMaxFileSizeMB( maxFileSizeMB );
				updateEstTimeLabel();
			}
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The inputs and OK start disabled, the size range starts at 1–1953 MB with a value of
		/// 200, and Cancel closes the dialog through its DialogResult.
		/// </summary>
		private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SetupSdCardDlg ) );
			this.button_Cancel = new System.Windows.Forms.Button();
			this.button_OK = new System.Windows.Forms.Button();
			this.comboBox_Drives = new System.Windows.Forms.ComboBox();
			this.label_MB = new System.Windows.Forms.Label();
			this.label_TimeUnits = new System.Windows.Forms.Label();
			this.numericUpDown_FileSize = new System.Windows.Forms.NumericUpDown();
			this.trackBar_FileSize = new System.Windows.Forms.TrackBar();
			this.label_SdLocation = new System.Windows.Forms.Label();
			this.label_FileSize = new System.Windows.Forms.Label();
			this.label_Approx = new System.Windows.Forms.Label();
			this.label_TimeVal = new System.Windows.Forms.Label();
			this.label_PowerUpAction = new System.Windows.Forms.Label();
			this.comboBox_PowerUpAction = new System.Windows.Forms.ComboBox();
			this.button_RefreshDrives = new System.Windows.Forms.Button();
			this.toolTip_RefreshDrives = new System.Windows.Forms.ToolTip( this.components );
			( ( System.ComponentModel.ISupportInitialize ) ( this.numericUpDown_FileSize ) ).BeginInit();
			( ( System.ComponentModel.ISupportInitialize ) ( this.trackBar_FileSize ) ).BeginInit();
			this.SuspendLayout();
			// 
			// button_Cancel
			// 
			this.button_Cancel.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( System.Windows.Forms.AnchorStyles.Right ) );
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Location = new System.Drawing.Point( 304, 180 );
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size( 75, 23 );
			this.button_Cancel.TabIndex = 6;
			this.button_Cancel.Text = "Cancel";
			this.button_Cancel.UseVisualStyleBackColor = true;
			// 
			// button_OK
			// 
			this.button_OK.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( System.Windows.Forms.AnchorStyles.Right ) );
			this.button_OK.Enabled = false;
			this.button_OK.Location = new System.Drawing.Point( 224, 180 );
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size( 75, 23 );
			this.button_OK.TabIndex = 5;
			this.button_OK.Text = "OK";
			this.button_OK.UseVisualStyleBackColor = true;
			this.button_OK.Click += new System.EventHandler( this.button_OK_Click );
			// 
			// comboBox_Drives
			// 
			this.comboBox_Drives.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( System.Windows.Forms.AnchorStyles.Right ) );
			this.comboBox_Drives.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_Drives.FormattingEnabled = true;
			this.comboBox_Drives.Location = new System.Drawing.Point( 176, 12 );
			this.comboBox_Drives.Name = "comboBox_Drives";
			this.comboBox_Drives.Size = new System.Drawing.Size( 184, 21 );
			this.comboBox_Drives.TabIndex = 0;
			this.comboBox_Drives.SelectedIndexChanged += new System.EventHandler( this.comboBox_Drives_SelectedIndexChanged );
			this.comboBox_Drives.Format += new System.Windows.Forms.ListControlConvertEventHandler( this.comboBox_Drives_Format );
			// 
			// label_MB
			// 
			this.label_MB.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( System.Windows.Forms.AnchorStyles.Right ) );
			this.label_MB.Location = new System.Drawing.Point( 360, 76 );
			this.label_MB.Name = "label_MB";
			this.label_MB.Size = new System.Drawing.Size( 23, 20 );
			this.label_MB.TabIndex = 3;
			this.label_MB.Text = "MB";
			this.label_MB.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label_TimeUnits
			// 
			this.label_TimeUnits.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( System.Windows.Forms.AnchorStyles.Right ) );
			this.label_TimeUnits.Location = new System.Drawing.Point( 360, 148 );
			this.label_TimeUnits.Name = "label_TimeUnits";
			this.label_TimeUnits.Size = new System.Drawing.Size( 32, 20 );
			this.label_TimeUnits.TabIndex = 1;
			this.label_TimeUnits.Text = "days";
			this.label_TimeUnits.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numericUpDown_FileSize
			// 
			this.numericUpDown_FileSize.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( System.Windows.Forms.AnchorStyles.Right ) );
			this.numericUpDown_FileSize.Enabled = false;
			this.numericUpDown_FileSize.Location = new System.Drawing.Point( 272, 76 );
			this.numericUpDown_FileSize.Maximum = new decimal( new int[] {
            1953,
            0,
            0,
            0} );
			this.numericUpDown_FileSize.Minimum = new decimal( new int[] {
            1,
            0,
            0,
            0} );
			this.numericUpDown_FileSize.Name = "numericUpDown_FileSize";
			this.numericUpDown_FileSize.Size = new System.Drawing.Size( 88, 20 );
			this.numericUpDown_FileSize.TabIndex = 3;
			this.numericUpDown_FileSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDown_FileSize.ThousandsSeparator = true;
			this.numericUpDown_FileSize.Value = new decimal( new int[] {
            200,
            0,
            0,
            0} );
			this.numericUpDown_FileSize.ValueChanged += new System.EventHandler( this.numericUpDown_FileSize_ValueChanged );
			// 
			// trackBar_FileSize
			// 
			this.trackBar_FileSize.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.trackBar_FileSize.Enabled = false;
			this.trackBar_FileSize.LargeChange = 50;
			this.trackBar_FileSize.Location = new System.Drawing.Point( 8, 108 );
			this.trackBar_FileSize.Maximum = 1953;
			this.trackBar_FileSize.Minimum = 1;
			this.trackBar_FileSize.Name = "trackBar_FileSize";
			this.trackBar_FileSize.Size = new System.Drawing.Size( 352, 45 );
			this.trackBar_FileSize.TabIndex = 4;
			this.trackBar_FileSize.TickFrequency = 250;
			this.trackBar_FileSize.Value = 200;
			this.trackBar_FileSize.Scroll += new System.EventHandler( this.trackBar_FileSize_Scroll );
			// 
			// label_SdLocation
			// 
			this.label_SdLocation.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label_SdLocation.Location = new System.Drawing.Point( 16, 16 );
			this.label_SdLocation.Name = "label_SdLocation";
			this.label_SdLocation.Size = new System.Drawing.Size( 128, 21 );
			this.label_SdLocation.TabIndex = 2;
			this.label_SdLocation.Text = "microSD Card Location:";
			// 
			// label_FileSize
			// 
			this.label_FileSize.Location = new System.Drawing.Point( 16, 80 );
			this.label_FileSize.Name = "label_FileSize";
			this.label_FileSize.Size = new System.Drawing.Size( 56, 20 );
			this.label_FileSize.TabIndex = 4;
			this.label_FileSize.Text = "File Size:";
			this.label_FileSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label_Approx
			// 
			this.label_Approx.Location = new System.Drawing.Point( 16, 152 );
			this.label_Approx.Name = "label_Approx";
			this.label_Approx.Size = new System.Drawing.Size( 136, 20 );
			this.label_Approx.TabIndex = 5;
			this.label_Approx.Text = "Approximate Logging Time:";
			this.label_Approx.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label_TimeVal
			// 
			this.label_TimeVal.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( System.Windows.Forms.AnchorStyles.Right ) );
			this.label_TimeVal.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( ( byte ) ( 0 ) ) );
			this.label_TimeVal.Location = new System.Drawing.Point( 280, 148 );
			this.label_TimeVal.Name = "label_TimeVal";
			this.label_TimeVal.Size = new System.Drawing.Size( 80, 20 );
			this.label_TimeVal.TabIndex = 6;
			this.label_TimeVal.Text = "1.0";
			this.label_TimeVal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label_PowerUpAction
			// 
			this.label_PowerUpAction.Location = new System.Drawing.Point( 16, 48 );
			this.label_PowerUpAction.Name = "label_PowerUpAction";
			this.label_PowerUpAction.Size = new System.Drawing.Size( 128, 21 );
			this.label_PowerUpAction.TabIndex = 7;
			this.label_PowerUpAction.Text = "Power Up Action:";
			// 
			// comboBox_PowerUpAction
			// 
			this.comboBox_PowerUpAction.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( System.Windows.Forms.AnchorStyles.Right ) );
			this.comboBox_PowerUpAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_PowerUpAction.Enabled = false;
			this.comboBox_PowerUpAction.FormattingEnabled = true;
			this.comboBox_PowerUpAction.Location = new System.Drawing.Point( 176, 44 );
			this.comboBox_PowerUpAction.Name = "comboBox_PowerUpAction";
			this.comboBox_PowerUpAction.Size = new System.Drawing.Size( 185, 21 );
			this.comboBox_PowerUpAction.TabIndex = 2;
			// 
			// button_RefreshDrives
			// 
			this.button_RefreshDrives.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( System.Windows.Forms.AnchorStyles.Right ) );
			this.button_RefreshDrives.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.button_RefreshDrives.Image = ( ( System.Drawing.Image ) ( resources.GetObject( "button_RefreshDrives.Image" ) ) );
			this.button_RefreshDrives.Location = new System.Drawing.Point( 366, 12 );
			this.button_RefreshDrives.Name = "button_RefreshDrives";
			this.button_RefreshDrives.Size = new System.Drawing.Size( 22, 21 );
			this.button_RefreshDrives.TabIndex = 1;
			this.toolTip_RefreshDrives.SetToolTip( this.button_RefreshDrives, "Refresh Removable Drives" );
			this.button_RefreshDrives.UseVisualStyleBackColor = true;
			this.button_RefreshDrives.Click += new System.EventHandler( this.button_RefreshDrives_Click );
			// 
			// toolTip_RefreshDrives
			// 
			this.toolTip_RefreshDrives.AutoPopDelay = 5000;
			this.toolTip_RefreshDrives.InitialDelay = 200;
			this.toolTip_RefreshDrives.ReshowDelay = 100;
			this.toolTip_RefreshDrives.Tag = "";
			// 
			// SetupSdCardDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ClientSize = new System.Drawing.Size( 398, 219 );
			this.Controls.Add( this.trackBar_FileSize );
			this.Controls.Add( this.button_RefreshDrives );
			this.Controls.Add( this.comboBox_PowerUpAction );
			this.Controls.Add( this.label_PowerUpAction );
			this.Controls.Add( this.label_SdLocation );
			this.Controls.Add( this.label_TimeVal );
			this.Controls.Add( this.comboBox_Drives );
			this.Controls.Add( this.label_TimeUnits );
			this.Controls.Add( this.label_FileSize );
			this.Controls.Add( this.button_OK );
			this.Controls.Add( this.label_MB );
			this.Controls.Add( this.button_Cancel );
			this.Controls.Add( this.numericUpDown_FileSize );
			this.Controls.Add( this.label_Approx );
			this.Icon = ( ( System.Drawing.Icon ) ( resources.GetObject( "$this.Icon" ) ) );
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size( 1024, 253 );
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size( 406, 253 );
			this.Name = "SetupSdCardDlg";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Setup microSD Card";
			( ( System.ComponentModel.ISupportInitialize ) ( this.numericUpDown_FileSize ) ).EndInit();
			( ( System.ComponentModel.ISupportInitialize ) ( this.trackBar_FileSize ) ).EndInit();
			this.ResumeLayout( false );
			this.PerformLayout();

		}

		#region Private variables
		/// <summary>
		/// Owns the tooltip, so disposing this container in Dispose also disposes the tooltip.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button button_Cancel;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Label label_TimeUnits;
		private System.Windows.Forms.NumericUpDown numericUpDown_FileSize;
		private System.Windows.Forms.TrackBar trackBar_FileSize;
		private System.Windows.Forms.Label label_MB;
		private System.Windows.Forms.ComboBox comboBox_Drives;
		private System.Windows.Forms.Label label_SdLocation;
		private System.Windows.Forms.Label label_FileSize;
        private System.Windows.Forms.Label label_TimeVal;
        private System.Windows.Forms.Label label_Approx;
        private System.Windows.Forms.Label label_PowerUpAction;
        private System.Windows.Forms.ComboBox comboBox_PowerUpAction;
        private System.Windows.Forms.Button button_RefreshDrives;
        private System.Windows.Forms.ToolTip toolTip_RefreshDrives;
        #endregion
    }
}
