/*
 * A typing drill: the window shows a code image fetched from a server, and the user types the code
 * and presses Enter. Each entry is stored in resultList with its time and whether it matched. Two
 * background threads poll the keyboard: the Space thread starts and stops a session, and the Enter
 * thread records entries. They share the status flag (0 idle, 1 running) and startTime, and they
 * reach the UI only through Dispatcher.Invoke. When a session stops, the fastest, slowest and
 * average times and a 0–100 score are shown. GetRandomAuthCode refreshes authInfo, which drives
 * the bound label and image.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using System.Threading;
using System.Timers;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AuthPractice
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Holds the code currently on screen. GetRandomAuthCode writes it, the bindings read its
        /// notice and URL, and the Enter thread reads its code and URL when it records an entry.
        /// </summary>
        public static CAuthInfo authInfo = new CAuthInfo();
        /// <summary>
        /// Holds the current session's entries. It is cleared at each start and changed only inside
        /// Dispatcher.Invoke, so the bound list view always sees changes on the UI thread.
        /// </summary>
        public static ObservableCollection<ResultItem> resultList = new ObservableCollection<ResultItem>();
        /// <summary>
        /// Written by the Space thread. The Enter loop keeps running only while this is 1.
        /// </summary>
        public int status;
        /// <summary>
        /// Reset at session start and after each entry, so each entry's time is measured from the
        /// previous entry.
        /// </summary>
        public DateTime startTime = DateTime.Now;
        public DateTime endTime = DateTime.Now;
        private Thread thread_listenSpace;
        private Thread thread_listenEnter;
        public bool submitted;
        private static System.Timers.Timer animateTimer;
        private static readonly string DefaultUserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";

        public MainWindow()
        {           
            InitializeComponent();
            
            // The bindings are one-way from the static authInfo; the image binding turns the URL
            // string into a bitmap through AuthImageUrlConverter.
            lb_authdesp.SetBinding(ContentControl.ContentProperty, new Binding { Source = authInfo, Path = new PropertyPath("Notice_current"), Mode = BindingMode.OneWay });
            img_auth.SetBinding(Image.SourceProperty, new Binding { Source = authInfo, Path = new PropertyPath("Url_current"), Mode = BindingMode.OneWay, Converter = new AuthImageUrlConverter() });
            


            lv_detailresult.ItemsSource = resultList;

            // The Space thread runs for the life of the window; as a background thread it does not
            // keep the process alive.
            thread_listenSpace = new Thread(SpaceListening);
            thread_listenSpace.SetApartmentState(System.Threading.ApartmentState.STA);
            thread_listenSpace.IsBackground = true;
            thread_listenSpace.Start();

            // This thread is created but not started. An unstarted thread reports IsAlive as
            // false, so the first Space press passes the check in SpaceListening.
            thread_listenEnter = new Thread(EnterListening);
            thread_listenEnter.SetApartmentState(System.Threading.ApartmentState.STA);
            thread_listenEnter.IsBackground = true;

            // Fires every 500 ms on a pool thread and stays enabled whether or not a session is
            // running.
            animateTimer = new System.Timers.Timer(500.0);
            animateTimer.Elapsed += new ElapsedEventHandler(OnTimedAnimation);
            animateTimer.AutoReset = true;
            animateTimer.Enabled = true;

            // The first code is fetched on the UI thread, before the window is shown.
            GetRandomAuthCode();

            
        }

        /// <summary>
        /// Returns false if any item failed; an empty list returns true.
        /// </summary>
        public bool checkIfAllRight(ObservableCollection<ResultItem> resultList)
        {
            bool Allright = true;
            foreach(ResultItem item in resultList)
            {
                if(!item.SUCCESS)
                {
                    Allright = false;
                }
            }
            return Allright;
        }

        public void btn_upload_click(object sender, RoutedEventArgs e)
        {
                // Hands the address to the shell, which opens it in the default browser.
                System.Diagnostics.Process.Start("http://www.codetrainer.example");
        }
        

        public void  OnTimedAnimation(Object sender,EventArgs args)
        {
            // Elapsed runs off the UI thread, so reading and writing the label must go through the
            // Dispatcher.
            this.Dispatcher.Invoke(new Action(() =>
            {
                string content = lb_running.Content.ToString();
                if (content == "运行中."){
                    lb_running.Content = "运行中..";
                }else if(content == "运行中.."){
                    lb_running.Content = "运行中...";
                }else{
                    lb_running.Content = "运行中.";
                }
            }));
        }
        /// <summary>
        /// Records one entry per Enter press while a session runs, then fetches the next code.
        /// </summary>
        public void EnterListening()
        {
            bool keyDown = false;
            while (status == 1)
            {
                if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Return))
                    keyDown = true;
                // An entry is recorded on release after a press was seen, so holding Enter down
                // records only one entry.
                if (System.Windows.Input.Keyboard.IsKeyUp(System.Windows.Input.Key.Return))
                {
                    if (keyDown)
                    {
                        endTime = DateTime.Now;
                        // The cast drops fractional milliseconds; for example, 2350.7 ms becomes
                        // 2350, which is stored as 2.35 s.
                        int timespan = (int)(endTime - startTime).TotalMilliseconds;
                        string code_user = "";
                        // The text box belongs to the UI thread, so it is read there and copied
                        // out through the closure.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            code_user = tb_auth.Text.Trim();
                        }));
                        this.Dispatcher.Invoke(new Action(() =>
                        {

                            ResultItem item = new ResultItem
                            {
                                INDEX = resultList.Count + 1,
                                SUCCESS = (authInfo.Code_current == code_user),
                                TIMESPAN = timespan / 1000.0,
                                CODE = authInfo.Code_current,
                                CODE_USER = code_user,
                                CODE_URL = authInfo.Url_current

                            };

                            resultList.Add(item);
                            tb_auth.Clear();
                            // startTime is reset before the next fetch below, so the fetch's
                            // network time counts toward the next entry's TIMESPAN.
                            startTime = DateTime.Now;
                        }));
                        keyDown = false;
                        // The fetch runs on this thread, so the UI stays responsive. If it fails,
                        // the same code stays on screen.
                        GetRandomAuthCode();
                    }
                }
            }
            
        }
        /// <summary>
        /// Toggles sessions on each Space release: from idle it starts the Enter thread, and from
        /// running it stops it and fills in the statistics.
        /// </summary>
        public void SpaceListening()
        {
            bool keyDown = false;
            while (true)
            {
                if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Space))
                    keyDown = true;
                if (System.Windows.Input.Keyboard.IsKeyUp(System.Windows.Input.Key.Space))
                {
                    if (keyDown)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // Moves focus to the window on every Space press.
                            mainwindow.Focus();
                        }));

                        //没有测试，开始测试
                        if (status == 0)
                        {
                            // Skips the start if the previous Enter thread has not yet exited, so
                            // no two Enter loops run at once.
                            if(!thread_listenEnter.IsAlive)
                            {
                                // status is set before Start so that the new loop's first check of
                                // the condition passes.
                                status = 1;
                                thread_listenEnter = new Thread(EnterListening);
                                thread_listenEnter.SetApartmentState(System.Threading.ApartmentState.STA);
                                thread_listenEnter.IsBackground = true;
                                thread_listenEnter.Start();

                                startTime = DateTime.Now;
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    tb_auth.Focus();
                                    resultList.Clear();
                                    gd_Running.Visibility = System.Windows.Visibility.Visible;
                                    gd_Statics.Visibility = System.Windows.Visibility.Hidden;
                                }));
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    lb_warning.Content = "空格(space)键结束练习。";
                                }));



                                // Fetches the first code of the session. startTime is already set,
                                // so this fetch's time counts toward the first entry.
                                GetRandomAuthCode();
                                submitted = false;
                            }
                            
                        }

                        //测试结束，显示报表
                        else if (status == 1)
                        {
                            // Clearing status makes the Enter loop leave on its next check. The
                            // join waits for an entry it is still adding, before the list is read.
                            status = 0;
                            thread_listenEnter.Join();
                            if (resultList.Count > 0)
                            {
                                // Holds the smallest TIMESPAN (shown as fastest). Starting at
                                // double.MaxValue lets any entry replace it.
                                double maxspeed = double.MaxValue;
                                // Tracks the largest TIMESPAN, shown as the slowest time. Starting
                                // at 0 works because every TIMESPAN is non-negative.
                                double minspeed = 0;
                                double allspeed = 0;
                                foreach (ResultItem result in resultList)
                                {
                                    if (result.TIMESPAN <= maxspeed)
                                    {
                                        maxspeed = result.TIMESPAN;
                                    }
                                    if (result.TIMESPAN >= minspeed)
                                    {
                                        minspeed = result.TIMESPAN;
                                    }
                                    allspeed += result.TIMESPAN;
                                }
                                // For example, times of 1.2, 2.0 and 3.1 give a sum of 6.3, an
                                // average of 2.1, a fastest of 1.2 and a slowest of 3.1.
                                double averagespeed = allspeed / resultList.Count;
                                int score = GetScore();


                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    lb_warning.Content = "空格(space)启动练习，输入完验证码按回车。";
                                    lb_maxspeed.Content = maxspeed.ToString() + "s";
                                    lb_minspeed.Content = minspeed.ToString() + "s";
                                    lb_avgspeed.Content = averagespeed.ToString("0.000") + "s";
                                    lb_score.Content = score.ToString() + "分";
                                }));
                               
                            }

                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                lb_warning.Content = "空格(space)启动练习，输入完验证码按回车。";
                                gd_Statics.Visibility = System.Windows.Visibility.Visible;
                                gd_Running.Visibility = System.Windows.Visibility.Hidden;
                            }));
                        }
                        keyDown = false;                       
                    }
                }
            }
        }

        //得到得分
        public int GetScore()
        {
            // Expects at least one entry because Count is the divisor; the only caller here checks
            // Count first.
            double score = 100;
            double error_coef = 0;
            int error_number = 0;
            double time_coef = 0;
            double time_count = 0;
            foreach(ResultItem item in resultList)
            {
                if(item.SUCCESS == false)
                {
                    error_number++;
                }
                time_count += item.TIMESPAN;
            }
            error_coef = (double)error_number / resultList.Count;
            time_coef = time_count / resultList.Count;
            // The error rate costs up to 100 points, and each second of average time away from 3 s
            // moves the score by 25 points. For example, 1 wrong out of 4 with a 2 s average gives
            // 100 − 25 + 25 = 100; 2 wrong out of 4 with a 4 s average gives 100 − 50 − 25 = 25.
            score = 100- 100 * error_coef + (3-time_coef)*25;

            int s = 0;
            // The result is clamped to 0–100, and the fractional part is dropped by truncation.
            if (score > 100)
            {
                s = 100;
            }
            else if (score < 0)
            {
                s = 0;
            }
            else
            {
                s = (int)score;
            }
            return s;
        }

        /// <summary>
        /// Asks the server for one random code. The result is applied only when status is "1"; any
        /// other status, an answer that is not JSON, or a failed request, keeps the previous code.
        /// </summary>
        public void GetRandomAuthCode()
        {
            string url = "http://www.codetrainer.example/service/getAuthCode?type=random&tmp=";
            // The current UTC time makes each request URL different from the last.
            url += DateTime.Now.ToUniversalTime().ToString();

            string output = HttpGETRequest(url);
            // An empty string comes back both after a failed request, which has already shown a
            // message, and when the response body is empty.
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
                return;
            }
            // The ?. makes a missing status compare as null, so the code stays unchanged.
            if (o["status"]?.ToString() == "1")
            {
                string auth_url = o["result"]["url"].ToString();
                string auth_code = o["result"]["result"].ToString();
                string auth_notice = o["result"]["notice"].ToString();

                authInfo.Notice_current = auth_notice;
                authInfo.Url_current = auth_url;
                authInfo.Code_current = auth_code;
            }
        }

        /// <summary>
        /// Sends a bodiless HTTP/1.0 form POST with a fixed user agent and returns the body decoded
        /// as UTF-8, or "" after any exception.
        /// </summary>
        private string HttpPostRequest(string url)
        {
            string responseResult = "";
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.ProtocolVersion = HttpVersion.Version10;
            request.ContentType = "application/x-www-form-urlencoded";
            request.UserAgent = DefaultUserAgent;
            request.Method = "POST";//用POST发送
            HttpWebResponse myResponse;
            try
            {
                myResponse = (HttpWebResponse)request.GetResponse();
            }
            catch (Exception e)
            {
                // Every exception from GetResponse, including non-success HTTP statuses, ends up
                // here with the same network message.
                MessageBox.Show("请关闭360和windows防火墙,并检查您的网络！", "网络故障");
                return "";
            }

            using (StreamReader reader = new StreamReader(myResponse.GetResponseStream(), Encoding.UTF8))

            {

                responseResult = reader.ReadToEnd();

            }

            return responseResult;
        }

        /// <summary>
        /// Same as HttpPostRequest but uses a plain GET with the default protocol settings and
        /// headers.
        /// </summary>
        private string HttpGETRequest(string url)
        {
            string responseResult = "";
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Method = "GET";
            
            HttpWebResponse myResponse;
            try
            {
                myResponse = (HttpWebResponse)request.GetResponse();
            }
            catch (Exception e)
            {
                MessageBox.Show("请关闭360和windows防火墙,并检查您的网络！", "网络故障");
                return "";
            }
            using (StreamReader reader = new StreamReader(myResponse.GetResponseStream(), Encoding.UTF8))

            {

                responseResult = reader.ReadToEnd();

            }

            return responseResult;
        }

        private void mainwindow_Closed(object sender, EventArgs e)
        {
            // Closing this window ends the whole application.
            Application.Current.Shutdown();
        }
        
    }
    /// <summary>
    /// Returns the smallest TIMESPAN in the bound collection. The value must be an
    /// ObservableCollection&lt;ResultItem&gt;, or the cast fails.
    /// </summary>
    class MaxSpeedConverter:System.Windows.Data.IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ObservableCollection<ResultItem> resultList = (ObservableCollection<ResultItem>)value;
            // Starting at 100 means an empty list returns 100, and entries over 100 s are never
            // chosen.
            double maxSpeed = 100;
            foreach (ResultItem result in resultList)
            {
                if (result.TIMESPAN <= maxSpeed)
                {
                    maxSpeed = result.TIMESPAN;
                }

            }

            return maxSpeed;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;

        }

        #endregion
    }
    class AuthImageUrlConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter 成员

        /// <summary>
        /// Turns the bound URL into a BitmapImage; new Uri requires an absolute address.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string url = value as string;
            if (url == "")
            {
                // An empty URL yields an empty string instead of an image.
                return "";
            }
            else
            {
                return new BitmapImage(new Uri(url));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

}
