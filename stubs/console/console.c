/* Stand-in for kernel32's AttachConsole and AllocConsole, which odct's Program.Main calls and Mono
 * on Linux lacks; odct.exe.config maps kernel32.dll to this library. A process here always has the
 * terminal it was started from, so attaching to it succeeds. */
int AttachConsole(int pid)
{
    (void)pid;
    return 1;
}

int AllocConsole(void)
{
    return 1;
}
