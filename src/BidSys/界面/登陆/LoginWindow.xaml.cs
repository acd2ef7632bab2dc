using System.Windows;

namespace BidSys.界面.登陆
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Hosts the login pages. Each page navigates through these methods, which create the
        /// next page, hand it this window and show it in the frame.
        /// </summary>
        public LoginWindow()
        {
            InitializeComponent();
            gotoChooseLoginPage();
        }

        public void gotoChooseLoginPage()
        {
            frame.Navigate(new LoginChoosePage { ParentWindow = this });
        }

        public void gotoLoginPage()
        {
            frame.Navigate(new LoginPage { ParentWindow = this });
        }

        public void gotoForgePasswordPage()
        {
            frame.Navigate(new ForgePasswordPage { ParentWindow = this });
        }

        public void gotoBidCodePage()
        {
            frame.Navigate(new BidCodePage { ParentWindow = this });
        }
    }
}
