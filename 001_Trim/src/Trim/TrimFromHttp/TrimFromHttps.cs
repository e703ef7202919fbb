using System;
using System.Linq;
using TrimTextToURL.Trim.Domain;

namespace TrimTextToURL.Trim.TrimFromHttp
{
    public class TrimFromHttps
    {

        public static string outUrl;
        public static string trimFromHttps(string inUrl)
        {
            // The reset keeps a previous result in the static field from leaking into a call that
            // matches nothing.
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
                // This branch has no return of its own and falls through to the final return,
                // which gives back the same trimmed value.
                outUrl = TrimWithBe.trimWithBe(inUrl);

            }

            return outUrl;
        }

    }
}
