/*
 * Stand-in for the one User32.dll function that HMIHost calls, for Mono on X11; it is not Windows'
 * user32. Under Mono a control's handle is its X11 client window: the ancestor just below the root
 * is the top-level window, which is raised and given the input focus. Returns 0 on failure.
 */
#include <X11/Xlib.h>

int SetForegroundWindow(int hWnd)
{
    Display *display = XOpenDisplay(NULL);
    Window window = (Window)(unsigned int)hWnd, root, parent, *children;
    unsigned int count;
    XWindowAttributes attributes;
    int topLevel = 0, result = 0;

    if (display == NULL)
        return 0;

    while (!topLevel && XQueryTree(display, window, &root, &parent, &children, &count)) {
        if (children != NULL)
            XFree(children);

        topLevel = parent == root;

        if (!topLevel)
            window = parent;
    }

    if (topLevel && XGetWindowAttributes(display, window, &attributes) && attributes.map_state == IsViewable) {
        XRaiseWindow(display, window);
        XSetInputFocus(display, window, RevertToParent, CurrentTime);
        result = 1;
    }

    XCloseDisplay(display);
    return result;
}
