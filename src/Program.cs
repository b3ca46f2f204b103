using System;
using System.Threading.Tasks;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Security.Principal;


public partial class KaribuSetup : Form
{
    public Button buttonNext;
    public Button buttonPrevious;
    private const int CP_NOCLOSE_BUTTON = 512;
    [DllImport("user32.dll")]

    private static extern int ShowWindow(int Handle, int showState);
    [DllImport("kernel32.dll")]

    public static extern int GetConsoleWindow();

    public string pathToXampp = "";
    public bool isAdministrator = false;
    public bool isCopyingFilesComplete = false;
    public string setUpPath = "";
    public PictureBox pleaseWaitImg;
    public Label mylab;
    ProgressBar pBar;
    /// <summary>
    /// Adds the class style 512 (CS_NOCLOSE) so the window has no close button; the Cancel button
    /// is the only way out.
    /// </summary>
    protected override CreateParams CreateParams
    {
        get
        {
            CreateParams myCp = base.CreateParams;
            myCp.ClassStyle = myCp.ClassStyle | CP_NOCLOSE_BUTTON;
            return myCp;
        }
    }

    /// <summary>
    /// Without admin rights it relaunches itself through the "runas" verb, blocks until that copy
    /// exits, then quits. With admin rights it starts the install on a background task as soon as
    /// the form is shown.
    /// </summary>
    public KaribuSetup()
    {
        setUpInstallWindow();
        setFormBackgroundImage();
        setUpPath = Directory.GetCurrentDirectory();

        // Creating the Progress bar
        pBar = new ProgressBar();

        // setting the location of the horizontal ProgressBar
        pBar.Location = new System.Drawing.Point(140, 150);

        // setting the name of the Horizontal ProgressBar
        pBar.Name = "progressBar1";

        // Setting the size of the Horizontal ProgressBar
        pBar.Width = 0;
        pBar.Height = 0;

        // Adding this control to the form
        this.Controls.Add(pBar);

        // setting the minimum value of the Horizontal
        // ProgressBar
        pBar.Minimum = 0;

        // setting the maximum value of the Horizontal
        // ProgressBar
        pBar.Maximum = 1000;

        // setting the default value of the Horizontal
        // ProgressBar
        pBar.Value = 0;

        // Setting the Displaystep of the Horizontal
        // Progressbar
        pBar.Step = 1;

        // this function increments the current
        // value specified in the value property,
        // by the value in the step property.
        pBar.PerformStep();

        //Create the next and previous buttons
        buttonNext = new Button();
        // A zero size hides the button; the code shows and hides controls by size throughout
        // instead of using Visible.
        buttonNext.Size = new System.Drawing.Size(0, 0);
        buttonNext.Location = new Point(400, 320);
        buttonNext.Text = "Install";
        this.Controls.Add(buttonNext);

        buttonPrevious = new Button();
        buttonPrevious.Size = new System.Drawing.Size(100, 30);
        buttonPrevious.Location = new Point(300, 320);
        buttonPrevious.Text = "Cancel";
        this.Controls.Add(buttonPrevious);
        buttonPrevious.Click += new System.EventHandler(this.buttonPreviousClick);

        // Create and display the initial display label
        mylab = new Label();
        mylab.Size = new System.Drawing.Size(500, 50);
        mylab.Text = "Welcome to Karibu setup installation wizard, Click Next to proceed";
        Console.WriteLine(mylab.Text);

        mylab.Location = new System.Drawing.Point(100, 90);

        mylab.Font = new System.Drawing.Font("Calibri", 10);

        this.Controls.Add(mylab);

        //check if current user is administrator
        isAdministrator = IsAdministrator();
        if (!isAdministrator)
        {
            mylab.Text = "Please Close the set up and run it again as admin";
            Console.WriteLine(mylab.Text);
            buttonNext.Size = new System.Drawing.Size(0, 0);


            // The relative name resolves against the current directory, so the setup must be
            // started from its own folder.
            ProcessStartInfo proc = new ProcessStartInfo("KaribuSetup.exe");
            
            proc.UseShellExecute = true;
            proc.Verb = "runas";
            

            try
            {
                Process process = Process.Start(proc);
                process.WaitForExit();
            }
            catch (Exception error)
            {
                // Start throws when the elevation prompt is declined.
                Console.WriteLine("Error starting the setup as admin" + error.Message);
            }

            try
            {
                exitProgram();
            }
            catch (Exception error)
            {
                Console.WriteLine("Error terminating program" + error.Message);
            }
        }
        else
        {

            mylab.Text = "Karibu installer has started as administarator";
            Console.WriteLine(mylab.Text);
            // Started once the form is shown, so that the flow can hand its changes of the controls
            // to the form's thread.
            this.Shown += (sender, e) => Task.Run(this.runKaribuSetup);

        }
    }

