/*
 * Cuts the input at its first space and keeps only the text before it; input with no space comes
 * back whole, and the result also stays in static outUrl.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TrimTextToURL.Trim.Domain
{
    public class TrimWithBe
    {
        public static string outUrl = "";

        public static string trimWithBe(string inUrl)
        {

            int spaceIndex = inUrl.IndexOf(" ");
            if (inUrl.Contains(" "))
            {


                // For "ab.be rest", spaceIndex is 5, so Remove drops 5 characters from there and
                // "ab.be" is returned.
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
