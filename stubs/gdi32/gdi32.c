/*
 * STAND-IN for the seven Windows GDI (gdi32.dll) functions with which ZedGraph draws its zoom
 * frame (ZedGraph.ReversibleFrame), not Windows' GDI. Mono maps gdi32 to libgdiplus, which has
 * none of them, so every mouse move of a drag zoom threw EntryPointNotFoundException. These draw
 * nothing and answer success: under Mono the frame is not drawn while dragging, and the zoom is
 * applied on release. ZedGraph.dll.config maps ZedGraph's gdi32.dll to this libgdi32.so.
 */
#include <stdint.h>

intptr_t CreatePen(int style, int width, int color) { return 1; }
int DeleteObject(intptr_t obj) { return 1; }
intptr_t GetStockObject(int index) { return 1; }
int Rectangle(intptr_t dc, int left, int top, int right, int bottom) { return 1; }
intptr_t SelectObject(intptr_t dc, intptr_t obj) { return 1; }
int SetBkColor(intptr_t dc, int color) { return 0; }
int SetROP2(intptr_t dc, int drawMode) { return 1; }
