/*
 * Removes the first space and all text after it, or returns the input unchanged when there is no
 * space; the result is also held in static outUrl.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TrimTextToURL.Trim.Domain
{
    public class TrimWithUk
    {
        public static string outUrl = "";
        public static string trimWithUk(string inUrl)
        {

            int spaceIndex = inUrl.IndexOf(" ");
            if (inUrl.Contains(" "))
            {


                // With several spaces only the first one counts, so "a.uk b c" becomes "a.uk".
                outUrl = inUrl.Remove(spaceIndex, inUrl.Length - spaceIndex);
            }
            else
            {
                outUrl = inUrl;

            }

            return outUrl;
        }
    }
}