    /// <summary>
    /// Shows the bar and advances it by step, which also becomes the bar's Step value.
    /// </summary>
    public void MoveProgressBar(int step = 1)
    {
        // The flow calls this from background tasks; the bar belongs to the form's thread.
        if (InvokeRequired)
        {
            Invoke(new Action<int>(MoveProgressBar), step);
            return;
        }
        pBar.Width = 400;
        pBar.Height = 20;
        pBar.Step = step;
        pBar.PerformStep();
    }

    /// <summary>
    /// Hides the bar while waiting for the user and still advances it by one.
    /// </summary>
    public void pauseProgressBar()
    {
        if (InvokeRequired)
        {
            Invoke(new Action(pauseProgressBar));
            return;
        }
        pBar.Width = 0;
        pBar.Height = 0;
        pBar.Step = 1;
        pBar.PerformStep();
    }

    public void firstClickOfNext(object sender, EventArgs e)
    {
        //Remove Click event.  
        buttonNext.Click -= firstClickOfNext;
        buttonNext.Size = new System.Drawing.Size(0, 0);

        Task.Run(this.runKaribuSetup);

    }

    /// <summary>
    /// Entry point of the install flow, run off the UI thread. With no server found it installs
    /// one, copies the files, then calls itself again; on that second pass the app folder exists,
    /// so it goes on to the database step. A server found without the app folder is treated as one
    /// to remove first.
    /// </summary>
    public void runKaribuSetup()
    {
        pathToXampp = LookForxamppDirectory();
        MoveProgressBar();
        if (pathToXampp == "")
        {
            Console.WriteLine("Xampp Folder not found Starting Xampp installation");
            InstallXampp();
            Console.WriteLine("Finished running xampp installation");
            // With no server found there is no path to trim or copy into; the label says so.
            if (pathToXampp == "")
            {
                return;
            }
            // pathToXampp holds the executable path here, so this trims it to its folder.
            pathToXampp = GetPathToXampp();
            Console.WriteLine("Xampp Path is " + pathToXampp);
            Console.WriteLine("Starting to run karibu setup in thread ");
            // Calls back into runKaribuSetup after copying, which repeats the search and the
            // trimming.
            RunKaribuSetupThread();
        }
        else
        {
            Console.WriteLine("Xampp is already installed");
            pathToXampp = GetPathToXampp();


            if (IsKaribuInXamppFolder())
            {
                Console.WriteLine("Karibu folder has been found.");
                Console.WriteLine("Your path to xampp is " + pathToXampp);

                //install the database
                Task.Run(this.RunInstallDatabaseThread);
            }
            else
            {
                // The flow runs on background tasks; the controls belong to the form's thread.
                Invoke(new Action(() =>
                {
                    buttonNext.Size = new System.Drawing.Size(100, 30);
                    pauseProgressBar();
                    mylab.Text = "There is an already existing xampp installation that needs to be unistalled. Click next to proceed";
                    Console.WriteLine(mylab.Text);
                    buttonNext.Text = "Next";
                    buttonNext.Click += new System.EventHandler(this.unistallCurrentVersionOfXampp);
                }));
                Application.DoEvents();
            }
        }
    }


