using System;
using System.Collections.Generic;
using System.Linq;
using TrimTextToURL.Trim.TrimFromHttp;
using TrimTextToURL.Trim.TrimFromWww;

namespace TrimTextToURL
{
    public class TrimText
    {
        public static string toOut;

        public static string trim(string inText)
        {
            toOut = "";

            if (inText.Contains("www."))
            {
                // If either prefixed form appears anywhere, the www path is skipped so a scheme
                // check below keeps the scheme.
                if (inText.Contains("http://www.")|| inText.Contains("https://www."))
                {


                }
                else
                {
                    var firstWordIndex = inText.IndexOf("www.");
                    String link = inText.Remove(0, firstWordIndex);
                    toOut = Trim.TrimFromWww.TrimFromWww.trimFromWww(link);
                    return toOut;

                }

                
            }
            
            if (inText.Contains("http://"))
            {
                var firstWordIndex = inText.IndexOf("http://");
                String link = inText.Remove(0, firstWordIndex);
                toOut = Trim.TrimFromHttps.TrimFromHttp.trimFromHttp(link);
                return toOut;

            }
            else if (inText.Contains("https://"))
            {
                var firstWordIndex = inText.IndexOf("https://");
                String link = inText.Remove(0, firstWordIndex);
                toOut =  Trim.TrimFromHttp.TrimFromHttps.trimFromHttps(link);
                return toOut;


            }
            else
            {

                return toOut;

            }
        }
    }
}
