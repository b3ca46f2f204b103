/* Stand-in for the two Windows calls that Main makes, kernel32's GetConsoleWindow and user32's
   ShowWindow, built off Windows into libwinstubs.so beside the program (stubs/dllmap.config points
   the two DLLs at it). There is no console window to hide here: GetConsoleWindow answers that there
   is none and ShowWindow changes nothing. */
int GetConsoleWindow(void)
{
    return 0;
}

int ShowWindow(int handle, int showState)
{
    return 0;
}
