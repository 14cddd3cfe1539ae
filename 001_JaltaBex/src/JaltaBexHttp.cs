/*
 * Static async helpers for simple HTTP calls built on HttpWebRequest: a GET with a query string, a
 * form-encoded POST, and an image download that becomes a Texture2D. Each reads the whole
 * response, logs to the console and returns null on any exception, so callers see a failure only
 * as a null result.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex
{
    public class JaltaBexHttp
    {
        /// <summary>
        /// parameters is appended after '?' only when it is non-empty: url U with "a=1" requests
        /// "U?a=1", while an empty or null parameters requests U alone.
        /// </summary>
        public async static Task<string> get(string url,string parameters)
        {
            Console.WriteLine("Start Request:" + url + "?" + parameters);

            //设置请求资源url
            string requestUrl = string.IsNullOrEmpty(parameters) ? url : url + "?" + parameters;
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(requestUrl);
            //设置请求方式为"GET"
            req.Method = "GET";
            //设置为form表单提交方式
            req.ContentType = "application/x-www-form-urlencoded";

            req.ContinueTimeout = 5000;

            
            try
            {
                //获取服务器端的响应对象
                using WebResponse resp = await req.GetResponseAsync();

                //获取响应流
                using Stream respStream = resp.GetResponseStream();
                
                //创建响应流读取对象读取响应数据
                using StreamReader reader = new StreamReader(respStream, Encoding.UTF8);
                // The body is decoded as UTF-8, whatever charset the response declares.
                String ret = reader.ReadToEnd();
                Console.WriteLine("get:"+ret);
                return ret;
            }
            catch (Exception ex)
            {
                // This also catches the WebException that GetResponseAsync throws for error status
                // codes, so the body of an error response is never returned.
                Console.WriteLine(ex.ToString());
            }

            return null;

        }




        /// <summary>
        /// Sends parameters as the UTF-8 request body with the form content type; the URL gets no
        /// query string. A null parameters makes GetBytes throw inside the try, which gives null.
        /// </summary>
        public async static Task<string> post(string url,string parameters)
        {



            Console.WriteLine("Start Request:" + url + "?" + parameters);
            //设置请求资源url
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            //设置请求方式为"POST"
            req.Method = "POST";
            //设置为form表单提交方式
            req.ContentType = "application/x-www-form-urlencoded";
            req.Timeout = 5000;


            try
            {

                //２进制方式编码设置的提交内容
                byte[] buf = Encoding.UTF8.GetBytes(parameters);

                //获取请求流对象并填入提交的body内容
                using Stream reqStream = await req.GetRequestStreamAsync();
                reqStream.Write(buf, 0, buf.Length);


                //获取服务器端的响应对象
                using WebResponse resp = await req.GetResponseAsync();

                //获取响应流
                using Stream respStream = resp.GetResponseStream();

                //创建响应流读取对象读取响应数据
                using StreamReader reader = new StreamReader(respStream, Encoding.UTF8);

                //读取响应数据
                
                string st = reader.ReadToEnd();

                Console.WriteLine("post:" + st);


                return st;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            return null;
            


        }


        //下载图片
        public async static Task<Texture2D> downImage(string url)
        {
            // Only Timeout is set, so the request keeps HttpWebRequest's default GET method.
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);

            req.Timeout = 10000;
            try
            {
                //获取服务器端的响应对象
                using WebResponse resp = await req.GetResponseAsync();
                using Stream respStream = resp.GetResponseStream();

                // Creates the texture on JaltaBexGame.device; null is returned on any error.
                return Texture2D.FromStream(JaltaBexGame.device, respStream);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            return null;


        }



    }
}
