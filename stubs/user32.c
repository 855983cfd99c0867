/* Stand-in for Windows' user32.dll (built as libuser32.so beside MeltaRix.exe):
   reports a screen size and moves no window. */
int GetSystemMetrics(int index)
{
    return index == 0 ? 1920 : 1080;
}

int SetWindowPos(void *window, void *insertAfter, int x, int y, int width, int height, unsigned int flags)
{
    return 1;
}
