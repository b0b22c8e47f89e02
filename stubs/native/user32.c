/* Stand-in for the user32.dll, gdi32.dll and shell32.dll functions that PriroRix calls, over
 * X11 and libgdiplus, as Mono's Windows Forms makes X windows: a window handle is an X window id,
 * the desktop is the root window, a window's process is the pid of the X client that made it.
 * A window DC is a GDI+ graphics drawing on the window; a memory DC holds the GDI+ bitmap selected
 * into it, and BitBlt and PrintWindow copy the window's pixels into that bitmap.
 * Mapped in with Mono's dllmap (PriroRix.dll.config). */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <X11/extensions/XRes.h>

typedef struct { int left, top, right, bottom; } RECT;
typedef struct { int x, y; } POINT;
typedef struct { int X, Y, Width, Height; } GpRect;
typedef struct { unsigned Width, Height; int Stride; int PixelFormat; void *Scan0; uintptr_t Reserved; } BitmapData;
typedef struct { uint32_t GdiplusVersion; void *DebugEventCallback; int SuppressBackgroundThread, SuppressExternalCodecs; } GdiplusStartupInput;

int GdiplusStartup(uintptr_t *token, const GdiplusStartupInput *input, void *output);
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);
int GdipBitmapLockBits(void *bitmap, const GpRect *rect, unsigned flags, int format, BitmapData *data);
int GdipBitmapUnlockBits(void *bitmap, BitmapData *data);
int GdipDisposeImage(void *image);
int GdipCreateFromXDrawable_linux(Drawable drawable, Display *display, void **graphics);
int GdipDeleteGraphics(void *graphics);

#define PixelFormat32bppARGB 0x26200A
#define ImageLockModeWrite 2

/* ---- the X connection; errors on windows that are gone are ignored, not fatal ---- */

static Display *dpy;
static XErrorHandler previousHandler;

static int ignore_error(Display *d, XErrorEvent *e)
{
	return 0;
}

static Display *begin(void)
{
	if (dpy == 0)
		dpy = XOpenDisplay(0);
	if (dpy != 0)
		previousHandler = XSetErrorHandler(ignore_error);
	return dpy;
}

static void end(void)
{
	XSync(dpy, False);
	XSetErrorHandler(previousHandler);
}

static Window parent_of(Window w)
{
	Window root = 0, parent = 0, *children = 0;
	unsigned count;
	if (XQueryTree(dpy, w, &root, &parent, &children, &count) && children)
		XFree(children);
	return parent;
}

/* ---- user32 ---- */

Window GetDesktopWindow(void)
{
	if (!begin())
		return 0;
	Window root = DefaultRootWindow(dpy);
	end();
	return root;
}

uint32_t GetWindowThreadProcessId(Window w, uint32_t *processId)
{
	XResClientIdSpec spec = { w, XRES_CLIENT_ID_PID_MASK };
	long count = 0;
	XResClientIdValue *ids = 0;
	pid_t pid = -1;
	if (!begin())
		return 0;
	if (XResQueryClientIds(dpy, 1, &spec, &count, &ids) == Success)
	{
		for (long i = 0; i < count && pid < 0; i++)
			pid = XResGetClientPid(&ids[i]);
		XResClientIdsDestroy(count, ids);
	}
	end();
	if (pid < 0)
		pid = 0;
	if (processId)
		*processId = (uint32_t)pid;
	/* the main thread of a Linux process has the process id */
	return (uint32_t)pid;
}

typedef int (*EnumWindowsProc)(Window w, intptr_t lParam);

static int enum_children(Window parent, EnumWindowsProc callback, intptr_t lParam)
{
	Window root, p, *children = 0;
	unsigned count = 0;
	int go_on = 1;
	begin();
	int ok = XQueryTree(dpy, parent, &root, &p, &children, &count);
	end();
	if (!ok)
		return 1;
	for (unsigned i = 0; i < count && go_on; i++)
		go_on = callback(children[i], lParam) && enum_children(children[i], callback, lParam);
	if (children)
		XFree(children);
	return go_on;
}

int EnumChildWindows(Window parent, EnumWindowsProc callback, intptr_t lParam)
{
	if (!begin())
		return 0;
	end();
	enum_children(parent, callback, lParam);
	return 1;
}

int GetWindowRect(Window w, RECT *rect)
{
	XWindowAttributes a;
	Window child;
	int x = 0, y = 0, ok = 0;
	if (!begin())
		return 0;
	if (XGetWindowAttributes(dpy, w, &a))
		ok = XTranslateCoordinates(dpy, w, a.root, 0, 0, &x, &y, &child);
	end();
	if (!ok)
		return 0;
	rect->left = x;
	rect->top = y;
	rect->right = x + a.width;
	rect->bottom = y + a.height;
	return 1;
}

