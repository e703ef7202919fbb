using System;
using System.Collections.Generic;
using System.Linq;

namespace TrimTextToURL.Trim.Domain
{
    public class TrimWithCom
    {
        public static string outUrl = "";
        public static string trimWithCom(string inUrl)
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
