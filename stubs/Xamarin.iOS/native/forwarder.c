/* Stand-in for the Apple native entry points src P/Invokes (the iOS platform cannot run here): forwarders to managed code. */
/* Each calls, by index, the callback ObjCRuntime/NativeBridge.cs registered when the stand-in loaded; no logic of its own. */
#include <stdint.h>

typedef intptr_t I;
static void *callbacks [17];

void xamarinios_register (int index, void *callback) { callbacks [index] = callback; }

#define CB(index, ret, ...) ((ret (*) (__VA_ARGS__)) callbacks [index])

/* libobjc */
I objc_msgSend (I self, I sel, I a1, I a2, I a3, I a4) { return CB (0, I, I, I, I, I, I, I) (self, sel, a1, a2, a3, a4); }
void objc_msgSend_stret (void *result, I self, I sel, I a1) { CB (1, void, void *, I, I, I) (result, self, sel, a1); }
I class_getInstanceMethod (I cls, I sel) { return CB (2, I, I, I) (cls, sel); }
I class_getClassMethod (I cls, I sel) { return CB (3, I, I, I) (cls, sel); }
I method_getImplementation (I method) { return CB (4, I, I) (method); }
I method_setImplementation (I method, I imp) { return CB (5, I, I, I) (method, imp); }
void objc_setAssociatedObject (I obj, I key, I value, int policy) { CB (6, void, I, I, I, int) (obj, key, value, policy); }
I objc_getAssociatedObject (I obj, I key) { return CB (7, I, I, I) (obj, key); }

/* CoreGraphics */
I CGFontRetain (I font) { return CB (8, I, I) (font); }
I CGDataProviderRetain (I provider) { return CB (8, I, I) (provider); }

/* UIKit */
I _UICreateScreenUIImage (void) { return CB (9, I, void) (); }

/* libSystem: asl */
I asl_new (uint32_t type) { return CB (10, I, uint32_t) (type); }
I asl_search (I client, I query) { return CB (11, I, I, I) (client, query); }
const char *asl_get (I message, const char *key) { return (const char *) CB (12, I, I, I) (message, (I) key); }
I aslresponse_next (I response) { return CB (13, I, I) (response); }
void aslresponse_free (I response) { CB (14, void, I) (response); }
void asl_free (I message) { CB (14, void, I) (message); }
void asl_set_query (I query, const char *key, const char *value, uint32_t op) { CB (15, void, I, I, I, uint32_t) (query, (I) key, (I) value, op); }

/* SockPuppetGizmo */
I SPGenerateViewHierarchyFromPlist (I plist, I fileName, int64_t deviceVariant, I rootControllerId, I bundle)
{
	return CB (16, I, I, I, int64_t, I, I) (plist, fileName, deviceVariant, rootControllerId, bundle);
}
