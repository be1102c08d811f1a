/* Stand-in for the device's coredll.dll: the calls the program makes, each writing one line to
   stderr that names the call and its arguments, and returning success. */
#include <stdio.h>

int PlaySound(const char *file, int module, int flags)
{
    fprintf(stderr, "PlaySound %s %d 0x%x\n", file ? file : "(null)", module, flags);
    return 1;
}

int RegisterHotKey(void *window, int id, int modifiers, int virtualKey)
{
    fprintf(stderr, "RegisterHotKey %p %d %d %d\n", window, id, modifiers, virtualKey);
    return 1;
}

int UnregisterFunc1(int modifiers, int virtualKey)
{
    fprintf(stderr, "UnregisterFunc1 %d %d\n", modifiers, virtualKey);
    return 1;
}