    /// <summary>
    /// Restarts the server, then probes the app URL up to 3 times, 5 seconds apart, before
    /// requesting the install page. On success it clears the startup entry and offers to launch the
    /// client. On failure it registers the setup to run at logon and reboots at once.
    /// </summary>
    public bool runInstallDatabase()
    {
        int counter = 3;
        bool serverStarted = false;
        string InstallationRoute = "http://localhost/karibu-pms-lite/install_database/index.php";



        MoveProgressBar();
        restartXampp();

        while (counter > 0)
        {
            serverStarted = makeWebRequest("http://localhost/karibu-pms-lite/"); //to test if server is running 
            // The 5 second wait also happens after a successful probe, giving the server time
            // before the install page is requested.
            System.Threading.Thread.Sleep(5000);
            if (serverStarted)
            {

                Console.WriteLine("Starting to install database");
                // The result of the install request is not checked; reaching the server is what
                // counts as success.
                makeWebRequest(InstallationRoute);
                break;

            }
            else
            {
                Console.WriteLine("Xampp server is not running, checking again");
                counter -= 1;
            }
        }

        if (serverStarted)
        {
            Invoke(new Action(() => mylab.Text = "Installation Complete"));
            Console.WriteLine("Finished installing the database, After running the link " + InstallationRoute);

            //delete the setup from the startup folder
            string profile = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
            var shortCutPath = profile + @"\karibu-setup.lnk";
            File.Delete(shortCutPath);

            Invoke(new Action(() =>
            {
                buttonNext.Size = new System.Drawing.Size(100, 30);
                buttonNext.Text = "Launch Karibu";
                pauseProgressBar();

                buttonNext.Click += new System.EventHandler(this.LaunchKaribuApplication);
                buttonPrevious.Size = new System.Drawing.Size(0, 0);
            }));
            
        }
        else {
            // The startup shortcut lets the setup run again after the reboot below.
            CopyKaribuFIleToStartup();
            Invoke(new Action(() => mylab.Text = "Consider restarting your Computer for the setup to complete"));
            Console.WriteLine(mylab.Text);

            Invoke(new Action(() =>
            {
                buttonNext.Size = new System.Drawing.Size(100, 30);
                buttonNext.Text = "Restart PC";
            }));

            // "-r -t 0" restarts the machine with no delay.
            startProgram("shutdown.exe", true, "-r -t 0");
        }
        
        return serverStarted;
    }
    

    //Launch Karibu program
    public void LaunchKaribuApplication(object sender, EventArgs e)
    {

        Console.WriteLine("Click detected. Please wait");
        string profilePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

        //Remove Click event.  
        buttonNext.Click -= LaunchKaribuApplication;
        mylab.Text = "Lanching Karibu. Please Wait";
        Console.WriteLine("Starting program with shortcut");
        startProgram(profilePath + "\\Karibu Client.lnk", true);

        //Remove Next button
        buttonNext.Size = new System.Drawing.Size(0, 0);

        try
        {
            exitProgram();
        }
        catch (Exception error)
        {
            Console.WriteLine("Error terminating program" + error.Message);
        }
    }

    /// <summary>
    /// Sends a HEAD request and returns true only for HTTP 200. Any exception, including refused
    /// connections and non-success status codes, returns false.
    /// </summary>
    private bool makeWebRequest(string url)
    {
        Console.WriteLine("Making web request on {0}", url);
        try
        {
            HttpWebRequest WebRequestObject = WebRequest.Create(url) as HttpWebRequest;
            WebRequestObject.Method = "HEAD";

            HttpWebResponse Response = WebRequestObject.GetResponse() as HttpWebResponse;
            HttpStatusCode statusCode = Response.StatusCode;
            Response.Close();
            return (statusCode == HttpStatusCode.OK);
        }
        catch
        {
            return false;
        }
    }

    public void restartXampp()
    {
        //xampp-control, stop all the services and start all the services 
        string xamppControlPath = pathToXampp + @"\xampp-control.exe";
        StopXampp();

        //fire th control panel
        Console.WriteLine("Initiate starting xampp");
        startProgram(xamppControlPath, false);
        Console.WriteLine("Finished sarting xampp");

    }

    public void StopXampp()
    {
        string xamppStopPath = pathToXampp + @"\xampp_stop.exe";
        Console.WriteLine("Initiate stopping xampp");
        startProgram(xamppStopPath, true);
        Console.WriteLine("Finished stopping xampp");
    }

    /// <summary>
    /// Prepends a zend_extension line for the loader to php.ini. The Contains check makes repeated
    /// runs leave the file unchanged.
    /// </summary>
    public void ModifyPhpIni()
    {
        //Read the php.ini file and add the ioncube loader as a zend_extension

        string phpIni = pathToXampp + @"\php\php.ini";

        string text = File.ReadAllText(phpIni);

        if (text.Contains("ioncube_loader_win_5.4.dll"))
        {
            Console.WriteLine("File already modified");
        }
        else
        {
            // The path is quoted so that a folder with spaces stays a single value.
            text = "zend_extension = " + "\"" + pathToXampp + @"\php\ioncube\ioncube_loader_win_5.4.dll" + "\"" + " \n\n" + Environment.NewLine + text;
            File.WriteAllText(phpIni, text);
            Console.WriteLine("PhP.Ini file File has been modified");
        }
    }


