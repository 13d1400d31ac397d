/* Stand-in for the few user32.dll calls of the program that Mono does not have. Mono loads it as
   libuser32.dll.so beside the program. There is no native window behind Mono's controls, so each
   call does nothing and answers 0 (LockWindowUpdate answers 1, success). */
long SendMessage(void *hwnd, unsigned msg, void *wparam, void *lparam) { return 0; }
int GetScrollPos(void *hwnd, int bar) { return 0; }
int SetScrollPos(void *hwnd, int bar, int pos, int redraw) { return 0; }
int LockWindowUpdate(void *hwnd) { return 1; }
