/*
 * Answers platform and device questions with Android as the fixed platform and "and" as both short
 * names. OS version, manufacturer, model and codename come from Android build properties, the
 * language from the Java default locale, and the GPU from the OpenGL ES renderer string.
 */
using System;

namespace Snippets
{
    public static class PlatformInfo
    {
        public static GamePlatformEnum getPlatform()
        {
            return GamePlatformEnum.Android;
        }


        public static string getPlatformSmallName()
        {
            return "and";
        }
        public static string getStoreSmallName()
        {
            return "and";
        }

        /// <summary>
        /// Always false here, because getPlatform returns Android.
        /// </summary>
        public static bool isWindowsPhone()
        {
            return getPlatform() == GamePlatformEnum.WindowsPhone;
        }

        public static int getOSMajorVersion()
        {
            // Reads the leading number of the release string, so "10.1" gives 10.
            return cpp.atoi(Android.OS.Build.VERSION.Release);
        }
        public static string getOSVersion()
        {
            return Android.OS.Build.VERSION.Release;
        }
        /// <summary>
        /// Returns the fixed string "?" instead of a device id.
        /// </summary>
        public static string getHardwareUniqueID()
        {
            return "?";
        }

        /// <summary>
        /// Any exception while reading the renderer string gives "?!" instead.
        /// </summary>
        public static string getGPU()
        {
            try
            {
                return OpenTK.Graphics.ES20.GL.GetString(OpenTK.Graphics.ES20.All.Renderer);
            }
            catch (Exception ex)
            {
                cpp.unused(ex);
            }
            return "?!";
        }
        
        public static string getPhoneManufacturer()
        {
            return Android.OS.Build.Manufacturer;
        }

        public static string getPhoneModel()
        {
            return Android.OS.Build.Model;
        }

        public static string getPhoneCodename()
        {
            return Android.OS.Build.Device;
        }
        public static string getTwoLetterLanguage()
        {
            return Java.Util.Locale.Default.Language;
        }
    }
}