    public void RunKaribuSetupThreadClick()
    {
        Console.WriteLine("Running Karibu setup thread ");
        RunKaribuSetupThread();
    }

    public void RunKaribuSetupThread()
    {

        MoveProgressBar();
        copySystemFoldersThread();
        runKaribuSetup();
    }

    //Copies the system files and then installs the database
    public void RunInstallDatabaseThread()
    {
        copySystemFoldersThread();
        runInstallDatabase();
    }

    public void copySystemFolders(string swichTo = "")
    {
        StopXampp();
        mylab.Text = "Copying Files...";
        Console.WriteLine(mylab.Text);
        string sourceDirectory = Directory.GetCurrentDirectory();
        string sourceFile = "";
        string destinationFile = "";
        Console.WriteLine(sourceDirectory);
        //Copy the karibu folder to the xampp/htdocs folder
        Console.WriteLine("Copying the Karibu Folder into the xampp folder");
        sourceFile = sourceDirectory + @"\karibu-pms-lite";
        destinationFile = pathToXampp + @"\htdocs\karibu-pms-lite";
        CopyFolder(sourceFile, destinationFile);

        //copy the Print folder to the xampp/htdocs folder
        Console.WriteLine("Copying the Print Folder into the xampp folder");
        sourceFile = sourceDirectory + @"\Print";
        destinationFile = pathToXampp + @"\htdocs\Print";
        CopyFolder(sourceFile, destinationFile);

        //source /copy the ioncubef folder to the php folder
        Console.WriteLine("Copying the ioncube folder into the php folder");
        sourceFile = sourceDirectory + @"\ioncube";
        destinationFile = pathToXampp + @"\php\ioncube";
        CopyFolder(sourceFile, destinationFile);

        //copy the xampp control config and overwrite the already existing file
        Console.WriteLine("Copying the xampp config folder into the php folder");
        string xamppIniPathSource = sourceDirectory + @"\xampp-control.ini";
        string xamppIniPathDestination = pathToXampp + @"\xampp-control.ini";
        CopyFile(xamppIniPathSource, xamppIniPathDestination);

        //Copy the karibu pms client folder
        Console.WriteLine("Copying the Karibu client folder into the karibu folder");
        sourceFile = sourceDirectory + @"\Karibu-PMS-Client";
        destinationFile = pathToXampp + @"\htdocs\karibu-pms-lite\Karibu-PMS-Client";
        CopyFolder(sourceFile, destinationFile);

        string profile = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
        string profilePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        Console.WriteLine("Creating the Karibu client shortcut");
        CreateShortCut(pathToXampp + @"\htdocs\karibu-pms-lite\Karibu-PMS-Client\Karibu_PMS.exe", profilePath, "Karibu Client", "Karibu Client shortcut");


        //Create the shortcut for the Xampp Control Panel
        Console.WriteLine("Creating the Xampp Control panel shortcut to the statup folder");
        CreateShortCut(pathToXampp + @"\xampp-control.exe", profile, "Xampp Control Panel", "Xampp Control Panel shortcut");


        //Modify the php.ini file
        ModifyPhpIni();
        if (swichTo == "runKaribuSetup")
        {
            runKaribuSetup();
        }
        else if (swichTo == "runInstallDatabase")
        {
            runInstallDatabase();
        }
    }

    public void CopyKaribuFIleToStartup()
    {
        string profile = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
        Console.WriteLine("Creating the setup in the startup for restart");
        CreateShortCut(setUpPath + @"\KaribuSetup.exe", profile, "karibu-setup", "karibu-setup shortcut");
    }

