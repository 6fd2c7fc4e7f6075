/*
 * Parses a semicolon-separated header of name=value pairs into a dictionary whose names match
 * ignoring case.
 */
using System;
using System.Collections.Generic;

namespace Cookies.Core
{
    public static class CookieHelper 
    {
        public static Dictionary<string, string> ExtractCookies(this string cookieHeader)
        {
            if(cookieHeader.IsNullOrEmpty()) return new Dictionary<string, string>();

            Dictionary<string, string> cookiesDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // Trimming trailing semicolons avoids an empty last entry: "a=1;b=2;" yields "a=1" and
            // "b=2".
            string[] cookies = cookieHeader.TrimEnd(';').Split(';');

            foreach (string cookie in cookies)
            {
                // The limit of two keeps later '=' in the value: "t=x=y" gives "t" and "x=y".
                string[] cookieParts = cookie.Split(new[] { '=' }, 2);

                string cookieKey = cookieParts[0].Trim();

                // A part without '=' gets an empty value, and values are not trimmed.
                string cookieValue = (cookieParts.Length == 1) ? string.Empty : cookieParts[1];

                // For repeated names, whatever the case, the last value wins.
                cookiesDictionary[cookieKey] = cookieValue;
            }

            return cookiesDictionary;
        }
    }
}
