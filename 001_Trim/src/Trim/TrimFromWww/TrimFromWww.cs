using System;
using System.Linq;
using TrimTextToURL.Trim.Domain;

namespace TrimTextToURL.Trim.TrimFromWww
{
    public class TrimFromWww
    {

        public static string outUrl;
        public static string trimFromWww(string inUrl)
        {
            // Starting from an empty string means a call without a matching suffix does not return
            // the link from the previous call.
            outUrl = "";
            if (inUrl.Contains(".com"))
            {
                outUrl = "https://" + TrimWithCom.trimWithCom(inUrl);
                return outUrl;
            } else if (inUrl.Contains(".in"))
            {
                outUrl = "https://" + TrimWithIn.trimWithIn(inUrl);
                return outUrl;
            }
            else if (inUrl.Contains(".net"))
            {
                outUrl = "https://" + TrimWithNet.trimWithNet(inUrl);
                return outUrl;
            }else if (inUrl.Contains(".org"))
            {
                outUrl = "https://" + TrimWithOrg.trimWithOrg(inUrl);
                return outUrl;
            }else if (inUrl.Contains(".uk"))
            {
                outUrl = "https://" + TrimWithUk.trimWithUk(inUrl);
                return outUrl;
            }
            else if (inUrl.Contains(".us"))
            {
                outUrl = "https://" + TrimWithUs.trimWithUs(inUrl);
                return outUrl;
            }
            else if (inUrl.Contains(".be"))
            {
                // Like the other branches, but with no early return; control reaches the final
                // return with this prefixed value.
                outUrl = "https://" + TrimWithBe.trimWithBe(inUrl);
              
            }

            return outUrl;
        }


    }
}
