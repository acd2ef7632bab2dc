using System.ComponentModel;

namespace AuthPractice
{
    /// <summary>
    /// The code shown now. GetRandomAuthCode sets it from worker threads; the label and the image
    /// bind to Notice_current and Url_current, so those two raise PropertyChanged.
    /// </summary>
    public class CAuthInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        // "" and not null: AuthImageUrlConverter skips only "".
        private string _notice_current = "";
        private string _url_current = "";

        public string Notice_current
        {
            get { return _notice_current; }
            set { _notice_current = value; OnPropertyChanged("Notice_current"); }
        }

        public string Url_current
        {
            get { return _url_current; }
            set { _url_current = value; OnPropertyChanged("Url_current"); }
        }

        public string Code_current { get; set; } = "";

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
