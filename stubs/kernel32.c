/* Stand-in for Windows' loader (kernel32), over dlopen. */
#include <dlfcn.h>

void *LoadLibraryExW(const unsigned short *path, void *file, unsigned flags)
{
    char name[4096];
    int i = 0;
    while (i < 4095 && (name[i] = path[i])) i++;
    name[i] = 0;
    return dlopen(name, RTLD_NOW);
}

void *GetProcAddress(void *module, const char *name) { return dlsym(module, name); }

int FreeLibrary(void *module) { return module && !dlclose(module); }