    /// <summary>
    /// Runs at most once per process, as isCopyingFilesComplete guards it. The server is stopped
    /// before the guard, so it is stopped even when the copy is skipped. Each completed step
    /// advances the progress bar by one.
    /// </summary>
    public void copySystemFoldersThread()
    {
        StopXampp();
        if (isCopyingFilesComplete)
        {
            return;
        }

        Invoke(new Action(() => mylab.Text = "Copying Files..."));
        Console.WriteLine(mylab.Text);
        string sourceDirectory = Directory.GetCurrentDirectory();
        string sourceFile = "";
        string destinationFile = "";

        //Copy the karibu folder to the xampp/htdocs folder
        Console.WriteLine("Copying the Karibu Folder into the xampp folder");
        sourceFile = sourceDirectory + @"\karibu-pms-lite";
        destinationFile = pathToXampp + @"\htdocs\karibu-pms-lite";
        CopyFolder(sourceFile, destinationFile);
        MoveProgressBar();

        //source /copy the ioncubef folder to the php folder
        Console.WriteLine("Copying the ioncube folder into the php folder");
        sourceFile = sourceDirectory + @"\ioncube";
        destinationFile = pathToXampp + @"\php\ioncube";
        CopyFolder(sourceFile, destinationFile);
        MoveProgressBar();

        //copy the xampp control config and overwrite the already existing file
        Console.WriteLine("Copying the xampp config folder into the php folder");
        string xamppIniPathSource = sourceDirectory + @"\xampp-control.ini";
        string xamppIniPathDestination = pathToXampp + @"\xampp-control.ini";
        CopyFile(xamppIniPathSource, xamppIniPathDestination);
        MoveProgressBar();


        //copy the phpMyAdmin config and overwrite the already existing file
        Console.WriteLine("Copying the xampp config folder into the php folder");


        string configIniPathSource = sourceDirectory + @"\config.inc.php";
        string configIniPathDestination = pathToXampp + @"\phpMyAdmin\config.inc.php";
        CopyFile(configIniPathSource, configIniPathDestination);

        MoveProgressBar();

        // Removes this database folder recursively if it is present; a missing folder is not an
        // error.
        string directoryToDelete = pathToXampp + @"\mysql\data\hotelsys_efris";
        if (Directory.Exists(directoryToDelete))
        {
            Directory.Delete(directoryToDelete, true);
        }
        MoveProgressBar();

        //Copy the karibu pms client folder
        Console.WriteLine("Copying the Karibu client folder into the karibu folder");
        sourceFile = sourceDirectory + @"\Karibu-PMS-Client";
        destinationFile = pathToXampp + @"\htdocs\karibu-pms-lite\Karibu-PMS-Client";
        CopyFolder(sourceFile, destinationFile);
        MoveProgressBar();

        string profile = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
        string profilePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        Console.WriteLine("Creating the Karibu client shortcut");
        CreateShortCut(pathToXampp + @"\htdocs\karibu-pms-lite\Karibu-PMS-Client\Karibu_PMS.exe", profilePath, "Karibu Client", "Karibu Client shortcut");
        MoveProgressBar();


        //Create the shortcut for the Xampp Control Panel
        Console.WriteLine("Creating the Xampp Control panel shortcut to the statup folder");
        CreateShortCut(pathToXampp + @"\xampp-control.exe", profile, "Xampp Control Panel", "Xampp Control Panel shortcut");
        MoveProgressBar();
        MoveProgressBar();

        //Modify the php.ini file
        ModifyPhpIni();
        MoveProgressBar();
        // Set only when every step above has returned. An exception thrown earlier leaves it
        // false, so a later call copies again.
        isCopyingFilesComplete = true;
    }

    /// <summary>
    /// Overwrites the destination. Only IOException is caught; other failures, such as denied
    /// access, propagate.
    /// </summary>
    public void CopyFile(string sourceFile, string destinationFile)
    {
        try
        {
            //Copy the file and overwrite if dest file exists.
            File.Copy(sourceFile, destinationFile, true);
        }
        catch (IOException iox)
        {
            Console.WriteLine(iox.Message);
        }
    }

    /// <summary>
    /// Writes shortcutName + ".lnk" into shortcutDestination, replacing an existing file with that
    /// name.
    /// </summary>
    public void CreateShortCut(string mainProgramPath,
    string shortcutDestination, string shortcutName, string shortcutDescription)
    {

        IShellLink link = (IShellLink)new ShellLink();

        // setup shortcut information
        link.SetDescription(shortcutDescription);
        link.SetPath(mainProgramPath);

        // save it
        IPersistFile file = (IPersistFile)link;
        file.Save(System.IO.Path.Combine(shortcutDestination, shortcutName + ".lnk"), false);
    }

