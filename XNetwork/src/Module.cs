/*
 * Declares entry points exported by the native RakNet library and uses that library's own
 * allocator to turn managed strings into null-terminated single-byte strings. The allocation entry
 * `@new` supplies the buffer for `ConvertSystemStringToString`, and the enNetwork constructor also
 * uses it for its message buffer. Nothing in this class frees the memory it hands out.
 */
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using System.Security;

internal class Module {
#region Definitions
    [DllImport("RakNet", EntryPoint = "RakNet_new")]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* @new(uint p0);
    [DllImport("RakNet")]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyRakPeerInterface(RakPeerInterface* p0);
    [DllImport("RakNet", EntryPoint = "RakNet_delete")]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete(void* p0);
    [DllImport("RakNet")]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void BitStreamDestructor(RakNet.BitStream* p0);
    [DllImport("RakNet")]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint p0);
    [DllImport("RakNet", EntryPoint = "RakNet_strlen")]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint strlen(sbyte* p0);
    [DllImport("RakNet")]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SpecialName]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe RakNet.BitStream* BitStreamConstructor(RakNet.BitStream* p0);
    [DllImport("RakNet")]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe RakPeerInterface* GetRakPeerInterface();
    [DllImport("RakNet")]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int NativeInvoke(void* p0, uint p1, void* p2);
#endregion

    public static unsafe sbyte* ConvertSystemStringToString(string @string)
    {
        int index;
        
        // The extra byte holds the terminator. For "abc" this gives 4 bytes, and for an empty
        // string it gives 1.
        uint len = (uint)(@string.Length + 1);
        sbyte* retVal = (sbyte*)Module.@new(len);

        for (index = 0; index < @string.Length; index++)
        {
            // The cast keeps only the low 8 bits of each UTF-16 char. 'A' (65) stays 65, while 'é'
            // (233) becomes -23.
            retVal[index] = (sbyte)@string[index];
        }

        // After the loop, index equals Length, so the zero lands just past the last copied char.
        // For an empty string it lands at position 0.
        retVal[index] = 0;
        
        return retVal;
    }

}
