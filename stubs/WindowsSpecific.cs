// A small replacement for the Windows-only clipboard helper (WindowsSpecific), which used the
// Windows clipboard: this one reads and writes the clipboard through SDL2, the library MonoGame
// DesktopGL ships and has already started, and swaps Microsoft Office's typographic characters
// for plain ones.
using System;
using System.Runtime.InteropServices;

namespace WindowsSpecific
{
    public class ClipboardWorkContainer
    {
        const string SDLLibrary = "SDL2";

        /// <summary>
        /// SDL2 is named as MonoGame loads it on each system.
        /// </summary>
        static ClipboardWorkContainer()
        {
            NativeLibrary.SetDllImportResolver(typeof(ClipboardWorkContainer).Assembly, (name, assembly, searchPath) =>
            {
                if (name != SDLLibrary)
                    return IntPtr.Zero;
                string file = OperatingSystem.IsWindows() ? "SDL2.dll" : OperatingSystem.IsMacOS() ? "libSDL2-2.0.0.dylib" : "libSDL2-2.0.so.0";
                return NativeLibrary.Load(file, assembly, searchPath);
            });
        }

        /// <summary>
        /// The clipboard text; "" when it holds none.
        /// </summary>
        public string GetClipboardContents()
        {
            // SDL hands over a copy of the text, which is ours to free.
            IntPtr text = SDL.SDL_GetClipboardText();
            string result = Marshal.PtrToStringUTF8(text);
            SDL.SDL_free(text);
            return result;
        }

        public void PasteToClipboard(string text)
        {
            SDL.SDL_SetClipboardText(text);
        }

        public static string ReplaceMicrosoftOfficeCharacters(string input)
        {
            return input
                .Replace('\u2018', '\'').Replace('\u2019', '\'')
                .Replace('\u201C', '"').Replace('\u201D', '"')
                .Replace('\u2013', '-').Replace('\u2014', '-')
                .Replace("\u2026", "...");
        }

        static class SDL
        {
            [DllImport(SDLLibrary, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr SDL_GetClipboardText();

            [DllImport(SDLLibrary, CallingConvention = CallingConvention.Cdecl)]
            public static extern int SDL_SetClipboardText([MarshalAs(UnmanagedType.LPUTF8Str)] string text);

            [DllImport(SDLLibrary, CallingConvention = CallingConvention.Cdecl)]
            public static extern void SDL_free(IntPtr memory);
        }
    }
}
