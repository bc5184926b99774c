/*
 * Rips audio CD tracks into files of a chosen format and plays them through the drive. On load the
 * CD drives are listed, and choosing one opens the disc, reads its table of contents, optionally
 * asks FreeDB for album and track titles, and fills the track list. Converting reads each checked
 * track through the drive, hands its raw audio to a writer built for the selected format, and
 * names the file from the output options and the album fields. Shared flags for converting,
 * cancelling and a readable CD decide which controls RefreshView enables or shows. Options come
 * from an XML file at start and are saved on close.
 */
namespace Main
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Reflection;
	using System.Diagnostics;
	using System.Threading;
	using System.Windows.Forms;
	using System.Text.RegularExpressions;

	using RaptorFreeDB;
	using NETUILibrary.WinControls;
	using RaptorAudio;
	using RaptorAudio.CDDA;
	using RaptorAudio.Lame;
	using RaptorAudio.Vorbis;
	using RaptorAudio.FLAC;
	using RaptorAudio.MP4;
	using RaptorAudio.WMA;
	using RaptorAudio.Ape;
	using UI;

	public class RaptorForm : BasicForm
	{
		/// <summary>
		/// Resolved against the program's own folder by GetRootPath, both when loading in
		/// LoadConfig and when saving in SaveXMLOptions.
		/// </summary>
		private const String CONFIGXML = "config.xml";
		/// <summary>
		/// CreateHelpBox shows one of these texts while the mouse is over the Output Type label,
		/// picked by the current output type.
		/// </summary>
		private const String MP3_HELP = "MP3 is the most popular audio format. It is the widely supported, offering good compression and quality.";
		private const String MP4_HELP = "MPEG-4 AAC audio is a new standard made popular with iPod/iTunes. It claims to offer better compression and quality over MP3.";
		private const String OGG_HELP = "OGG Vorbis is a free lossy audio format. It provides all the same features as MP3, even offering better quality at lower bitrates.";
		private const String WMA_HELP = "Windows Media Audio is Microsoft's audio format. This format is favorite of the recording industry, as it offers Digital Rights(Encryption) on audio.";
		private const String PCM_HELP = "WAV files hold the raw audio data. This format is just a direct copy of the data on the CD with extra data to make it playable as a file.";
		private const String FLAC_HELP = "FLAC is the Free Lossless Audio Codec. This format does not lose any data when encoding, creating perfect copies, although the file size is considerably larger.";
		private const String APE_HELP = "Monkey's Audio is a popular lossless format. Monkey's Audio has the best compression ratio available out of the lossless codecs.";
		private const String AIFF_HELP = "AIFF is a popular audio format on Apple Computers. It is similiar to WAV files in that the file contains raw audio data.";
		private const String AU_HELP = "Sun Audio is a audio format found on UNIX machines. It also contains the raw audio data found on the CD.";
		/// <summary>
		/// CreateStatusBar reads these images by position, so the order must stay previous, play,
		/// stop, pause, next.
		/// </summary>
		private static String[] PLAYER_IMAGES = new String[]{"prev.gif","play.gif","stop.gif","pause.gif","next.gif"};
		private static String[] SLIDER_IMAGES = new String[]{"slider-unpressed.gif","slider-mouseover.gif","slider-pressed.gif"};
		/// <summary>
		/// Listed in the same order as the output type names given in CreateOptionBox, so each type
		/// sits beside its own icon.
		/// </summary>
		private static String[] OUTPUT_IMAGES = new String[]{"mp3.gif","mp4.gif","ogg.gif","wma.gif","flac.gif","monkey.gif","wav.gif","aiff.gif","au.gif"};
		private static String[] DRIVE_IMAGES = new String[]{"cdrom.gif"};	
		/// <summary>
		/// True only while ConvertFilesClick runs its track loop; RefreshView locks the options and
		/// menu and swaps the player controls for the progress bar.
		/// </summary>
		private bool mboolConverting = false;
		/// <summary>
		/// Set from the Cancel button or on closing; CdReadProgress folds it into the read's cancel
		/// flag, and the convert loop checks it after each track.
		/// </summary>
		private bool mboolCancelConvert = false;
		/// <summary>
		/// Set together with the cancel flag when the window is closed during a conversion; the
		/// convert loop then closes the form once the current track is stopped.
		/// </summary>
		private bool mboolCloseWindow = false;
		/// <summary>
		/// Set when a FreeDB query fails, so the OpenCD call that follows does not query again at
		/// once; OpenCD clears it after listing the tracks under plain names.
		/// </summary>
		private bool mboolFailedCDDB = false;
		/// <summary>
		/// True only when the open disc has at least one audio track; the track list, album fields,
		/// volume and seeking all depend on it.
		/// </summary>
		private bool mboolUIEnabled = false;
		/// <summary>
		/// Set just before the drive combo's index is changed in code, so the change handler
		/// returns at once instead of reopening the CD, which would call RefreshDriveList again.
		/// </summary>
		private bool mboolSkipSelection = false;
		/// <summary>
		/// True only while UpdateTrackTime moves the position slider, so SetTrackPosition does not
		/// treat that move as a seek.
		/// </summary>
		private bool mboolUpdateTime = false;
		/// <summary>
		/// True while the position slider is held; UpdateTrackTime then leaves the label and slider
		/// alone, and PreviewPosition shows the time being dragged to.
		/// </summary>
		private bool mboolTrackMouseDown = false;
		private ImageComboBox moCBDrives,moOutputTypes;
		private GroupBox moGBCDCtrls,moGBOptions,moGBCDInfo;
		private TextBoxEx moArtistName,moAlbumName,moGenreName,moAlbumYear;
		private ListViewEx moTracks;
		private ProgressBarEx moProgress;
		private HSkinnedSlider moVolume,moTrackPos;
		private ButtonEx moCancel,moEncodeConfig,moPlay,moStop,moPause,moPrev,moNext,moVolPic;
		private ContextMenu moListViewRClick;
		private Label moTrackTime;
		/// <summary>
		/// The writer for the file being made; WriteWaveData pushes each block of read audio into
		/// it, and CloseWriter closes it and sets it back to null.
		/// </summary>
		private AudioWriter moWriter = null;
		private DescribeForm moHelpForm;
		private StatusBarEx moStatus;
		private MenuBar moMenuBar;
		private ButtonEx moDriveAction;
		private CDDrive moDrive;
		private CDPlayer moPlayer;
		/// <summary>
		/// Holds every option map keyed by its TYPE. LoadConfig stores each default map it creates
		/// here, so SaveXMLOptions writes defaults back to the file as well.
		/// </summary>
		private Hashtable moFormOptions;
		private OptionMap moOptions,moMP3Options,moWMAOptions,moOGGOptions,moMP4Options,moFLACOptions,moAPEOptions;

		/// <summary>
		/// The image name goes to the base form; all controls and options are set up in
		/// InitializeComponent.
		/// </summary>
		public RaptorForm(String fsAppImage) : base(fsAppImage)
		{
			InitializeComponent();
		}


		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the UI thread. A second launch does
		/// not open another window: it brings the running instance forward and exits.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			using(Win32Process.SingleProgramInstance instance = new Win32Process.SingleProgramInstance("Raptor"))
			{
				if(instance.IsSingleInstance)
					Application.Run(new RaptorForm("app.gif"));
				else
					instance.RaiseOtherProcess();
			}
		}

		/// <summary>
		/// Stops any CD playback before the form is torn down.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && moPlayer != null )
			{
				moPlayer.Stop();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// LoadConfig must run first: it sets the theme, and CreateOptionBox reads the default
		/// output type from the main options.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			
			LoadConfig();//Load Configuration options
			CreateMenuBar();
			CreateStatusBar();
			CreateTrackInfo();
			CreateOptionBox();
			CreateTrackList();

			this.Text = "Raptor Audio";
			this.Size = new Size(730,500);
			this.Icon = new Icon(this.GetType().Assembly.GetManifestResourceStream("app.ico"));

			//Event registration for form
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainWindow_Closing);
			this.Load += new System.EventHandler(this.MainWindow_Load);

			this.ResumeLayout(false);
		}

		/// <summary>
		/// Each format's settings are looked up by its TYPE key; a missing entry is replaced with a
		/// default map and stored back so that it is saved later.
		/// </summary>
		private void LoadConfig()
		{
			XMLOptions option = new XMLOptions();
			this.moFormOptions = option.ReadXMLIntoHash(this.GetRootPath() + "\\" + CONFIGXML);
			this.moOptions = (OptionMap)moFormOptions[MainOptionMap.TYPE];//Main Settings
			if(this.moOptions == null)
			{
				this.moOptions = new MainOptionMap();
				moFormOptions[MainOptionMap.TYPE] = moOptions;
			}
			this.moMP3Options = (OptionMap)moFormOptions[MP3OptionMap.TYPE];//MP3 Settings
			if(this.moMP3Options == null)
			{
				this.moMP3Options = new MP3OptionMap();
				moFormOptions[MP3OptionMap.TYPE] = moMP3Options;
			}
			this.moWMAOptions = (OptionMap)moFormOptions[WMAOptionMap.TYPE];//WMA Settings
			if(this.moWMAOptions == null)
			{
				this.moWMAOptions = new WMAOptionMap();
				moFormOptions[WMAOptionMap.TYPE] = moWMAOptions;
			}
			this.moOGGOptions = (OptionMap)moFormOptions[OGGOptionMap.TYPE];//OGG Settings
			if(this.moOGGOptions == null)
			{
				this.moOGGOptions = new OGGOptionMap();
				moFormOptions[OGGOptionMap.TYPE] = moOGGOptions;
			}
			this.moMP4Options = (OptionMap)moFormOptions[MP4OptionMap.TYPE];//MP4 Settings
			if(this.moMP4Options == null)
			{
				this.moMP4Options = new MP4OptionMap();
				moFormOptions[MP4OptionMap.TYPE] = moMP4Options;
			}
			this.moFLACOptions = (OptionMap)moFormOptions[FLACOptionMap.TYPE];//FLAC Settings
			if(this.moFLACOptions == null)
			{
				this.moFLACOptions = new FLACOptionMap();
				moFormOptions[FLACOptionMap.TYPE] = moFLACOptions;
			}
			this.moAPEOptions = (OptionMap)moFormOptions[APEOptionMap.TYPE];//APE Settings
			if(this.moAPEOptions == null)
			{
				this.moAPEOptions = new APEOptionMap();
				moFormOptions[APEOptionMap.TYPE] = moAPEOptions;
			}
			this.setTheme(this.moOptions);
		}

		/// <summary>
		/// Each menu option runs its handler when clicked; the bar is disabled while a conversion
		/// runs.
		/// </summary>
		private void CreateMenuBar()
		{
			this.moMenuBar = new MenuBar();
			moMenuBar.Font = FontUtil.INFOFONT;
			moMenuBar.Location = new Point(0,17);
			moMenuBar.AddOption("Convert",new EventHandler(ConvertClicked));
			moMenuBar.AddOption("Options",new EventHandler(SetOptions));
			moMenuBar.AddOption("FreeDB",new EventHandler(QueryCDDBClicked));
			moMenuBar.AddOption("About",new EventHandler(AboutClicked));
			this.Controls.Add(this.moMenuBar);
		}

		/// <summary>
		/// Builds the status bar, which holds both the player controls and the conversion progress
		/// and Cancel button; RefreshView shows one set or the other.
		/// </summary>
		private void CreateStatusBar()
		{
			//Loading Images for the buttons
			ImageList buttonList = WindowUtil.CreateImageList(this,PLAYER_IMAGES,new Size(12,12));
			ImageList sliderList = WindowUtil.CreateImageList(this,SLIDER_IMAGES,new Size(13,15));
			Bitmap background = new Bitmap(Image.FromStream(this.GetType().Assembly.GetManifestResourceStream("toolbarbackground.gif")));

			//Sliders
			this.moVolume = WindowUtil.CreateHSkinnedSlider(background, sliderList,new Point(580,4), new Size(55,5),0,100,0);
			this.moTrackPos = WindowUtil.CreateHSkinnedSlider(background, sliderList, new Point(390,4), new Size(75,3),0,100,0);
			// The 0 to 100 range given at creation is widened to 0 to 65535, the range read from
			// CDPlayer.GetVolume in OpenCD and passed to SetVolume in ChangeVolume.
			this.moVolume.Minimum = 0;
			this.moVolume.Maximum = 65535;
			this.moVolume.ValueChanged += new EventHandler(this.ChangeVolume);
			// Press, drag and release on the position slider make a seek: the press freezes timed
			// updates, dragging previews the time, and the release plays from the new second.
			this.moTrackPos.MouseDown += new MouseEventHandler(SetMouseDown);
			this.moTrackPos.MouseMove += new MouseEventHandler(PreviewPosition);
			this.moTrackPos.MouseUp += new MouseEventHandler(SetTrackPosition);
			// Stays hidden until PlayTrack sets its range to the track length in seconds.
			this.moTrackPos.Visible = false;

			this.moProgress = new ProgressBarEx();
			moProgress.Location = new Point(550,4);
			moProgress.Size = new Size(100,12);
			moProgress.TabIndex = 7;
			moProgress.ForeColor = Color.Gray;
			moProgress.BackColor = WindowUtil.LCDCOLOR;
			moProgress.Font = FontUtil.PROGRESSFONT;

			//Track Time Label
			moTrackTime = WindowUtil.CreateLabel(new Point(470,5),"",new Size(70,13),4);
			moTrackTime.Visible = false;
			moTrackTime.Font = FontUtil.INFOFONT;

			//Status Bar Cancel Button
			this.moCancel = WindowUtil.CreateButton(new Point(660,3),"Cancel",new Size(55,12),1,new EventHandler(this.CancelClicked));

			//Volume Button
			this.moVolPic = WindowUtil.CreateImageButton(Image.FromStream(this.GetType().Assembly.GetManifestResourceStream("volume.gif")),new Point(565,4),new EventHandler(openOutput));

			//Control Buttons


			this.moPrev = WindowUtil.CreateImageButton(buttonList.Images[0],new Point(656,4),new EventHandler(this.PrevTrack));
			this.moPlay = WindowUtil.CreateImageButton(buttonList.Images[1],new Point(670,4),new EventHandler(this.PlayTrack)); 
			this.moStop = WindowUtil.CreateImageButton(buttonList.Images[2],new Point(684,4),new EventHandler(this.StopTrack)); 
			this.moPause = WindowUtil.CreateImageButton(buttonList.Images[3],new Point(698,4),new EventHandler(this.Pause)); 
			this.moNext = WindowUtil.CreateImageButton(buttonList.Images[4],new Point(712,4),new EventHandler(this.NextTrack)); 	
		
			//Status Bar
			moStatus = new StatusBarEx();
			moStatus.Font = FontUtil.INFOFONT;
			// Clicking the status bar opens the output folder, but only while it shows the
			// conversion summary; openOutput checks this.
			moStatus.Click += new EventHandler(openOutput);
			this.moStatus.Controls.AddRange(new Control[]{
															 moTrackPos
															,moTrackTime,moVolume,moVolPic,moPrev,moPlay,moStop,moPause,moNext
															,moProgress,moCancel
														 });
			this.Controls.Add(this.moStatus);
		}
		
		/// <summary>
		/// The four text boxes feed the file tags in GetNewWriter and the %A, %L, %G and %Y
		/// placeholders of the output path; FreeDB results fill them.
		/// </summary>
		private void CreateTrackInfo()
		{
			this.moArtistName = WindowUtil.CreateTextBox(new Point(65,20),new Size(250,15),0);
			this.moAlbumName = WindowUtil.CreateTextBox(new Point(65,50),new Size(250,15),1);
			this.moGenreName = WindowUtil.CreateTextBox(new Point(65,80),new Size(125,15),2);
			this.moAlbumYear = WindowUtil.CreateTextBox(new Point(263,80),new Size(52,15),3);

			moGBCDInfo = WindowUtil.CreateGroupBox(new Point(30,50),new Size(330,110),"Track Information",6);
			moGBCDInfo.Controls.AddRange(new Control[]{
															moAlbumYear,moGenreName,moAlbumName,moArtistName
															,WindowUtil.CreateLabel(new Point(220,83),"Year:",new Size(40,16),4)
															,WindowUtil.CreateLabel(new Point(10,83),"Genre:",new Size(64,16),4)
															,WindowUtil.CreateLabel(new Point(9,53),"Album:",new Size(64,16),4)
															,WindowUtil.CreateLabel(new Point(14,23),"Artist:",new Size(64,16),4)
													   });
			this.Controls.Add(this.moGBCDInfo);

		}

		/// <summary>
		/// Builds the options group with the drive combo, the output type combo, and the Configure
		/// and Eject buttons.
		/// </summary>
		private void CreateOptionBox()
		{
			this.moEncodeConfig = WindowUtil.CreateButton(new Point(247,55),"Configure",new Size(70,14),2,new EventHandler(SetEncoderConfig));
			this.moDriveAction = WindowUtil.CreateButton(new Point(247,23),"Eject",new Size(70,14),1,new EventHandler(DriveAction_Click));
			this.moCBDrives = WindowUtil.CreateImageComboBox(new Point(100,20),new Size(140,20),new EventHandler(comboBoxDrives_SelectedIndexChanged),WindowUtil.CreateImageList(this,DRIVE_IMAGES,new Size(16,16)),null,0);
			this.moOutputTypes = WindowUtil.CreateImageComboBox(new Point(100,51),new Size(140,20),new EventHandler(this.outputTypeChanged),WindowUtil.CreateImageList(this,OUTPUT_IMAGES,new Size(16,16)),new Object[]{"MP3","M4A","OGG","WMA","FLAC","APE","WAV","AIFF","AU"},1);
			// Selects the output type saved in the options; SaveXMLOptions stores the current type
			// back under the same key on closing.
			this.moOutputTypes.Text = (String)moOptions[MainOptionMap.DEFAULTOUT];

			//Validation Labels
			Label typeValidationLbl = WindowUtil.CreateLabel(new Point(9,53),"Output Type:",new Size(90,16),4);
			typeValidationLbl.MouseHover += new EventHandler(this.CreateHelpBox);
			typeValidationLbl.MouseLeave += new EventHandler(this.DestroyHelpBox);


			moGBOptions = WindowUtil.CreateGroupBox(new Point(370,50),new Size(330,110),"Options",6);
			moGBOptions.Controls.AddRange(new Control[]{
														  this.moEncodeConfig,moOutputTypes,typeValidationLbl,moDriveAction,moCBDrives
														  ,WindowUtil.CreateLabel(new Point(8,22),"Input Device:",new Size(90,16),1)
											  });
			this.Controls.Add(this.moGBOptions);
		}

		/// <summary>
		/// Builds the track list with its right-click menu. The Title column becomes both the file
		/// name and the tag title, and the length column is read back by GetSeconds; the group
		/// stays disabled until RefreshView finds a readable CD.
		/// </summary>
		private void CreateTrackList()
		{
			moListViewRClick = new ContextMenu();
			
			moListViewRClick.MenuItems.AddRange(new MenuItem[]{
																   WindowUtil.CreateMenuItem("Convert",new EventHandler(ConvertTrack),0)
																   ,WindowUtil.CreateMenuItem("Rename",new EventHandler(RenameTrack),1)
																   ,WindowUtil.CreateMenuItem("Select All",new EventHandler(SelectAll),2)
																   ,WindowUtil.CreateMenuItem("Unselect All",new EventHandler(UnselectAll),3)
															  });
			moTracks = WindowUtil.CreateListView(new ColumnHeader[]{
																	   WindowUtil.CreateColumnHeader("Track",65)
																	   ,WindowUtil.CreateColumnHeader("Title",453)
																	   ,WindowUtil.CreateColumnHeader("Track Length(Minutes)",254)
																  },1);
			this.moTracks.EnabledChanged +=new EventHandler(this.TracksEnabledChanged);
			this.moTracks.SelectedIndexChanged+=new EventHandler(this.TracksSelectedChanged);
			this.moTracks.ContextMenu = moListViewRClick;

			this.moGBCDCtrls = WindowUtil.CreateGroupBox(new Point(30,170),new Size(670,280),"Tracks",5);
			this.moGBCDCtrls.Enabled = false;
			this.moGBCDCtrls.Controls.Add(moTracks);
			this.Controls.Add(moGBCDCtrls);
		}
	
		#region Event Registrations
		/// <summary>
		/// Drive events are hooked here rather than in the constructor; picking index 0 fires the
		/// combo's change handler, which opens that drive's CD.
		/// </summary>
		private void MainWindow_Load(object sender, System.EventArgs e)
		{
			this.moDrive = new CDDrive();
			this.moDrive.CDInserted += new EventHandler(m_Drive_CDInserted);
			this.moDrive.CDRemoved += new EventHandler(m_Drive_CDRemoved);
			this.RefreshDriveList();
			if(moCBDrives.Items.Count > 0)
				moCBDrives.SelectedIndex = 0;
		}

		/// <summary>
		/// Each entry reads like "CDROM (E:)", a shape OpenCD relies on to get the drive letter
		/// back; a drive without a name is shown as CDROM.
		/// </summary>
		private void RefreshDriveList()
		{
			this.moCBDrives.Items.Clear();
			char[] drives = CDDrive.GetCDDriveLetters();
			String driveName;
			foreach(char drive in drives)
			{
				driveName = CDDrive.GetDriveName(drive);
				if(driveName == null || driveName.Length < 1)
					driveName = "CDROM";
				this.moCBDrives.Items.Add(driveName + " (" + drive + ":)");
			}
		}

		/// <summary>
		/// Rebuilds the list and selects the same position again without reopening the CD, so names
		/// that change with the disc are updated.
		/// </summary>
		private void RefreshDriveList(int fiIndex)
		{
			this.RefreshDriveList();
			// A drive that has gone from the end of the list leaves none chosen.
			if(this.moCBDrives.Items.Count > fiIndex)
			{
				mboolSkipSelection = true;
				this.moCBDrives.SelectedIndex = fiIndex;
			}
		}

		/// <summary>
		/// The only place that derives control state from mboolConverting and mboolUIEnabled, so
		/// the handlers call it after changing either flag.
		/// </summary>
		private void RefreshView()
		{
			// The track list and album fields need a readable CD and no conversion running.
			// Options and the menu bar are locked only while converting.
			this.moGBCDCtrls.Enabled = !this.mboolConverting & this.mboolUIEnabled;
			this.moGBOptions.Enabled = !this.mboolConverting;
			this.moMenuBar.Enabled = !this.mboolConverting;
			this.moGBCDInfo.Enabled = !this.mboolConverting & this.mboolUIEnabled;
			if(moVolume != null)
				this.moVolume.Enabled = !this.mboolConverting & this.mboolUIEnabled;

			if(moProgress != null && moCancel != null)
			{
				// While converting, the progress bar and Cancel replace every player control;
				// afterwards the seek slider and time label stay hidden until PlayTrack shows
				// them.
				if(this.mboolConverting)
				{
					this.moProgress.Visible = true;
					this.moCancel.Visible = true;
					this.moTrackPos.Visible = false;
					this.moTrackTime.Visible = false;
					this.moVolume.Visible = false;
					this.moVolPic.Visible = false;
					this.moPrev.Visible = false;
					this.moPlay.Visible = false;
					this.moStop.Visible = false;
					this.moPause.Visible = false;
					this.moNext.Visible = false;
				}
				else
				{
					this.moProgress.Visible = false;
					this.moCancel.Visible = false;
					this.moVolume.Visible = true;
					this.moVolPic.Visible = true;
					this.moPrev.Visible = true;
					this.moPlay.Visible = true;
					this.moStop.Visible = true;
					this.moPause.Visible = true;
					this.moNext.Visible = true;
				}
			}
		}

		/// <summary>
		/// A change made in code by RefreshDriveList is skipped once; a change by the user stops
		/// playback, clears the album and reopens the new drive.
		/// </summary>
		private void comboBoxDrives_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(mboolSkipSelection)
			{
				mboolSkipSelection = false;
				return;
			}

			StopTrack();
			this.ResetAlbumInfo();
			this.mboolUIEnabled = false;
			this.moDriveAction.Text = "Eject";
			this.OpenCD();
			this.moDriveAction.Refresh();
			this.RefreshView();
		}

		/// <summary>
		/// WAV, AIFF and AU are written without encoder settings, so Configure is disabled for
		/// them.
		/// </summary>
		private void outputTypeChanged(object sender, System.EventArgs e)
		{
			if(moOutputTypes.Text == "WAV" || moOutputTypes.Text == "AIFF" || moOutputTypes.Text == "AU")
				moEncodeConfig.Enabled = false;
			else
				moEncodeConfig.Enabled = true;
		}
        
		private void ResetAlbumInfo()
		{
			this.moTracks.Items.Clear();
			this.moArtistName.Text = "";
			this.moAlbumName.Text = "";
			this.moGenreName.Text = "";
			this.moAlbumYear.Text = "";
		}

		/// <summary>
		/// Opens the drive shown in the combo, reads its table of contents, and fills the album
		/// fields and track list, from FreeDB when enabled and otherwise with plain track names.
		/// </summary>
		private void OpenCD()
		{
			int liRet = 0;
			if(this.moCBDrives.Text != null && this.moCBDrives.Text.Trim().Length > 0)
			{
				// An empty separator array makes Split break on whitespace; for "CDROM (E:)" the
				// last token is "(E:)", which becomes "E" after the two replaces.
				String[] driveAry = this.moCBDrives.Text.Split(new Char[]{});
				String idDrive = driveAry[driveAry.Length-1].Replace("(","").Replace(":)","");
				
				if(moDrive.Open(idDrive.ToCharArray()[0]))
				{
					moStatus.Text = "Reading TOC";
					
					if(moDrive.Refresh())
					{
						// A disc with no audio tracks leaves the interface disabled even though it
						// was read.
						if(moDrive.GetNumAudioTracks() >= 1)
						{
							moPlayer = new CDPlayer(this.moDrive);
							this.moVolume.Value = moPlayer.GetVolume();
							this.mboolUIEnabled = true;
							moStatus.Text = "CD Ready";
							// Queries only when the option reads TRUE in any case and no query has
							// just failed.
							if(!this.mboolFailedCDDB && moOptions[MainOptionMap.QUERYCDDB] != null && ((String)moOptions[MainOptionMap.QUERYCDDB]).ToUpper().Equals("TRUE"))
								liRet = setCDDBInfo();
							// Zero means FreeDB gave nothing, either because it was skipped or
							// because it failed, so every audio track is listed under a plain
							// "TrackN" name; data tracks are skipped.
							if(liRet == 0)
							{
								int liNumTracks = moDrive.GetNumTracks();

								for(int liTrack = 1;liTrack <= liNumTracks;liTrack++)
									if(moDrive.IsAudioTrack(liTrack))
										AddListViewTrack(moDrive.TrackSize(liTrack),liTrack);
								this.mboolFailedCDDB = false;
							}
						}
						else
						{
							moStatus.Text = "Invalid Audio CD";
							this.mboolUIEnabled = false;
						}
					}
					else
						moStatus.Text = "No CD found";	
				}
				else
					moStatus.Text = "CD drive could not be opened";


				this.moProgress.Value = 0;
				this.RefreshView();
				// Reselecting the same index under mboolSkipSelection refreshes the drive names
				// without starting another open.
				this.RefreshDriveList(this.moCBDrives.SelectedIndex);
			}
		}

		/// <summary>
		/// Loads and reopens the disc if the drive is ejected; otherwise clears the album and
		/// ejects it.
		/// </summary>
		private void DriveAction_Click(object sender, System.EventArgs e)
		{
			this.moProgress.Value = 0;
			if(this.moDrive.IsEjected())
			{
				this.moDrive.LoadCD();
				this.OpenCD();
				this.RefreshView();
			}
			else
			{
				ResetAlbumInfo();
				this.moDrive.EjectCD();
				this.RefreshView();
			}
		}
		

		private void TracksSelectedChanged(object sender, System.EventArgs e)
		{
			RefreshView();
		}

		private void TracksEnabledChanged(object sender, System.EventArgs e)
		{
			RefreshView();
		}

		/// <summary>
		/// Called during a track read. For example, 350000 of 700000 bytes read gives 50 percent.
		/// DoEvents lets the window handle clicks during the read, so Cancel can be pressed, and
		/// once the cancel flag is set it stays on the read.
		/// </summary>
		private void CdReadProgress(object sender, ReadProgressEventArgs ea)
		{
			UInt64 llPercent = (ea.BytesRead * 100) / ea.Bytes2Read;
			this.moProgress.Value = (int)llPercent;

			Application.DoEvents();
			ea.CancelRead |= this.mboolCancelConvert;
		}

		/// <summary>
		/// Receives each block of raw CD audio from ReadTrack and passes it to the current writer;
		/// with no writer the block is dropped.
		/// </summary>
		public void WriteWaveData(Object sender, DataReadEventArgs ea)
		{ 
			if(this.moWriter != null)
				this.moWriter.Write(ea.Data,0,(int)ea.DataSize);
		}

		/// <summary>
		/// Creates the output file and a writer for the selected type; returns null when the file
		/// cannot be created, which the caller reports as denied write permission.
		/// </summary>
		private AudioWriter GetNewWriter(String fsName,String fsTrackName,int fiTrack)
		{
			Stream loStream=null;
			try 
			{ 
				loStream = new FileStream(fsName,FileMode.Create,FileAccess.Write); 
			}
			catch(Exception)
			{ 
				return null;
			}
			ID3v2 id3val2 = new ID3v2();
			id3val2.Artist = moArtistName.Text;
			id3val2.Album = moAlbumName.Text;
			id3val2.Title = fsTrackName;
			id3val2.Genre = moGenreName.Text;
			id3val2.Year = moAlbumYear.Text;
			id3val2.Track = fiTrack+"";
			
			// An ID3v2 tag is put at the front of the stream before the MP3 encoder only when an
			// artist name is given.
			if(moOutputTypes.Text == "MP3")
			{
				if(moArtistName.Text != null && moArtistName.Text.Trim().Length > 0)
					id3val2.WriteID3ToStream(loStream);

				moWriter = new Mp3Writer(loStream,fsName,(MP3OptionMap)moMP3Options);
			}
			else if(moOutputTypes.Text == "OGG")
				moWriter=new VorbisWriter(loStream,id3val2,(OGGOptionMap)moOGGOptions);
			else if(moOutputTypes.Text == "FLAC")
				moWriter = new flacWriter(loStream,id3val2,(FLACOptionMap)moFLACOptions);
			else if(moOutputTypes.Text == "M4A")
			{
				// The M4A and APE writers open the file by its name themselves, so the stream
				// opened above is closed first.
				loStream.Close();
				moWriter = new MP4Writer(fsName,id3val2,(MP4OptionMap)moMP4Options);
			}
			else if(moOutputTypes.Text == "WMA")
				moWriter=new WmaWriter(loStream,id3val2,(WMAOptionMap)moWMAOptions);
			else if(moOutputTypes.Text == "APE")
			{
				loStream.Close();
				moWriter = new apeWriter(fsName,id3val2,(APEOptionMap)moAPEOptions);
			}
			else if(moOutputTypes.Text == "AIFF")
				moWriter = new AiffWriter(loStream);
			else if(moOutputTypes.Text == "AU")
				moWriter = new AUWriter(loStream);
			else
			{
				// Any other type falls back to WAV at CD audio's own layout of 44100 Hz, 16 bits
				// and 2 channels.
				WaveFormat lwavFormat = new WaveFormat(44100, 16, 2);
				moWriter=new WaveWriter(loStream, lwavFormat);
			}

			return moWriter;
		}

		/// <summary>
		/// Gives the file extension for the selected type, with wav as the fallback just as
		/// GetNewWriter falls back to WaveWriter.
		/// </summary>
		private String GetExtension()
		{
			if (moOutputTypes.Text == "MP3"){
				return "mp3";
			
			}else if(moOutputTypes.Text == "OGG"){ 
				return "ogg";

			}else if(moOutputTypes.Text == "FLAC"){
				return "flac";

			} else if(moOutputTypes.Text == "M4A"){
				return "m4a";

			}else if(moOutputTypes.Text == "WMA"){
				return "wma";

			}else if(moOutputTypes.Text == "APE"){
				return "ape";

			}else if (moOutputTypes.Text == "AIFF"){
				return "aiff";

			}else if(moOutputTypes.Text == "AU"){
				return "au";

			}else{
				return "wav";

			}
		}

		/// <summary>
		/// Builds the full file path. For example, with OUTDIR "Output", format "%A/%L/%N - %T" and
		/// track 3 "Song" by "Band" from "Album", the folder becomes the program folder plus
		/// \Output\Band\Album and the file "03 - Song.mp3".
		/// </summary>
		private String GetOutputPath(String fsTrackName,int fiTrack)
		{
			String lsRootPath = (String)moOptions[MainOptionMap.OUTDIR];
			String lsOutputFormat = (String)moOptions[MainOptionMap.CREATEDIR];
			String lsPath =  null;
			String lsName =  null;
			if(lsRootPath == null || lsRootPath.Trim().Length < 1)
				lsRootPath = "Output";

			lsRootPath =  GetFullPath(lsRootPath);//This is so that we don't have to worry
												   //about the Directory of current app

			if(lsOutputFormat != null)
			{
				// Forward slashes become backslashes, so both can separate folders in the format;
				// every part but the last names a folder and the last names the file.
				lsOutputFormat = lsOutputFormat.Replace('/','\\');
				lsOutputFormat = parseOutputFormat(lsOutputFormat,fsTrackName,fiTrack);
				String[] lsaPath = lsOutputFormat.Split(new Char[]{'\\'});

				//Parse Path
				for(int liIdx=0;liIdx<lsaPath.Length-1;liIdx++)
				{
					if(liIdx != 0)
						lsPath += "\\";
					lsPath += lsaPath[liIdx];
				}
				lsName = lsaPath[lsaPath.Length-1];

				if(lsPath != null && lsPath.Trim().Length > 0)
					lsRootPath = lsRootPath+"\\"+lsPath;
			}

			// A format that ends with a separator, or no format at all, leaves the file named
			// after the track title.
			if(lsName == null || lsName.Trim().Length < 1) //Set the File Name
				lsName = fsTrackName;

			lsRootPath = GetValidPath(lsRootPath);
			lsName = GetValidFile(lsName);

			// CreateDirectory also makes any missing parent folders.
			if(!Directory.Exists(lsRootPath))
				Directory.CreateDirectory(lsRootPath);

			return lsRootPath+"\\"+lsName+"."+GetExtension();
		}

		private void ConvertClicked(Object foSender,System.EventArgs foEventArgs)
		{
			this.ConvertFilesClick();
		}

		private void QueryCDDBClicked(Object foSender,System.EventArgs foEventArgs)
		{
			this.queryCDDBClick();
		}

		/// <summary>
		/// Converts every checked track in list order, checking all of them first if none is
		/// checked. The disc is locked for the whole run and each track is read synchronously on
		/// the UI thread.
		/// </summary>
		private void ConvertFilesClick()
		{
			this.StopTrack();
			if(moTracks.CheckedItems.Count == 0)//If none are selected toggle all of them to on.
				toggleCheckItems(true);
			double tmpdTotalTime = 0;
			String lsError = null;
			this.mboolConverting = true;
			this.moDrive.LockCD();
			for(int i=0;i<this.moTracks.CheckedItems.Count;i++)
			{
				// The track number is the list position plus one.
				int tiTrackNum = this.moTracks.CheckedItems[i].Index + 1;
				try
				{
					String lsTrackName = GetValidFile(this.moTracks.CheckedItems[i].SubItems[1].Text);
					String tmpsFile = GetOutputPath(lsTrackName,tiTrackNum);
					moWriter = GetNewWriter(tmpsFile,lsTrackName,tiTrackNum);

					if(moWriter == null)
					{
						moStatus.Text = "Write permission denied on "+tmpsFile;
						this.moProgress.Value = 0;
						break;
					}

					this.moStatus.Text = "Writing " + this.GetMaxString(tmpsFile,70);
					RefreshView();

					DateTime tmpdEncodeStart = DateTime.Now;

					int tiRC = -1;
					int tiErrors = 0;
					//This is for DAE errors
					while(tiRC < 0 && tiErrors++< 3)
					{
						tiRC = moDrive.ReadTrack(tiTrackNum,new CdDataReadEventHandler(this.WriteWaveData),new CdReadProgressEventHandler(this.CdReadProgress));
						if(tiRC < 0)
						{
							Thread.Sleep(500);
							moDrive.Refresh();
						}

					}

					// Only a positive result counts as a good read; zero or less after the
					// attempts is reported as a read error.
					if(tiRC > 0)
					{
						TimeSpan tmpdDiff = DateTime.Now - tmpdEncodeStart;
						tmpdTotalTime += tmpdDiff.TotalSeconds;
						// A cancel makes the read stop early, so the part-written file is closed
						// as cancelled and deleted. mboolConverting is cleared before closing so
						// MainWindow_Closing does not refuse again.
						if(this.mboolCancelConvert)
						{
							this.CloseWriter(true);
							if(File.Exists(tmpsFile))
								File.Delete(tmpsFile);//Clean up incomplete files!!
							moStatus.Text = "Audio conversion canceled";
							this.mboolConverting = false;
							if(this.mboolCloseWindow)
								base.Close();
							break;
						}
					}
					else
					{
						// A track that cannot be read loses its partial file, but the loop goes on
						// to the next checked track.
						moStatus.Text = String.Format("There was an error reading track {0}",tiTrackNum);
						lsError = moStatus.Text;
						this.CloseWriter(true);
						if(File.Exists(tmpsFile))
							File.Delete(tmpsFile);//Clean up incomplete files!!
						this.moProgress.Value = 0;
					}
				}
				catch(Exception ex)
				{
					// A folder or writer that cannot be made stops the conversion like a denied write.
					moStatus.Text = ex.Message;
					this.moProgress.Value = 0;
					break;
				}
				finally
				{
					// After a good read the writer is still open and is closed normally here;
					// after a cancel or a read error CloseWriter has already set it to null.
					if(this.moWriter != null)//Just to make sure we close the stream 
											 //in the case if nothing is not read into it.
						this.CloseWriter(false);
				}

			}


			// The cancel flag is reset here so that the next conversion starts clear.
			if(this.mboolCancelConvert)
				this.mboolCancelConvert = false;
			else
			{
				// The summary counts checked items before they are unchecked, and shows only if
				// the progress bar moved; an error that stops the conversion resets it. A track that
				// could not be read before a later one was written keeps its error shown instead.
				// Clicking the summary opens the output folder.
				if(lsError != null && moProgress.Value > 0)
					moStatus.Text = lsError;
				else if(moProgress.Value > 0)
					moStatus.Text = String.Format("Converted {0} file(s) in {1} second(s). Click here to open output.",this.moTracks.CheckedItems.Count,(long)tmpdTotalTime);
			}
			// The disc is unlocked and the checks are cleared whatever the outcome.
			this.moDrive.UnLockCD();
			this.mboolConverting = false;

			toggleCheckItems(false);//This is for when the user tries to click them off

			RefreshView();
		}

		/// <summary>
		/// Stores the current output type as the default before writing all option maps to the
		/// config file.
		/// </summary>
		private void SaveXMLOptions()
		{
			XMLOptions option = new XMLOptions();
			moOptions[MainOptionMap.DEFAULTOUT] = moOutputTypes.Text;
			option.Save(moFormOptions,this.GetRootPath()+"\\"+CONFIGXML);
		}

        /// <summary>
        /// Closing is always refused while a conversion runs; answering Yes sets the flags that
        /// make the convert loop stop and close the window itself. Options are saved even when the
        /// close is refused.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(this.mboolConverting)
			{
				DialogResult ldrResult = MessageBox.Show("Are you sure you want to cancel?",this.Text,MessageBoxButtons.YesNo);
				if(ldrResult == DialogResult.Yes)
				{
					this.mboolCancelConvert = true;
					this.mboolCloseWindow = true;
				}
				e.Cancel = true;
			}
			this.SaveXMLOptions();
		}

		/// <summary>
		/// Called by the drive when a disc is inserted; the list is cleared before OpenCD refills
		/// it.
		/// </summary>
		private void m_Drive_CDInserted(object sender, System.EventArgs e)
		{
			this.moTracks.Items.Clear();
			this.moProgress.Value = 0;
			this.moStatus.Text = "Reading TOC";
			this.OpenCD();
			this.RefreshView();
		}
		/// <summary>
		/// Stops playback, clears the album and refreshes the drive names without reopening the
		/// drive.
		/// </summary>
		private void m_Drive_CDRemoved(object sender, System.EventArgs e)
		{
			StopTrack();
			this.ResetAlbumInfo();
			this.moProgress.Value = 0;
			this.moStatus.Text = "CD Removed";
			this.RefreshDriveList(this.moCBDrives.SelectedIndex);
			this.RefreshView();
		}

		private void SelectAll(object sender, System.EventArgs e)
		{
			toggleCheckItems(true);
		}

		private void UnselectAll(object sender, System.EventArgs e)
		{
			toggleCheckItems(false);
		}

		/// <summary>
		/// Saves options, discards any open writer as cancelled, then closes the form.
		/// </summary>
		private void FileExit_Clicked(Object foSender,System.EventArgs foEventArgs)
		{
			SaveXMLOptions();
			this.CloseWriter(true);
			base.Close();	
		}

		private void AboutClicked(Object foSender,System.EventArgs foEventArgs)
		{
			AboutForm loForm = new AboutForm();
			loForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			loForm.ShowDialog();
		}

		/// <summary>
		/// Only sets the flag; the read stops at its next progress event through CdReadProgress.
		/// </summary>
		private void CancelClicked(Object foSender,System.EventArgs foEventArgs)
		{
			if(this.mboolConverting)
			{
				DialogResult ldrResult = MessageBox.Show("Are you sure you want to cancel?",this.Text,MessageBoxButtons.YesNo);
				if(ldrResult == DialogResult.Yes)
				{
					this.mboolCancelConvert = true;
				}
			}
		}

		/// <summary>
		/// Checks the selected tracks in addition to any already checked, then converts every
		/// checked track.
		/// </summary>
		private void ConvertTrack(Object foSender, EventArgs foEventArgs)
		{
			this.StopTrack();
			for(int i=0;i<this.moTracks.SelectedItems.Count;i++)
				this.moTracks.SelectedItems[i].Checked = true;
			this.ConvertFilesClick();
		}

		private void RenameTrack(Object foSender, EventArgs foEventArgs)
		{
			// Renames the first selected track only, and nothing when none is selected.
			if(this.moTracks.SelectedItems.Count < 1)
				return;
			RenameTrackForm loForm = new RenameTrackForm(this.moTracks.SelectedItems[0].SubItems[1].Text);
			// The new title goes into the Title column, so it becomes both the file name and the
			// tag title of the next conversion.
			this.moTracks.SelectedItems[0].SubItems[1].Text = loForm.Rename();
		}

		/// <summary>
		/// The main options are replaced with whatever map the dialog returns.
		/// </summary>
		private void SetOptions(Object foSender, EventArgs foEventArgs)
		{
			OptionActionInputForm loForm = new OptionActionInputForm(moOptions,"Options");
			loForm.Owner = this;
			this.moOptions = loForm.ShowActionInput();
		}

		/// <summary>
		/// Opens the settings dialog for the selected type; WMA, OGG and M4A share the lossy dialog
		/// with parts disabled, and WAV, AIFF and AU have none.
		/// </summary>
		private void SetEncoderConfig(Object foSender,EventArgs foEventArgs)
		{
			ActionInputForm loForm = null;
			if(moOutputTypes.Text == "MP3")
				loForm = new LossyActionInputForm(moMP3Options,"MP3 Encoder Settings","mp3.gif");
			else if(moOutputTypes.Text == "WMA")
			{
				loForm = new LossyActionInputForm(moWMAOptions,"Windows Media Audio Settings","wma.gif");
				((LossyActionInputForm)loForm).EnableEncoder(false);
				((LossyActionInputForm)loForm).EnableVBRQuality(false);
				((LossyActionInputForm)loForm).EnableCBRBox(false);
			}
			else if(moOutputTypes.Text == "OGG")
			{
				loForm = new LossyActionInputForm(moOGGOptions,"Ogg Vorbis Encoder Settings","ogg.gif");
				((LossyActionInputForm)loForm).EnableEncoder(false);
				((LossyActionInputForm)loForm).EnableVBRQuality(false);
			}
			else if(moOutputTypes.Text == "M4A")
			{
				loForm = new LossyActionInputForm(moMP4Options,"MPEG4 Encoder Settings","mp4.gif");
				((LossyActionInputForm)loForm).EnableEncoder(false);
				((LossyActionInputForm)loForm).EnableVBRQuality(false);
				((LossyActionInputForm)loForm).EnableCBRBox(false);
			}
			else if(moOutputTypes.Text == "FLAC")
				loForm = new FLACActionInputForm(moFLACOptions,"FLAC Encoder Settings","flac.gif");
			else if(moOutputTypes.Text == "APE")
				loForm = new APEActionInputForm(moAPEOptions,"APE Encoder Settings","monkey.gif");

			if(loForm != null)
				loForm.ShowActionInput();
		}

		/// <summary>
		/// Shows the help window 20 pixels below the cursor for the current output type; a single
		/// window is reused and only its text and place change.
		/// </summary>
		private void CreateHelpBox(Object foSender, EventArgs foEventArgs)
		{
			String lsHelpString = null;

			Point loPos = new Point(Cursor.Position.X,Cursor.Position.Y);	
			loPos = this.PointToClient(loPos);
			loPos = this.PointToScreen(loPos);
			loPos.Y += 20;

			if(moOutputTypes.Text == "MP3")
				lsHelpString = MP3_HELP;
			else if(moOutputTypes.Text == "WMA")
				lsHelpString = WMA_HELP;
			else if(moOutputTypes.Text == "OGG")
				lsHelpString = OGG_HELP;
			else if(moOutputTypes.Text == "M4A")
				lsHelpString = MP4_HELP;
			else if(moOutputTypes.Text == "FLAC")
				lsHelpString = FLAC_HELP;
			else if(moOutputTypes.Text == "APE")
				lsHelpString = APE_HELP;
			else if(moOutputTypes.Text == "AIFF")
				lsHelpString = AIFF_HELP;
			else if(moOutputTypes.Text == "AU")
				lsHelpString = AU_HELP;
			else
				lsHelpString = PCM_HELP;


			if(moHelpForm == null)
				moHelpForm = new DescribeForm(lsHelpString);					
			else
				moHelpForm.HelpText = lsHelpString;

			moHelpForm.StartPosition = FormStartPosition.Manual;
			moHelpForm.Location = loPos;
			moHelpForm.Visible = true;
		}

		private void DestroyHelpBox(Object foSender, EventArgs foEventArgs)
		{
			if(moHelpForm != null)
				moHelpForm.Visible = false;
		}

		/// <summary>
		/// Acts only when the status shows the summary that ConvertFilesClick writes, which starts
		/// with "Converted "; the status then returns to "CD Ready".
		/// </summary>
		private void openOutput(Object foSender,EventArgs foEventArgs)
		{
			if(this.moStatus.Text.StartsWith("Converted "))
			{
				moStatus.Text = "CD Ready";
				Open(GetFullPath((String)moOptions[MainOptionMap.OUTDIR]));
			}
		}
		#endregion

		/// <summary>
		/// Adds one track under the plain name "TrackN". The length is the byte size divided by CD
		/// audio's 176400 bytes per second (44100 × 2 bytes × 2 channels); 42336000 bytes gives 240
		/// seconds, shown as "4:00".
		/// </summary>
		private void AddListViewTrack(UInt32 fiTrackSize,int fiTrackNum)
		{
			String lsTrackNum = getTrackNumber(fiTrackNum);

			WaveFormat loWav = new WaveFormat(44100, 16, 2);
			ListViewItem item = new ListViewItem(new String[]{
																 lsTrackNum
																 ,"Track"+fiTrackNum
																 ,GetMinutes(fiTrackSize/loWav.nAvgBytesPerSec)
															 },0);
			this.moTracks.Items.Add(item);
		}

		/// <summary>
		/// Checks or unchecks every track in the list.
		/// </summary>
		private void toggleCheckItems(Boolean fboolState)
		{
			for(int i=0;i<moTracks.Items.Count;i++)
				moTracks.Items[i].Checked = fboolState;
		}

		/// <summary>
		/// Formats seconds as minutes and two-digit seconds: 125 gives "2:05", 600 gives "10:00";
		/// minutes are not split into hours.
		/// </summary>
		private String GetMinutes(Int64 fiSeconds)
		{
			Int64 tiSeconds = fiSeconds%60;
			if(tiSeconds < 10)
				return(fiSeconds/60)+":0"+tiSeconds;
			else
				return(fiSeconds/60)+":"+tiSeconds;
		}

		/// <summary>
		/// Reverses GetMinutes: "4:05" gives 245 and "1:02:03" gives 3723; any other shape gives 0,
		/// and a part that is not a number makes int.Parse throw.
		/// </summary>
		private int GetSeconds(String fsTotalTime)
		{
			int liSeconds=0;
			String[] timeAry = fsTotalTime.Split(new Char[]{':'});
			if(timeAry.Length == 2)
			{
				liSeconds += int.Parse(timeAry[0]) * 60;
				liSeconds += int.Parse(timeAry[1]);
			}
			else if(timeAry.Length == 3)
			{
				liSeconds += int.Parse(timeAry[0]) * 3600;
				liSeconds += int.Parse(timeAry[1]) * 60;
				liSeconds += int.Parse(timeAry[2]);
			}
			return liSeconds;
		}

		private void PrevTrack(Object foSender, System.EventArgs foEventArgs)
		{
			PrevTrack();
		}

		/// <summary>
		/// Acts only while playing and not paused. The selected row stands for the current track,
		/// so with nothing selected the player's 1-based current track is selected first; before
		/// the first track it wraps to the last.
		/// </summary>
		private void PrevTrack()
		{
			if(moPlayer != null && moPlayer.IsPlaying() && !moPlayer.IsPaused())
			{
				//Trying to get real current selected index
				if(moTracks.SelectedItems.Count < 1)
					moTracks.Items[moPlayer.GetCurrentTrack()-1].Selected = true;

				int liNum = this.moTracks.SelectedItems[0].Index-1;
				moTracks.SelectedItems[0].Selected = false;
				if(liNum < 0)//First Track
					moTracks.Items[moTracks.Items.Count-1].Selected = true;
				else
					moTracks.Items[liNum].Selected = true;

				PlayTrack(0);
			}
			moTracks.Focus();
		}

		private void NextTrack(Object foSender, System.EventArgs foEventArgs)
		{
			NextTrack();
		}

		/// <summary>
		/// Same as PrevTrack but forward, wrapping from the last track to the first.
		/// </summary>
		private void NextTrack()
		{
			if(moPlayer != null && moPlayer.IsPlaying() && !moPlayer.IsPaused())
			{
				//Trying to get real current selected index
				if(moTracks.SelectedItems.Count < 1)
					moTracks.Items[moPlayer.GetCurrentTrack()-1].Selected = true;
				
				int liNum = this.moTracks.SelectedItems[0].Index+1;
				moTracks.SelectedItems[0].Selected = false;
				if(liNum >= moTracks.Items.Count)//Last Track
					moTracks.Items[0].Selected = true;
				else
					moTracks.Items[liNum].Selected = true;

				PlayTrack(0);
			}
			moTracks.Focus();
		}

		private void PlayTrack(Object foSender, EventArgs foEventArgs)
		{
			PlayTrack(0);
		}

		/// <summary>
		/// Resumes if paused, since calling Pause while paused is how playback continues. Otherwise
		/// plays the selected track, or the player's current one, or the first, from fiStart
		/// seconds, and sets the label to "elapsed/length" and the slider to the length in seconds.
		/// </summary>
		private void PlayTrack(int fiStart)
		{
			if(moPlayer != null && moTracks.Items.Count > 0)
			{
				if(moPlayer.IsPaused())
					moPlayer.Pause();
				else
				{
					if(moTracks.SelectedItems.Count < 1)
					{
						if(moPlayer.GetCurrentTrack() > 0)
							moTracks.Items[moPlayer.GetCurrentTrack()-1].Selected = true;
						else
							moTracks.Items[0].Selected = true;
					}					
					int liNum = this.moTracks.SelectedItems[0].Index+1;
					String lsTrackTime = moTracks.Items[liNum-1].SubItems[2].Text;
					moPlayer.Play(liNum, new PlayEventHandler(UpdateTrackTime),fiStart);
					moTrackTime.Visible = true;
					moTrackTime.Text = this.GetMinutes(fiStart)+"/"+lsTrackTime;
					moStatus.Text = "Playing "+moTracks.Items[liNum-1].SubItems[0].Text+" - "+moTracks.Items[liNum-1].SubItems[1].Text;
					moTrackPos.Minimum = 0;
					moTrackPos.Maximum = GetSeconds(lsTrackTime);
					this.moTrackPos.Visible = true;
				}
			}
			moTracks.Focus();
		}
		
		private void StopTrack(Object foSender, EventArgs foEventArgs)
		{
			StopTrack();
		}

		/// <summary>
		/// Hides the seek slider and time label and stops the player; does nothing to the player
		/// when no CD was opened.
		/// </summary>
		private void StopTrack()
		{
			if(moPlayer != null)
			{
				moTrackPos.Visible = false;
				moTrackTime.Visible = false;
				moStatus.Text = "CD Ready";
				moPlayer.Stop();
			}
			moTracks.Focus();
		}

		private void Pause(Object foSender, EventArgs foEventArgs)
		{
			Pause();
		}

		/// <summary>
		/// Pauses the player if there is one and returns focus to the list.
		/// </summary>
		private void Pause()
		{
			if(moPlayer != null)
				moPlayer.Pause();
			moTracks.Focus();
		}

		/// <summary>
		/// Called by the player with the elapsed seconds. At 125 seconds into a "4:00" track the
		/// label becomes "2:05/4:00" and the slider 125, and 0 is returned. When the elapsed text
		/// equals the length, the next row is selected, wrapping to the first, and its 1-based
		/// number is returned.
		/// </summary>
		private int UpdateTrackTime(int fiSeconds)
		{
			// While the slider is held, timed updates are ignored so they do not fight the drag.
			if(mboolTrackMouseDown)
				return 0;
			String lsCurrTime = moTrackTime.Text.Substring(moTrackTime.Text.IndexOf("/"));

			if(this.GetMinutes(fiSeconds) != lsCurrTime.Substring(1))
			{
				moTrackTime.Text = this.GetMinutes(fiSeconds)+lsCurrTime;
				this.mboolUpdateTime = true;
				this.moTrackPos.Value = fiSeconds;
				this.mboolUpdateTime = false;
			}
			else
			{
				int liNum;
				//Trying to get real current selected index
				if(moTracks.SelectedItems.Count < 1 && moPlayer != null)
					moTracks.Items[moPlayer.GetCurrentTrack()-1].Selected = true;

				// Index is 0-based, so adding 1 gives the current track number and adding 2 gives
				// the next one.
				liNum = this.moTracks.SelectedItems[0].Index+2;
				moTracks.SelectedItems[0].Selected = false;
				if(liNum > moTracks.Items.Count)//Last Track
					liNum = 1;
				moTracks.Items[liNum-1].Selected = true;
				moTrackTime.Visible = true;
				moTrackTime.Text = "0:00/"+moTracks.Items[liNum-1].SubItems[2].Text;

				moStatus.Text = "Playing "+moTracks.Items[liNum-1].SubItems[0].Text+" - "+moTracks.Items[liNum-1].SubItems[1].Text;
				return liNum;
			}
			return 0;
		}

		/// <summary>
		/// Volume changes reach the player only once a readable CD is open.
		/// </summary>
		private void ChangeVolume(Object foSender,EventArgs foEventArgs)
		{
			if(moPlayer != null && mboolUIEnabled)
				moPlayer.SetVolume(moVolume.Value);
		}

		private void SetMouseDown(Object foSender, MouseEventArgs foEventArgs)
		{
			mboolTrackMouseDown = true;
		}

		private void PreviewPosition(Object foSender, MouseEventArgs foEventArgs)
		{
			if(mboolTrackMouseDown)
			{
				String lsTrackTime = moTrackTime.Text.Substring(moTrackTime.Text.IndexOf("/"));
				moTrackTime.Text = this.GetMinutes(moTrackPos.Value)+lsTrackTime;
			}
		}

		/// <summary>
		/// Releasing the slider plays the current track from the chosen second; the drag flag is
		/// cleared in every case.
		/// </summary>
		private void SetTrackPosition(Object foSender,MouseEventArgs foEventArgs)
		{
			if(moPlayer != null && mboolUIEnabled && !mboolUpdateTime)
				PlayTrack(moTrackPos.Value);
			mboolTrackMouseDown = false;
		}

		/// <summary>
		/// setCDDBInfo clears the list first, so on failure OpenCD refills it under plain names;
		/// the failure text is set afterwards so OpenCD's "CD Ready" does not hide it.
		/// </summary>
		private void queryCDDBClick()
		{
			if(setCDDBInfo() == 0)
			{
				this.OpenCD();
				moStatus.Text = "Unable to query CDDB";
			}
			else
				this.moStatus.Text = "Query Successful";
		}

		/// <summary>
		/// Fills the album fields and track titles from FreeDB and returns 1; returns 0, with the
		/// failure flag set, when the disc ID or the query fails or the reply is not 200, 210 or
		/// 211.
		/// </summary>
		private int setCDDBInfo()
		{
			this.ResetAlbumInfo();
			FreedbHelper lodb = getNewFreeDB();
			String lsQuery = null;
			try
			{
				lsQuery = this.moDrive.GetCDDBQuery();
			}
			catch(Exception)
			{
				this.mboolFailedCDDB = true;
				moStatus.Text = "Unable to query CDDB";
				return 0;
			}

			QueryResult loResult;
			QueryResultCollection lolrCol;
			String lsResponse=String.Empty;
			try
			{
				lsResponse = lodb.Query(lsQuery,out loResult,out lolrCol);
			}
			catch(Exception)
			{
				this.mboolFailedCDDB = true;
				moStatus.Text = "Unable to query CDDB";
				return 0;
			}

			// With 210 or 211 the results come as a collection and the first one is used; with 200
			// the single result is used as it is.
			if(lsResponse == "210" || lsResponse == "211")//Matches were available
				loResult = lolrCol[0]; //get the first match

			else if(lsResponse != "200")
			{
				this.mboolFailedCDDB = true;
				moStatus.Text = "Unable to query CDDB";
				return 0;
			}

			CDEntry loCDEntry;
			lsResponse = lodb.Read(loResult,out loCDEntry);

			this.moArtistName.Text = loCDEntry.GetArtist();
			this.moAlbumName.Text = loCDEntry.GetAlbumTitle();
			this.moGenreName.Text = loCDEntry.GetGenre();
			this.moAlbumYear.Text = loCDEntry.GetYear();

			this.AddListViewTracks(loCDEntry);

			return 1;
		}

		/// <summary>
		/// Builds the FreeDB client with the proxy and server taken from the options, falling back
		/// to a default server when none is set.
		/// </summary>
		private FreedbHelper getNewFreeDB()
		{
			String proxy=(String)moOptions[MainOptionMap.PROXY];
			String tmpsWebAddr = (String)moOptions[MainOptionMap.WEBADDR];
			if(tmpsWebAddr == null || tmpsWebAddr.Trim().Length < 1)
				tmpsWebAddr = "freedb.freedb.org";

			FreedbHelper lodb = new FreedbHelper();
			lodb.Proxy=proxy;
			lodb.UserName="Raptor";
			lodb.Hostname="Raptor";
			lodb.ClientName="Raptor";
			lodb.Version=ProductInfo.RaptorInfo.Version;
			lodb.SetDefaultSiteAddress(tmpsWebAddr);

			return lodb;
		}

		/// <summary>
		/// Lists each audio track under the title FreeDB gave for it, taking entry track-1 for CD
		/// track liTrack, with the length worked out as in AddListViewTrack.
		/// </summary>
		private void AddListViewTracks(CDEntry foEntry)
		{
			ListViewItem item = null;

			int liNumTracks = moDrive.GetNumTracks();
			for(int liTrack = 1;liTrack <= liNumTracks;liTrack++)
			{
				if(moDrive.IsAudioTrack(liTrack))
				{
					String lsTrackNum = getTrackNumber(liTrack);
					Track loTrackInfo=foEntry.Tracks[liTrack-1];

					WaveFormat wav = new WaveFormat(44100, 16, 2);
					item = new ListViewItem(new String[]{
															lsTrackNum
															,loTrackInfo.Title
															,GetMinutes(moDrive.TrackSize(liTrack)/wav.nAvgBytesPerSec)
														 },0);
					this.moTracks.Items.Add(item);
				}
			}
		}

		/// <summary>
		/// Adds one row per given name with an empty track number and a length of "0".
		/// </summary>
		private void AddListViewFiles(String[] fsFiles)
		{
			for(int i=0;i<fsFiles.Length;i++)
			{
				ListViewItem item = new ListViewItem(new String[]{
																	 ""
																	 ,fsFiles[i]
																	 ,"0"
																 },0);
				this.moTracks.Items.Add(item);
			}
		}

		//Invalid Windows Paths and File names. { : * ? " < >} must be removed.
		//To maintain Unix path: //means that it's a sub path to the current drive.
		//We do not want to check for this, because it's invalid for Windows.
		private String GetValidPath(String fsPath)
		{
			String lsPath = fsPath;
			String lsDrive = "";
			if(System.Text.RegularExpressions.Regex.IsMatch(fsPath,"^[A-Za-z]:"))
			{
				lsDrive = lsPath.Substring(0,2);
				lsPath = lsPath.Substring(2);
			}
			char[] lcInvalidChars = new Char[]{
												 ':','*','?','"','<','>'
											 };
			for(int i=0;i<lcInvalidChars.Length;i++)
				lsPath = lsPath.Replace(lcInvalidChars[i]+"","");


			return lsDrive+lsPath;


		}

		/// <summary>
		/// Unlike GetValidPath, this also removes both slashes, so the result is always a single
		/// name: "AC/DC" becomes "ACDC".
		/// </summary>
		private String GetValidFile(String fsFile)
		{
			String lsPath = fsFile;
			char[] lcInvalidChars = new Char[]{
												 '/','\\',':','*','?','"','<','>'
											 };
			for(int i=0;i<lcInvalidChars.Length;i++)
				lsPath = lsPath.Replace(lcInvalidChars[i]+"","");
			
			return lsPath;
		}

		/// <summary>
		/// Cuts the text to at most fiMaxLen characters; the status bar shows 70.
		/// </summary>
		private String GetMaxString(String fsString,int fiMaxLen)
		{
			if(fsString.Length > fiMaxLen)
				return fsString.Substring(0,fiMaxLen);
			return fsString;
		}

		/// <summary>
		/// Takes the folder of the running program from its CodeBase location and strips the file
		/// URI prefix left at the front, so a plain folder path remains.
		/// </summary>
		private String GetRootPath()
		{
			String lsPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
			lsPath = lsPath.Replace("file:\\","").Replace("file:","");
			return lsPath;
		}

		private String GetFullPath(String fsOutput)
		{
			String lsPath = fsOutput;
			// A path without a drive letter or a leading "/" is taken as relative to the program's
			// folder.
			if(!System.Text.RegularExpressions.Regex.IsMatch(fsOutput,"^([A-Za-z]:|/)"))
				lsPath = GetRootPath()+"\\"+lsPath;
			return lsPath;
		}

		/// <summary>
		/// Fills the placeholders, in any case: %A artist, %Y year, %G genre, %T title, %L album,
		/// %N two-digit track number. With track 7 titled "Intro", "%N - %T" becomes "07 - Intro".
		/// </summary>
		private String parseOutputFormat(String fsFormat,String fsTrackName,int fiTrack)
		{
			String lsTrackNum = getTrackNumber(fiTrack);

			String lsNewFormat = System.Text.RegularExpressions.Regex.Replace(fsFormat,"%[aA]",GetTagValue(moArtistName.Text));
			lsNewFormat = System.Text.RegularExpressions.Regex.Replace(lsNewFormat,"%[yY]",GetTagValue(moAlbumYear.Text));
			lsNewFormat = System.Text.RegularExpressions.Regex.Replace(lsNewFormat,"%[gG]",GetTagValue(moGenreName.Text));
			lsNewFormat = System.Text.RegularExpressions.Regex.Replace(lsNewFormat,"%[tT]",GetTagValue(fsTrackName));
			lsNewFormat = System.Text.RegularExpressions.Regex.Replace(lsNewFormat,"%[lL]",GetTagValue(moAlbumName.Text));
			lsNewFormat = System.Text.RegularExpressions.Regex.Replace(lsNewFormat,"%[nN]",GetTagValue(lsTrackNum));
			return lsNewFormat;
		}

		//A tag value fills a single path segment: separators are removed and
		//a value made only of dots cannot name the current or parent folder.
		private String GetTagValue(String fsValue)
		{
			// A value made only of dots, such as "..", loses them all and becomes empty.
			String lsValue = GetValidFile(fsValue == null ? "" : fsValue);
			if(lsValue.Trim().Trim('.').Trim().Length == 0)
				lsValue = lsValue.Replace(".","");
			// Regex.Replace treats "$" in a replacement as a group reference, so each one is
			// doubled to be inserted as a plain "$".
			return lsValue.Replace("$","$$");
		}

		/// <summary>
		/// Passing true tells the writer the output is being dropped; the field is set to null even
		/// when there was no writer.
		/// </summary>
		private void CloseWriter(Boolean fboolCancel)
		{
			if(moWriter != null)
				moWriter.Close(fboolCancel);
			moWriter = null;
		}

		/// <summary>
		/// Pads single digits with a leading zero: 7 gives "07" and 12 gives "12".
		/// </summary>
		private String getTrackNumber(int fiTrackNum)
		{
			String lsTrackNum = fiTrackNum+"";
			if(fiTrackNum < 10)
				lsTrackNum = "0"+lsTrackNum;

			return lsTrackNum;
		}

		/// <summary>
		/// Converts every disc in every drive to each output type in turn with a randomly chosen
		/// output format, logging times and exceptions to TestResults.txt. A random value of 4
		/// keeps the current format, and it waits 15 seconds between types before finally closing
		/// the form.
		/// </summary>
		private void RunTest()
		{

			Random lrRnd = new Random();
			StreamWriter lswLog = new StreamWriter("TestResults.txt",true);
			lswLog.AutoFlush = true;
			lswLog.WriteLine("**************************************************");
			lswLog.WriteLine(" Started Testing at "+DateTime.Now);
			this.Show();
			for(int j=0;j<moCBDrives.Items.Count;j++)
			{
				// Setting the item fires the combo's change handler, which opens the disc at once,
				// so mboolUIEnabled already shows whether it could be read.
				moCBDrives.SelectedItem = moCBDrives.Items[j];
				lswLog.WriteLine(" Opening drive : "+moCBDrives.Items[j]);

				if(!this.mboolUIEnabled)
					lswLog.WriteLine(" No CD found in "+moCBDrives.Items[j]);
				else
				{
					
					for(int i=0;i<moOutputTypes.Items.Count;i++)
					{
						int liRand = 6161;
						lswLog.WriteLine("Setting new output directory to c:\\temp\\"+liRand);
						moOptions[MainOptionMap.OUTDIR] = "c:\\temp\\"+liRand;
						DateTime ldtStart = DateTime.Now;

						moOutputTypes.SelectedItem = moOutputTypes.Items[i];

						int liTestNum = lrRnd.Next(5);
						if(liTestNum==0)
						{
							lswLog.WriteLine("Setting new output format to %N - %T - %A");
							moOptions[MainOptionMap.CREATEDIR] = "%N - %T - %A";
						}
						else if(liTestNum==1)
						{
							lswLog.WriteLine("Setting new output format to %T/%A/%L/%G");	
							moOptions[MainOptionMap.CREATEDIR] = "%T/%A/%L/%G";
						}
						else if(liTestNum==2)
						{
							lswLog.WriteLine("Setting new output format to %Y/%A/%L/%T");	
							moOptions[MainOptionMap.CREATEDIR] = "%Y/%A/%L/%T";
						}
						else if(liTestNum==3)
						{
							lswLog.WriteLine("Setting new output format to %A - %T");	
							moOptions[MainOptionMap.CREATEDIR] = "%A - %T";
						}

								

						try
						{
							lswLog.WriteLine(" Attempting to Test: "+moOutputTypes.SelectedItem);
							this.ConvertFilesClick();
							DateTime ldtEnd = DateTime.Now;
							TimeSpan ldtElapsed = ldtEnd - ldtStart;
							lswLog.WriteLine(" Completed "+moOutputTypes.SelectedItem+" in "+ldtElapsed.TotalSeconds+"s...Average of "+(ldtElapsed.TotalSeconds/moTracks.Items.Count)+"s per Track.");
						}
						catch(Exception loEx)
						{
							lswLog.WriteLine(" Failed on "+moOutputTypes.SelectedItem+" Reason: "+loEx.Message);
							lswLog.WriteLine(loEx.Source);
							lswLog.WriteLine(loEx.StackTrace);
						}
						Thread.Sleep(15000);
					}
				}
			}
			lswLog.WriteLine(" Finished Testing at "+DateTime.Now);
			lswLog.Close();
			this.Close();
		}
	}
}
