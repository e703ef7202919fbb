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
