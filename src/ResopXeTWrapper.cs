/*
 * Loads a native DLL from a given path and calls its exported RoMessageBox function to show a
 * message box chosen by template number, passing two stored zip paths. NativeMethods holds the
 * kernel32 imports and resolves RoMessageBox by name on each call. ResopXeTWrapper owns the module
 * handle from construction until Dispose or the finalizer frees it, so MessageBoxShow has to run
 * before disposal. HINSTANCE__ and HWND__ are opaque structs used only as pointer types for native
 * handles.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 4)]
[MiscellaneousBits(65)]
[DebugInfoInPDB]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct HINSTANCE__
{
    private int unused;
}

[MiscellaneousBits(65)]
[StructLayout(LayoutKind.Sequential, Size = 4)]
[DebugInfoInPDB]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct HWND__
{
    private int unused;
}

internal static unsafe class NativeMethods
{
    [DllImport("kernel32")]
    internal static extern HINSTANCE__* LoadLibraryExW(char* fileName, void* file, uint flags);

    [DllImport("kernel32")]
    internal static extern int FreeLibrary(HINSTANCE__* module);

    [DllImport("kernel32")]
    private static extern IntPtr GetProcAddress(HINSTANCE__* module, string name);

    private delegate int RoMessageBoxProc(char* local, char* neutral, HWND__* hWnd, ulong templateId, uint flags, void* args);

    /// <summary>
    /// Looks up the export in the given module on every call and wraps the raw function pointer in
    /// a delegate matching the native signature.
    /// </summary>
    internal static int RoMessageBox(HINSTANCE__* module, char* localPath, char* neutralPath, HWND__* hWnd, ulong templateId, uint flags, void* args)
    {
        var show = Marshal.GetDelegateForFunctionPointer<RoMessageBoxProc>(GetProcAddress(module, "RoMessageBox"));
        return show(localPath, neutralPath, hWnd, templateId, flags, args);
    }
}

namespace XeTResouceReader
{
        public partial class ResopXeTWrapper : IDisposable
        {
            private string m_pLocal;
            private string m_pNeutral;
            private IntPtr m_pStringi = IntPtr.Zero;
            private IntPtr m_pResMgri = IntPtr.Zero;
            /// <summary>
            /// Set by the constructor and set to null by ReleaseNativeResources once the library is
            /// freed.
            /// </summary>
            private unsafe HINSTANCE__* m_hResOpDll;
            private IntPtr m_pReadStream;
            private IntPtr m_pZipReadStreamFactory;
            private bool m_bFirst;

            public unsafe ResopXeTWrapper(String localZipPath, String neutralZipPath, String resopDllPath)
            {
                m_pStringi = IntPtr.Zero;
                m_pResMgri = IntPtr.Zero;
                m_pLocal = localZipPath;
                m_pNeutral = neutralZipPath;
                // Copies the path into unmanaged UTF-16 memory for LoadLibraryExW and frees it
                // straight after the call.
                char* ptr = (char*)Marshal.StringToHGlobalUni(resopDllPath);
                // Flag 8 is the Win32 LOAD_WITH_ALTERED_SEARCH_PATH, so the DLL's dependencies are
                // searched for starting from the DLL's own folder.
                m_hResOpDll = NativeMethods.LoadLibraryExW(ptr, null, 8u);
                Marshal.FreeHGlobal((IntPtr)ptr);
            }

            ~ResopXeTWrapper()
            {
                Dispose(false);
            }

            private unsafe void ReleaseNativeResources()
            {
                NativeMethods.FreeLibrary(m_hResOpDll);
                m_hResOpDll = null;
            }

            private void ReleaseWrapper()
            {
                ReleaseNativeResources();
            }

            public unsafe int MessageBoxShow(IntPtr hWnd, uint templateNumber)
            {
                // Both paths are copied to unmanaged memory on each call and freed after
                // RoMessageBox returns; the local path is passed to native code before the neutral
                // one.
                IntPtr neutral = Marshal.StringToHGlobalUni(m_pNeutral);
                IntPtr local = Marshal.StringToHGlobalUni(m_pLocal);
                // The cast through ushort keeps only the low 16 bits of the template number, so
                // 70000 becomes 4464; flags are zero and args are null.
                int result = NativeMethods.RoMessageBox(m_hResOpDll, (char*)local.ToPointer(), (char*)neutral.ToPointer(), (HWND__*)hWnd.ToPointer(), (ulong)(ushort)templateNumber, 0u, null);
                Marshal.FreeHGlobal(local);
                Marshal.FreeHGlobal(neutral);
                return result;
            }

            /// <summary>
            /// Both branches free the module handle, whether disposal is explicit or comes from the
            /// finalizer.
            /// </summary>
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing) {
                    ReleaseNativeResources();
                } else {
                    ReleaseNativeResources();
                }
            }
        
            public void Dispose()
            {
                Dispose(true);
                // Stops the finalizer from releasing the handle a second time after an explicit
                // Dispose.
                GC.SuppressFinalize(this);
            }
        }
}
