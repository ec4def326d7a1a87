/*
 * Shows an announcement page from the program's web site in an embedded browser. Load picks the
 * first of two hosts whose screen.php answers a HEAD request with 200 and asks it for the current
 * screen ID. It goes on only if that ID is greater than the one stored in the registry. It then
 * fetches the window width, the height and the page address, requires the address to be https on
 * the site's own host, and waits up to five seconds for the browser to finish loading. Only then
 * is the new ID saved and the form shown modally. Failures close the form or are swallowed, and
 * the WebClient is disposed when Load ends.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DoNotSpy11
{
    public partial class NagFrm : Form
    {
        private readonly WebClient _client = new WebClient();
        /// <summary>
        /// Filled by NagScreenNotYetShown from the server's reply; Load saves it once the page has
        /// loaded.
        /// </summary>
        private int _currentId;

        public NagFrm()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A HEAD request fetches only the status line. Any exception, including the WebException
        /// that GetResponse throws for error statuses, gives false.
        /// </summary>
        private bool RemoteFileExists(string url)
        {
            try
            {
                var request = WebRequest.Create(url) as HttpWebRequest;
                if (request != null)
                {
                    request.UseDefaultCredentials = true;
                    request.Proxy = WebRequest.GetSystemWebProxy();
                    request.Method = @"HEAD";
                    var response = request.GetResponse() as HttpWebResponse;

                    if (response != null)
                    {
                        var statusCode = response.StatusCode;
                        response.Close();
                        return statusCode == HttpStatusCode.OK;
                    }
                    return false;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Example: a server reply of "7" with a stored ID of 5 gives true. A stored 7, or a reply
        /// that is not a number, gives false.
        /// </summary>
        private bool NagScreenNotYetShown(string baseUrl, string lang)
        {
            try
            {
                var webResponse = _client.DownloadString(baseUrl + "/screen/screen.php?product=DONOTSPY11&request=ID&lang=" + lang);
                if (int.TryParse(webResponse, out _currentId))
                {
                    if (_currentId > GetID())
                        return true;
                    return false;
                }
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void SaveID(string id)
        {
            try
            {
                // Stored as a string and parsed back by GetID. A failed write is swallowed, so the
                // same ID is judged new again on the next run.
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\lannoRel-coding\DoNotSpy11", "nagID", id,
                                  RegistryValueKind.String);
            }
            catch (Exception)
            {
            }
        }

        private int GetID()
        {
            try
            {
                int result;
                // A missing value yields the "none" default, which fails to parse and gives 0, so
                // any positive server ID counts as new.
                if (int.TryParse(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\lannoRel-coding\DoNotSpy11", "nagID", "none").ToString(), out result))
                    return result;
                return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// WebUrl2 is tried only when WebUrl1 does not answer with 200. When neither does, the
        /// result is null and Load closes the form.
        /// </summary>
        private string ChosenWebsiteUrl()
        {
            try
            {
                if (RemoteFileExists(WebUrl1 + "/screen/screen.php"))
                {
                    return WebUrl1;
                }
                // ReSharper disable once ConvertIfStatementToReturnStatement
                if (RemoteFileExists(WebUrl2 + "/screen/screen.php"))
                {
                    return WebUrl2;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private const string WebUrl1 = @"https://lannorel-coding.com";
        private const string WebUrl2 = @"http://dl1.lannorel-coding.com";
        private const string ScreenWebsite = @"/screen/screen.php?product=DONOTSPY11&request=url";
        private const string ScreenWidth = @"/screen/screen.php?product=DONOTSPY11&request=width";
        private const string ScreenHeight = @"/screen/screen.php?product=DONOTSPY11&request=height";
        private const string ScreenId = @"/screen/screen.php?product=DONOTSPY11&request=ID";

        public void Load()
        {
            try
            {
                // Only German or English pages are requested; any other UI culture gets "en".
                var lang = Thread.CurrentThread.CurrentUICulture.ToString().StartsWith("de", StringComparison.OrdinalIgnoreCase)
                    ? "de"
                    : "en";
                // WebHeaderCollection.Add(string) takes a single "name: value" string, so this
                // sets the User-Agent header.
                _client.Headers.Add("User-Agent: DoNotSpy11");

                _client.UseDefaultCredentials = true;
                _client.Proxy = WebRequest.GetSystemWebProxy();
                var url = ChosenWebsiteUrl();
                if (url != null && NagScreenNotYetShown(url, lang))
                {
                    var screenheight = 600;
                    int screenWidth = 600;

                    // Both values must parse for either to apply. For example, a width of "800"
                    // with an unparsable height falls back to 600 by 600.
                    if (int.TryParse(_client.DownloadString(url + ScreenWidth), out screenWidth) &&
                        int.TryParse(_client.DownloadString(url + ScreenHeight), out screenheight))
                    {
                        Width = screenWidth;
                        Height = screenheight;
                    }
                    else
                    {
                        Width = 600;
                        Height = 600;
                    }

                    // The reply to this request is the address of the page to display, and html
                    // holds that address.
                    var googleUri = new Uri(url + ScreenWebsite + "&lang=" + lang);
                    var html = _client.DownloadString(googleUri).Trim();
                    // The address is checked before navigating. The ID is saved only after the
                    // page has loaded, so a failed load leaves the same ID to be tried on the next
                    // run.
                    if (IsOwnHttpsUrl(html) && LoadUrl(html))
                    {
                        SaveID(_currentId.ToString(CultureInfo.InvariantCulture));
                        ShowDialog();
                        BringToFront();
                    }
                    else
                    {
                        Close();
                    }
                }
                else
                {
                    Close();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _client.Dispose();
            }
        }

        /// <summary>
        /// The page to show may come from the plain-http host, so only an https page on the
        /// program's own site is loaded.
        /// </summary>
        private static bool IsOwnHttpsUrl(string url)
        {
            // A host equal to WebUrl1's host, or any subdomain of it, passes. The leading dot
            // stops a host that merely ends in the same letters from matching, and plain-http
            // addresses fail the scheme test.
            var ownHost = new Uri(WebUrl1).Host;
            return Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.Scheme == Uri.UriSchemeHttps &&
                   (uri.Host == ownHost || uri.Host.EndsWith("." + ownHost, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Blocks the caller while pumping messages with Application.DoEvents so the browser can
        /// load. Returns true once ReadyState is Complete, or false after 5 seconds or on an
        /// exception.
        /// </summary>
        private bool LoadUrl(string url)
        {
            try
            {
                var watch = new Stopwatch();
                watch.Start();
                webBrowser1.Navigate(url);
                while (webBrowser1.ReadyState != WebBrowserReadyState.Complete)
                {
                    Application.DoEvents();
                    if (webBrowser1.ReadyState == WebBrowserReadyState.Complete)
                        return true;

                    if (watch.Elapsed > System.TimeSpan.FromSeconds(5))
                    {
                        watch.Stop();
                        return false;
                    }
                }
                // Reached when the page was already complete right after Navigate, so the loop
                // body never ran.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
