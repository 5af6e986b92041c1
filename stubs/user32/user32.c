/* Stand-in for the user32.dll calls of HttpSpy under Mono, which maps user32.dll to its own
 * library lacking them (HttpSpy.dll.config points Mono here). It has no windows to act on: it
 * keeps what is set per window handle and gives it back, and ScrollWindow moves nothing. */
#include <stdint.h>
#include <string.h>

#define MAX_ENTRIES 256

typedef struct { int length, flags, showCmd, ptMin[2], ptMax[2], rcNormal[4]; } WINDOWPLACEMENT;
typedef struct { unsigned int cbSize, fMask; int nMin, nMax; unsigned int nPage; int nPos, nTrackPos; } SCROLLINFO;

#define SIF_RANGE 0x1
#define SIF_PAGE 0x2
#define SIF_POS 0x4
#define SIF_TRACKPOS 0x10

typedef struct {
    void *hwnd;
    int index; /* GWL index, scroll bar, or -1000 for the placement */
    int value;
    WINDOWPLACEMENT placement;
    SCROLLINFO scroll;
} ENTRY;

static ENTRY entries[MAX_ENTRIES];
static int count;

/* The entry of that window and index, created on first use; the oldest is reused when full. */
static ENTRY *entry(void *hwnd, int index)
{
    for (int i = 0; i < count; i++)
        if (entries[i].hwnd == hwnd && entries[i].index == index)
            return &entries[i];
    ENTRY *e = &entries[count < MAX_ENTRIES ? count++ : (int)((uintptr_t)hwnd % MAX_ENTRIES)];
    memset(e, 0, sizeof *e);
    e->hwnd = hwnd;
    e->index = index;
    return e;
}

int GetWindowLong(void *hwnd, int index) { return entry(hwnd, index)->value; }

int SetWindowLong(void *hwnd, int index, int value)
{
    ENTRY *e = entry(hwnd, index);
    int old = e->value;
    e->value = value;
    return old;
}

int ScrollWindow(void *hwnd, int dx, int dy, int rect, int clip) { (void)hwnd; (void)dx; (void)dy; (void)rect; (void)clip; return 1; }

int SetWindowPlacement(void *hwnd, const WINDOWPLACEMENT *wp)
{
    entry(hwnd, -1000)->placement = *wp;
    return 1;
}

int GetWindowPlacement(void *hwnd, WINDOWPLACEMENT *wp)
{
    ENTRY *e = entry(hwnd, -1000);
    *wp = e->placement;
    wp->length = sizeof *wp;
    return 1;
}

int SetScrollInfo(void *hwnd, int bar, const SCROLLINFO *si, int redraw)
{
    (void)redraw;
    SCROLLINFO *s = &entry(hwnd, bar)->scroll;
    if (si->fMask & SIF_RANGE) { s->nMin = si->nMin; s->nMax = si->nMax; }
    if (si->fMask & SIF_PAGE) s->nPage = si->nPage;
    if (si->fMask & SIF_POS) s->nPos = s->nTrackPos = si->nPos;
    return s->nPos;
}

int GetScrollInfo(void *hwnd, int bar, SCROLLINFO *si)
{
    SCROLLINFO *s = &entry(hwnd, bar)->scroll;
    if (si->fMask & SIF_RANGE) { si->nMin = s->nMin; si->nMax = s->nMax; }
    if (si->fMask & SIF_PAGE) si->nPage = s->nPage;
    if (si->fMask & SIF_POS) si->nPos = s->nPos;
    if (si->fMask & SIF_TRACKPOS) si->nTrackPos = s->nTrackPos;
    return 1;
}