Window WindowFromPoint(POINT pt)
{
	Window w, child, found = 0;
	int x, y;
	if (!begin())
		return 0;
	w = DefaultRootWindow(dpy);
	/* descend to the deepest viewable window under the point; none over the bare desktop */
	while (XTranslateCoordinates(dpy, DefaultRootWindow(dpy), w, pt.x, pt.y, &x, &y, &child) && child)
		found = w = child;
	end();
	return found;
}

int IsWindowVisible(Window w)
{
	XWindowAttributes a;
	int visible = 0;
	if (!begin())
		return 0;
	if (XGetWindowAttributes(dpy, w, &a))
		visible = a.map_state == IsViewable;
	end();
	return visible;
}

/* GA_ROOT: the window's ancestor that is a child of the desktop */
Window GetAncestor(Window w, unsigned flags)
{
	Window p;
	if (!begin())
		return 0;
	Window root = DefaultRootWindow(dpy);
	while (w != 0 && w != root && (p = parent_of(w)) != root)
		w = p;
	end();
	return w == root ? 0 : w;
}

/* GW_OWNER: the window an X window is transient for */
Window GetWindow(Window w, unsigned command)
{
	Window owner = 0;
	if (!begin())
		return 0;
	if (!XGetTransientForHint(dpy, w, &owner))
		owner = 0;
	end();
	return owner;
}

/* whether the window's atom list property holds the atom named value */
static int has_atom(Window w, const char *property, const char *value)
{
	Atom type, want = XInternAtom(dpy, value, False), *atoms = 0;
	int format, found = 0;
	unsigned long count = 0, left, i;
	if (XGetWindowProperty(dpy, w, XInternAtom(dpy, property, False), 0, 32, False, XA_ATOM,
			&type, &format, &count, &left, (unsigned char **)&atoms) == Success && atoms) {
		for (i = 0; i < count; i++)
			found |= atoms[i] == want;
		XFree(atoms);
	}
	return found;
}

/* GWL_EXSTYLE: an override-redirect window (menu, tooltip, popup), a utility window and a window
 * kept off the taskbar are tool windows */
int GetWindowLong(Window w, int index)
{
	XWindowAttributes a;
	int style = 0;
	if (!begin())
		return 0;
	if ((XGetWindowAttributes(dpy, w, &a) && a.override_redirect)
			|| has_atom(w, "_NET_WM_WINDOW_TYPE", "_NET_WM_WINDOW_TYPE_UTILITY")
			|| has_atom(w, "_NET_WM_STATE", "_NET_WM_STATE_SKIP_TASKBAR"))
		style = 0x80;
	end();
	return style;
}

static void expose_all(Window w, int withChildren)
{
	Window root, parent, *children = 0;
	unsigned count = 0;
	XClearArea(dpy, w, 0, 0, 0, 0, True);
	if (withChildren && XQueryTree(dpy, w, &root, &parent, &children, &count))
		for (unsigned i = 0; i < count; i++)
			expose_all(children[i], 1);
	if (children)
		XFree(children);
}

/* Asks the window (with RDW_ALLCHILDREN, its children too) to paint itself again. */
int RedrawWindow(Window w, const RECT *update, void *region, unsigned flags)
{
	if (!begin())
		return 0;
	expose_all(w, (flags & 0x80) != 0);
	end();
	return 1;
}

static Window captureWindow;

Window SetCapture(Window w)
{
	/* The pointer itself is grabbed by the toolkit's own connection while its button is down;
	 * only the capture window is kept here. */
	Window previous = captureWindow;
	captureWindow = w;
	return previous;
}

int ReleaseCapture(void)
{
	captureWindow = 0;
	return 1;
}

/* ---- device contexts and bitmaps ---- */

typedef struct dc
{
	struct dc *next;
	void *graphics;	/* window DC: its handle is this GDI+ graphics */
	Window window;
	void *bitmap;	/* memory DC: its handle is this struct, drawing into the bitmap */
} DC;

static DC *dcs;

static DC *find_dc(void *handle)
{
	for (DC *d = dcs; d; d = d->next)
		if (d == handle || (d->graphics && d->graphics == handle))
			return d;
	return 0;
}

static DC *add_dc(void)
{
	DC *d = calloc(1, sizeof(DC));
	d->next = dcs;
	dcs = d;
	return d;
}

static int remove_dc(void *handle)
{
	for (DC **p = &dcs; *p; p = &(*p)->next)
		if (*p == handle || (*p)->graphics == handle)
		{
			DC *d = *p;
			*p = d->next;
			free(d);
			return 1;
		}
	return 0;
}

