/* Stand-in for the native resource library: prints the template's text in place of a window. */
#include <stdio.h>
#include <zip.h>

static int show(const unsigned short *package, unsigned long templateId)
{
    char text[4096];
    int i = 0, found;
    zip_int64_t n;
    while (i < 4095 && (text[i] = package[i])) i++;
    text[i] = 0;
    zip_t *zip = zip_open(text, ZIP_RDONLY, NULL);
    if (!zip) return 0;
    sprintf(text, "%lu", templateId);
    zip_file_t *file = zip_fopen(zip, text, 0);
    if ((found = file != NULL)) {
        while ((n = zip_fread(file, text, sizeof text)) > 0) fwrite(text, 1, n, stdout);
        fflush(stdout);
        zip_fclose(file);
    }
    zip_close(zip);
    return found;
}

int RoMessageBox(const unsigned short *local, const unsigned short *neutral, void *hWnd,
                 unsigned long templateId, unsigned flags, void *args)
{
    return show(local, templateId) || show(neutral, templateId);
}