    /// <summary>
    /// Mirrors the whole source tree into the destination and overwrites files with the same name.
    /// Paths are mapped by text replacement of SourcePath, so SourcePath must be the exact prefix
    /// of each enumerated path. The first error stops the rest of the copy and is only logged.
    /// </summary>
    public void CopyFolder(string SourcePath, string DestinationPath)
    {
        Console.WriteLine("Copying Files." + DestinationPath);
        //Now Create all of the directories
        Directory.CreateDirectory(DestinationPath);
        try
        {
            foreach (string dirPath in Directory.GetDirectories(SourcePath, "*",
                SearchOption.AllDirectories))
            {
                Console.WriteLine("Copying Files.." + dirPath);

                Directory.CreateDirectory(dirPath.Replace(SourcePath, DestinationPath));
            }


            //Copy all the files & Replaces any files with the same name
            foreach (string filePath in Directory.GetFiles(SourcePath, "*.*",
                SearchOption.AllDirectories))
            {

                Console.WriteLine("Copying Files..." + filePath);
                File.Copy(filePath, filePath.Replace(SourcePath, DestinationPath), true);
            }
        }
        catch (Exception error)
        {
            Console.WriteLine("Copying Files.Error copying folder from" + SourcePath + DestinationPath + error.Message);
        }
    }

    public void unistallCurrentVersionOfXampp(object sender, EventArgs e)
    {
        //Remove Click event.  
        buttonNext.Click -= unistallCurrentVersionOfXampp;
        buttonNext.Size = new System.Drawing.Size(0, 0);

        Task.Run(this.ProceedToUnistallCurrentVersionOfXampp);
    }

    //method to unistall Xampp
    public void ProceedToUnistallCurrentVersionOfXampp()
    {
        Invoke(new Action(() => mylab.Text = "Unistalling the current version of xampp, please wait..."));
        Console.WriteLine(mylab.Text);


        string directoryToDelete = pathToXampp;
        if (Directory.Exists(directoryToDelete))
        {
            Directory.Delete(directoryToDelete, true);
        }
        Invoke(new Action(() => mylab.Text = "FInished unistalling xampp. "));
        Console.WriteLine(mylab.Text);
        Invoke(new Action(() => buttonNext.Text = "Install Xampp"));
        InstallXamppClick();
    }

    public void InstallXamppClick()
    {
        //run xampp installtion, then trim the path to its folder before the files are copied into it
        InstallXampp();
        if (pathToXampp == "")
        {
            return;
        }
        pathToXampp = GetPathToXampp();
        Invoke(new Action(() => mylab.Text = "Click next to run the karibuSetup Thread "));
        Console.WriteLine(mylab.Text);

        RunKaribuSetupThreadClick();
    }


    /// <summary>
    /// Runs the bundled installer unattended and waits for it to exit, then searches all drives
    /// again to find where it was installed.
    /// </summary>
    public void InstallXampp()
    {

        Invoke(new Action(() => mylab.Text = "Installing xampp. Please wait..."));
        Console.WriteLine(mylab.Text);

        startProgram(setUpPath + @"\xampp.exe", true, @" --unattendedmodeui minimal    --disable-components xampp_mercury,xampp_tomcat,xampp_webalizer    --mode unattended   --launchapps 0    --prefix " + Environment.GetEnvironmentVariable("SystemDrive") + @"\test");

        Invoke(new Action(() => mylab.Text = "Finished Installing xampp.."));
        Console.WriteLine(mylab.Text);
        
        pathToXampp = LookForxamppDirectory();
        if (pathToXampp != "")
        {
            Invoke(new Action(() => mylab.Text = "Xampp pah has been set"));
            Console.WriteLine(mylab.Text);
        }
        else
        {
            Invoke(new Action(() => mylab.Text = "Failed to find xampp path"));
            Console.WriteLine(mylab.Text);
        }

    }

    /// <summary>
    /// The presence of the app folder under htdocs is what marks an earlier run of this setup.
    /// </summary>
    public bool IsKaribuInXamppFolder()
    {
        var karibuFolder = "karibu-pms-lite";
        var directoryToCheck = pathToXampp + @"\htdocs\" + karibuFolder;
        Console.WriteLine("Checking if directoy exists: {0}", directoryToCheck);
        return Directory.Exists(directoryToCheck);
        
    }

