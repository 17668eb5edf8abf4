// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ViewModels.ViewModel (not
// served): base of view models, with a title.
namespace Agilent.SeriesM80XX.Api.Presentation.ViewModels
{
    public abstract class ViewModel : NotifyPropertyChanged
    {
        private string m_Title;

        public string Title
        {
            get { return m_Title; }
            set
            {
                m_Title = value;
                RaisePropertyChanged("Title");
            }
        }
    }
}
