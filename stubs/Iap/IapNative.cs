// Stand-in for the host's side of the iOS store plug-in (Unity's "__Internal" and UnitySendMessage):
// a plain stand-in. Register maps the game assembly's [DllImport("__Internal")] to libiap.so (beside
// the program) and gives the library a send-message function that calls GameObject.SendMessage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Iap
{
    public static class IapNative
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SendMessageFn(IntPtr obj, IntPtr method, IntPtr msg);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetSendMessageFn(IntPtr send);

        private static readonly object gate = new object();
        private static readonly HashSet<Assembly> resolved = new HashSet<Assembly>();
        // Kept alive for as long as the library may call it.
        private static readonly SendMessageFn sendMessage = SendMessage;
        private static IntPtr library;

        public static string LibraryPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "libiap.so"); }
        }

        // Host call; safe to call more than once.
        public static void Register(Assembly gameAssembly)
        {
            lock (gate)
            {
                if (library == IntPtr.Zero)
                {
                    library = NativeLibrary.Load(LibraryPath);
                    SetSendMessageFn set = Marshal.GetDelegateForFunctionPointer<SetSendMessageFn>(
                        NativeLibrary.GetExport(library, "iap_set_send_message"));
                    set(Marshal.GetFunctionPointerForDelegate(sendMessage));
                    Debug.Log("Iap: loaded " + LibraryPath);
                }
                if (resolved.Add(gameAssembly))
                {
                    NativeLibrary.SetDllImportResolver(gameAssembly, Resolve);
                    Debug.Log("Iap: __Internal -> libiap.so for " + gameAssembly.GetName().Name);
                }
            }
        }

        private static IntPtr Resolve(string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
        {
            return libraryName == "__Internal" ? library : IntPtr.Zero;
        }

        // UnitySendMessage: runs at once, on the thread that called _purchase.
        private static void SendMessage(IntPtr obj, IntPtr method, IntPtr msg)
        {
            string objName = Marshal.PtrToStringUTF8(obj);
            string methodName = Marshal.PtrToStringUTF8(method);
            string message = Marshal.PtrToStringUTF8(msg);
            Debug.Log("Iap: UnitySendMessage(" + objName + ", " + methodName + ", " + message + ")");
            GameObject target = GameObject.Find(objName);
            if (target == null)
            {
                Debug.LogWarning("Iap: no object named " + objName);
                return;
            }
            try
            {
                target.SendMessage(methodName, message);
            }
            catch (Exception e)
            {
                // An exception must not cross back into native code; Unity logs it instead.
                Debug.LogWarning("Iap: " + methodName + " threw " + e);
            }
        }
    }
}
