/*
 * The first login page: it closes the application, asks the parent LoginWindow to show the login
 * page, or opens registration and home pages in the browser. The home button is visible only while
 * the mouse is over the main grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace BidSys.界面.登陆
{
    /// <summary>
    /// LoginChoosePage.xaml 的交互逻辑
    /// </summary>
    public partial class LoginChoosePage : Page
    {
        private LoginWindow _parentWindow;
        public LoginWindow ParentWindow { get { return _parentWindow; } set { _parentWindow = value; } }
        public LoginChoosePage()
        {
            InitializeComponent();
        }

        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();

        }

        private void btn_Login_Click(object sender, RoutedEventArgs e)
        {
            _parentWindow.gotoLoginPage();
        }

        private void btn_Register_Click(object sender, RoutedEventArgs e)
        {
            // Passes the address to explorer.exe as an argument instead of opening it through the
            // shell directly.
            System.Diagnostics.Process.Start("explorer.exe", "http://www.codetrainer.example/register");
        }

        private void mainGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Paired with MouseLeave below, so the button shows only while the pointer is inside
            // the grid.
            btn_home.Visibility = Visibility.Visible;
        }

        private void mainGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            btn_home.Visibility = Visibility.Hidden;
        }

        private void btn_home_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.codetrainer.example");
        }
    }
}
