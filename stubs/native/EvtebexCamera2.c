/*
 * Stand-in of the native camera library EvtebexCamera2 (the Android device's camera cannot run
 * here). It keeps camera sessions by handle and moves them through their states as the engine's
 * render events arrive: 1 opening, 2 streaming (one frame per render event), 3 closing, and 0 once
 * done. A camera session reports the text of the setting ANDROID_CAMERA_MESSAGE, read when it is
 * created, from the render event that starts streaming; a text without the warning prefix is a
 * failure, and the camera then closes the session itself. Unset or empty, no message is reported.
 */
#include <stdlib.h>
#include <string.h>

/* The same text as App.Text.StringTable.GetWarningPrefix. */
#define WARNING_PREFIX "WARNING: "

typedef struct Session
{
    int handle;
    int state;
    int frames;
    int done;
    char *message;
    struct Session *next;
} Session;

static Session *sessions;
static int last_handle;

static Session *find(int handle)
{
    Session *session = sessions;
    while (session && session->handle != handle) session = session->next;
    return session;
}

/* A null target or a size below 1 gives 0; the camera id, frame rate and pattern flag are taken as
 * they are, since the stand-in camera can stream any of them. */
int Evtebex_Create(void *target, int width, int height, const char *id, int fps, int test)
{
    if (!target || width < 1 || height < 1) return 0;
    Session *session = calloc(1, sizeof *session);
    if (!session) return 0;
    session->handle = ++last_handle;
    session->state = 1;
    const char *message = getenv("ANDROID_CAMERA_MESSAGE");
    if (!test && message && *message) session->message = strdup(message);
    session->next = sessions;
    sessions = session;
    return session->handle;
}

/* The render event: opening starts streaming with the first frame and reports the message, streaming
 * adds one frame, and closing ends the session. */
static void on_render_event(int handle)
{
    Session *session = find(handle);
    if (!session || session->done) return;
    if (session->state == 1)
    {
        session->state = 2;
        session->frames = 1;
        if (session->message && strncmp(session->message, WARNING_PREFIX, strlen(WARNING_PREFIX)) != 0) session->state = 3;
    }
    else if (session->state == 2) session->frames++;
    else if (session->state == 3) { session->state = 0; session->done = 1; }
}

void *Evtebex_GetRenderEventFunc(void)
{
    return (void *)on_render_event;
}

void Evtebex_Close(int handle)
{
    Session *session = find(handle);
    if (session && (session->state == 1 || session->state == 2)) session->state = 3;
}

int Evtebex_State(int handle)
{
    Session *session = find(handle);
    return session ? session->state : 0;
}

int Evtebex_Frames(int handle)
{
    Session *session = find(handle);
    return session ? session->frames : 0;
}

int Evtebex_Done(int handle)
{
    Session *session = find(handle);
    return !session || session->done;
}

/* Writes the message once streaming has started (a first frame is counted), cut to length - 1
 * characters and terminated, or an empty string. */
void Evtebex_Error(int handle, char *output, int length)
{
    if (!output || length < 1) return;
    Session *session = find(handle);
    const char *message = session && session->frames && session->message ? session->message : "";
    strncpy(output, message, length - 1);
    output[length - 1] = '\0';
}

void Evtebex_Forget(int handle)
{
    Session **link = &sessions;
    while (*link && (*link)->handle != handle) link = &(*link)->next;
    if (!*link) return;
    Session *session = *link;
    *link = session->next;
    free(session->message);
    free(session);
}
