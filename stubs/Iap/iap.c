/* Stand-in for the game's iOS store plug-in (the native side of IapManager's [DllImport("__Internal")]):
 * a plain stand-in with no store. _purchase(itemId) answers "unpaid": it sends iapCallBack with
 * "<itemId>#1" to the object "IapManager", as UnitySendMessage would, through the function the host
 * registered with iap_set_send_message. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define IAP_EXPORT __attribute__((visibility("default")))

typedef void (*iap_send_message_fn)(const char* obj, const char* method, const char* msg);

static iap_send_message_fn send_message = NULL;

IAP_EXPORT void iap_set_send_message(iap_send_message_fn send)
{
    send_message = send;
}

IAP_EXPORT void _purchase(const char* itemId)
{
    const char* id = itemId != NULL ? itemId : "";
    size_t length = strlen(id);
    char* msg = malloc(length + 3);
    if (msg == NULL)
    {
        return;
    }
    memcpy(msg, id, length);
    memcpy(msg + length, "#1", 3);
    if (send_message != NULL)
    {
        send_message("IapManager", "iapCallBack", msg);
    }
    else
    {
        fprintf(stderr, "iap: _purchase(%s): no send-message function registered\n", id);
    }
    free(msg);
}
