using System;
using System.Collections.Generic;
using System.Linq;

namespace TrimTextToURL.Trim.Domain
{
    public class TrimWithOrg
    {
        public static string outUrl = "";
        public static string trimWithOrg(string inUrl)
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
