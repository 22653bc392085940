/*
 * Builds a form-encoded parameter string from a product, version and error, plus optional module,
 * build, language and extra name/value pairs. It then either returns that string as a URL or POSTs
 * it to a telemetry host. getPostData assembles the string from the fields at the moment it is
 * called, percentEncode escapes every name and value, and sendCEDRequest carries out the HTTP
 * exchange. The blocking calls return a result based on the status, while postTelemetry hands the
 * string to a new thread and returns at once. Only the telemetry variants append the value-less
 * ping flag.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Threading;

namespace Alvovio.Diag.Framework
{
    public class EnttTelemetry
    {
        /// <summary>
        /// Already carries its leading "&amp;", so it is appended straight onto an encoded string,
        /// in the same value-less form encodeParameter emits for a null value.
        /// </summary>
        internal const string PingParameter = "&ping";

        /// <summary>
        /// Static and shared by every instance; only sendCEDRequest reads it, so URLs from
        /// getCEDURL are unaffected by it.
        /// </summary>
        public static bool use_debug_server = false;

        private string product;
        private string version;
        private string error;
        private string module;
        private string build;
        private string language;
        /// <summary>
        /// Kept in insertion order, which is the order the extra pairs appear after the fixed
        /// fields.
        /// </summary>
        private List<EnttParameter> ext_params = new List<EnttParameter>();

        public EnttTelemetry(string product, string version, string error, string module = null, string build = null, string language = null)
        {
            this.product  = product;
            this.version  = version;
            this.error    = error;
            this.module   = module;
            this.build    = build;
            this.language = language;
        }

        /// <summary>
        /// Returns false and adds nothing for a null name or for a name used by the fixed fields
        /// and flags; the check is case-sensitive, so "Product" is accepted. With
        /// replace_first_occurrence true, the first entry with that name gets the new value in
        /// place; otherwise a duplicate entry is appended and both are sent. A null value is kept
        /// and later sent as a bare name.
        /// </summary>
        public bool addExtendedParameter( string parameter_name, string parameter_value = null, bool replace_first_occurrence = true )
        {
            // Ext can't overwrite these values
            if ( parameter_name == null
                || parameter_name.Equals( "product" )
                || parameter_name.Equals( "version" )
                || parameter_name.Equals( "error" )
                || parameter_name.Equals( "module" )
                || parameter_name.Equals( "build" )
                || parameter_name.Equals( "language" )
                || parameter_name.Equals( "debug" )
                || parameter_name.Equals( "ping" ))
            {
                return false;
            }

            if (replace_first_occurrence)
            {
                foreach (EnttParameter param in this.ext_params)
                {
                    if (param.name.Equals(parameter_name))
                    {
                        param.value = parameter_value;
                        return true;
                    }
                }
            }

            this.ext_params.Add( new EnttParameter( parameter_name, parameter_value ));
            return true;
        }

        /// <summary>
        /// Puts the encoded parameters in the query string; the host comes from
        /// getServerName(false), so use_debug_server does not change it.
        /// </summary>
        public string getCEDURL( bool use_https = false )
        {
            string url = "http" + (use_https ? "s" : "") + "://";
            url += getServerName(false) + getURLPath();
            return url;
        }

        public string getTelemetryURL(bool use_https = false)
        {
            return getCEDURL(use_https) + EnttTelemetry.PingParameter;
        }

        /// <summary>
        /// Sends the parameters without the ping flag and passes back the Location header in
        /// redirect_url. It returns false only when the request ended in a WebException, which
        /// sendCEDRequest reports as status 0.
        /// </summary>
        public bool getKnowledgeURL(out string redirect_url, bool use_https = false, int timeout_ms = 10000)
        {
            return (sendCEDRequest(getPostData(), out redirect_url, use_https, timeout_ms) != 0);
        }

        public bool sendTelemetry(bool use_https = false, int timeout_ms = 10000)
        {
            string response_text;
            // True only for a 200 or 301 status; any other status, including the 0 that stands for
            // a WebException, gives false.
            HttpStatusCode result = sendCEDRequest(getPostData() + EnttTelemetry.PingParameter, out response_text, use_https, timeout_ms);
            return (result == HttpStatusCode.MovedPermanently
                || result == HttpStatusCode.MovedPermanently
                || result == HttpStatusCode.OK);
        }

        public void postTelemetry(bool use_https = false)
        {
            // The post data is built here on the calling thread, so parameters added afterwards
            // are not sent by this call.
            EnttTelemetryThread ett = new EnttTelemetryThread(getPostData() + EnttTelemetry.PingParameter, use_https);
            // A new Thread is a foreground thread by default, so the process can stay alive until
            // the request finishes or its 10-second timeout passes; the status and response are
            // discarded.
            Thread etth = new Thread(ett.Run);
            etth.Start();
        }

        private string getURLPath()
        {
            return "/entt?" + getPostData();
        }

        /// <summary>
        /// Example: product "My App", version "1.0", error null and nothing else gives
        /// "product=My%20App&amp;version=1.0&amp;error". A null or empty language, module or build
        /// is left out, and the extra pairs always follow in list order.
        /// </summary>
        private string getPostData()
        {
            // The first parameter gets no leading "&"
            string post = encodeParameter("product", this.product).Substring(1);
            post += encodeParameter("version", this.version);
            post += encodeParameter("error", this.error);
            if (this.language != null && !this.language.Equals(""))
            {
                post += encodeParameter("language", this.language);
            }
            if (this.module != null && !this.module.Equals(""))
            {
                post += encodeParameter("module", this.module);
            }
            if (this.build != null && !this.build.Equals(""))
            {
                post += encodeParameter("build", this.build);
            }
            if (this.ext_params.Count > 0)
            {
                foreach (EnttParameter param in this.ext_params)
                {
                    post += encodeParameter(param.name, param.value);
                }
            }
            return post;
        }

        /// <summary>
        /// A null name yields "" so the pair vanishes; a null value yields "&amp;name" with no "=",
        /// while an empty value yields "&amp;name=".
        /// </summary>
        private static string encodeParameter(string name, string value)
        {
            if (name == null)
            {
                return "";
            }

            string param = "&";
            param += percentEncode(name);
            if (value != null)
            {
                param += "=";
                param += percentEncode(value);
            }
            return param;
        }

        // If you find comprehensive behavior differences from HttpUtility.UrlEncode, please report it.
        //
        // Even though there is a rule: "STREAM SHOULD BE ENCODED USING UTF-8"
        // As it comes straight from the product code,the only supported
        // charset for input values(name and value) is UTF-8.
    
        private static string percentEncode(string s)
        {
            string encoded = "";
            // Each UTF-8 byte is escaped on its own, so "é" becomes the two escapes "%C3%A9", and
            // the output is pure ASCII.
            byte[] encoded_bytes = Encoding.UTF8.GetBytes(s);
            foreach (byte encoded_byte in encoded_bytes)
            {
                encoded += percentEncode(encoded_byte);
            }
            return encoded;
        }

        /// <summary>
        /// Letters, digits, "-", "_", "." and "~" pass through. Every other byte, including space
        /// and "+", becomes "%" plus two uppercase hex digits, e.g. space gives "%20".
        /// </summary>
        private static string percentEncode(byte b)
        {
            // characters that don't need URL-encoding
            if (  ('A' <= b && b <= 'Z')
               || ('a' <= b && b <= 'z')
               || ('0' <= b && b <= '9')
               || b == '-'
               || b == '_'
               || b == '.'
               || b == '~')
            {
                return "" + (char)b;
            }
            else
            {
                return String.Format("%{0:X2}", b);
            }
        }

        private static string getServerName(bool useDebugServer)
        {
            if (useDebugServer)
            {
                //CED server for QA entt telemetry
                return "qa-telemetry.example";                
            }
            else
            {            
                //production
                return "telemetry.example";
            }        
        }

        /// <summary>
        /// Posts the parameters as the request body to the "/entt" path of the host that
        /// use_debug_server selects.
        /// </summary>
        private static HttpStatusCode sendCEDRequest(string parameters, out string redirect_url, bool use_https, int timeout_ms)
        {        
            Stream requestStream = null;
            byte[] postData = Encoding.ASCII.GetBytes(parameters);
            try
            {
                string url = "http" + (use_https ? "s" : "") + "://" + getServerName(EnttTelemetry.use_debug_server) + "/entt";

                HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(url);
                myReq.Timeout = timeout_ms;
                myReq.Method = "POST";
                myReq.ContentType = "application/x-www-form-urlencoded";
                // Content-Length uses the char count; because percentEncode leaves only ASCII,
                // this equals the byte count of postData.
                myReq.ContentLength = parameters.Length;
                myReq.KeepAlive = true;
                // The body is sent with the headers instead of after a 100 Continue reply.
                myReq.ServicePoint.Expect100Continue = false;
                // Redirects are not followed, so a redirect status and its Location header reach
                // the caller.
                myReq.AllowAutoRedirect = false;

                requestStream = myReq.GetRequestStream();
                requestStream.Write(postData, 0, postData.Length);
                requestStream.Close();
                // Cleared so that the catch block only closes a stream left open by a failed
                // write.
                requestStream = null;

                HttpWebResponse HttpWResp = (HttpWebResponse)myReq.GetResponse();
                StreamReader inputStreamReader = new StreamReader(HttpWResp.GetResponseStream());

                using (inputStreamReader)
                {
                    inputStreamReader.ReadToEnd();
                    redirect_url = HttpWResp.GetResponseHeader("Location");
                    return HttpWResp.StatusCode;
                }
            }
            catch (WebException)
            {
                // Timeouts, connection failures and the error statuses HttpWebRequest throws as
                // WebException all map to status 0 with an empty redirect_url; other exception
                // types propagate.
                if (requestStream != null)
                {
                    requestStream.Close();
                }
                redirect_url = "";
                return (HttpStatusCode)0;
            }
        }

        /// <summary>
        /// Mutable so addExtendedParameter can overwrite a value in place.
        /// </summary>
        private class EnttParameter
        {
            public string name;
            public string value;
            public EnttParameter(string name, string value)
            {
                this.name = name;
                this.value = value;
            }
        }

        /// <summary>
        /// Holds one prepared parameter string and its scheme for the background send started by
        /// postTelemetry.
        /// </summary>
        private class EnttTelemetryThread
        {
            bool use_https;
            string post_data;
            public EnttTelemetryThread(string parameters, bool use_https)
            {
                this.post_data = parameters;
                this.use_https = use_https;
            }
            public void Run()
            {
                string response_text;
                sendCEDRequest(this.post_data, out response_text, this.use_https, 10000);
            }
        }

    }
}
