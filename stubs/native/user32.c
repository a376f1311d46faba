/* Stand-in for the parts of Windows' user32.dll and kernel32.dll that SAC imports
 * (GetKeyState, SetCursorPos, GetCursorPos, FreeConsole). Built as libUser32.so and
 * libkernel32.so beside the program, where Mono looks for them; it answers from the X display
 * in DISPLAY (Xvfb here), through its own connection guarded by a mutex. */
#include <X11/Xlib.h>
#include <X11/XKBlib.h>
#include <X11/keysym.h>
#include <pthread.h>

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Display *dpy;

typedef struct { int x, y; } Point;

static Display *display(void)
{
    if (!dpy) dpy = XOpenDisplay(NULL);
    return dpy;
}

/* X keysyms of a Windows virtual key code; up to two (either side of Shift, Ctrl, Alt). */
static int keysyms(unsigned char vk, KeySym ks[2])
{
    switch (vk) {
    case 9: ks[0] = XK_Tab; return 1;
    case 20: ks[0] = XK_Caps_Lock; return 1;
    case 27: ks[0] = XK_Escape; return 1;
    case 91: ks[0] = XK_Super_L; return 1;
    case 144: ks[0] = XK_Num_Lock; return 1;
    case 16: ks[0] = XK_Shift_L; ks[1] = XK_Shift_R; return 2;
    case 160: ks[0] = XK_Shift_L; return 1;
    case 161: ks[0] = XK_Shift_R; return 1;
    case 17: ks[0] = XK_Control_L; ks[1] = XK_Control_R; return 2;
    case 162: ks[0] = XK_Control_L; return 1;
    case 163: ks[0] = XK_Control_R; return 1;
    case 18: ks[0] = XK_Alt_L; ks[1] = XK_Alt_R; return 2;
    case 164: ks[0] = XK_Alt_L; return 1;
    case 165: ks[0] = XK_Alt_R; return 1;
    case 192: ks[0] = XK_grave; return 1;
    }
    if (vk >= 'A' && vk <= 'Z') { ks[0] = XK_a + (vk - 'A'); return 1; }
    if (vk >= '0' && vk <= '9') { ks[0] = XK_0 + (vk - '0'); return 1; }
    if (vk >= 96 && vk <= 105) { ks[0] = XK_KP_0 + (vk - 96); return 1; }
    return 0;
}

static unsigned int pointer_mask(Display *d, int *x, int *y)
{
    Window root, child;
    int wx, wy, rx = 0, ry = 0;
    unsigned int mask = 0;
    XQueryPointer(d, DefaultRootWindow(d), &root, &child, &rx, &ry, &wx, &wy, &mask);
    if (x) *x = rx;
    if (y) *y = ry;
    return mask;
}

/* Bit 128: the key is down; bit 1: CapsLock or NumLock is on. */
unsigned char GetKeyState(unsigned char vk)
{
    unsigned char res = 0;
    pthread_mutex_lock(&lock);
    Display *d = display();
    if (d) {
        if (vk == 1 || vk == 2 || vk == 4) {
            unsigned int mask = pointer_mask(d, 0, 0);
            unsigned int button = vk == 1 ? Button1Mask : vk == 2 ? Button3Mask : Button2Mask;
            if (mask & button) res |= 128;
        } else {
            KeySym ks[2];
            int n = keysyms(vk, ks);
            char keys[32];
            XQueryKeymap(d, keys);
            for (int i = 0; i < n; i++) {
                KeyCode kc = XKeysymToKeycode(d, ks[i]);
                if (kc && (keys[kc / 8] & (1 << (kc % 8)))) res |= 128;
            }
            if (vk == 20 || vk == 144) {
                XkbStateRec st;
                XkbGetState(d, XkbUseCoreKbd, &st);
                unsigned int m = vk == 20 ? LockMask : XkbKeysymToModifiers(d, XK_Num_Lock);
                if (st.locked_mods & m) res |= 1;
            }
        }
    }
    pthread_mutex_unlock(&lock);
    return res;
}

void SetCursorPos(int x, int y)
{
    pthread_mutex_lock(&lock);
    Display *d = display();
    if (d) {
        XWarpPointer(d, None, DefaultRootWindow(d), 0, 0, 0, 0, x, y);
        XFlush(d);
    }
    pthread_mutex_unlock(&lock);
}

void GetCursorPos(Point *p)
{
    pthread_mutex_lock(&lock);
    Display *d = display();
    if (d) pointer_mask(d, &p->x, &p->y);
    pthread_mutex_unlock(&lock);
}

/* There is no console to detach from here. */
int FreeConsole(void)
{
    return 1;
}
