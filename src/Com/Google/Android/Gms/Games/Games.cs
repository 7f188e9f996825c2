/*
 * Declares a Games type whose constructor takes a pointer and keeps nothing from it.
 */
using System;

namespace Com.Google.Android.Gms.Games
{
    public class Games
    {
        public Games(IntPtr ptr)
        {
        }
    }
}
