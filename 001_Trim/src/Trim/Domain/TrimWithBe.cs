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

            int ff = inUrl.IndexOf(" ");
            if (inUrl.Contains(" "))
            {

                int strlenth = inUrl.Length;
                int rem = strlenth - ff;


                outUrl = inUrl.Remove(ff, rem);
            }
            else
            {
                outUrl = inUrl;

            }

            return outUrl;
        }
    }
}
