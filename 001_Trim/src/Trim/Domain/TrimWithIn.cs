using System;
using System.Collections.Generic;
using System.Linq;

namespace TrimTextToURL.Trim.Domain
{
    public class TrimWithIn
    {

        public static string outUrl = "";
        public static string trimWithIn(string inUrl)
        {

            int rr = inUrl.IndexOf(" ");
            if (inUrl.Contains(" "))
            {

                int strlenth = inUrl.Length;
                int rem = strlenth - rr;

                
                outUrl = inUrl.Remove(rr, rem);
            }
            else
            {
                outUrl = inUrl;

            }

            return outUrl;
        }
    }
}
