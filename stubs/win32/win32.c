/*
 * Stand-in for the few Windows user32/kernel32 functions that AIM's console path calls through
 * MilaVia.Classes.MMWin32. Windows' own DLLs do not exist under Mono on Linux; Mono maps them to
 * this library through MilaVia.Classes.dll.config (dllmap). Built with gcc by the 003 project.
 */
#include <stddef.h>

/* The process already has its terminal: nothing to allocate. */
int AllocConsole(void)
{
	return 1;
}

/* STD_INPUT_HANDLE (-10), STD_OUTPUT_HANDLE (-11) and STD_ERROR_HANDLE (-12) are the process's own
 * descriptors 0, 1 and 2; any other value is INVALID_HANDLE_VALUE. */
void *GetStdHandle(int nStdHandle)
{
	if (nStdHandle <= -10 && nStdHandle >= -12)
		return (void *)(size_t)(-10 - nStdHandle);
	return (void *)(size_t)-1;
}

/* There are no top-level Win32 windows to find. */
void *FindWindow(const char *className, const char *windowName)
{
	(void)className;
	(void)windowName;
	return NULL;
}

/* With no window there is nothing to show or hide; returns "was not visible". */
int ShowWindow(void *hWnd, int nCmdShow)
{
	(void)hWnd;
	(void)nCmdShow;
	return 0;
}
