// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ViewModels.NotifyPropertyChanged
// (not served): base that raises PropertyChanged by name or by a property expression. Needs no WPF.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Agilent.SeriesM80XX.Api.Presentation.ViewModels
{
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            MemberExpression member = propertyExpression.Body as MemberExpression;
            if (member == null) throw new ArgumentException("The expression does not name a property.", "propertyExpression");
            RaisePropertyChanged(member.Member.Name);
        }
    }
}
