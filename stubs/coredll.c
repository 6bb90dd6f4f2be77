/* Stand-in for Windows CE's coredll.dll, built as libcoredll.so: the calls that src/ makes,
   done with this machine's processes, its X display and libgdiplus, whose GpGraphics pointers
   are Mono's device contexts. */
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <X11/Xlib.h>

/* A handle for a live process is its process id; 0 when there is none. */
void *OpenProcess(int flags, int fInherit, int pid)
{
    if (pid <= 0 || kill(pid, 0) != 0)
        return 0;
    return (void *)(intptr_t)pid;
}

int TerminateProcess(void *hProcess, unsigned int exitCode)
{
    intptr_t pid = (intptr_t)hProcess;
    if (pid <= 0)
        return 0;
    return kill((pid_t)pid, SIGKILL) == 0;
}

int CloseHandle(void *handle)
{
    return 1;
}

/* Writes a Windows CE shortcut, "<target length in characters>#<target>", at szShortcut with
   backslashes turned into slashes. Both strings arrive as UTF-8. */
int SHCreateShortcut(const char *szShortcut, const char *szTarget)
{
    char path[4096];
    int length = 0;
    strncpy(path, szShortcut, sizeof path - 1);
    path[sizeof path - 1] = '\0';
    for (char *c = path; *c; c++)
        if (*c == '\\')
            *c = '/';
    for (const char *c = szTarget; *c; c++)
        if ((*c & 0xC0) != 0x80)
            length++;
    FILE *f = fopen(path, "w");
    if (f == NULL)
        return 0;
    int written = fprintf(f, "%d#%s", length, szTarget) > 0;
    return fclose(f) == 0 && written;
}

/* libgdiplus has no headers: the few calls used here. */
typedef struct { int X, Y, Width, Height; } GpRect;
int GdipCreateFromXDrawable_linux(Drawable d, Display *dpy, void **graphics);
int GdipDeleteGraphics(void *graphics);
int GdipGetDC(void *graphics, void **hdc);
int GdipReleaseDC(void *graphics, void *hdc);
int GdipCreateLineBrushFromRectI(const GpRect *rect, unsigned int color1, unsigned int color2,
                                 int mode, int wrapMode, void **brush);
int GdipFillRectangleI(void *graphics, void *brush, int x, int y, int width, int height);
int GdipDeleteBrush(void *brush);

static Display *display;

static Display *open_display(void)
{
    if (display == NULL)
        display = XOpenDisplay(NULL);
    return display;
}

/* A device context for the whole screen (hWnd 0): a GpGraphics on the X root window. */
void *GetDC(void *hWnd)
{
    void *graphics = NULL;
    Display *dpy = open_display();
    if (dpy == NULL || GdipCreateFromXDrawable_linux(DefaultRootWindow(dpy), dpy, &graphics) != 0)
        return NULL;
    return graphics;
}

int ReleaseDC(void *hWnd, void *hdc)
{
    return GdipDeleteGraphics(hdc) == 0;
}

/* The window with keyboard focus; with the focus at PointerRoot, the top-level window under
   the pointer. */
void *GetForegroundWindow(void)
{
    Window focus, root, child;
    int revert, rootX, rootY, x, y;
    unsigned int mask;
    Display *dpy = open_display();
    if (dpy == NULL)
        return NULL;
    XGetInputFocus(dpy, &focus, &revert);
    if (focus == PointerRoot || focus == None) {
        XQueryPointer(dpy, DefaultRootWindow(dpy), &root, &child, &rootX, &rootY, &x, &y, &mask);
        focus = child;
    }
    return (void *)focus;
}

/* The title of hWnd or of the nearest parent that has one; free it with XFree. */
static char *window_title(Window w)
{
    Display *dpy = open_display();
    while (dpy != NULL && w != None) {
        char *name = NULL;
        Window root, parent, *children = NULL;
        unsigned int count;
        if (XFetchName(dpy, w, &name) && name != NULL)
            return name;
        if (!XQueryTree(dpy, w, &root, &parent, &children, &count))
            return NULL;
        if (children != NULL)
            XFree(children);
        w = parent;
    }
    return NULL;
}

int GetWindowTextLength(void *hWnd)
{
    char *title = window_title((Window)hWnd);
    int length = title ? (int)strlen(title) : 0;
    if (title != NULL)
        XFree(title);
    return length;
}

/* Copies at most nMaxCount - 1 bytes of the title and a NUL; returns the length copied. */
int GetWindowText(void *hWnd, char *lpString, int nMaxCount)
{
    char *title;
    int length = 0;
    if (nMaxCount <= 0)
        return 0;
    title = window_title((Window)hWnd);
    if (title != NULL) {
        length = (int)strlen(title);
        if (length > nMaxCount - 1)
            length = nMaxCount - 1;
        memcpy(lpString, title, length);
        XFree(title);
    }
    lpString[length] = '\0';
    return length;
}

typedef struct { int x, y; unsigned short Red, Green, Blue, Alpha; } TRIVERTEX;
typedef struct { unsigned int UpperLeft, LowerRight; } GRADIENT_RECT;

static unsigned int argb(const TRIVERTEX *v)
{
    return (unsigned int)(v->Alpha >> 8) << 24 | (v->Red >> 8) << 16 | (v->Green >> 8) << 8 | v->Blue >> 8;
}

/* Fills each rectangle of the mesh with a linear gradient; mode 0 is horizontal, 1 vertical.
   hdc is a GpGraphics that GetHdc marked busy, so it is released while drawing and taken
   again after. */
int GradientFill(void *hdc, TRIVERTEX *pVertex, unsigned int dwNumVertex,
                 GRADIENT_RECT *pMesh, unsigned int dwNumMesh, unsigned int dwMode)
{
    void *again;
    int ok = GdipReleaseDC(hdc, hdc) == 0;
    for (unsigned int i = 0; ok && i < dwNumMesh; i++) {
        const TRIVERTEX *upper = &pVertex[pMesh[i].UpperLeft];
        const TRIVERTEX *lower = &pVertex[pMesh[i].LowerRight];
        GpRect rect = { upper->x, upper->y, lower->x - upper->x, lower->y - upper->y };
        void *brush;
        ok = GdipCreateLineBrushFromRectI(&rect, argb(upper), argb(lower), (int)dwMode, 0, &brush) == 0;
        if (ok) {
            ok = GdipFillRectangleI(hdc, brush, rect.X, rect.Y, rect.Width, rect.Height) == 0;
            GdipDeleteBrush(brush);
        }
    }
    GdipGetDC(hdc, &again);
    return ok;
}