static void start_gdiplus(void)
{
	static int started;
	uintptr_t token;
	GdiplusStartupInput input = { 1, 0, 0, 0 };
	if (!started)
		started = GdiplusStartup(&token, &input, 0) == 0;
}

static void *new_bitmap(int width, int height)
{
	void *bitmap = 0;
	start_gdiplus();
	if (width <= 0 || height <= 0 || GdipCreateBitmapFromScan0(width, height, 0, PixelFormat32bppARGB, 0, &bitmap) != 0)
		return 0;
	return bitmap;
}

void *GetWindowDC(Window w)
{
	void *graphics = 0;
	XWindowAttributes a;
	start_gdiplus();
	if (!begin())
		return 0;
	int ok = XGetWindowAttributes(dpy, w, &a) && GdipCreateFromXDrawable_linux(w, dpy, &graphics) == 0;
	end();
	if (!ok)
		return 0;
	DC *d = add_dc();
	d->graphics = graphics;
	d->window = w;
	return graphics;
}

int ReleaseDC(Window w, void *hdc)
{
	DC *d = find_dc(hdc);
	if (d == 0 || d->graphics == 0)
		return 0;
	begin();
	GdipDeleteGraphics(d->graphics);
	end();
	remove_dc(d);
	return 1;
}

void *CreateCompatibleDC(void *hdc)
{
	return add_dc();
}

int DeleteDC(void *hdc)
{
	DC *d = find_dc(hdc);
	return d && d->graphics == 0 && remove_dc(d);
}

void *CreateCompatibleBitmap(void *hdc, int width, int height)
{
	return new_bitmap(width, height);
}

void *SelectObject(void *hdc, void *object)
{
	DC *d = find_dc(hdc);
	if (d == 0)
		return 0;
	void *previous = d->bitmap;
	d->bitmap = object;
	return previous;
}

int DeleteObject(void *object)
{
	return object && GdipDisposeImage(object) == 0;
}

/* Copies the window's pixels at (x, y) into the bitmap at (destX, destY). */
static int copy_window_pixels(Window w, int x, int y, int width, int height, void *bitmap, int destX, int destY)
{
	XWindowAttributes a;
	XImage *image = 0;
	BitmapData data;
	int ok = 0;
	if (bitmap == 0 || !begin())
		return 0;
	if (XGetWindowAttributes(dpy, w, &a))
	{
		if (width > a.width - x)
			width = a.width - x;
		if (height > a.height - y)
			height = a.height - y;
		if (width > 0 && height > 0)
			image = XGetImage(dpy, w, x, y, width, height, AllPlanes, ZPixmap);
	}
	end();
	if (image == 0)
		return 0;
	GpRect rect = { destX, destY, width, height };
	if (GdipBitmapLockBits(bitmap, &rect, ImageLockModeWrite, PixelFormat32bppARGB, &data) == 0)
	{
		for (int row = 0; row < height; row++)
		{
			uint32_t *line = (uint32_t *)((char *)data.Scan0 + row * data.Stride);
			for (int col = 0; col < width; col++)
				line[col] = 0xFF000000 | (uint32_t)XGetPixel(image, col, row);
		}
		GdipBitmapUnlockBits(bitmap, &data);
		ok = 1;
	}
	XDestroyImage(image);
	return ok;
}

int BitBlt(void *hdcDest, int x, int y, int width, int height, void *hdcSrc, int srcX, int srcY, int rop)
{
	DC *dest = find_dc(hdcDest), *src = find_dc(hdcSrc);
	if (dest == 0 || src == 0 || src->graphics == 0)
		return 0;
	return copy_window_pixels(src->window, srcX, srcY, width, height, dest->bitmap, x, y);
}

int PrintWindow(Window w, void *hdc, unsigned flags)
{
	DC *d = find_dc(hdc);
	return d && copy_window_pixels(w, 0, 0, 1 << 15, 1 << 15, d->bitmap, 0, 0);
}

/* ---- shell32 ---- */

typedef struct
{
	void *hIcon;
	int iIcon;
	uint32_t dwAttributes;
	char szDisplayName[260];
	char szTypeName[80];
} SHFILEINFO;

#define SHGFI_ICON 0x100
#define SHGFI_SMALLICON 0x1

/* A blank (transparent) icon of the asked size for a file or folder that exists. */
intptr_t SHGetFileInfo(const char *path, uint32_t attributes, SHFILEINFO *info, unsigned size, unsigned flags)
{
	memset(info, 0, sizeof *info);
	if (path == 0 || access(path, F_OK) != 0)
		return 0;
	if (flags & SHGFI_ICON)
	{
		int side = (flags & SHGFI_SMALLICON) ? 16 : 32;
		info->hIcon = new_bitmap(side, side);
		if (info->hIcon == 0)
			return 0;
	}
	return 1;
}
