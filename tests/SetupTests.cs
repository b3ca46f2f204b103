/*
 * Drives the built setup end to end through SetupRun: each test copies and starts it, prepares a
 * /test server folder where needed, waits for console messages and clicks points on the Xvfb
 * screen, then checks files under /test, on the Desktop and in the setup folder. Every test shares
 * /test, the Desktop shortcut, /karibu-setup.lnk and the one screen, which is why parallel runs
 * are turned off for the assembly. SetupRun cleans those paths when it is built and when it is
 * disposed, and disposing also kills the setup's whole session.
 */
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs the built setup as the README starts it.
public class SetupTests
{
    /// <summary>
    /// Console text that marks the end of the database step; tests that must stop before it assert
    /// its absence.
    /// </summary>
    const string DatabaseInstalled = "Finished installing the database";

    [Fact]
    public void StartsTheInstallAsAdministrator()
    {
        using (var setup = new SetupRun())
        {
            setup.Start();
            // The text is matched exactly, spelling included, against what the setup prints.
            Assert.True(setup.WaitFor("Karibu installer has started as administarator", 60), setup.Output);
            Assert.True(setup.WaitFor("Searching for xampp-control folder", 60), setup.Output);
        }
    }

    [Fact]
    public void NotAdministratorAsksForAdminAndRelaunches()
    {
        using (var setup = new SetupRun())
        {
            setup.Start("nobody");
            Assert.True(setup.WaitFor("Please Close the set up and run it again as admin", 60), setup.Output);
            // The relaunched copy starts, and here it is again not administrator.
            Assert.True(setup.WaitFor("Welcome to Karibu setup installation wizard", 60, 2), setup.Output);
            // With times 2, WaitFor needs Split to give more than two pieces, so the message must
            // appear at least twice, once from each copy.
            Assert.True(setup.WaitFor("Please Close the set up and run it again as admin", 60, 2), setup.Output);
            Assert.DoesNotContain("started as administarator", setup.Output);
        }
    }

    [Fact]
    public void FreshInstallThenDatabaseInstall()
    {
        using (var setup = new SetupRun())
        {
            setup.Start();
            Assert.True(setup.WaitFor(DatabaseInstalled, 180), setup.Output);
            // php.ini must begin with this zend_extension line, with the slashes exactly as
            // written.
            Assert.StartsWith("zend_extension = \"/test\\php\\ioncube\\ioncube_loader_win_5.4.dll\"", File.ReadAllText(SetupRun.Server + "/php/php.ini"));
            Assert.True(File.Exists(SetupRun.Server + "/htdocs/karibu-pms-lite/install_database/index.php"));
            Assert.True(File.Exists(SetupRun.Server + "/htdocs/karibu-pms-lite/Karibu-PMS-Client/Karibu_PMS.exe"));
            Assert.True(File.Exists(SetupRun.Server + "/phpMyAdmin/config.inc.php"));
            Assert.True(File.Exists(SetupRun.Shortcut));
            // The Xampp Control Panel shortcut is expected in the copied setup folder, which is
            // the setup's working directory.
            Assert.True(File.Exists(Path.Combine(setup.Folder, "Xampp Control Panel.lnk")));
            Assert.DoesNotContain("GDI+", setup.Output);
        }
    }

    [Fact]
    public void ServerUnreachableRegistersTheSetupAndRestarts()
    {
        using (var setup = new SetupRun())
        {
            setup.InstallServer(true);
            // Removing the run bit keeps the server from starting, so the setup keeps finding it
            // not running.
            SetupRun.Run("chmod", "-x " + SetupRun.Server + "/xampp-control.exe");
            setup.Start();
            Assert.True(setup.WaitFor("restart asked for with -r -t 0", 90), setup.Output);
            // Occurrences are counted as pieces minus one: three messages split the output into
            // four pieces, so exactly three checks must fail before the restart.
            Assert.Equal(3, setup.Output.Split(new[] { "Xampp server is not running" }, System.StringSplitOptions.None).Length - 1);
            Assert.True(File.Exists(Path.Combine(setup.Folder, "karibu-setup.lnk")));
            Assert.DoesNotContain(DatabaseInstalled, setup.Output);
        }
    }

