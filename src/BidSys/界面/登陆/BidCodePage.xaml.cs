/*
 * A login-window page whose buttons close the application, open purchase and management pages in
 * the browser, or move the owning LoginWindow to its login or choose-login page. ParentWindow must
 * be set before either navigation button is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace BidSys.界面.登陆
{
    /// <summary>
    /// BidCodePage.xaml 的交互逻辑
    /// </summary>
    public partial class BidCodePage : Page
    {
        private LoginWindow _parentWindow;
        public LoginWindow ParentWindow { get { return _parentWindow; } set { _parentWindow = value; } }
        public BidCodePage()
        {
            InitializeComponent();
        }
        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }

        private void btn_Buy_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.codetrainer.example/bidcode");
        }

        private void btn_Binding_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.codetrainer.example/manage");
        }
        private void btn_Login_Click(object sender, RoutedEventArgs e)
        {
            // Dereferences ParentWindow, so the owning window has to assign it when it creates
            // this page.
            ParentWindow.gotoLoginPage();
        }
        private void btn_gotoMain_Click(object sender, RoutedEventArgs e)
        {
            ParentWindow.gotoChooseLoginPage();
        }
    }
}