    /// <summary>
    /// Returns false only if the process cannot be started. With waitForExt it blocks until the
    /// program exits. An empty arguments string leaves Arguments unset.
    /// </summary>
    public bool startProgram(String pathToProgram, bool waitForExt, String arguments = "")
    {

        try
        {
            Process process = new Process();
            process.StartInfo.FileName = pathToProgram;
            if (arguments != "")
            {
                process.StartInfo.Arguments = arguments;
            }

            process.EnableRaisingEvents = true;

            process.Start();
            if (waitForExt)
            {
                process.WaitForExit();
            }
            Console.WriteLine(mylab.Text);


        }
        catch (Exception error)
        {
            Console.WriteLine(error.Message);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Turns the full path of the control panel executable into its folder. For example
    /// "C:\xampp\xampp-control.exe" splits to "C:\xampp\", and dropping the last character gives
    /// "C:\xampp". It must run only on the raw search result; a second call would cut one more
    /// character off the folder path.
    /// </summary>
    public string GetPathToXampp()
    {
        string[] pathToXamppArrar = pathToXampp.Split(new[] { "xampp-control.exe" }, StringSplitOptions.None);
        Invoke(new Action(() => mylab.Text = pathToXamppArrar[0]));
        Console.WriteLine(mylab.Text);
        // Drops the trailing backslash left by the split, so later code can append paths that
        // start with "\".
        var  newPath = pathToXamppArrar[0].Remove(pathToXamppArrar[0].Length - 1);
        Invoke(new Action(() => mylab.Text = "Path to xampp is " + newPath));
        Console.WriteLine(mylab.Text);
        return newPath;
    }


    /// <summary>
    /// Returns the full path of the first executable whose name contains "xampp-control", trying
    /// ready drives in order. Returns "" when none is found, and callers test for exactly that.
    /// </summary>
    public string LookForxamppDirectory()
    {
        var pathToFile = "";
        String fileToSearch = "xampp-control";
        bool searchInFileOrFolder = true;
        List<String> searchDirectories = listAllDrives();

        foreach (String searchDirectory in searchDirectories)
        {
            pathToFile = SearchForFileinDirectory(searchDirectory, fileToSearch, searchInFileOrFolder, 0);
            if( pathToFile.ToLower().Contains(fileToSearch))
            {
                break;
            }
        }

        return pathToFile;
    }

    /// <summary>
    /// Depth-limited search. The first call passes stackCall 0. The drive root is level 1 and its
    /// direct subfolders are level 2, so "C:\xampp\xampp-control.exe" is found but anything deeper
    /// is not. Returns "" when nothing matches.
    /// </summary>
    public string SearchForFileinDirectory(string searchDirectory, String fileToSearch,
        bool searchInFileOrFolder, int stackCall)
    {
        Console.WriteLine("Searching for " + fileToSearch.ToLower() + " folder ..." + searchDirectory);
        
        stackCall += 1;
        // The directory we are searching inside of.
        String dir = searchDirectory ?? "";

        string extensionToSearch = "*";
        string sExe = "*.exe";
        
        String pathToFile = "";
        MoveProgressBar();

        // if we are going too deep in directory search then stop
        if (stackCall == 3)
        {
            return pathToFile;
        }

        try
        {
            var dinfo = new DirectoryInfo(dir);
            var folders = dinfo.GetDirectories(extensionToSearch, SearchOption.TopDirectoryOnly);
            var files = dinfo.GetFiles(sExe, SearchOption.TopDirectoryOnly);


            // Files are checked before subfolders, so a match in the current folder wins over
            // deeper ones. The match is a case-insensitive substring on .exe names only.
            foreach (FileInfo file in files)
            {
                // Differentiate between searching and retrieving files and folders
                if (searchInFileOrFolder && file.Name.ToLower().Contains(fileToSearch.ToLower()))
                {
                    return file.FullName;
                }
            }

            // Check the folders and perform a recursion on them.
            foreach (DirectoryInfo folder in folders)
            {

                //Two options here, if we're wanting to retrieve the path we HAVE to do it on the folders.
                if (!searchInFileOrFolder && folder.FullName.ToLower().Contains(fileToSearch.ToLower()))
                {
                    return folder.FullName;
                }

                //Recursion call, if we found it then no need to search through more directories.
                pathToFile = SearchForFileinDirectory(folder.FullName, fileToSearch, searchInFileOrFolder, stackCall);
                if (pathToFile.ToLower().Contains(fileToSearch.ToLower()))
                {
                    return pathToFile;
                }
            }
        }
        catch (Exception exc)
        {
            Console.WriteLine("Error while searching... " + exc.Message);
            
        }

        return pathToFile;
    }

    public List<string> listAllDrives()
    {
        List<String> driveNames = new List<string>();
        DriveInfo[] drives = DriveInfo.GetDrives();

        foreach (DriveInfo drive in drives)
        {
            if (drive.IsReady)
            {
                driveNames.Add(drive.Name);

            }

        }
        return driveNames;
    }

    /// <summary>
    /// Exits through the message loop when one is running; otherwise it ends the process with exit
    /// code 1.
    /// </summary>
    public void exitProgram()
    {
        if (Application.MessageLoop)
        {
            // WinForms app
            Application.Exit();
        }
        else
        {
            // Console app
            Environment.Exit(1);
        }
    }

    public bool IsAdministrator()
    {
        WindowsIdentity identity = WindowsIdentity.GetCurrent();
        WindowsPrincipal principal = new WindowsPrincipal(identity);
        return principal.IsInRole(WindowsBuiltInRole.Administrator);
    }

    private void setUpInstallWindow()
    {
        this.MinimumSize = new Size(600, 400);
        this.MaximumSize = new Size(600, 400);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.StartPosition = FormStartPosition.CenterScreen;
    }

    /// <summary>
    /// Builds a separate bar with Maximum 10000 that is held only in a local variable.
    /// </summary>
    private void startProgressBar()
    {
        ProgressBar pBar = new ProgressBar();

        // setting the location of the horizontal ProgressBar
        pBar.Location = new System.Drawing.Point(140, 150);

        // setting the name of the Horizontal ProgressBar
        pBar.Name = "progressBar1";

        // Setting the size of the Horizontal ProgressBar
        pBar.Width = 400;
        pBar.Height = 20;

        // Adding this control to the form
        this.Controls.Add(pBar);

        // setting the minimum value of the Horizontal
        // ProgressBar
        pBar.Minimum = 0;

        // setting the maximum value of the Horizontal
        // ProgressBar
        pBar.Maximum = 10000;

        // setting the default value of the Horizontal
        // ProgressBar
        pBar.Value = 0;

        // Setting the Displaystep of the Horizontal
        // Progressbar
        pBar.Step = 1;

        // this function increments the current
        // value specified in the value property,
        // by the value in the step property.
        pBar.PerformStep();
    }

    private void setFormBackgroundImage()
    {
        // The relative file name resolves against the current directory; a missing file throws
        // before the form exists.
        Image br = new Bitmap(@"installer-bg.jpg");
        br = resizeImage(br, new Size(600, 400));

        this.BackgroundImage = br;
    }

    public static Image resizeImage(Image imgToResize, Size size)
    {
        return new Bitmap(imgToResize, size);
    }

    private void buttonNextClick(object sender, EventArgs e)
    {
        startProgressBar();
    }

    private void buttonPreviousClick(object sender, EventArgs e)
    {
        if (MessageBox.Show("Installation is in progress. Are you sure you want to cancel it?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
        {
            Task.Run(this.exitProgram);
        }
    }


    /// <summary>
    /// Hides the console window (ShowWindow with 0 is SW_HIDE) before showing the form.
    /// </summary>
    static public void Main()
    {
        int hWnd = GetConsoleWindow();
        ShowWindow(hWnd, 0);

        Application.EnableVisualStyles();
        KaribuSetup MyForm = new KaribuSetup();
        Application.Run(MyForm);


    }

    /// <summary>
    /// The methods must stay in this exact order, because COM calls them by slot position in the
    /// native IShellLink vtable, not by name.
    /// </summary>
    [ComImport]
    [Guid("000214F9-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IShellLink
    {
        void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cchMaxPath, out IntPtr pfd, int fFlags);
        void GetIDList(out IntPtr ppidl);
        void SetIDList(IntPtr pidl);
        void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cchMaxName);
        void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
        void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cchMaxPath);
        void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
        void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cchMaxPath);
        void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
        void GetHotkey(out short pwHotkey);
        void SetHotkey(short wHotkey);
        void GetShowCmd(out int piShowCmd);
        void SetShowCmd(int iShowCmd);
        void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cchIconPath, out int piIcon);
        void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
        void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, int dwReserved);
        void Resolve(IntPtr hwnd, int fFlags);
        void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
    }

#if !STUBS
    /// <summary>
    /// The shell's ShellLink COM class; CreateShortCut uses it through IShellLink and IPersistFile.
    /// </summary>
    [ComImport]
    [Guid("00021401-0000-0000-C000-000000000046")]
    internal class ShellLink
    {
    }
#endif
}
