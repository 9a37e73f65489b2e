/*
 * Stand-in for the Windows user32.dll functions that SmartDisplay and TeldaTia P/Invoke. There are
 * no Win32 windows here: FindWindow finds none, PostMessage posts nothing, and MessageBox writes its
 * caption and text to standard error and answers OK.
 */
#include <stdio.h>

int FindWindow(const char *lpClassName, const char *lpWindowName)
{
	return 0;
}

int PostMessage(int hWnd, unsigned int Msg, int wParam, int lParam)
{
	return 0;
}

int MessageBox(void *hWnd, const char *text, const char *caption, int type)
{
	fprintf(stderr, "%s: %s\n", caption, text);
	return 1;	/* IDOK */
}
