/*
 * Serves a small HTTP control interface for the Stage. Each request's raw URL picks a command:
 * stop, play, reposition or loop the stage timeline, exit the process, or set the welcome takeover
 * text. The constructor registers the URL prefixes and the caller sets the public stage field.
 * Listen then handles requests one at a time on the calling thread until Stop closes the listener.
 * Each handled request is answered with a small HTML page that echoes the encoded URL.
 */
using System;
using System.Text;
using System.Net;
using System.IO;

using System.Windows;
using System.Windows.Controls;


namespace PelvaTix
{
    class WebListener
    {

        private HttpListener listener;

        /// <summary>
        /// Must be set before the first request arrives; every command except /exit uses it.
        /// </summary>
        public Stage stage;

        public WebListener(string[] prefixes)
        {
            if (!HttpListener.IsSupported)
            {
                throw new Exception("HttpListener Not Supported");
            }

            listener = new HttpListener();

            foreach (string prefix in prefixes)
            {
                // HttpListener requires each prefix to end with a slash; Add throws otherwise.
                listener.Prefixes.Add(prefix);
            }

        }

        /// <summary>
        /// Blocks the calling thread for as long as the listener is open.
        /// </summary>
        public void Listen()
        {
            if (!HttpListener.IsSupported)
            {
                throw new Exception("HttpListener Not Supported");
            }
            // Listens for a web request

            // Start the HttpListener 
            listener.Start();

            // Closing the listener from Stop makes GetContext throw; the outer catch absorbs that
            // exception and Listen returns.
            try
            {
                while (true)
                {
                    // Note: The GetContext method blocks while waiting for a request. 
                    HttpListenerContext context = listener.GetContext();
                    HttpListenerRequest request = context.Request;

                    // A request that fails, such as a welcome whose size or top is not a number, or
                    // a client that goes away before its answer is written, has its response
                    // aborted; the listener goes on with the next request.
                    try
                    {
                        // Matching is on the exact RawUrl, which includes any query string, so
                        // /start?x=1 falls through to the companyName check.
                        if (context.Request.RawUrl == "/start")
                        {
                            stage.Stop();

                            // Zeroing loopTo and loopAt before moving turns off any loop set by
                            // /loop/n.
                            stage.loopTo = 0;
                            stage.loopAt = 0;

                            stage.timeline.MoveTo(100000);
                            stage.Play();
                        }
                        else if (context.Request.RawUrl == "/stop")
                        {
                            stage.loopTo = 0;
                            stage.loopAt = 0;

                            stage.Stop();
                            stage.timeline.MoveTo(0);
                        }
                        else if (context.Request.RawUrl == "/exit")
                        {
                            // Ends the process at once with exit code -1; no response is written.
                            Environment.Exit(-1);
                        }
                        else if (context.Request.RawUrl == "/loop/1")
                        {
                            // Each /loop/n sets loopTo to n * 100000 - 1 and moves the timeline
                            // there; loopAt is the next multiple of 100000, except 455000 for
                            // /loop/4.
                            stage.Stop();
                            stage.loopTo = 99999;
                            stage.loopAt = 200000;
                            stage.timeline.MoveTo(99999);
                            stage.Play();
                        }
                        else if (context.Request.RawUrl == "/loop/2")
                        {
                            stage.Stop();
                            stage.loopTo = 199999;
                            stage.loopAt = 300000;
                        
                            stage.timeline.MoveTo(199999);
                            stage.Play();
                        }
                        else if (context.Request.RawUrl == "/loop/3")
                        {
                            stage.Stop();
                            stage.loopTo = 299999;
                            stage.loopAt = 400000;

                            stage.timeline.MoveTo(299999);
                            stage.Play();
                        }
                        else if (context.Request.RawUrl == "/loop/4")
                        {
                            stage.Stop();
                            stage.loopTo = 399999;
                            stage.loopAt = 455000;

                            stage.timeline.MoveTo(399999);
                            stage.Play();
                        }
                        else if (context.Request.QueryString["companyName"] != null)
                        {
                            // Cleared first, so an empty companyName turns the takeover off. If
                            // fontsize or topPosition then fails to parse, the new name is already
                            // stored while the flag stays false.
                            stage.inWelcomeTakeover = false;
                            stage.takeoverCompanyName = context.Request.QueryString["companyName"];
                            stage.fontSize = int.Parse(context.Request.QueryString["fontsize"]);
                            stage.topPosition = int.Parse(context.Request.QueryString["topPosition"]);
                            if (stage.takeoverCompanyName != "")
                            {
                                stage.inWelcomeTakeover = true;
                            }
                        }

                        // HtmlEncode keeps characters in the URL from being read as markup in the
                        // echoed page. Unmatched URLs get this echo too.
                        string html = "<HTML><BODY>" + WebUtility.HtmlEncode(context.Request.RawUrl) + "</BODY></HTML>";
                        byte[] data = Encoding.UTF8.GetBytes(html);

                        // Get response object.
                        HttpListenerResponse response = context.Response;

                        // Construct a response.
                        response.ContentLength64 = data.Length;

                        // Get a response stream and write the response to it.
                        Stream output = response.OutputStream;
                        // ContentLength64 is set before writing because headers go out with the
                        // first write; closing the stream completes the response.
                        output.Write(data, 0, data.Length);

                        // You must close the output stream.
                        output.Close();
                    }
                    catch (Exception)
                    {
                        // Abort drops the connection without a status code, so the client sees a
                        // reset rather than an error page.
                        context.Response.Abort();
                    }
                }

            }
            catch (Exception e)
            {
            }
        }


        /// <summary>
        /// Closing releases the prefixes and unblocks Listen.
        /// </summary>
        public void Stop()
        {
            listener.Close();
        }
    }
}
