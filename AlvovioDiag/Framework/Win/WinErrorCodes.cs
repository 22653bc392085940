/*
 * Gives Win32 error codes a uint enum and adds extension methods on it. One throws a
 * Win32Exception for any code other than ERROR_SUCCESS. The other formats a code for display as
 * its number followed by the system message.
 */
using System;
using System.Runtime.InteropServices;

namespace Alvovio.Diag.Framework.Win
{
    public enum WinError : uint
    {
        ERROR_SUCCESS = 0,
        ERROR_FILE_NOT_FOUND = 2,
        ERROR_PATH_NOT_FOUND = 3,
        ERROR_ACCESS_DENIED = 5,
        ERROR_INVALID_HANDLE = 6,
        ERROR_NO_MORE_FILES = 18,
        ERROR_INVALID_PARAMETER = 87,
        ERROR_INSUFFICIENT_BUFFER = 122,
        ERROR_INVALID_NAME = 123,
        ERROR_BAD_EXE_FORMAT = 193,
        ERROR_MORE_DATA = 234,
        ERROR_NO_MORE_ITEMS = 259,
        ERROR_REGISTRY_IO_FAILED = 1016,
        Success = ERROR_SUCCESS,
        NotFound = ERROR_FILE_NOT_FOUND
    }

    public static class WinErrorExtensions
    {
        public static void ThrowIfNotSuccess(this WinError error)
        {
            if (error != WinError.ERROR_SUCCESS)
                error.Throw();
        }

        public static void Throw(this WinError error)
        {
            throw new System.ComponentModel.Win32Exception((int)error);
        }

        public static string TranslateForDisplay(this WinError error)
        {
            if (error == WinError.ERROR_SUCCESS)
                return "";
            // The code is put in the Win32 HRESULT form so Marshal.GetExceptionForHR can supply
            // the system text, e.g. ERROR_ACCESS_DENIED 5 becomes 0x80070005; the text is passed
            // through SdString.TruncateAt with '(' and trimmed.
            UInt32 hresult = 0x80070000 | (UInt32)error;
            string error_message = Marshal.GetExceptionForHR((int)hresult).Message;
			return "" + (int)error + " (" + SdString.TruncateAt(error_message, '(').Trim() + ")";
        }
    }
}
