using System;
using System.Linq;
using TrimTextToURL.Trim.Domain;

namespace TrimTextToURL.Trim.TrimFromHttps
{
    public class TrimFromHttp
    {
        public static string outUrl;
        public static string trimFromHttp(string inUrl)
        {
            // Clearing the static field first means a call that matches no suffix returns an empty
            // string rather than the value left by an earlier call.
            outUrl = "";
            if (inUrl.Contains(".com"))
            {
                outUrl = TrimWithCom.trimWithCom(inUrl);
                return outUrl;
            }
            else if (inUrl.Contains(".in"))
            {
                outUrl = TrimWithIn.trimWithIn(inUrl);
                return outUrl;
            }
            else if (inUrl.Contains(".net"))
            {
                outUrl = TrimWithNet.trimWithNet(inUrl);
                return outUrl;
            }
            else if (inUrl.Contains(".org"))
            {
                outUrl = TrimWithOrg.trimWithOrg(inUrl);
                return outUrl;
            }
            else if (inUrl.Contains(".uk"))
            {
                outUrl = TrimWithUk.trimWithUk(inUrl);
                return outUrl;
            }
            else if (inUrl.Contains(".us"))
            {
                outUrl = TrimWithUs.trimWithUs(inUrl);
                return outUrl;
            }
            else if (inUrl.Contains(".be"))
            {
                outUrl = TrimWithBe.trimWithBe(inUrl);
                return outUrl;
            }

            // Reached only when none of the seven suffixes occurs, with outUrl still the empty
            // string set above.
            return outUrl;
        }
    }
}
