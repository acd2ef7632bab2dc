/*
 * Login page shown in LoginWindow's frame. It checks that both fields are filled, sends them as
 * query parameters of a POST, and reads the "status" field of the JSON reply to pick the next
 * step. Every move to another page goes through the owning window, so ParentWindow must be set
 * before any button is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BidSys.界面.登陆
{
    /// <summary>
    /// LoginPage.xaml 的交互逻辑
    /// </summary>
    public partial class LoginPage : Page
    {
        /// <summary>
        /// LoginWindow sets this in an object initializer; if it is left null, the navigation
        /// buttons and a status of 1 or 2 throw.
        /// </summary>
        private LoginWindow _parentWindow;
        public LoginWindow ParentWindow { get { return _parentWindow; } set { _parentWindow = value; } }
        public LoginPage()
        {
            InitializeComponent();
        }
        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application, not just the login window.
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Posts the e-mail and password. Status "2" means signed in with no bid code bound, so the
        /// bid code page follows; "1" means signed in with a bid code, and the login window closes.
        /// </summary>
        private void btn_Login_Click(object sender, RoutedEventArgs e)
        {
            string email = tb_name.Text;
            string password = pb_password.Password;
            if (email == "" || password == "")
            {
                System.Windows.MessageBox.Show("请输入您的登陆邮箱和密码！", "警告");
                return;
            }

            // Escaping keeps a '&' or '=' typed in a field from splitting the query, so "a&b" is
            // sent as "a%26b".
            string url = "http://www.codetrainer.example/service/userctrl/login?email=" + Uri.EscapeDataString(email)
                + "&password=" + Uri.EscapeDataString(password);
            string output = ForgePasswordPage.HttpPostRequest(url);
            // An empty reply ends the click here, with no message from this method.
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
            // If "status" is missing, this is null, and like any other unexpected value it reaches
            // the last branch, the "not registered" warning.
            string status = o["status"]?.ToString();
            if (status == "2")
            {
                _parentWindow.gotoBidCodePage();
            }
            else if (status == "1")
            {
                _parentWindow.Close();
            }
            else if (status == "0")
            {
                System.Windows.MessageBox.Show("您输入的密码不正确！", "警告");
            }
            else
            {
                System.Windows.MessageBox.Show("您输入的邮箱号未注册！", "警告");
            }
        }

        private void btn_Forget_Click(object sender, RoutedEventArgs e)
        {
            _parentWindow.gotoForgePasswordPage();
        }

        private void btn_gotoMain_Click(object sender, RoutedEventArgs e)
        {
            _parentWindow.gotoChooseLoginPage();
        }
    }
}