    [Fact]
    public void NextReplacesAnXamppWithoutTheApp()
    {
        using (var setup = new SetupRun())
        {
            setup.InstallServer(false);
            // A marker file that only the old server folder holds, so its absence shows the folder
            // was replaced.
            File.WriteAllText(SetupRun.Server + "/old-server.txt", "");
            setup.Start();
            Assert.True(setup.WaitFor("There is an already existing xampp installation", 90), setup.Output);
            // The Next button, at this point of the 1024x768 screen.
            SetupRun.Click(662, 519);
            Assert.True(setup.WaitFor(DatabaseInstalled, 180), setup.Output);
            // XAMPP is installed again before the files are copied into it.
            int installed = setup.Output.IndexOf("Xampp pah has been set");
            // installed must be at least 0, since -1 would sort before any index; if "Copying
            // Files..." is missing its IndexOf is -1 and the check fails too.
            Assert.True(installed >= 0 && installed < setup.Output.IndexOf("Copying Files..."), setup.Output);
            Assert.False(File.Exists(SetupRun.Server + "/old-server.txt"));
            Assert.True(File.Exists(SetupRun.Server + "/htdocs/karibu-pms-lite/index.php"));
            Assert.DoesNotContain("GDI+", setup.Output);
        }
    }

    [Fact]
    public void LaunchKaribuStartsTheClientAndExits()
    {
        using (var setup = new SetupRun())
        {
            setup.InstallServer(true);
            setup.Start();
            // With the app already present the setup reaches the database step without asking
            // about the server.
            Assert.True(setup.WaitFor(DatabaseInstalled, 90), setup.Output);
            // The same point now holds the button that launches the client.
            SetupRun.Click(662, 519);
            Assert.True(setup.WaitFor("Karibu PMS client started", 30), setup.Output);
            Assert.True(setup.Exited(30, out _), setup.Output);
        }
    }

    [Fact]
    public void CancelAsksAndOnlyYesExits()
    {
        using (var setup = new SetupRun())
        {
            setup.InstallServer(false);
            setup.Start();
            Assert.True(setup.WaitFor("There is an already existing xampp installation", 90), setup.Output);
            // The Cancel button, which must open a Question dialog rather than exit.
            SetupRun.Click(562, 519);
            Assert.True(SetupRun.WindowShown("Question"));
            // This first answer must leave the setup running, which the three-second wait below
            // confirms.
            SetupRun.Click(557, 396);
            Assert.False(setup.Exited(3, out _), setup.Output);
            SetupRun.Click(562, 519);
            Assert.True(SetupRun.WindowShown("Question"));
            // The other answer must end the setup with exit code 1.
            SetupRun.Click(466, 396);
            Assert.True(setup.Exited(30, out int exitCode), setup.Output);
            Assert.Equal(1, exitCode);
        }
    }

    [Fact]
    public void ResumeKeepsPhpIniAndRemovesTheRestartShortcut()
    {
        using (var setup = new SetupRun())
        {
            setup.InstallServer(true);
            string phpIni = SetupRun.Server + "/php/php.ini";
            // php.ini already starts with the zend_extension line, so the setup must report it as
            // modified and leave its text unchanged.
            File.WriteAllText(phpIni, "zend_extension = \"/test\\php\\ioncube\\ioncube_loader_win_5.4.dll\"\n[PHP]\n");
            // A leftover database folder that the run must remove.
            Directory.CreateDirectory(SetupRun.Server + "/mysql/data/hotelsys_efris");
            // Under Mono the Startup folder is "", so the shortcut made for the restart lies at this path.
            File.WriteAllText("/karibu-setup.lnk", "");
            setup.Start();
            Assert.True(setup.WaitFor(DatabaseInstalled, 90), setup.Output);
            Assert.Contains("File already modified", setup.Output);
            Assert.Equal("zend_extension = \"/test\\php\\ioncube\\ioncube_loader_win_5.4.dll\"\n[PHP]\n", File.ReadAllText(phpIni));
            Assert.False(Directory.Exists(SetupRun.Server + "/mysql/data/hotelsys_efris"));
            Assert.False(File.Exists("/karibu-setup.lnk"));
        }
    }
}
