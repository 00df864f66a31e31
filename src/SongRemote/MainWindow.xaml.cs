/*
 * Runs a full-screen lyrics display that also plays a song's audio and shows its background, with
 * the song shown and page moved by public methods such as SongStart, SongNext, SongBack and
 * SongStop. Each of these can be called off the UI thread, because every change to the window or
 * player goes through the matching Dispatcher. The shared state is the loaded song and
 * songPageIndex. SongStart clears both, reloads the song from its XML file, then starts the
 * background, first page and audio as asked. At startup the constructor either does one-time
 * machine setup (folder rights, firewall port, HTTP URL reservation) when given /setrights, or
 * relaunches itself elevated to do it. Window_Loaded then gets a community ID, restores the window
 * bounds and creates the network, server and update objects.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Threading;

using System.Xml.Serialization;

using System.Security.AccessControl;
using System.Security.Principal;

using NetFwTypeLib;

namespace SongRemote
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Plays the song audio; it is opened, played and stopped on its own Dispatcher thread.
        /// </summary>
        public MediaPlayer player = new MediaPlayer();

        public NetworkListener net;
        public ServerHandler server;
        public UpdateHandler updater;

        /// <summary>
        /// The loaded song, or null when none is loaded; SongStop clears it, and several catch
        /// blocks also reset it to null after an error.
        /// </summary>
        public Song song;
        /// <summary>
        /// Zero-based index into song.pages of the page shown; SetSongPageIndex changes it only to
        /// a valid index.
        /// </summary>
        public int songPageIndex;

        /// <summary>
        /// These three flags are overwritten on each SongStart call and choose which parts of a
        /// song are started.
        /// </summary>
        public bool useAudio = true;
        public bool useVideo = true;
        public bool useLyrics = true;

        public MainWindow()
        {
            try
            {
                InitializeComponent();
                Utility.Initialise();
                string[] arguments = Environment.GetCommandLineArgs();

                if (arguments.Length > 1)
                {
                    // GetCommandLineArgs puts the program path at index 0, so starting the loop at
                    // 0 also tests the path against "/setrights".
                    for (int arg = 0; arg < arguments.Length; arg++)
                    {
                        String thisArg = arguments[arg];
                        switch (thisArg)
                        {
                            case "/setrights":
                                // Each setup step catches its own exceptions, so the later steps
                                // and SetNetworkConfigured still run after one of them fails.
                                SetRights();
                                SetFirewall();
                                SetHttp();
                                Utility.SetNetworkConfigured();
                                break;
                        }
                    }
                }

                // Relaunches this same executable with the "runas" verb, which asks Windows to
                // elevate it, and passes /setrights so the new instance does the setup above; this
                // unelevated instance then exits.
                if (Utility.config.NetworkConfigured == false)
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo(Assembly.GetExecutingAssembly().Location, "/setrights");
                    startInfo.Verb = "runas";
                    System.Diagnostics.Process.Start(startInfo);
                    Environment.Exit(0);
                }
            }
            catch (Exception e)
            {
                // This also catches the Win32Exception that Process.Start throws when the
                // elevation prompt is declined; Environment.Exit is then skipped and the window
                // carries on.
                Utility.HandleException(e);
            }
        }

        public void RefreshContent()
        {
            try
            {
                // Any exception from the server refresh is passed to Utility.HandleException
                // instead of reaching the caller.
                server.Refresh();
            }
            catch (Exception e)
            {
                Utility.HandleException(e);
            }        
        }

        public bool SetText(string t)
        {
            try
            {
                // On the UI thread the label is set at once; on any other thread Dispatcher.Invoke
                // blocks until the UI thread has set it, so the text is in place before the method
                // returns true. False means an exception was caught.
                if (MainText.Dispatcher.CheckAccess())
                {
                    MainText.Content = t;
                    MainText.InvalidateVisual();
                }
                else
                {
                    MainText.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        MainText.Content = t;
                        MainText.InvalidateVisual();
                    }));
                }

                return true;
            }
            catch (Exception e)
            {
                Utility.HandleException(e);
                return false;
            }
        }

        public bool SetFontSize(double size)
        {
            try
            {
                // Uses the same pattern as SetText: direct on the UI thread, otherwise a blocking
                // Invoke, and false only after a caught exception.
                if (MainText.Dispatcher.CheckAccess())
                {
                    MainText.FontSize = size;
                }
                else
                {
                    MainText.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        MainText.FontSize = size;
                    }));
                }

                return true;
            }
            catch (Exception e)
            {
                Utility.HandleException(e);
                return false;
            }
        }

        public void InvalidCommunityGUID()
        {
            try
            {
                // The message box is modal, so the exit below waits until it is dismissed.
                System.Windows.MessageBox.Show("An invalid Community ID was specified. Click the 'Get Community ID' button if you do not know your community ID.\n\nSong Remote will now close", "Invalid Community ID", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.OK);
            }
            catch (Exception e)
            {
                Utility.HandleException(e);
            }

            // This is outside the try, so the process ends even when the message box throws.
            Environment.Exit(0);
        }

        // MEASURING STRINGS
        private Size MeasureString(string candidate)
        {
            // Text is measured at a fixed font size of 100 in MainText's typeface, so callers can
            // scale the result in proportion. ret is captured by the delegate, which lets the
            // off-thread branch return the size worked out on the UI thread.
            Size ret = new Size(0,0);

            if (MainText.Dispatcher.CheckAccess())
            {
                var formattedText = new FormattedText(
                    candidate,
                    System.Globalization.CultureInfo.CurrentUICulture,
                    FlowDirection.LeftToRight,
                    new Typeface(this.MainText.FontFamily, this.MainText.FontStyle, this.MainText.FontWeight, this.MainText.FontStretch),
                    100,
                    Brushes.Black);

                return new Size(formattedText.Width, formattedText.Height);
            }
            else
            {
                MainText.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    var formattedText = new FormattedText(
                    candidate,
                    System.Globalization.CultureInfo.CurrentUICulture,
                    FlowDirection.LeftToRight,
                    new Typeface(this.MainText.FontFamily, this.MainText.FontStyle, this.MainText.FontWeight, this.MainText.FontStretch),
                    100,
                    Brushes.Black);

                    ret = new Size(formattedText.Width, formattedText.Height);
                }));

                return ret;


            }
        }

        private void SetMainTextFontSize()
        {
            // With no song loaded the font size is left as it is.
            if (song != null)
            {
                double maxHeight = 0;
                double maxWidth = 0;
                Size size;

                // Keeps the largest width and the largest height across all pages separately,
                // because they may come from different pages.
                foreach(Song.Page s in song.pages)
                {
                    size = MeasureString(s.pagetext);
                    if (size.Height > maxHeight) maxHeight = size.Height;
                    if (size.Width > maxWidth) maxWidth = size.Width;
                }

                // Sizes the text so the widest and tallest page fill at most 80% of the window,
                // capped at 90. Example: a 1000x800 window and pages up to 2000x400 at size 100
                // give ratios 0.5 and 2, so 100*0.5*0.8 = 40. With an empty page list both maxima
                // stay 0, the ratios become infinite and the size is 90.
                this.SetFontSize(Math.Min(450, Math.Min(100 * Math.Min(ActualWidth / maxWidth, ActualHeight / maxHeight) * .8, 90)));
            }
        }

        private static bool IsSongFileName(string guid)
        {
            // Rejects null and any guid that contains a character invalid in file names, such as a
            // path separator, so the name stays a single file inside Utility.songPath.
            return guid != null && guid.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        private void LoadSong(string guid)
        {
            try
            {
                // The file is read only when no song is loaded or a different guid is asked for;
                // repeated calls for the loaded song keep songPageIndex. A rejected or missing
                // file leaves song as it was.
                if ((song == null) || (song.songguid != guid))
                {
                    string fileName = String.Format(@"{0}\{1}.xml", Utility.songPath, guid);
                    if (IsSongFileName(guid) && File.Exists(fileName))
                    {
                        XmlSerializer reader = new XmlSerializer(typeof(Song));
                        using (StreamReader stream = new StreamReader(fileName))
                        {
                            song = (Song)reader.Deserialize(stream);
                        }

                        // A newly read song starts at its first page, and the font is refitted to
                        // its largest page.
                        songPageIndex = 0;
                        
                        SetMainTextFontSize();
                    }
                }
            }
            catch (System.Exception e)
            {
                // A file that cannot be read or deserialized leaves no song loaded.
                Utility.HandleException(e);
                song = null;
            }
        }

        public void SongAudioPlay(string guid)
        {
            try
            {
                // Loads the song the same way LoadSong does, but without refitting the font size.
                if ((song == null) || (song.songguid != guid))
                {
                    string fileName = String.Format(@"{0}\{1}.xml", Utility.songPath, guid);
                    if (IsSongFileName(guid) && File.Exists(fileName))
                    {
                        XmlSerializer reader = new XmlSerializer(typeof(Song));
                        using (StreamReader stream = new StreamReader(fileName))
                        {
                            song = (Song)reader.Deserialize(stream);
                        }

                        songPageIndex = 0;                      
                    }
                }
                
                if(player.Dispatcher.CheckAccess())
                {
                    // The audio path is song.audio taken relative to Utility.mediaPath; Open and
                    // Play run on the player's Dispatcher thread.
                    player.Open(new Uri(String.Format(@"{0}\{1}", Utility.mediaPath, song.audio), UriKind.Absolute));
                    player.Play();
                }
                else
                {
                    player.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {

                        player.Open(new Uri(String.Format(@"{0}\{1}", Utility.mediaPath, song.audio), UriKind.Absolute));
                        player.Play();
                    }));
                }
            }
            catch (System.Exception e)
            {
                Utility.HandleException(e);
                song = null;
            }
        }

        public bool SetSongPageIndex(int index)
        {
            try
            {
                // An index outside 0..Count-1, or no loaded song, returns false and leaves
                // songPageIndex and the text unchanged.
                if ((song != null) && (index >= 0) && (song.pages.Count > index))
                {
                    songPageIndex = index;

                    SetText(song.pages[songPageIndex].pagetext);

                    return true;
                }
                else
                    return false;     
            }
            catch (System.Exception e)
            {
                Utility.HandleException(e);
                return false;
            }
        }

        private void SongNotFound()
        {
            try
            {
                // SongStart runs this on its own thread, so the 3-second sleep blocks neither the
                // caller nor the UI thread; SetText hands the text changes to the UI thread.
                SetText("Song not found; refreshing list. Try again in 1 minute.");
                RefreshContent();
                Thread.Sleep(3000);
 
                SetText(String.Empty);
            }
            catch (System.Exception e)
            {
                Utility.HandleException(e);
            }
        }

        public bool SongStart(string guid, bool audio, bool video, bool lyrics, out bool nextpage)
        {
            // nextpage starts false so it is false on every failure path.
            nextpage = false;
            try
            {
                this.useAudio = audio;
                this.useVideo = video;
                this.useLyrics = lyrics;

                // SongStop sets song to null, so the reuse check in LoadSong never matches here:
                // the file is read again and the font refitted on each start.
                SongStop();

                LoadSong(guid);

                if (song != null)
                {
                    server.UpdateSongProjectCount(guid);

                    // The order is project count, then background, then page 0 text, then audio,
                    // each skipped when its flag is off.
                    if (useVideo) SongBackgroundStart();
                    
                    if(useLyrics) SetSongPageIndex(0);

                    if(useAudio) SongAudioPlay(guid);

                    // Tells the caller whether a next page exists; a one-page song returns false.
                    nextpage = song.pages.Count > 1;

                    return true;
                }
                else
                {
                    // A missing song still returns at once, while the notice and list refresh run
                    // in the background.
                    new Thread(new ThreadStart(this.SongNotFound)).Start();
                    return false;
                }
            }
            catch (System.Exception e)
            {
                Utility.HandleException(e);
                return false;
            }
        }

        public bool SongStop()
        {
            try
            {
                // The state is cleared before the text, audio and background are stopped.
                song = null;
                songPageIndex = 0;

                SetText(String.Empty);

                SongAudioStop();
                SongBackgroundStop();

                return true;
            }
            catch (System.Exception e)
            {
                Utility.HandleException(e);
                return false;
            }
        }

        public void SongAudioStop()
        {
            try
            {
                // Stop runs on the player's Dispatcher thread; an exception there also clears the
                // loaded song.
                if (player.Dispatcher.CheckAccess())
                {
                    player.Stop();
                }
                else
                {
                    player.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        player.Stop();
                    }));
                }   
            }
            catch (System.Exception e)
            {
                Utility.HandleException(e);
                song = null;
            }
        }

        public void SongBackgroundStop()
        {
            try
            {
                // A video background loops forever, so its clock is stopped and its player closed
                // before the brush is dropped; else every started song leaves a player decoding.
                if (this.Dispatcher.CheckAccess())
                {
                    // A background that is not a video (for example a plain brush) is simply
                    // replaced.
                    if ((this.Background as DrawingBrush)?.Drawing is VideoDrawing video)
                    {
                        video.Player.Clock.Controller.Stop();
                        video.Player.Clock = null;
                        video.Player.Close();
                    }
                    // Black matches the background set in Window_Loaded.
                    this.Background = Brushes.Black;
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        if ((this.Background as DrawingBrush)?.Drawing is VideoDrawing video)
                        {
                            video.Player.Clock.Controller.Stop();
                            video.Player.Clock = null;
                            video.Player.Close();
                        }
                        this.Background = Brushes.Black;
                    }));
                }
            }
            catch (System.Exception e)
            {
                Utility.HandleException(e);
                song = null;
            }
        }

        public void SongBackgroundStart()
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    // A background is applied only when a song is loaded and has one; the whole
                    // song is passed to SetSongBackground on the UI thread.
                    if((song != null) && (song.background != null))
                        this.SetSongBackground(song);
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        if (song != null && song.background != null)
                            this.SetSongBackground(song);
                    }));
                }
            }
            catch (System.Exception e)
            {
                Utility.HandleException(e);
                song = null;
            }
        }

        public bool SongNext(string guid, out bool backpage, out bool nextpage)
        {
            // Both flags start false so they stay false if an exception is caught.
            backpage = false;
            nextpage = false;

            try
            {
                // For the loaded guid this keeps the current page; a different guid loads that
                // song at page 0.
                this.LoadSong(guid);

                // Both flags are worked out from the index before the move. songPageIndex is never
                // negative, so backpage is true whenever there is more than one page. nextpage is
                // true when at least one page would remain after the move. Example: with 3 pages
                // at index 1, 1 < 1 is false and the move shows page 2, the last.
                backpage = (song.pages.Count > 1) && (songPageIndex >= 0);
                nextpage = (song.pages.Count > 1) && (songPageIndex < song.pages.Count - 2);

                return this.SetSongPageIndex(songPageIndex + 1);
            }
            catch (System.Exception e)
            {
                Utility.HandleException(e);
                return false;
            }
        }

        public bool SongBack(string guid, out bool backpage, out bool nextpage)
        {
            backpage = false;
            nextpage = false;

            try
            {
                this.LoadSong(guid);

                // Flags use the index before the move. backpage is true when a page would still
                // lie before the new one: with 3 pages at index 2, 2 > 1 is true and the move goes
                // to 1; at index 1 it is false and the move goes to 0. Any valid index is below
                // Count, so nextpage is true whenever there is more than one page.
                backpage = (song.pages.Count > 1) && (songPageIndex > 1);
                nextpage = (song.pages.Count > 1) && (songPageIndex < song.pages.Count);
                
                return this.SetSongPageIndex(songPageIndex - 1);
            }
            catch (System.Exception e)
            {
                Utility.HandleException(e);
                return false;
            }
        }

        private static void SetRights()
        {
            // Grants the built-in Users group Modify on Utility.storePath. The rule is inherited
            // by files and subfolders; InheritOnly means it applies to those children and not to
            // the folder entry itself. Changing the folder's ACL needs the elevated /setrights
            // instance.
            try
            {
                DirectoryInfo dInfo = new DirectoryInfo(Utility.storePath);
                DirectorySecurity dSecurity = dInfo.GetAccessControl();
                SecurityIdentifier securityIdentifier = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

                dSecurity.ModifyAccessRule(AccessControlModification.Add, new FileSystemAccessRule(securityIdentifier, FileSystemRights.Modify, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow), out _);
                dInfo.SetAccessControl(dSecurity);
            }
            catch (Exception e)
            {
                Utility.HandleException(e);
            }
        }

        private static void SetFirewall()
        {
            try
            {
                // Uses the HNetCfg COM firewall manager to add a globally open TCP port named
                // SongRemote on Utility.LISTENPORT. The port is open to all scopes in the current
                // profile.
                INetFwMgr firewallManager = null;

                Type firewallManagerType;
                Type openPortType;
                INetFwOpenPort openPort;
                INetFwProfile firewallProfile;

                // If the firewall manager cannot be created, that error is logged and no port is
                // opened.
                try
                {
                    // When the firewall manager cannot be created, the error is logged and no port
                    // is opened.
                    firewallManagerType = Type.GetTypeFromProgID("HNetCfg.FwMgr");
                    firewallManager = (INetFwMgr)Activator.CreateInstance(firewallManagerType);
                }
                catch (Exception e)
                {
                    Utility.HandleException(e);
                    return;
                }

                openPortType = Type.GetTypeFromProgID("HNetCfg.FWOpenPort");
                openPort = (INetFwOpenPort)Activator.CreateInstance(openPortType);
                firewallProfile = firewallManager.LocalPolicy.CurrentProfile;

                openPort.Scope = NetFwTypeLib.NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
                openPort.Enabled = true;
                openPort.Protocol = NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
                openPort.Name = "SongRemote";
                openPort.Port = Utility.LISTENPORT;

                firewallProfile.GloballyOpenPorts.Add(openPort);
            }
            catch (Exception e)
            {
                Utility.HandleException(e);
            }
        }

        private static void SetHttp()
        {
            // The flag is set before the try, so it records the attempt even when netsh cannot
            // start.
            Utility.setRightsAttempted = true;

            try
            {
                Process setHttp = new Process();
                setHttp.StartInfo.FileName = "netsh.exe";
                setHttp.StartInfo.Arguments = $"http add urlacl url=http://+:{Utility.LISTENPORT}/ user=.\\Users";
                setHttp.StartInfo.UseShellExecute = false;
                setHttp.StartInfo.RedirectStandardInput = true;
                setHttp.StartInfo.RedirectStandardOutput = false;
                setHttp.StartInfo.UseShellExecute = false;
                setHttp.StartInfo.CreateNoWindow = true;

                setHttp.Start();
                // Close does not close the redirected input, so it is closed first.
                setHttp.StandardInput.Close();
                // The method does not wait for netsh to finish or read its result; Close only
                // releases this Process object.
                setHttp.Close();
            }
            catch (Exception e)
            {
                Utility.HandleException(e);
            }
        }

        private void SetTitle(string t)
        {
            try
            {
                // Uses the same Dispatcher pattern as SetText for the window title.
                if (this.Dispatcher.CheckAccess())
                {
                    this.Title = t;
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        this.Title = t;
                    }));
                }
            }
            catch (System.Exception e)
            {
                Utility.HandleException(e);
            }
        }

        private void Welcome()
        {
            try
            {
                // The assembly version is shown in both the title and the main text.
                string VersionText = String.Format("Song Remote v{0}", Assembly.GetExecutingAssembly().GetName().Version);
                SetTitle(VersionText);
                SetText(VersionText);
                // Runs on a low-priority thread started by Window_Loaded, so these sleeps (1 s,
                // then 3 s) never freeze the UI; SetText hands each text to the UI thread.
                Thread.Sleep(1000);

                SetText("                   Welcome\r\n(Double click to toggle fullscreen)");
                Thread.Sleep(3000);

                SetText(String.Empty);
        }
            catch (System.Exception e)
            {
                Utility.HandleException(e);
            }
        }

        private void ToggleWindowState()
        {
            try
            {
                // Leaving maximized gives a bordered, resizable normal window with size-20 text.
                // Otherwise the border is removed and resizing disabled before maximizing, so the
                // window fills the screen at size 60.
                if (WindowState == WindowState.Maximized)
                {
                    SetFontSize(20);
                    WindowStyle = WindowStyle.ThreeDBorderWindow;
                    ResizeMode = ResizeMode.CanResize;
                    WindowState = WindowState.Normal;
                }
                else
                {
                    SetFontSize(60);
                    WindowStyle = WindowStyle.None;
                    ResizeMode = ResizeMode.NoResize;
                    WindowState = WindowState.Maximized;
                }
            }
            catch (System.Exception e)
            {
                Utility.HandleException(e);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // While the community ID dialog is open the main window is hidden. Cancelling it
                // closes the app and returns before the listener and handlers are created.
                if (Utility.config.CommunityGUID.IsNullOrWhitespace())
                {
                    Visibility = Visibility.Collapsed;

                    Community communityGUIDPrompt = new Community();

                    if (communityGUIDPrompt.ShowDialog() == true)
                    {
                        Utility.SaveCommunityGUID(communityGUIDPrompt.CommunityGUID);
                        Visibility = Visibility.Visible;
                    }
                    else
                    {
                        CloseApp();
                        return;
                    }

                }

                // A saved height of 0 marks a first run; the defaults are only written into config
                // here, and the window keeps its XAML size.
                if (Utility.config.WindowHeight == 0) //first time
                {
                    Utility.config.WindowHeight = 525;
                    Utility.config.WindowWidth = 350;
                    Utility.config.WindowTop = 100;
                    Utility.config.WindowLeft = 100;
                }
                else
                {
                    // Clamps saved bounds to the virtual screen. The size is capped first; then,
                    // if the window's centre is past the bottom or right edge, it is moved so its
                    // far edge meets that edge. Example: screen height 1080, height 600, top 900
                    // gives 900+300 = 1200 > 1080, so top becomes 480. Negative positions are then
                    // raised to 0.
                    if (Utility.config.WindowHeight > SystemParameters.VirtualScreenHeight) Utility.config.WindowHeight = SystemParameters.VirtualScreenHeight;
                    if (Utility.config.WindowWidth > SystemParameters.VirtualScreenWidth) Utility.config.WindowWidth = SystemParameters.VirtualScreenWidth;
                    if ((Utility.config.WindowTop + Utility.config.WindowHeight / 2) > SystemParameters.VirtualScreenHeight) Utility.config.WindowTop = SystemParameters.VirtualScreenHeight - Utility.config.WindowHeight;
                    if ((Utility.config.WindowLeft + Utility.config.WindowWidth / 2) > SystemParameters.VirtualScreenWidth) Utility.config.WindowLeft = SystemParameters.VirtualScreenWidth - Utility.config.WindowWidth;
                    if (Utility.config.WindowTop < 0) Utility.config.WindowTop = 0;
                    if (Utility.config.WindowLeft < 0) Utility.config.WindowLeft = 0;

                    Height = Utility.config.WindowHeight;
                    Width = Utility.config.WindowWidth;
                    Top = Utility.config.WindowTop;
                    Left = Utility.config.WindowLeft;
                }

                // These are created only once a community ID exists; the listener and server
                // handler get this window.
                net = new NetworkListener(this);

                server = new ServerHandler(this);

                updater = new UpdateHandler();

                MainText.Foreground = Brushes.White;
                this.Background = Brushes.Black;
                MainText.FontSize = 72;


                // The restored bounds set the normal-state size, but the window always opens
                // borderless, maximized and topmost.
                WindowStyle = WindowStyle.None;
                WindowState = WindowState.Maximized;
                Topmost = true;

                // The welcome sequence runs off the UI thread so its sleeps do not block loading.
                new Thread(new ThreadStart(this.Welcome)) { Priority = ThreadPriority.Lowest }.Start();
            }
            catch (System.Exception ex)
            {
                Utility.HandleException(ex);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // The position saved is the window's size and location at closing time.
                Utility.SaveWindowPosition(this.Height, Width, Top, Left);

                if (net != null)
                {
                    // The listener is disposed once and the field cleared, so a later close does
                    // not dispose it again.
                    net.Dispose();
                    net = null;
                }
            }
            catch (System.Exception ex)
            {
                Utility.HandleException(ex);
            }
        }

        private void Window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ToggleWindowState();
            }
            catch (System.Exception ex)
            {
                Utility.HandleException(ex);
            }
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // A maximize from any source, such as the title bar before the border is removed, is
            // redone as a borderless, non-resizable full screen with size-60 text. The state goes
            // to Normal first so the style change takes effect before maximizing again.
            if (WindowState == WindowState.Maximized)
            {
                this.SetFontSize(60);
                WindowState = WindowState.Normal;
                WindowStyle = WindowStyle.None;
                ResizeMode = ResizeMode.NoResize;
                WindowState = WindowState.Maximized;
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Refits the text to the new window size; with no song loaded nothing changes.
                this.SetMainTextFontSize();
            }
            catch (System.Exception ex)
            {
                Utility.HandleException(ex);
            }
        }

        public bool CloseApp()
        {
            try
            {
                // Dispatcher.Invoke runs the close on the UI thread from any thread, and on the UI
                // thread itself it runs synchronously.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    this.Close();
                }));

                return true;
            }
            catch (System.Exception e)
            {
                Utility.HandleException(e);
                return false;
            }
        }
    }
}
