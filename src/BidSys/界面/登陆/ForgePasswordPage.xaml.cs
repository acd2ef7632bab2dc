/*
 * Takes a login email, checks that it is filled in and has the right form, and POSTs it to the
 * server's forgot-password service. A status of "1" opens the returned reset link in the browser;
 * "0" and any other status show different warnings. Network or parse failures show a network
 * message and change nothing.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;

namespace BidSys.界面.登陆
{
    /// <summary>
    /// ForgePasswordPage.xaml 的交互逻辑
    /// </summary>
    public partial class ForgePasswordPage : Page
    {
        private LoginWindow _parentWindow;
        public LoginWindow ParentWindow { get { return _parentWindow; } set { _parentWindow = value; } }
        public ForgePasswordPage()
        {
            InitializeComponent();
        }
        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            _parentWindow.gotoChooseLoginPage();
        }

        private void btn_Reset_Click(object sender, RoutedEventArgs e)
        {
            string email = tb_name.Text;
            Regex regex = new Regex(@"^\s*([A-Za-z0-9_-]+(\.\w+)*@(\w+\.)+\w{2,5})\s*$");

            // The empty case is checked first so that it gets its own prompt instead of the format
            // warning.
            if (email == "")
            {
                System.Windows.MessageBox.Show("请输入您的登陆邮箱！", "警告");
                return;
            }
            else if (!regex.IsMatch(email))
            {
                System.Windows.MessageBox.Show("请输入正确的登陆邮箱！", "提醒");
                return;
            }

            // The email is placed in the query string of a POST that has no body.
            string url = "http://www.codetrainer.example/service/userctrl/forgetpass?email=" + email;


            string output = HttpPostRequest(url);
            if (output == "")
            {
                return;
            }
            JObject o;
            try
            {
                o = JObject.Parse(output);
            }
            catch (JsonReaderException)
            {
                System.Windows.MessageBox.Show("请关闭360和windows防火墙,并检查您的网络！", "网络故障");
                return;
            }
            if (o["status"]?.ToString() == "1")
            {
                string resetPath = o["result"]["url"].ToString();

                Uri resetUri;
                // The link is opened only when it parses as an absolute http or https URI;
                // otherwise nothing happens.
                if (Uri.TryCreate(resetPath, UriKind.Absolute, out resetUri)
                    && (resetUri.Scheme == Uri.UriSchemeHttp || resetUri.Scheme == Uri.UriSchemeHttps))
                {
                    System.Diagnostics.Process.Start(resetUri.AbsoluteUri);
                }
            }
            else if (o["status"]?.ToString() == "0")
            {

                System.Windows.MessageBox.Show("您输入的邮箱号不正确！", "警告");
            }
            else
            {
                System.Windows.MessageBox.Show("您输入的邮箱号未注册！", "警告");
            }
        }

        /// <summary>
        /// Returns the UTF-8 response body, or "" after showing the network message on any request
        /// exception.
        /// </summary>
        internal static string HttpPostRequest(string url)
        {
            string responseResult = "";
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "POST";//用POST发送              
            HttpWebResponse myResponse;
            try
            {
                myResponse = (HttpWebResponse)request.GetResponse();
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show("请关闭360和windows防火墙,并检查您的网络！", "网络故障");
                return "";
            }

            using (StreamReader reader = new StreamReader(myResponse.GetResponseStream(), Encoding.UTF8))

            {

                responseResult = reader.ReadToEnd();

            }

            return responseResult;
        }
    }
}
