/*
 * Stand-in for the three calls of Windows' user32.dll that DraleRix makes: ScreenToClient,
 * GetWindowText and GetCursorPos, on the X display that $DISPLAY names (Xvfb here). Under Mono
 * a DllImport of "user32.dll" loads it as libuser32.so. A window that does not exist, or no
 * display, makes a call return 0.
 */
#include <string.h>
#include <X11/Xlib.h>

typedef struct
{
    int x;
    int y;
} POINT;

static int failed;

static int on_error(Display *display, XErrorEvent *error)
{
    failed = 1;
    return 0;
}

static Display *open_display(void)
{
    failed = 0;
    XSetErrorHandler(on_error);
    return XOpenDisplay(NULL);
}

/* Turns a point on the screen into one in the window's client area. */
int ScreenToClient(Window window, POINT *point)
{
    Display *display = open_display();
    Window child;
    int x, y;

    if (display == NULL)
        return 0;
    XTranslateCoordinates(display, DefaultRootWindow(display), window, point->x, point->y, &x, &y, &child);
    if (!failed)
    {
        point->x = x;
        point->y = y;
    }
    XCloseDisplay(display);
    return !failed;
}

/* The window's name, or that of the nearest named window above it, cut to the buffer. */
int GetWindowText(Window window, char *text, int count)
{
    Display *display;
    Window root, parent, *children;
    unsigned int childCount;
    char *name = NULL;
    int length = 0;

    if (count <= 0 || (display = open_display()) == NULL)
        return 0;
    while (window != None && !XFetchName(display, window, &name) && !failed
        && XQueryTree(display, window, &root, &parent, &children, &childCount))
    {
        if (children != NULL)
            XFree(children);
        window = parent;
    }
    if (name != NULL)
    {
        strncpy(text, name, count - 1);
        text[count - 1] = '\0';
        length = strlen(text);
        XFree(name);
    }
    XCloseDisplay(display);
    return length;
}

/* The cursor's position on the screen. */
int GetCursorPos(POINT *point)
{
    Display *display = open_display();
    Window root, child;
    int windowX, windowY;
    unsigned int mask;

    if (display == NULL)
        return 0;
    XQueryPointer(display, DefaultRootWindow(display), &root, &child, &point->x, &point->y, &windowX, &windowY, &mask);
    XCloseDisplay(display);
    return 1;
}
