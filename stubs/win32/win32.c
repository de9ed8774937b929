/*
 * Stand-in for the few Windows user32/kernel32 functions that AIM's console path and window start
 * call through MilaVia.Classes.MMWin32. Windows' own DLLs do not exist under Mono on Linux; Mono maps them to
 * this library through MilaVia.Classes.dll.config (dllmap). Built with gcc by the MilaVia.Classes project.
 */
#include <stddef.h>
#include <stdlib.h>
#include <string.h>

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

/* Window properties, kept for this process only: (window handle, property name) -> value.
 * Mono passes CharSet.Auto strings as UTF-8 on Linux, so names are compared as bytes. */
struct prop
{
	void *hWnd;
	char *name;
	int value;
	struct prop *next;
};

static struct prop *props = NULL;

static struct prop *find_prop(void *hWnd, const char *name)
{
	struct prop *p;
	for (p = props; p != NULL; p = p->next)
		if (p->hWnd == hWnd && strcmp(p->name, name) == 0)
			return p;
	return NULL;
}

/* Stores or replaces the value; returns 0 only when it could not be stored. */
int SetProp(void *hWnd, const char *lpString, int hData)
{
	struct prop *p = find_prop(hWnd, lpString);
	if (p == NULL)
	{
		p = malloc(sizeof(struct prop));
		if (p == NULL)
			return 0;
		p->name = strdup(lpString);
		if (p->name == NULL)
		{
			free(p);
			return 0;
		}
		p->hWnd = hWnd;
		p->next = props;
		props = p;
	}
	p->value = hData;
	return 1;
}

/* The stored value, or 0 when the window has no such property. */
void *GetProp(void *hWnd, const char *lpString)
{
	struct prop *p = find_prop(hWnd, lpString);
	return (void *)(ptrdiff_t)(p != NULL ? p->value : 0);
}
