/*
 * Trims the input to the text before its first space, returning it unchanged when it holds no
 * space, and writes the result into static outUrl as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TrimTextToURL.Trim.Domain
{
    public class TrimWithNet
    {
        public static string outUrl = "";
        public static string trimWithNet(string inUrl)
        {

            int spaceIndex = inUrl.IndexOf(" ");
            if (inUrl.Contains(" "))
            {


                // The count Length minus spaceIndex always reaches the end of the string, so
                // everything after the first space, and the space itself, is removed.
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
