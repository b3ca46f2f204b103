// Stand-in, off Windows, for the shell's ShellLink COM class, which Mono cannot create. It keeps the
// path and description that CreateShortCut sets, and Save writes the shortcut as a small executable
// script that starts its target, as opening a shortcut does on Windows.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

public partial class KaribuSetup
{
    internal class ShellLink : IShellLink, IPersistFile
    {
        private string path = "";
        private string description = "";

        [DllImport("libc")]
        private static extern int chmod(string path, int mode);

        public void SetPath(string pszFile)
        {
            path = pszFile;
        }

        public void SetDescription(string pszName)
        {
            description = pszName;
        }

        /// <summary>
        /// Unlike the shell's ShellLink, which writes a binary .lnk file, this stub writes a
        /// script, and fRemember is ignored.
        /// </summary>
        public void Save(string pszFileName, bool fRemember)
        {
            // Mono's Desktop folder may not exist yet.
            string folder = Path.GetDirectoryName(pszFileName);
            if (folder != "")
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(pszFileName, "#!/bin/sh\n# " + description + "\nexec \"" + path.Replace('\\', '/') + "\" \"$@\"\n");
            // Without the run bit Mono cannot start the shortcut.
            chmod(pszFileName, Convert.ToInt32("755", 8));
        }

        /// <summary>
        /// These members throw NotImplementedException in this stub, whereas the shell's ShellLink
        /// implements them, so reading a shortcut back or setting arguments, icon or working
        /// directory fails here.
        /// </summary>
        public void GetPath(StringBuilder pszFile, int cchMaxPath, out IntPtr pfd, int fFlags) => throw new NotImplementedException();
        public void GetIDList(out IntPtr ppidl) => throw new NotImplementedException();
        public void SetIDList(IntPtr pidl) => throw new NotImplementedException();
        public void GetDescription(StringBuilder pszName, int cchMaxName) => throw new NotImplementedException();
        public void GetWorkingDirectory(StringBuilder pszDir, int cchMaxPath) => throw new NotImplementedException();
        public void SetWorkingDirectory(string pszDir) => throw new NotImplementedException();
        public void GetArguments(StringBuilder pszArgs, int cchMaxPath) => throw new NotImplementedException();
        public void SetArguments(string pszArgs) => throw new NotImplementedException();
        public void GetHotkey(out short pwHotkey) => throw new NotImplementedException();
        public void SetHotkey(short wHotkey) => throw new NotImplementedException();
        public void GetShowCmd(out int piShowCmd) => throw new NotImplementedException();
        public void SetShowCmd(int iShowCmd) => throw new NotImplementedException();
        public void GetIconLocation(StringBuilder pszIconPath, int cchIconPath, out int piIcon) => throw new NotImplementedException();
        public void SetIconLocation(string pszIconPath, int iIcon) => throw new NotImplementedException();
        public void SetRelativePath(string pszPathRel, int dwReserved) => throw new NotImplementedException();
        public void Resolve(IntPtr hwnd, int fFlags) => throw new NotImplementedException();
        public void GetClassID(out Guid pClassID) => throw new NotImplementedException();
        public int IsDirty() => throw new NotImplementedException();
        public void Load(string pszFileName, int dwMode) => throw new NotImplementedException();
        public void SaveCompleted(string pszFileName) => throw new NotImplementedException();
        public void GetCurFile(out string ppszFileName) => throw new NotImplementedException();
    }
}
