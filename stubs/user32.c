/*
 * Stand-in for user32.dll, for running CatLock under Mono on X11. It is not Windows: it holds only
 * the two functions that InterceptKeys calls. SetWindowsHookEx keeps the hook procedure and starts a
 * thread that reads every key press and release on $DISPLAY through the RECORD extension, and hands
 * each to the newest hook as a WH_KEYBOARD_LL call; CallNextHookEx hands it on to the one before.
 * It cannot swallow keys: what a hook returns is only passed back.
 */
#include <pthread.h>
#include <stdint.h>
#include <X11/Xlib.h>
#include <X11/XKBlib.h>
#include <X11/keysym.h>
#include <X11/extensions/record.h>

#define WM_KEYDOWN 0x0100
#define WM_KEYUP 0x0101
#define MAX_HOOKS 16

typedef struct
{
	uint32_t vkCode;
	uint32_t scanCode;
	uint32_t flags;
	uint32_t time;
	uintptr_t dwExtraInfo;
} KBDLLHOOKSTRUCT;

typedef intptr_t (*LowLevelKeyboardProc)(int nCode, intptr_t wParam, intptr_t lParam);

static LowLevelKeyboardProc hooks[MAX_HOOKS];
static volatile int hook_count = 0;
static Display *control = NULL;

/* The Windows virtual-key code of an X key symbol, or 0 for a key that has none here. */
static uint32_t virtual_key(KeySym sym)
{
	if (sym >= XK_a && sym <= XK_z)
		return 'A' + (sym - XK_a);
	if (sym >= XK_0 && sym <= XK_9)
		return '0' + (sym - XK_0);
	if (sym >= XK_F1 && sym <= XK_F12)
		return 0x70 + (sym - XK_F1);
	switch (sym)
	{
	case XK_Shift_L: return 0xA0;
	case XK_Shift_R: return 0xA1;
	case XK_Control_L: return 0xA2;
	case XK_Control_R: return 0xA3;
	case XK_Alt_L: return 0xA4;
	case XK_Alt_R: return 0xA5;
	case XK_space: return 0x20;
	case XK_Return: return 0x0D;
	case XK_Escape: return 0x1B;
	case XK_Tab: return 0x09;
	case XK_BackSpace: return 0x08;
	}
	return 0;
}

static intptr_t call_hook(int index, int nCode, intptr_t wParam, intptr_t lParam)
{
	return index >= 0 ? hooks[index](nCode, wParam, lParam) : 0;
}

typedef struct
{
	intptr_t wParam;
	KBDLLHOOKSTRUCT info;
} KeyEvent;

static void *call_newest_hook(void *event)
{
	KeyEvent *key = event;
	call_hook(hook_count - 1, 0, key->wParam, (intptr_t)&key->info);
	return NULL;
}

/*
 * Each key goes to the hooks on a thread of its own, joined before the next key: Mono waits at exit
 * for every thread that has run managed code, so the thread that waits on the X server never does.
 */
static void on_record(XPointer unused, XRecordInterceptData *data)
{
	if (data->category == XRecordFromServer)
	{
		unsigned char type = data->data[0] & 0x7f;
		unsigned char keycode = data->data[1];
		KeyEvent key = {0};
		pthread_t thread;
		key.wParam = type == KeyPress ? WM_KEYDOWN : WM_KEYUP;
		key.info.vkCode = virtual_key(XkbKeycodeToKeysym(control, keycode, 0, 0));
		key.info.scanCode = keycode;
		key.info.time = data->server_time;
		if ((type == KeyPress || type == KeyRelease) && key.info.vkCode != 0
			&& pthread_create(&thread, NULL, call_newest_hook, &key) == 0)
			pthread_join(thread, NULL);
	}
	XRecordFreeData(data);
}

static void *record_keys(void *unused)
{
	Display *data = XOpenDisplay(NULL);
	XRecordClientSpec clients = XRecordAllClients;
	XRecordRange *range = XRecordAllocRange();
	range->device_events.first = KeyPress;
	range->device_events.last = KeyRelease;
	XRecordContext context = XRecordCreateContext(control, 0, &clients, 1, &range, 1);
	XSync(control, False);
	XRecordEnableContext(data, context, on_record, NULL);
	return NULL;
}

void *SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, void *hMod, uint32_t dwThreadId)
{
	pthread_t thread;
	if (hook_count == MAX_HOOKS)
		return NULL;
	if (control == NULL)
	{
		control = XOpenDisplay(NULL);
		if (control == NULL)
			return NULL;
		pthread_create(&thread, NULL, record_keys, NULL);
	}
	hooks[hook_count] = lpfn;
	hook_count++;
	return (void *)(intptr_t)hook_count;
}

/* A hook's handle is its place in the list plus one, so the hook before it is at handle - 2. */
intptr_t CallNextHookEx(void *hhk, int nCode, intptr_t wParam, intptr_t lParam)
{
	return call_hook((int)(intptr_t)hhk - 2, nCode, wParam, lParam);
}
